/*
 * Carries per-device access data between callers and protocol collectors; WsBucket's constructor
 * reads its credentials, address, device GUID, GET delay and keep-alive flag.
 */
using EapNetworkLib;

namespace MPSBilling.Core
{
    public class UsageDeviceAccess
    {
        public NetLibDeviceCredentials Credentials { get; set; }
        public DeviceAddress Address { get; set; }
        public string DeviceGuid { get; set; }
        public string ModelName { get; set; }
        public int BucketId { get; set; }
        public bool UseHttpKeepAlives { get; set; }
        public int GetDelay { get; set; }
        public int SnmpTimeout { get; set; }
        public UsageDeviceAccess()
        {
        }
    }
}
