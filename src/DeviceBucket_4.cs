/*
 * Reports page counts for another printer model: the total print count comes from the engine
 * counter, and scanner, copier, copy-scan and to-folder scan counts are appended to the same pile.
 * All other queries are inherited from HpTemplate.
 */
using EapNetworkLib;
using MPSBilling.Printers.Common;

namespace MPSBilling
{
	public class DeviceBucket_4 : HpTemplate
	{
		public DeviceBucket_4(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
		}
		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();
				TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
														  ApplianceDefs.kATTR_TOTAL);

				// Bucket 4 uses printer engine count
				QueryEnginePageCount(pageCounts);
				queryScannerCounts(PageCountsPile);
				queryCopierCount(PageCountsPile);
				queryCopyScanCounts(PageCountsPile);
				queryToFolderScanCounts(PageCountsPile);

				PageCountsPile.addElement(pageCounts);
				PageCountsQueried = true;
			}

		}
		/// <summary>
		/// Adds the OID lists that match the five page count helpers used above, in the same order.
		/// </summary>
		private void PopulateListWithSnmpGetOids()
		{
			OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
			OidsListToQuery.AddRange(RetrieveOids.QueryScannerCountsOids);
			OidsListToQuery.AddRange(RetrieveOids.QueryCopierCountOids);
			OidsListToQuery.AddRange(RetrieveOids.QueryCopyScanCountsOids);
			OidsListToQuery.AddRange(RetrieveOids.QueryToFolderScanCountsOids);
		}
	}
}
