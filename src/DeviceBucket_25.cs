using EapNetworkLib;
using static MPSBilling.Printers.Common.ApplianceDefs;

namespace MPSBilling
{
	/// <summary>
	/// Colour printer group: an overall total with duplex data, a separate colour total, and
	/// supplies from control panel alerts.
	/// </summary>
	public class DeviceBucket_25 : HpTemplate
	{
        /// <summary> 
        /// Initializes a new instance of the <see cref="DeviceBucket_25"/> class.  
        /// </summary>
        /// <param name="credentials">The net lib device credentials.</param>
        /// <param name="deviceAddress">The device address.</param>
        public DeviceBucket_25(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            PopulateListWithSnmpTableGetOids();
        }

		protected internal override void DoPageCountQueries ()
		{
			if (false == PageCountsQueried) {
				PageCountsPile = new Pile ();

				// all
				TrackedInfo printTotal = CreatePageCounts (kATTR_PRINT, kATTR_ALL, kATTR_TOTAL);
				QueryEnginePageCount (printTotal);
				queryDuplexPageCount (printTotal);
				PageCountsPile.addElement (printTotal);
				
				// color
				printTotal = CreatePageCounts (kATTR_PRINT, kATTR_COLOR, kATTR_TOTAL);
				queryColorPageCount (printTotal);
				PageCountsPile.addElement (printTotal);

				PageCountsQueried = true;
			}
		}

        protected internal override void DoTonerInfoQueries ()
		{
			if (false == TonerInfosQueried) {
				TonerInfoPile = new Pile ();
				// Both piles are recreated together, so supplies from an earlier call never mix
				// with this one.
				ConsumablesPile = new Pile ();
				// Fills both piles from one alert query. Which pile gets each entry is decided
				// inside that call.
				query8550ControlPanelAlert (TonerInfoPile, ConsumablesPile);
				TonerInfosQueried = true;
			}
		}

        /// <summary> 
        /// Populates the OID's to query list.  
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
        }

        /// <summary> 
        /// Populates the OID's to query list.  
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.Query8550ControlPanelAlertOids);
        }
    }
}
