/*
 * Collects page counts, toner, consumable and EIO data over SNMP for one HP-based device by
 * overriding the HpTemplate query steps. Each Do...Queries method runs at most once per instance
 * behind its queried flag and fills a fresh Pile with TrackedInfo elements built by base-class
 * helpers. The constructor builds three paper-size tables that only the page-count step reads
 * later, and it registers trap-table OIDs in OidsListToQuery. Toner data is gathered per color in
 * four independent blocks. Alert, authentication and pile-insertion steps then run over all four
 * colors together.
 */
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;


namespace MPSBilling
{
    public class DeviceBucket_34 : HpTemplate
    {
        /// <summary>
        /// Three tables built once in the constructor from one shared name list against the
        /// combined, mono and color OID sets; they are read only by
        /// querySumMonoColorPaperSizeCounts.
        /// </summary>
        private readonly string[][] comboPaperSizes;
        private readonly string[][] monoPaperSizes;
        private readonly string[][] colorPaperSizes;

        public DeviceBucket_34(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // The same name list feeds all three tables, so adding or removing a size here changes
            // the combined, mono and color tables together.
            string[] paperSizeNames = { ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_85X13_10, ApplianceDefs.kATTR_11X17_11, ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_JEXEC_18,
                                                ApplianceDefs.kATTR_8K_19, ApplianceDefs.kATTR_A6_24, ApplianceDefs.kATTR_A5_25, ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_A3_27, ApplianceDefs.kATTR_ISORA3_39, ApplianceDefs.kATTR_JISB6_44, ApplianceDefs.kATTR_JISB5_45,
                                                ApplianceDefs.kATTR_JISB4_46, ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_MONARCH_80, ApplianceDefs.kATTR_COM10_81, ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTB5_100,
                                                ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_TABLOID_EXTRA_120, ApplianceDefs.kATTR_LETTER_R_258, ApplianceDefs.kATTR_A4_R_282, ApplianceDefs.kATTR_UNKNOWN_32767 };

            // The third argument differs between the combined table and the per-mode tables; keep
            // each value tied to its OID set when editing these calls.
            comboPaperSizes = BuildPaperSizeArray(paperSizeNames, CombinedTotalPaperSizeOids, 2);
            monoPaperSizes = BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);
            colorPaperSizes = BuildPaperSizeArray(paperSizeNames, ColorPaperSizeOids, 6);

            // Runs after the tables are assigned and appends the toner trap-table OIDs to
            // OidsListToQuery while the object is still being constructed.
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// Builds three page-count elements in a fixed order (mono, color, then all) and then adds
        /// paper-size counts to the same pile; the mono and color dimplex counts are carried
        /// forward into the all-mode element.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // PageCountsQueried is set only at the end, so an exception that escapes midway leaves
            // it false and the next call rebuilds the pile from scratch.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo pileElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);

                queryDiskTotalPageCount(pileElement, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");

                // The returned count is kept so it can be summed into the all-mode element below;
                // the check further down treats -1 as a count that was not obtained.
                int monoDimplexPagesCount = queryMonoDimplexPageCounts(pileElement);

                PageCountsPile.addElement(pileElement);

                pileElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);

                queryDiskTotalPageCount(pileElement, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");

                int colorDimplexPagesCount = queryColorDimplexPageCounts(pileElement);

                PageCountsPile.addElement(pileElement);                

                pileElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                queryDiskTotalPageCount(pileElement);

                // Totals are added only when both counts came back. For example, mono 120 and
                // color -1 leaves the all-mode element without a dimplex total rather than with a
                // partial one.
                if ((-1 != monoDimplexPagesCount) && (-1 != colorDimplexPagesCount))
                {
                    addTotalDimplexPageCounts(pileElement, monoDimplexPagesCount, colorDimplexPagesCount);
                }

                PageCountsPile.addElement(pileElement);

                // Runs only after all three elements are in the pile, because it receives the pile
                // itself together with the three tables from the constructor.
                querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Each color is tried in its own block, so a missing cartridge does not stop the others. A
        /// toner is published only if its level query succeeded.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                // Blocks the calling thread for 15 seconds before any toner request is made, on
                // the first toner query of every instance.
                Thread.Sleep(15 * 1000);

                TonerInfoPile = new Pile();

                TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanToner = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaToner = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowToner = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                bool blackSuccess = false;

                try
                {
                    queryToner_Ink_Levels(blackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    // Set right after the level query, so the flag records level success only; a
                    // NoDataAddedException from a later call skips the rest of this block but the
                    // toner is still published.
                    blackSuccess = true;
                    queryConsumStatManufactDate(blackToner, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(blackToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    queryConsumStatCartSerialNum(blackToner, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    // Black uses index 1 throughout this method: in the description OID suffix,
                    // here, as the trap-table key and in the consumable-state OID. The other
                    // colors follow 2 cyan, 3 magenta and 4 yellow.
                    RetrieveCartridgeVerificationInfo(blackToner, "1");
                }
                catch (NoDataAddedException) { }

                bool cyanSuccess = false;

                try
                {
                    queryToner_Ink_Levels(cyanToner, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    cyanSuccess = true;
                    queryConsumStatManufactDate(cyanToner, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(cyanToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    queryConsumStatCartSerialNum(cyanToner, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(cyanToner, "2");
                }
                catch (NoDataAddedException) { }

                bool magentaSuccess = false;

                try
                {
                    queryToner_Ink_Levels(magentaToner, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    magentaSuccess = true;
                    queryConsumStatManufactDate(magentaToner, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(magentaToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    queryConsumStatCartSerialNum(magentaToner, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(magentaToner, "3");
                }
                catch (NoDataAddedException) { }

                bool yellowSuccess = false;

                try
                {
                    queryToner_Ink_Levels(yellowToner, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    yellowSuccess = true;
                    queryConsumStatManufactDate(yellowToner, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(yellowToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    queryConsumStatCartSerialNum(yellowToner, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(yellowToner, "4");
                }
                catch (NoDataAddedException) { }

                try
                {
                    // Maps each supply index to a one-element synchronized list holding that
                    // color's TrackedInfo, so queryTrapTable_Toner can attach low and out alerts
                    // to the matching toner. All four toners are listed even if their level query
                    // failed; only the insertion below filters on success.
                    Hashtable tonersBySupplyIndex = Hashtable.Synchronized(new Hashtable());
                    ArrayList blackTonerList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cyanTonerList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList magentaTonerList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList yellowTonerList = ArrayList.Synchronized(new ArrayList(1));
                    blackTonerList.Add(blackToner);
                    cyanTonerList.Add(cyanToner);
                    magentaTonerList.Add(magentaToner);
                    yellowTonerList.Add(yellowToner);
                    tonersBySupplyIndex["1"] = blackTonerList;
                    tonersBySupplyIndex["2"] = cyanTonerList;
                    tonersBySupplyIndex["3"] = magentaTonerList;
                    tonersBySupplyIndex["4"] = yellowTonerList;
                    queryTrapTable_Toner(tonersBySupplyIndex, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (NoDataAddedException) { }

                // [Start] Check for Authenticated Supplies - Data Collection only
                try
                {
                    // All four state reads happen before any authentication. An exception from any
                    // read, or from taking Length of its result, therefore skips authentication
                    // for every color, and this catch takes every exception type.
                    sbyte[] blackCartCurrentState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
                                                                      "kOID_CONSUMABLE_CURRENT_STATE1.0");

                    sbyte[] cyanCartCurrentState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
                                                                     "kOID_CONSUMABLE_CURRENT_STATE2.0");

                    sbyte[] magentaCartCurrentState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
                                                                        "kOID_CONSUMABLE_CURRENT_STATE3.0");

                    sbyte[] yellowCartCurrentState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
                                                                       "kOID_CONSUMABLE_CURRENT_STATE4.0");

                    // Results land on the toner objects only; the success flags were fixed
                    // earlier, so authentication never changes which toners are published.
                    authenticateCartridge(blackToner, blackCartCurrentState, blackCartCurrentState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);

                    authenticateCartridge(cyanToner, cyanCartCurrentState, cyanCartCurrentState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);

                    authenticateCartridge(magentaToner, magentaCartCurrentState, magentaCartCurrentState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);

                    authenticateCartridge(yellowToner, yellowCartCurrentState, yellowCartCurrentState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
                }
                catch (Exception) { }
                // [End] Check for Authenticated Supplies - Data Collection only
                
                if (blackSuccess)
                {
                    // Insertion comes after alert and authentication data are attached, always in
                    // the order black, cyan, magenta, yellow.
                    TonerInfoPile.addElement(blackToner);
                }

                if (cyanSuccess)
                {
                    TonerInfoPile.addElement(cyanToner);
                }

                if (magentaSuccess)
                {
                    TonerInfoPile.addElement(magentaToner);
                }

                if (yellowSuccess)
                {
                    TonerInfoPile.addElement(yellowToner);
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Transfer and fuser use supply indexes 5 and 6. Each is added only after both its model
        /// and level queries complete, so a NoDataAddedException from either call leaves that
        /// consumable out.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                TrackedInfo pileElement;

                try
                {
                    pileElement = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
                    QueryConsumableModelNumber(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    queryMaintenanceKitsCheckForNeg2(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    ConsumablesPile.addElement(pileElement);
                }
                catch (NoDataAddedException) { }

                try
                {
                    pileElement = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                    QueryConsumableModelNumber(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    queryMaintenanceKitsCheckForNeg2(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    ConsumablesPile.addElement(pileElement);
                }
                catch (NoDataAddedException) { }

                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Fills a new pile through the base helper; like the other steps it runs only once per
        /// instance.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// Called from the constructor; adds the trap-table toner OID entries from RetrieveOids to
        /// the shared query list.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
