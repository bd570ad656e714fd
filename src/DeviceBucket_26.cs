/*
 * Collects billing data over SNMP from one HP-template device type: page counts, four toner
 * cartridges, seven drum and maintenance supplies, and EIO information. The constructor builds
 * three paper-size tables from one shared attribute-name list and registers the toner trap-table
 * OIDs. Each Do…Queries override then fills its own Pile once, guarded by a Queried flag that is
 * set only after the whole method finishes. Toner and consumable reads run one supply at a time
 * inside try blocks, so a NoDataAddedException for one supply skips just that supply and the rest
 * of the query continues.
 */
using System.Collections;
using System.Collections.Generic;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling {
    public class DeviceBucket_26 : HpTemplate {
        /// <summary>
        /// Built once in the constructor and read on every page-count query; the combined, mono and
        /// color tables come from the same name list paired with different OID sets.
        /// </summary>
        private readonly string[][] comboPaperSizes;
        private readonly string[][] monoPaperSizes;
        private readonly string[][] colorPaperSizes;

        public DeviceBucket_26(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
            // This list is shared by all three BuildPaperSizeArray calls below, so adding,
            // removing or moving a name changes the combined, mono and color tables together.
            string[] paperSizeAttrName = new string[] 
            {
                // This rather extensive list is sorted in ascending OID order
                ApplianceDefs.kATTR_EXEC_1,
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_85X13_10,
                ApplianceDefs.kATTR_11X17_11,
                ApplianceDefs.kATTR_16K_17,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_8K_19,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_A3_27,
                ApplianceDefs.kATTR_JISB5_45,
                ApplianceDefs.kATTR_JISB4_46,
                ApplianceDefs.kATTR_ISOB5_65,
                ApplianceDefs.kATTR_JPOSTD_72,
                ApplianceDefs.kATTR_MONARCH_80,
                ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_INTDL_90,
                ApplianceDefs.kATTR_INTC5_91,
                ApplianceDefs.kATTR_INTB5_100,
                ApplianceDefs.kATTR_CUSTOM_101,
                ApplianceDefs.kATTR_LETTER_R_258,
                ApplianceDefs.kATTR_A4_R_282,
                ApplianceDefs.kATTR_UNKNOWN_32767
            };

            comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeAttrName,
                                                                 CombinedTotalPaperSizeOids,
                                                                 2);

            monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeAttrName,
                                                               MonoPaperSizeOids,
                                                               6);

            colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeAttrName,
                                                                 ColorPaperSizeOids,
                                                                 6);

            // Runs last in the constructor and appends the toner trap-table OIDs to the base-class
            // OidsListToQuery, so every instance registers them when it is created.
            PopulateListWithSnmpTableGetOids();
        }

        protected override internal void DoPageCountQueries()
        {
            // PageCountsQueried makes repeat calls return without contacting the device. It is set
            // only at the end, so if any query below throws, the flag stays false and the next
            // call rebuilds the Pile from scratch.
            if (PageCountsQueried == false) {
                PageCountsPile = new Pile();

                TrackedInfo monoPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(monoPageCounts, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");

                // The returned side count is used only to decide the combined duplex totals below,
                // where -1 is treated as no count.
                int monoDimplexSides = queryMonoDimplexPageCounts(monoPageCounts);

                PageCountsPile.addElement(monoPageCounts);

                TrackedInfo colorPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(colorPageCounts, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");

                int colorDimplexSides = queryColorDimplexPageCounts(colorPageCounts);

                PageCountsPile.addElement(colorPageCounts);

                TrackedInfo combinedPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // Unlike the mono and color totals, the combined total uses the overload that
                // takes no explicit OID.
                queryDiskTotalPageCount(combinedPageCounts);

                // Combined duplex totals are written only when both mono and color produced a
                // count. For example, mono 120 with color 40 passes both values on, but mono 120
                // with color -1 leaves the combined entry without duplex data.
                if (-1 != monoDimplexSides && -1 != colorDimplexSides) {
                    addTotalDimplexPageCounts(combinedPageCounts, monoDimplexSides, colorDimplexSides);
                }

                PageCountsPile.addElement(combinedPageCounts);

                // Runs after all three totals are in the Pile, and receives the Pile itself
                // together with the three paper-size tables built in the constructor.
                querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);

                PageCountsQueried = true;
            }
        }

        protected override internal void DoTonerInfoQueries()
        {
            // Same once-only guard as the page counts: the flag is set at the end, so a throw that
            // escapes the handlers below leaves it unset.
            if (TonerInfosQueried == false) {
                TonerInfoPile = new Pile();

                // Black Cartridge
                TrackedInfo blackTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                // Set only once the level query returns without throwing. A NoDataAddedException
                // from any later call in this block still leaves it true, so a cartridge that has
                // a level but lacks date, model, serial or verification data is still reported.
                bool isBlackDataAdded = false;
                try {
                    queryToner_Ink_Levels(blackTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    isBlackDataAdded = true;
                    queryConsumStatManufactDate(blackTonerInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    // Supply index 1 is used both as the description OID suffix and for
                    // RetrieveCartridgeVerificationInfo. Cyan, magenta and yellow use 2, 3 and 4,
                    // matching the keys of the trap-table map below.
                    QueryConsumableModelNumber(blackTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    queryConsumStatCartSerialNum(blackTonerInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(blackTonerInfo, "1");
                } catch (NoDataAddedException) {
                }

                // Cyan
                TrackedInfo cyanTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                bool isCyanDataAdded = false;
                try {
                    queryToner_Ink_Levels(cyanTonerInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    isCyanDataAdded = true;
                    queryConsumStatManufactDate(cyanTonerInfo, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(cyanTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    queryConsumStatCartSerialNum(cyanTonerInfo, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(cyanTonerInfo, "2");
                } catch (NoDataAddedException) {
                }

                // Magenta
                TrackedInfo magentaTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                bool isMagentaDataAdded = false;
                try {
                    queryToner_Ink_Levels(magentaTonerInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    isMagentaDataAdded = true;
                    queryConsumStatManufactDate(magentaTonerInfo, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(magentaTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    queryConsumStatCartSerialNum(magentaTonerInfo, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(magentaTonerInfo, "3");
                } catch (NoDataAddedException) {
                }

                // Yellow
                TrackedInfo yellowTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                bool isYellowDataAdded = false;
                try {
                    queryToner_Ink_Levels(yellowTonerInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    isYellowDataAdded = true;
                    queryConsumStatManufactDate(yellowTonerInfo, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(yellowTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    queryConsumStatCartSerialNum(yellowTonerInfo, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(yellowTonerInfo, "4");
                } catch (NoDataAddedException) {
                }

                // This runs even for cartridges whose level query failed, because each TrackedInfo
                // is created before its try block. Each cartridge is wrapped in its own
                // one-element synchronized list and keyed by its supply index.
                try {
                    // new traptable call
                    Hashtable tonersBySupplyIndex = Hashtable.Synchronized(new Hashtable());
                    ArrayList blackTonerList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cyanTonerList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList magentaTonerList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList yellowTonerList = ArrayList.Synchronized(new ArrayList(1));

                    blackTonerList.Add(blackTonerInfo);
                    cyanTonerList.Add(cyanTonerInfo);
                    magentaTonerList.Add(magentaTonerInfo);
                    yellowTonerList.Add(yellowTonerInfo);

                    tonersBySupplyIndex["1"] = blackTonerList;
                    tonersBySupplyIndex["2"] = cyanTonerList;
                    tonersBySupplyIndex["3"] = magentaTonerList;
                    tonersBySupplyIndex["4"] = yellowTonerList;

                    // The toner-low and toner-out alert codes are the two trap conditions passed
                    // in. A NoDataAddedException here is swallowed, and the per-cartridge
                    // decisions below still run.
                    queryTrapTable_Toner(tonersBySupplyIndex, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (NoDataAddedException) {
                }

                // A cartridge without level data is still reported if it carries a
                // control-panel-state element. The trap-table query ran earlier on these same
                // objects, so anything it recorded there counts; otherwise the cartridge is left
                // out of the Pile.
                if (isBlackDataAdded) {
                    TonerInfoPile.addElement(blackTonerInfo);
                } else {
                    object blackTonerInfoForPanelState = blackTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                    if (blackTonerInfoForPanelState != null) {
                        TonerInfoPile.addElement(blackTonerInfo);
                    }
                }
                if (isCyanDataAdded) {
                    TonerInfoPile.addElement(cyanTonerInfo);
                } else {
                    object cyanTonerInfoForPanelState = cyanTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                    if (cyanTonerInfoForPanelState != null) {
                        TonerInfoPile.addElement(cyanTonerInfo);
                    }
                }
                if (isMagentaDataAdded) {
                    TonerInfoPile.addElement(magentaTonerInfo);
                } else {
                    object magentaTonerInfoForPanelState = magentaTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                    if (magentaTonerInfoForPanelState != null) {
                        TonerInfoPile.addElement(magentaTonerInfo);
                    }
                }
                if (isYellowDataAdded) {
                    TonerInfoPile.addElement(yellowTonerInfo);
                } else {
                    object yellowTonerInfoForPanelState = yellowTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                    if (yellowTonerInfoForPanelState != null) {
                        TonerInfoPile.addElement(yellowTonerInfo);
                    }
                }

                // Set even if no cartridge was added, so an empty Pile is kept and the device is
                // not queried again on later calls.
                TonerInfosQueried = true;
            }
        }

        protected override internal void DoConsumableQueries()
        {
            // Same once-only guard; the flag is set at the end of the method.
            if (ConsumablesQueried == false) {
                ConsumablesPile = new Pile();

                // Each supply is created and queried inside its own try. A NoDataAddedException
                // from creation, the model-number query or the level query drops that supply
                // entirely; unlike the toner path, no partial entry is kept. Supplies use
                // marker-supplies rows 5 through 11, in the order black, cyan, magenta and yellow
                // drum, then transfer, cleaning and fuser.
                TrackedInfo blackDrumInfo;
                try {
                    blackDrumInfo = CreateConsumable(ApplianceDefs.kATTR_BLACK_DRUM);
                    QueryConsumableModelNumber(blackDrumInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    // Level and max capacity come from the same marker-supplies row as the
                    // description, so all three OIDs and their name strings must carry the same
                    // index suffix.
                    queryMaintenanceKitsCheckForNeg2(blackDrumInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
                        "kOID_PRTMARKERSUPPLIESLEVEL5",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    // Reached only if both queries returned without throwing.
                    ConsumablesPile.addElement(blackDrumInfo);
                } catch (NoDataAddedException) {
                }

                TrackedInfo cyanDrumInfo;
                try {
                    cyanDrumInfo = CreateConsumable(ApplianceDefs.kATTR_CYAN_DRUM);
                    QueryConsumableModelNumber(cyanDrumInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    queryMaintenanceKitsCheckForNeg2(cyanDrumInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
                        "kOID_PRTMARKERSUPPLIESLEVEL6",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    ConsumablesPile.addElement(cyanDrumInfo);
                } catch (NoDataAddedException) {
                }

                TrackedInfo magentaDrumInfo;
                try {
                    magentaDrumInfo = CreateConsumable(ApplianceDefs.kATTR_MAGENTA_DRUM);
                    QueryConsumableModelNumber(magentaDrumInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP7");
                    queryMaintenanceKitsCheckForNeg2(magentaDrumInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7",
                        "kOID_PRTMARKERSUPPLIESLEVEL7",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");
                    ConsumablesPile.addElement(magentaDrumInfo);
                } catch (NoDataAddedException) {
                }

                TrackedInfo yellowDrumInfo;
                try {
                    yellowDrumInfo = CreateConsumable(ApplianceDefs.kATTR_YELLOW_DRUM);
                    QueryConsumableModelNumber(yellowDrumInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP8");
                    queryMaintenanceKitsCheckForNeg2(yellowDrumInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8",
                        "kOID_PRTMARKERSUPPLIESLEVEL8",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY8");
                    ConsumablesPile.addElement(yellowDrumInfo);
                } catch (NoDataAddedException) {
                }

                TrackedInfo transferKitInfo;
                try {
                    transferKitInfo = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
                    QueryConsumableModelNumber(transferKitInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP9");
                    queryMaintenanceKitsCheckForNeg2(transferKitInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9",
                        "kOID_PRTMARKERSUPPLIESLEVEL9",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY9");
                    ConsumablesPile.addElement(transferKitInfo);
                } catch (NoDataAddedException) {
                }

                TrackedInfo cleaningInfo;
                try {
                    cleaningInfo = CreateConsumable(ApplianceDefs.kATTR_CLEANING);
                    QueryConsumableModelNumber(cleaningInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP10");
                    queryMaintenanceKitsCheckForNeg2(cleaningInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10",
                        "kOID_PRTMARKERSUPPLIESLEVEL10",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY10");
                    ConsumablesPile.addElement(cleaningInfo);
                } catch (NoDataAddedException) {
                }

                TrackedInfo fuserInfo;
                try {
                    fuserInfo = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                    QueryConsumableModelNumber(fuserInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP11");
                    queryMaintenanceKitsCheckForNeg2(fuserInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11",
                        "kOID_PRTMARKERSUPPLIESLEVEL11",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY11");
                    ConsumablesPile.addElement(fuserInfo);
                } catch (NoDataAddedException) {
                }

                // Set even when every supply was skipped, so an empty ConsumablesPile is cached
                // and not retried.
                ConsumablesQueried = true;
            }
        }

        protected override internal void DoEioInfoQueries()
        {
            // queryEioInfo fills the fresh Pile directly, and the flag is set only after it
            // returns.
            if (EioInfoQueried == false) {
                EioInfoPile = new Pile();
                queryEioInfo(EioInfoPile);

                EioInfoQueried = true;
            }
        }

        private void PopulateListWithSnmpTableGetOids() {
            // Adds the trap-table toner OID set as one range to the shared base-class list.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
