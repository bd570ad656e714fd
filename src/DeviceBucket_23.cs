/*
 * Reads one engine print total and one black toner level for a device group and keeps each in its
 * own pile. The toner level goes through queryTriStateTonerLevel, which is given the level and
 * maximum OIDs along with their constant names as text. Both query methods do their work once and
 * then skip repeats while their Queried flag is true.
 */
using System;
using System.Linq;
using EapNetworkLib;
using static MPSBilling.Printers.Common.ApplianceDefs;
using MPSBilling.Protocols;

namespace MPSBilling
{
    public class DeviceBucket_23 : HpTemplate
    {
        /// <summary>
        /// Device Bucket 23 unique SNMP OID's to query.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = { SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL };

        /// <summary> 
        /// Initializes a new instance of the <see cref="DeviceBucket_23"/> class.  
        /// </summary>
        /// <param name="credentials">The net lib device credentials.</param>
        /// <param name="deviceAddress">The device address.</param>
        public DeviceBucket_23(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        protected internal override void DoPageCountQueries()
        {
            if (false == PageCountsQueried)
            {
                PageCountsPile = new Pile();
                TrackedInfo printTotal = CreatePageCounts(kATTR_PRINT, kATTR_ALL, kATTR_TOTAL);

                QueryEnginePageCount(printTotal);

                PageCountsPile.addElement(printTotal);
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (false == TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                TrackedInfo tonerInfo = CreateTonerInfo(kATTR_BLACK);

                bool retrievedTonerInfo = false;
                try
                {
                    // The two strings repeat the names of the constants passed before them. If
                    // this throws NoDataAddedException, no entry is added and TonerInfoPile stays
                    // empty.
                    queryTriStateTonerLevel(tonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL, "kOID_BLACK_TONER_LEVEL", "kOID_BLACK_MAX_TONER_LEVEL");
                    retrievedTonerInfo = true;
                }
                catch (NoDataAddedException) { }

                if (retrievedTonerInfo)
                {
                    TonerInfoPile.addElement(tonerInfo);
                }

                // This is set even when no entry was added, so an empty result is not queried
                // again.
                TonerInfosQueried = true;
            }
        }

        /// <summary> 
        /// Populates the OID's to query list.  
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // The same two OIDs read by DoTonerInfoQueries are wrapped as Get operations, and then
            // the engine page-count OIDs are appended.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }
     }
}
