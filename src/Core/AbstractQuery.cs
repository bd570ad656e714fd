/*
 * Base for device queries that read SNMP values: a single read, the next value in a walk, or raw
 * bytes. The constructor merges a setting, credentials and an address into shared protected state.
 * Subclasses implement each read and report their own timeout.
 */
using System;

using EapNetworkLib;
using EapNetworkLib.EapLog;

namespace MPSBilling.Core
{
    public abstract class AbstractQuery : IQuery
    {

        protected internal int Ex3Port;
        protected DeviceAddress DeviceAddress;

        protected internal string RequestedOid;
        protected internal string Value;
        protected internal sbyte[] ValueBytes;

        protected string ReturnedSnmpOid;
        protected string ReturnedSnmpValue;
        protected SnmpOidType ReturnedSnmpType;
        protected sbyte[] ReturnedSnmpValueBytes;
        protected int RequestedReturnValueType;

        protected SnmpSetting SnmpSetting = new SnmpSetting();
        protected int QueryTimeoutMillis = 2000;


        /// <summary>
        /// Copies the seven community and SNMPv3 fields of credentials onto
        /// SnmpSetting.DeviceCredentials, replacing the setting's own values for those fields while
        /// its other settings stay. The requested OID and the timeout are read from the setting, so
        /// both must be set on it before this runs.
        /// </summary>
        protected AbstractQuery(int requestedReturnValueType, int ex3Port, SnmpSetting snmpSetting, NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) 
        {
            SnmpSetting = snmpSetting;
            SnmpSetting.DeviceCredentials.SnmpReadCommunityName = credentials.SnmpReadCommunityName;
            SnmpSetting.DeviceCredentials.SnmpReadWriteCommunityName = credentials.SnmpReadWriteCommunityName;
            SnmpSetting.DeviceCredentials.SnmpV3Username = credentials.SnmpV3Username;
            SnmpSetting.DeviceCredentials.SnmpV3PrivacyProtocol = credentials.SnmpV3PrivacyProtocol;
            SnmpSetting.DeviceCredentials.SnmpV3PrivacyPassword = credentials.SnmpV3PrivacyPassword;
            SnmpSetting.DeviceCredentials.SnmpV3AuthenticationProtocol = credentials.SnmpV3AuthenticationProtocol;
            SnmpSetting.DeviceCredentials.SnmpV3AuthenticationPassword = credentials.SnmpV3AuthenticationPassword;
            DeviceAddress = deviceAddress;
            // The version is only raised to SNMPV3 here, never lowered; without v3 credentials the
            // setting keeps the version it already holds.
            if (SnmpSetting.DeviceCredentials.HasSnmpV3Credentials)
            {
                SnmpSetting.Version = SnmpVersionType.SNMPV3;
            }
            RequestedOid = SnmpSetting.Oid;
            RequestedReturnValueType = requestedReturnValueType;
            Ex3Port = ex3Port;
            QueryTimeoutMillis = snmpSetting.Timeout.TimeoutMillis;
        }

        public abstract sbyte[] ReadGetNextBytes();

        public abstract string ReadNext();

        public abstract string Read();

        public abstract sbyte[] ReadBytes();

        public abstract string DebugString();

        public abstract int GetQueryTimeoutMillis();
    }
}
