// Part of the stand-in for the outside network library EapNetworkLib: SNMP settings, results
// and errors.
using System;

namespace EapNetworkLib
{
    public enum SnmpVersionType
    {
        SNMPV1,
        SNMPV2C,
        SNMPV3
    }

    public enum SnmpOidType
    {
        Integer,
        OctetString,
        Null,
        ObjectIdentifier,
        IpAddress,
        Counter32,
        Gauge32,
        TimeTicks,
        Opaque,
        Counter64,
        NoSuchObject,
        NoSuchInstance,
        EndOfMibView
    }

    /// <summary>
    /// The project's device classes name a plain GET by many names; all of them are the same
    /// value as Get.
    /// </summary>
    public enum SnmpGetOperationType
    {
        Get,
        GetNext,
        SnmpGet = Get,
        Snmp_Get = Get,
        GET_SINGLE_VARIABLE = Get,
        GetValue = Get,
        GetOperation = Get,
        Normal = Get,
        Simple = Get,
        AsIs = Get,
        Bulk = Get
    }

    public class SnmpTimeout
    {
        public int TimeoutMillis { get; set; } = 2000;
    }

    public class SnmpSetting
    {
        public NetLibDeviceCredentials DeviceCredentials { get; set; } = new NetLibDeviceCredentials();
        public SnmpVersionType Version { get; set; } = SnmpVersionType.SNMPV2C;
        public string Oid { get; set; }
        public SnmpTimeout Timeout { get; set; } = new SnmpTimeout();
    }

    /// <summary>
    /// One answered object. Oid is dotted without a leading dot; Value is the value as text;
    /// Bytes are the raw BER content bytes of the value. Unsupported marks an object the device
    /// does not have (noSuchObject, noSuchInstance, endOfMibView, or SNMPv1 noSuchName).
    /// </summary>
    public class SnmpResult
    {
        public string Oid { get; set; }
        public SnmpOidType Type { get; set; }
        public string Value { get; set; }
        public byte[] Bytes { get; set; }
        public bool Unsupported { get; set; }
    }

    public class SnmpException : Exception
    {
        public SnmpException(string message, bool isTimeout = false) : base(message)
        {
            IsTimeout = isTimeout;
        }

        public bool IsTimeout { get; }
    }
}
