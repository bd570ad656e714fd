/*
 * Queries a device group that reports only an engine page count and one black toner level over
 * SNMP. DoPageCountQueries stores a single print total in PageCountsPile, and DoTonerInfoQueries
 * stores at most one black entry in TonerInfoPile; each skips its work while its Queried flag is
 * true.
 */
using System;

using System.Linq;
using EapNetworkLib;
using static MPSBilling.Printers.Common.ApplianceDefs;
using MPSBilling.Protocols;

namespace MPSBilling
{
    public class DeviceBucket_21 : HpTemplate
    {
        /// <summary>
        /// Device Bucket 21 unique SNMP OID's to query.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = { SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL };

        /// <summary> 
        /// Initializes a new instance of the <see cref="DeviceBucket_21"/> class.  
        /// </summary>
        /// <param name="credentials">The net lib device credentials.</param>
        /// <param name="deviceAddress">The device address.</param>
        public DeviceBucket_21(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress) {
        }

        protected internal override void DoPageCountQueries ()
		{
			if (false == PageCountsQueried) {
				PageCountsPile = new Pile ();
				TrackedInfo printTotal = CreatePageCounts (kATTR_PRINT, kATTR_ALL, kATTR_TOTAL);
                QueryEnginePageCount (printTotal);
				PageCountsPile.addElement (printTotal);
				PageCountsQueried = true;
			}
		}

		protected internal override void DoTonerInfoQueries ()
		{
			if (false == TonerInfosQueried) {
				TonerInfoPile = new Pile ();
				TrackedInfo tonerInfo = CreateTonerInfo (kATTR_BLACK);
				bool retrievedTonerInfo = false;
				try {
					// If the level query throws NoDataAddedException, the flag stays false and no
					// entry is added, so TonerInfoPile is left empty rather than holding a blank
					// black entry.
					queryToner_Ink_Levels (tonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					retrievedTonerInfo = true;
				} catch (NoDataAddedException) {
				}

				if (retrievedTonerInfo) {
				  TonerInfoPile.addElement (tonerInfo);
				}

				TonerInfosQueried = true;
			}
		}

        private void PopulateListWithSnmpGetOids()
        {
            // Each OID is paired with SnmpGetOperationType.Get, and the engine page-count OIDs are
            // appended after them, so the list covers both queries this class makes.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }
    }
}
