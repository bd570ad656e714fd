/*
 * Collects page counts and supply alerts for one printer group through the HpTemplate query
 * helpers. The constructor builds the paper-size table and queues the control-panel alert OIDs.
 * DoPageCountQueries then fills PageCountsPile with a combined total and a color total. It uses
 * disk-based counts plus per-paper-size counts when DiskTotalPageCountSupported is set, and engine
 * plus duplex counts otherwise. DoTonerInfoQueries fills TonerInfoPile and ConsumablesPile from a
 * single alert query, and each Do method runs once, guarded by its Queried flag.
 */
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using EapNetworkLib;

namespace MPSBilling
{
    public class DeviceBucket_6 : HpTemplate
    {
        /// <summary>
        /// Paper-size entries built once in the constructor and read only by the disk-count branch
        /// of DoPageCountQueries.
        /// </summary>
        private readonly string[][] paperSizes;
        public DeviceBucket_6(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : 
            base(credentials, deviceAddress)
        {
            // Twenty paper-size names, passed in this order to BuildPaperSizeArray together with
            // MonoPaperSizeOids, so reordering them changes the input the table is built from.
            string[] paperSizeNames = new string[]
            {
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_EXEC_1,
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
                ApplianceDefs.kATTR_ISOB5_65,
                ApplianceDefs.kATTR_UNKNOWN_32767
            };
            this.paperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);
            // Runs after the table is built and before any Do method can be called, so the alert
            // OIDs are already in OidsListToQuery by then.
            this.PopulateListWithSnmpTableGetOids();
        }

        protected override internal void DoPageCountQueries()
        {
            if (!this.PageCountsQueried)
            {
                this.PageCountsPile = new Pile();

                TrackedInfo pageCount =
                    this.CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                          ApplianceDefs.kATTR_ALL,
                                          ApplianceDefs.kATTR_TOTAL);

                // In the disk branch the disk total goes on pageCount, and the per-paper-size
                // counts go straight into PageCountsPile ahead of the total added below. Otherwise
                // the total comes from engine and duplex counts, and no per-size entries are made.
                if (this.DiskTotalPageCountSupported)
                {
                    this.queryDiskTotalPageCount(pageCount);
                    this.queryAllPaperSizePageCounts(this.PageCountsPile,
                                                    ApplianceDefs.kATTR_ALL,
                                                    this.paperSizes,
                                                    false);
                }
                else
                {
                    this.QueryEnginePageCount(pageCount);
                    this.queryDuplexPageCount(pageCount);
                }
                this.PageCountsPile.addElement(pageCount);

                pageCount = this.CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                     ApplianceDefs.kATTR_COLOR,
                                                     ApplianceDefs.kATTR_TOTAL);

                this.queryColorPageCount(pageCount);
                this.PageCountsPile.addElement(pageCount);

                // Set only after both totals are added; an exception from any query leaves it
                // false, so the next call starts again with a new Pile.
                this.PageCountsQueried = true;
            }
        }

        protected override internal void DoTonerInfoQueries()
        {
            if (!this.TonerInfosQueried)
            {
                this.TonerInfoPile = new Pile();
                this.ConsumablesPile = new Pile();
                
                // One call fills both newly created piles; nothing else in this class adds to
                // them.
                this.query4550ControlPanelAlert(this.TonerInfoPile, this.ConsumablesPile);

                this.TonerInfosQueried = true;
            }
        }

        // Query all of the needed OIDS in one step
        private void PopulateListWithSnmpTableGetOids()
        {
            // Called from the constructor, so these alert OIDs join OidsListToQuery once per
            // instance.
            this.OidsListToQuery.AddRange(RetrieveOids.Query4550ControlPanelAlertOids);
        }
    }
}
