using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;


namespace MPSBilling
{
	/// <summary>
	/// DeviceScript for HP CLJ4350
	/// Inherits from the base class and overrides the functions
	/// that it needs to.  Most functions don't need to be overridden
	/// and it just inherits the functionality in the base class
	/// </summary>
	public class DeviceBucket_5 : HpTemplate
	{
		/// <summary>
		/// Queues the control panel alert table OIDs used by the toner query.
		/// </summary>
		public DeviceBucket_5(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base( credentials, deviceAddress)
		{
			PopulateListWithSnmpTableGetOids();
		}

		/// <summary>
		/// Creates a Pile consisting of a TrackedInfo for ALL and a TrackedInfo for COLOR.
		/// The TrackedInfo for ALL holds the engine page count and the duplex page count,
		/// and the TrackedInfo for COLOR holds the color page count.
		/// </summary>
		protected override internal void DoPageCountQueries()
		{
			if (PageCountsQueried == false)
			{
				PageCountsPile = new Pile();

				TrackedInfo pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

				QueryEnginePageCount(pageCounts);
				queryDuplexPageCount(pageCounts);

				PageCountsPile.addElement(pageCounts);

				pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);

				queryColorPageCount(pageCounts);

				PageCountsPile.addElement(pageCounts);

				PageCountsQueried = true;
			}
		}
		

		/// <summary>
		/// Both toner and consumables piles are filled from the control panel alert table in one
		/// pass, so consumables are set here rather than in a separate query.
		/// </summary>
		protected override internal void DoTonerInfoQueries()
		{
			if (TonerInfosQueried == false)
			{
				TonerInfoPile = new Pile();
				ConsumablesPile = new Pile();

				query4500_8500ControlPanelAlert( TonerInfoPile, ConsumablesPile);

				TonerInfosQueried = true;
			}
		}

		/// <summary>
		/// Queues engine, duplex and color page count OIDs to match the page count queries.
		/// </summary>
		private void PopulateListWithSnmpGetOids()
		{
			OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);

			OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);

			OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
		}

		private void PopulateListWithSnmpTableGetOids()
		{
			OidsListToQuery.AddRange(RetrieveOids.Query45008500ControlPanelAlertOids);
		}		
	}
}
