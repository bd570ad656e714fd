using EapNetworkLib;

namespace MPSBilling
{
	/// <summary>
	/// Base of the HP device families: the shared queries their device classes call.
	/// </summary>
	public abstract partial class HpTemplate : DeviceTemplate
	{
		protected HpTemplate(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
		}
	}
}
