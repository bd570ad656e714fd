/*
 * Gathers page counts, black toner details and one maintenance consumable for a device through
 * query helpers inherited from HpTemplate. The constructor builds the paper-size table from a
 * fixed list of size attributes and the mono paper-size OIDs, then adds the trap-table toner OIDs
 * to OidsListToQuery. Each Do*Queries method runs its body only while its Queried flag is false,
 * fills a new Pile and then sets the flag, so later calls keep the first results. A
 * NoDataAddedException from a helper is caught, which drops only the affected item or step and
 * leaves the rest of the method running.
 */
using System.Collections;
using System.Collections.Concurrent;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// Template with bucket support for some page count.
    /// </summary>
    public class DeviceBucket_45 : HpTemplate
    {
        /// <summary>
        /// Built once in the constructor and read only by DoPageCountQueries, which passes it to
        /// the per-size page count query.
        /// </summary>
        private readonly string[][] paperSizes;

        /// <summary>
        /// Initializes a new instance of the DeviceBucket_45 class.
        /// </summary>
        /// <param name="credentials"></param>
        /// <param name="deviceAddress"></param>
        public DeviceBucket_45(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // The order of this list is the order handed to BuildPaperSizeArray together with
            // MonoPaperSizeOids; it ends with the unknown-size attribute.
            var paperSizeNames = new[]
            {
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_EXEC_1,
                ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_MONARCH_80,
                ApplianceDefs.kATTR_INTC5_91,
                ApplianceDefs.kATTR_INTDL_90,
                ApplianceDefs.kATTR_JISB5_45,
                ApplianceDefs.kATTR_INTB5_100,
                ApplianceDefs.kATTR_CUSTOM_101,
                ApplianceDefs.kATTR_JPOSTD_72,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_8K_19,
                ApplianceDefs.kATTR_16K_17,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_85X13_10,
                ApplianceDefs.kATTR_55X85_15,
                ApplianceDefs.kATTR_UNKNOWN_32767
            };
            this.paperSizes = BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);

            // Runs at construction, so the trap-table toner OIDs are already in OidsListToQuery
            // before any query method is called.
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// Do all the page count queries for this bucket.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Once PageCountsQueried is true the method returns at once, so repeat calls do not
            // reset or refill PageCountsPile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo onePageCountGroup = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // The total count goes into its own group, while the per-size counts are written
                // straight into the pile on the next line, so the total group lands in the pile
                // after all per-size groups.
                queryDiskTotalPageCount(onePageCountGroup);

                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);

                PageCountsPile.addElement(onePageCountGroup);
                // No exception is caught in this method, so if a helper throws, the flag stays
                // false and the pile may hold only part of the results.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Do all the toner info queries for this bucket.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                TrackedInfo oneTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                // Set only when the level query returns without NoDataAddedException; a later
                // failure in the same try skips the remaining cartridge steps but leaves this
                // true.
                bool tonerLevelsFound = false;
                try
                {
                    queryToner_Ink_Levels(oneTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    tonerLevelsFound = true;

                    queryConsumStatManufactDate(oneTonerInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(oneTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    queryConsumStatCartSerialNum(oneTonerInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(oneTonerInfo, "1");
                }
                catch (NoDataAddedException)
                {
                }
                // Runs even if the first block failed, so trap-table alerts can still be recorded
                // for a toner whose level could not be read.
                try
                {
                    // The trap-table query takes a table mapping a supply index to a list of
                    // infos; here key "1" holds a one-item list with the black toner, the same
                    // index passed to RetrieveCartridgeVerificationInfo.
                    var consumeTrackedInfos = Hashtable.Synchronized(new Hashtable());
                    var blackTrackedInfos = ArrayList.Synchronized(new ArrayList(1));
                    blackTrackedInfos.Add(oneTonerInfo);
                    consumeTrackedInfos["1"] = blackTrackedInfos;
                    queryTrapTable_Toner(consumeTrackedInfos, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (NoDataAddedException)
                {
                }

				// The toner is kept if its level was read, or otherwise if any earlier query set a
				// control-panel-state element on it; with neither, it is left out of the pile.
				if (tonerLevelsFound)
				{
					TonerInfoPile.addElement(oneTonerInfo);
				}
				else if (oneTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(oneTonerInfo);
				}

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Do all the consumable queries for this bucket.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                // The maintenance item is read from supply index 2; it is added to the pile only
                // if both the model number and the level query return without
                // NoDataAddedException.
                TrackedInfo consumablesTracked = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);
                try
                {
                    QueryConsumableModelNumber(consumablesTracked, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    queryMaintenanceKitsCheckForNeg2(consumablesTracked, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2", "kOID_PRTMARKERSUPPLIESLEVEL2",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");
                    ConsumablesPile.addElement(consumablesTracked);
                }
                catch (NoDataAddedException)
                {
                }

                // Set even when nothing was added, so an empty pile is a final result and is not
                // queried again.
                ConsumablesQueried = true;
            }
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
