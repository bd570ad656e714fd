/*
 * Queries a simpler device type. The engine page count serves as an all-pages total, copy totals
 * are added next to it, and black toner is read as a bi-state level; each query runs once per
 * instance behind its Queried flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MPSBilling.Protocols;
using MPSBilling.Printers.Common;
using EapNetworkLib;

namespace MPSBilling
{
    public class DeviceBucket_28 : HpTemplate
    {
        public DeviceBucket_28(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress) {
        }

        protected override internal void DoPageCountQueries() {
            if (PageCountsQueried == false) {
                PageCountsPile = new Pile();

                // A fallback if we can't get more detailed...
                TrackedInfo allPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // Nothing here checks the result, so unless the call throws, the entry goes into
                // the Pile with whatever the query stored.
                QueryEnginePageCount(allPageCounts);

                PageCountsPile.addElement(allPageCounts);

                queryTotalCopyPrintedCount(PageCountsPile);

                PageCountsQueried = true;
            }
        }

        protected override internal void DoTonerInfoQueries() {
            if (TonerInfosQueried == false) {
                TonerInfoPile = new Pile();

                // Black Cartridge
                TrackedInfo blackTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                bool isBlackDataAdded = false;
                try {
                    // Black is added only if this call returns without NoDataAddedException; an
                    // empty Pile is still marked as queried.
                    queryBiStateTonerLevel(blackTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL);
                    isBlackDataAdded = true;
                } catch (NoDataAddedException) {
                }

                if (isBlackDataAdded) {
                    TonerInfoPile.addElement(blackTonerInfo);
                }

                TonerInfosQueried = true;
            }
        }

        // bucket oids to query as string array, allow for extensions
        private static string[] bucketLevelOidsToQuery = new string[]
            {
                SnmpDefs.kOID_BLACK_TONER_LEVEL,
            };

        private void PopulateListWithSnmpGetOids() {
            // Wraps the black toner OID as a GetNext request, then appends the engine page-count
            // and copy-count OID sets used by DoPageCountQueries.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.GetNext, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryTotalCopyPrintedCountOids);
        }
    }
}
