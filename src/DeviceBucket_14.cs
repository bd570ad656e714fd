/*
 * Gathers page counts and a two-state toner status from a mono laser device with no hard drive.
 * The constructor builds a paper-size table, which includes the larger sizes such as 11x17 and A3,
 * and adds the two-state toner trap-table OIDs to the shared query list. Page counting always
 * reads the disk total. It then reads either per-paper-size counts or one duplex count, depending
 * on PaperSizeCountSupported. Toner data comes only from the trap table.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using EapNetworkLib;
using MPSBilling.Core;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// A mono laser printer that does not have a hard drive.
    ///
    /// </summary>
    public class DeviceBucket_14 : HpTemplate
    {
        private readonly string[][] paperSizes;

        public DeviceBucket_14(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // This list adds 11x17, A3, JIS B4, Japanese postcard and 8K to the sizes used for
            // other mono models. It is combined with the mono paper-size OIDs.
            paperSizes = BuildPaperSizeArray(new[]
            {
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_EXEC_1,
                ApplianceDefs.kATTR_11X17_11,
                ApplianceDefs.kATTR_A3_27,
                ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_MONARCH_80,
                ApplianceDefs.kATTR_INTC5_91,
                ApplianceDefs.kATTR_INTDL_90,
                ApplianceDefs.kATTR_JISB4_46,
                ApplianceDefs.kATTR_JISB5_45,
                ApplianceDefs.kATTR_INTB5_100,
                ApplianceDefs.kATTR_CUSTOM_101,
                ApplianceDefs.kATTR_JPOSTD_72,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_8K_19,
                ApplianceDefs.kATTR_16K_17,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_UNKNOWN_32767
            }, MonoPaperSizeOids, 6);

            // Runs after paperSizes is assigned, so all constructor state is in place by the time
            // any query runs.
            PopulateListWithSnmpTableGetOids();
        }

        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo pageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                // Get Disk Total Usage Page Count
                queryDiskTotalPageCount(pageCount);

                // If pagecount type is Paper size, augment page counter utilization
                if (PaperSizeCountSupported)
                {
                    //Query individul paper size page count
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                }
                else
                {
                    //Query total duplex page count 
                    queryDuplexPageCount(pageCount);

                }

                PageCountsPile.addElement(pageCount);

                PageCountsQueried = true;
            }
        }


        /// <summary>
        /// Publishes a black record only when the two-state trap-table query returns. Unlike the
        /// other buckets, there is no fallback on control panel state, so on a missing-data
        /// exception the pile stays empty.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                bool tonerIsSupported = false;
                TonerInfoPile = new Pile();

                //create TrackedInfo's
                TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                try
                {
                    // The severity, group and low-alert constants are passed together, so the
                    // query has everything needed to pick the toner-low entry from the trap table.
                    queryTrapTable_BiStateToner(blackToner,
                        SnmpDefs.kALERT_SEVERITY_5,
                        SnmpDefs.kALERT_TONER_GROUP_11,
                        SnmpDefs.kALERT_TONER_LOW_12);

                    tonerIsSupported = true;
                }
                catch (NoDataAddedException)
                {
                }

                if (tonerIsSupported)
                {
                    TonerInfoPile.addElement(blackToner);
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Lists the OIDs for both page-count branches, along with the OIDs that decide between
        /// them, because the branch is only known from the device's answer. paperSizes must already
        /// be built, since the per-size OIDs are derived from it together with the paper count and
        /// unit constants.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.PaperSizeCountSupportedOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryAllPaperSizePageCountsOids(paperSizes,
                KPaperTotalCharge, KPaperSimplexCount, KPaperSimplexUnit,
                KPaperDuplexCount, KPaperDuplexUnit));
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);

        }

        /// <summary>
        /// Called from the constructor, so the two-state toner trap-table OIDs are in the query
        /// list before any query method runs.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableBiStateToner);
        }
    }
}
