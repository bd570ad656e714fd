/*
 * Reads one total print page count through the inherited engine page-count query and stores it as
 * the only record in a new PageCountsPile.
 */
using MPSBilling.Printers;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

using EapNetworkLib;

// This device bucket 'expects' to inherit from HpTemplate
namespace MPSBilling
{
	public class DeviceBucket_7: HpTemplate
	{
		public DeviceBucket_7(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
		{
		}

		#region DoPageCountQueries
        protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();
				TrackedInfo tiPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                QueryEnginePageCount(tiPageCounts);

                PageCountsPile.addElement(tiPageCounts);
                // This is set only after the record is stored, so if the query throws, the flag
                // stays false and the next call starts again.
                PageCountsQueried = true;
			}
		}
		#endregion DoPageCountQueries
	}
}
