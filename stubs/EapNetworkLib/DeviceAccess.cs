// Part of the stand-in for the outside network library EapNetworkLib: a device's address and
// the credentials used to reach it.

namespace EapNetworkLib
{
    public class NetLibDeviceCredentials
    {
        public string SnmpReadCommunityName { get; set; } = "public";
        public string SnmpReadWriteCommunityName { get; set; }
        public string SnmpV3Username { get; set; }
        public string SnmpV3PrivacyProtocol { get; set; }
        public string SnmpV3PrivacyPassword { get; set; }
        public string SnmpV3AuthenticationProtocol { get; set; }
        public string SnmpV3AuthenticationPassword { get; set; }
        public string AdminUserName { get; set; }
        public string AdminPassword { get; set; }
        public bool RequireValidTLSCertificate { get; set; }

        public bool HasSnmpV3Credentials => !string.IsNullOrEmpty(SnmpV3Username);
    }

    public class DeviceAddress
    {
        public DeviceAddress(string hostAddress)
        {
            HostAddress = hostAddress;
        }

        public string HostAddress { get; set; }

        public override string ToString() => HostAddress;
    }
}
