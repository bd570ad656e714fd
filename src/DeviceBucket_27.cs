/*
 * Queries a device type that reports page counts through paper-size and digital-send totals, has
 * only a black toner level, and supplies EIO information; each query runs once per instance behind
 * its Queried flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling {
    public class DeviceBucket_27 : HpTemplate {
        public DeviceBucket_27(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
        }

        protected override internal void DoPageCountQueries()
        {
            if (PageCountsQueried == false) {
                PageCountsPile = new Pile();
                // Both helpers add their own entries to the same Pile, and no TrackedInfo is built
                // here.
                queryHawksTotalPaperSizeCounts(PageCountsPile);
                queryDigitalSendCount(PageCountsPile);

                PageCountsQueried = true;
            }
        }

        protected override internal void DoTonerInfoQueries()
        {
            if (TonerInfosQueried == false) {
                TonerInfoPile = new Pile();

                // Black Cartridge
                TrackedInfo blackTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                bool isBlackDataAdded = false;
                try {
                    queryHawksTonerLevel(blackTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL);
                    isBlackDataAdded = true;
                } catch (NoDataAddedException) {
                }
                // Black is added only when the level query returns without NoDataAddedException.
                // Otherwise the Pile stays empty but is still marked as queried.
                if (isBlackDataAdded) {
                    TonerInfoPile.addElement(blackTonerInfo);
                }

                TonerInfosQueried = true;
            }
        }

        protected override internal void DoEioInfoQueries()
        {
            if (EioInfoQueried == false) {
                EioInfoPile = new Pile();

                queryEioInfo(EioInfoPile);

                EioInfoQueried = true;
            }
        }

        // bucket oids to query as string array, allow for extensions
        private static string[] bucketLevelOidsToQuery = new string[]
            {
                SnmpDefs.kOID_BLACK_TONER_LEVEL,
            };

        /// <summary>
        /// Wraps each bucket OID as a GetNext request, then appends the OID sets of the paper-size,
        /// digital-send and EIO helpers.
        /// </summary>
        private void PopulateListWithSnmpGetOids() {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.GetNext, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryHawksTotalPaperSizeCountsOids());
            OidsListToQuery.AddRange(RetrieveOids.QueryDigitalSendCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }
    }
}
