/*
 * Gathers page counts for a scan-only device. The engine total goes into one print/all/total
 * record, and each scanner, copier, copy-scan, fax and scan-to-folder helper adds its own records
 * to the shared pile. The total record is added after all of them. A private method lists the OID
 * groups for the same queries in the same order.
 */
using System.Collections.Generic;
using EapNetworkLib;
using MPSBilling.Core;
using MPSBilling.Printers.Common;

namespace MPSBilling
{
    /// <summary>
    /// A scan-only device.
    /// </summary>
    public class DeviceBucket_13 : HpTemplate
    {
        public DeviceBucket_13(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {

        }

        protected internal override void DoPageCountQueries()
        {
            // The guard makes repeat calls return without querying. Because nothing here is
            // caught, any exception leaves the flag unset, so a later call rebuilds the pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo pageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                // Get Engine Page Count
                QueryEnginePageCount(pageCount);

                //Scans
                queryScannerCounts(PageCountsPile);

                //Copies
                queryCopierCount(PageCountsPile);

                //Copy Scans
                queryCopyScanCounts(PageCountsPile);

                // Retrieve Fax Page Print Counts
                queryInFaxCounts(PageCountsPile);

                //Retrieve Fax Scan Page Count
                queryOutFaxCounts(PageCountsPile);

                //Retrieve Scan To Folder Page Count
                queryToFolderScanCounts(PageCountsPile);


                // Added after all the helper records, so the total always comes last in the pile.
                PageCountsPile.addElement(pageCount);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Adds the OID groups in the same order that DoPageCountQueries runs its queries.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryScannerCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopierCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopyScanCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryInFaxCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryOutFaxCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryToFolderScanCountsOids);

        }
    }
}
