/*
 * Gathers a print total from engine and duplex page counts, plus a black toner state read from the
 * alert trap table, for one device group. The constructor registers the bi-state toner trap-table
 * OIDs. DoPageCountQueries and DoTonerInfoQueries each fill their pile only while their Queried
 * flag is false.
 */
using EapNetworkLib;
using static MPSBilling.Printers.Common.ApplianceDefs;
using MPSBilling.Protocols;

namespace MPSBilling
{
    public class DeviceBucket_22 : HpTemplate
    {
        /// <summary> 
        /// Initializes a new instance of the <see cref="DeviceBucket_22"/> class.  
        /// </summary>
        /// <param name="credentials">The net lib device credentials.</param>
        /// <param name="deviceAddress">The device address.</param>
        public DeviceBucket_22(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            PopulateListWithSnmpTableGetOids();
        }

		protected internal override void DoPageCountQueries ()
		{
			if (false == PageCountsQueried) {
				PageCountsPile = new Pile ();
				TrackedInfo printTotal = CreatePageCounts (kATTR_PRINT, kATTR_ALL, kATTR_TOTAL);
				QueryEnginePageCount (printTotal);
				// Both queries write into the same printTotal, so the pile holds one combined
				// entry rather than separate engine and duplex entries.
				queryDuplexPageCount (printTotal);
				PageCountsPile.addElement (printTotal);
				PageCountsQueried = true;
			}
		}

		protected internal override void DoTonerInfoQueries ()
		{
			if (false == TonerInfosQueried) {
				bool retrievedTonerInfo = false;
				TonerInfoPile = new Pile ();
				TrackedInfo tonerInfo = CreateTonerInfo (kATTR_BLACK);
				try {
					// Toner state comes from alert entries matched by the severity, toner group
					// and toner-low codes rather than from a level OID. A NoDataAddedException
					// leaves TonerInfoPile empty.
					queryTrapTable_BiStateToner (tonerInfo, SnmpDefs.kALERT_SEVERITY_5, SnmpDefs.kALERT_TONER_GROUP_11, SnmpDefs.kALERT_TONER_LOW_12);
					retrievedTonerInfo = true;
				} catch (NoDataAddedException) {
				}
				if (retrievedTonerInfo) {
					TonerInfoPile.addElement (tonerInfo);
				}
				// This is set even when no entry was added, so a device with no alert data is not
				// queried again on later calls.
				TonerInfosQueried = true;
			}
		}

        /// <summary> 
        /// Populates the OID's to query list.  
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // These are the OIDs for the engine and duplex queries in DoPageCountQueries.
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
        }

        /// <summary> 
        /// Populates the OID's to query list.  
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableBiStateToner);
        }
    }
}
