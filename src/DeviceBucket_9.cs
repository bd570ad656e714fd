using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
	/// <summary>
	/// Retrieves information about Deskjets.
	/// </summary>
	public class DeviceBucket_9 : HpTemplate
	{
		/// <summary>
		/// Creates a DeviceTemplate object which then can be called to retreive information from
		/// specified device.
		/// </summary>
		/// <param name="credentials"> The user credentials for accessing the device. </param>
		/// <param name="deviceAddress"> The device's network address. </param>
		public DeviceBucket_9( NetLibDeviceCredentials credentials,
							  DeviceAddress deviceAddress )
			: base( credentials, deviceAddress )
		{ }

		/// <summary>
		/// Called by Query* methods to decide whether page count is retrieved.
		/// </summary>
		protected internal override void DoPageCountQueries()
		{
			// The total is read once per instance and is the only page count this class reports.
			if ( !PageCountsQueried )
			{
				PageCountsPile = new Pile();

				TrackedInfo totalPageCount =
					CreatePageCounts( ApplianceDefs.kATTR_PRINT,
									  ApplianceDefs.kATTR_ALL,
									  ApplianceDefs.kATTR_TOTAL );

				// A single all-pages total is collected; no colour or paper size breakdown is
				// queried.
				queryDeskJetPageCount( totalPageCount );
				PageCountsPile.addElement( totalPageCount );

				PageCountsQueried = true;
			}
		}
	}
}
