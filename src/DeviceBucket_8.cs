using System.Collections.Generic;

using MPSBilling.Protocols;
using MPSBilling.Printers.Common;

using EapNetworkLib;

namespace MPSBilling
{
    // Here's the latest description of the capabilities defined by HP S-W version 08.
    // lj 2200-8300, 9000/9100/1200; Builds < 20040804;
    // lj 9040/9050-9500
    // Newest PCLmS Page Count MIB OIDs, likely common to all S-W version 08 printers.
    // STANDARD PAGE COUNT
    //  hrPrinterPageCountTotalGrayscalePageCounts.147 = Counter32: 5 <--- CHANGE IS NEW
    //  hrPrinterPageCountTotalMonochromePageCounts.147 = Counter32: 5
    //  hrPrinterPageCountTotalColorPageCounts.147 = Counter32: 0
    //  hrPrinterPageCountTotalBlackAndWhitePageCounts.147 = Counter32: 0
    //  hrPrinterPageCountTotal2SidedImpressionCounts.147 = Counter32: 0
    //  hrPrinterPageCountTotal2SidedSheetCounts.147 = Counter32: 0
    // TRACKED PAGE COUNT (S-W version 08 does not implement support for tracked page)

    // There are three types of buckets in our current model:
    // 1. TEMPLATE. Scar, OID, SNMP stuff. System group/S-W ver 8
    // 2. LJ3330. PML/XML stuff
    public class DeviceBucket_8 : HpTemplate
    {
        /// <summary>
        /// Needs device credentials and an address, which are passed unchanged to HpTemplate.
        /// </summary>
        public DeviceBucket_8(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        { }

        /// <summary>
        /// Fills PageCountsPile at most once per instance. This bucket reads only the engine total
        /// and the all-in-one counts, with no separate duplex or colour queries.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo countInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                         ApplianceDefs.kATTR_ALL,
                                                         ApplianceDefs.kATTR_TOTAL);

                // Both Total B&W/CLR and Tracked B&W/CLR can be queried here
                QueryEnginePageCount(countInfo);

                // We save this info in a well-known kATTR_ALL/kATTR_ALL slot
                // as we will use it for latter decisions/calculations.
                PageCountsPile.addElement(countInfo);

                // Query All-In-One Device type printers for scanner/facsimile
                // counts.
                queryAllInOneCounts(PageCountsPile);

                // This is set only after the all-in-one query returns, so if that query throws,
                // the next call runs everything again.
                PageCountsQueried = true;
            }
        }

        // For a list of SNMP GET operations.
        private void PopulateListWithSnmpGetOids()
        {
            // These lists must stay in step with the queries above: the engine page count plus the
            // all-in-one scan and fax counts.
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryAllInOneCountsOids);
        }
    }
}
