using System;
using System.Collections.Generic;

using EapNetworkLib;
using MPSBilling.Printers.Common;

namespace MPSBilling.Core
{
    /// <summary>
    /// One SNMP query of the setting's OID. An answer the device gave ahead of time, through the
    /// composite query, is taken from knownAnswers before the device is asked again.
    /// </summary>
    public class SnmpQuery : AbstractQuery
    {
        private readonly SnmpClient _snmpMgr;
        private readonly IDictionary<string, SnmpResult> _knownAnswers;

        public SnmpQuery(int requestedReturnValueType, int ex3Port, SnmpSetting snmpSetting, NetLibDeviceCredentials credentials, DeviceAddress deviceAddress, SnmpClient snmpMgr, IDictionary<string, SnmpResult> knownAnswers)
            : base(requestedReturnValueType, ex3Port, snmpSetting, credentials, deviceAddress)
        {
            _snmpMgr = snmpMgr;
            _knownAnswers = knownAnswers;
        }

        /// <summary>
        /// The key under which an answer is kept: the operation and the requested OID.
        /// </summary>
        public static string AnswerKey(SnmpGetOperationType operation, string oid)
        {
            return (operation == SnmpGetOperationType.GetNext ? "next:" : "get:") + oid.TrimStart('.');
        }

        public override string Read()
        {
            Query(SnmpGetOperationType.Get);
            return Value;
        }

        public override sbyte[] ReadBytes()
        {
            Query(SnmpGetOperationType.Get);
            return ValueBytes;
        }

        /// <summary>
        /// A table row: one opening character, the returned OID, ':', the value and one closing
        /// character.
        /// </summary>
        public override string ReadNext()
        {
            Query(SnmpGetOperationType.GetNext);
            return "[" + ReturnedSnmpOid + ":" + ReturnedSnmpValue + "]";
        }

        public override sbyte[] ReadGetNextBytes()
        {
            Query(SnmpGetOperationType.GetNext);
            return ValueBytes;
        }

        public override string DebugString()
        {
            return "oid=" + RequestedOid + " returnedOid=" + ReturnedSnmpOid + " type=" + ReturnedSnmpType + " value=" + ReturnedSnmpValue + " address=" + DeviceAddress;
        }

        public override int GetQueryTimeoutMillis()
        {
            return QueryTimeoutMillis;
        }

        /// <summary>
        /// An unsupported OID becomes DeviceQueryUnsupportedOidException; a timeout or any other
        /// failure a DeviceQueryGeneralException whose message starts with its error code.
        /// </summary>
        private void Query(SnmpGetOperationType operation)
        {
            SnmpResult result;
            if (_knownAnswers == null || !_knownAnswers.TryGetValue(AnswerKey(operation, RequestedOid), out result))
            {
                try
                {
                    var oids = new[] { RequestedOid };
                    result = operation == SnmpGetOperationType.GetNext ? _snmpMgr.GetNext(oids)[0] : _snmpMgr.Get(oids)[0];
                }
                catch (SnmpException e)
                {
                    throw new DeviceQueryGeneralException(ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION)
                        + " SNMP query of " + RequestedOid + " at " + DeviceAddress + " failed: " + e.Message);
                }
            }
            if (result.Unsupported)
            {
                throw new DeviceQueryUnsupportedOidException(ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION)
                    + " Unsupported OID " + RequestedOid + " at " + DeviceAddress);
            }
            ReturnedSnmpOid = result.Oid;
            ReturnedSnmpType = result.Type;
            ReturnedSnmpValue = result.Value;
            ReturnedSnmpValueBytes = (sbyte[])(Array)result.Bytes;
            Value = ReturnedSnmpValue;
            ValueBytes = ReturnedSnmpValueBytes;
        }
    }
}
