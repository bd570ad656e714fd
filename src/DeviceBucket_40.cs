/*
 * Collects billing and supply data from a four-colour device by overriding the base class's query
 * hooks for page counts, toner, consumables and EIO info. Each Do*Queries method runs its body
 * only while its flag is false: it builds a new Pile, fills it with TrackedInfo records through
 * the inherited query helpers, then sets the flag so later calls keep the existing pile. The
 * constructor builds three paper-size tables (combined, mono, colour) from one list of size
 * attributes and adds the toner trap-table OIDs to OidsListToQuery before any query runs. Toner
 * and consumable reads are wrapped item by item, so a NoDataAddedException from one item does not
 * stop the others from being queried.
 */
using System.Collections;
using System.Collections.Generic;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using EapNetworkLib;

namespace MPSBilling
{
    /// <summary>
    /// Implementation of EIDeviceTemplate, EIUsageMaintenance and EICMConvienceMethods
    /// classes that target a IXVEVO device
    /// </summary>
    public class DeviceBucket_40 : HpTemplate
    {
        /// <summary>
        /// Paper-size tables produced by BuildPaperSizeArray. They are filled once in the
        /// constructor and only read afterwards, when DoPageCountQueries passes all three together
        /// to querySumMonoColorPaperSizeCounts.
        /// </summary>
        private readonly string[][] comboPaperSizes;
        private readonly string[][] monoPaperSizes;
        private readonly string[][] colorPaperSizes;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="credentials">Credentials information</param>               
        /// <param name="deviceAddress">DeviceAddress information</param>
        public DeviceBucket_40(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            :
            base(credentials, deviceAddress)
        {
            // One list of size attributes feeds all three tables, so adding or removing a size
            // here changes the combined, mono and colour tables at once.
            var combinedSupportedPaperSizes = new[] { ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_85X13_10, ApplianceDefs.kATTR_11X17_11, ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_JEXEC_18, ApplianceDefs.kATTR_8K_19, ApplianceDefs.kATTR_A5_25, ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_A3_27, ApplianceDefs.kATTR_ISORA3_39, ApplianceDefs.kATTR_JISB5_45, ApplianceDefs.kATTR_JISB4_46, ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_MONARCH_80, ApplianceDefs.kATTR_COM10_81, ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTB5_100, ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_TABLOID_EXTRA_120, ApplianceDefs.kATTR_LETTER_R_258, ApplianceDefs.kATTR_A4_R_282, ApplianceDefs.kATTR_UNKNOWN_32767 };

            // The combined table pairs the sizes with CombinedTotalPaperSizeOids and passes 2 as
            // the last argument, while the mono and colour tables pass 6. The three tables are
            // therefore built differently and are not interchangeable.
            comboPaperSizes = BuildPaperSizeArray(combinedSupportedPaperSizes, CombinedTotalPaperSizeOids,
                2);
            monoPaperSizes = BuildPaperSizeArray(combinedSupportedPaperSizes, MonoPaperSizeOids,
                6);
            colorPaperSizes = BuildPaperSizeArray(combinedSupportedPaperSizes, ColorPaperSizeOids,
                6);

            // The trap-table OIDs are added during construction, so they are already in
            // OidsListToQuery before any Do*Queries method is called.
            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// Fills the page-count pile in a fixed order: the mono, colour and combined print totals
        /// come first, then the paper-size sums, then the copy, scan, digital-send and fax counts.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Repeated calls return without querying again, and the pile is replaced only on the
            // first successful pass.
            if (!PageCountsQueried)
            {
                // A new Pile is created each time the body runs, so records from an earlier pass
                // that did not finish are dropped.
                PageCountsPile = new Pile();


                //////////////////////////////////////////////////////////////////
                // create a totals pagecount for MONO printing
                TrackedInfo monoTotal;
                // The mono total record is keyed by print, monochrome and total. The disk billing
                // count and the dimplex counts are both queried against this same record.
                monoTotal = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_MONOCHROME,
                    ApplianceDefs.kATTR_TOTAL);

                // disk billing pagecount
                queryDiskTotalPageCount(
                    monoTotal,
                    SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");

                // The returned count is kept so it can feed the combined total. The check before
                // addTotalDimplexPageCounts treats -1 as "no count".
                int monoDimplexPagecount = queryMonoDimplexPageCounts(monoTotal);

                // add monoTotal to the pile!
                PageCountsPile.addElement(monoTotal);


                //////////////////////////////////////////////////////////////////
                // create a totals pagecount for COLOR printing
                TrackedInfo colorTotal;
                colorTotal = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL);

                // disk billing pagecount
                queryDiskTotalPageCount(
                    colorTotal,
                    SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");

                // Same as the mono case: the colour dimplex count is kept for the combined total,
                // and -1 means no reading.
                int colorDimplexPagecount = queryColorDimplexPageCounts(colorTotal);

                // add colorTotal to the pile!
                PageCountsPile.addElement(colorTotal);


                //////////////////////////////////////////////////////////////////
                // create a totals pagecount for ALL printing
                TrackedInfo combinedTotal;
                combinedTotal = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                // disk billing pagecount
                queryDiskTotalPageCount(combinedTotal);

                // Combined dimplex counts are added only when both readings are present. For
                // example, mono 1200 with colour 300 goes ahead, but mono 1200 with colour -1
                // skips the step, and combinedTotal then carries only its disk billing count.
                if (-1 != monoDimplexPagecount && -1 != colorDimplexPagecount)
                {
                    // The mono and colour counts are passed separately, so
                    // addTotalDimplexPageCounts decides how to combine them into combinedTotal.
                    addTotalDimplexPageCounts(combinedTotal, monoDimplexPagecount, colorDimplexPagecount);
                }

                // add combinedTotal to the pile
                PageCountsPile.addElement(combinedTotal);


                // grab mono,color,and combo combined duplex,nup&simplex pagecounts into
                // appropriate Monochrome,Color,and Combined(MonoAndColor) buckets.
                querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);


                // add Mopy, Scan, Total, CopyPrintedAndImpressions, CopyPrintJobCount,
                // CopyPrintJobImpressions, CopyJobScanCount, CopyJobScanImpressions,
                // DigitalCopyCount, DigitalCopyImpressions, In Fax Counts

                queryMopyScanCounts(PageCountsPile);

                // Each of these remaining queries receives the pile and adds its own records to
                // it. Because they run after the three totals were added, the totals stay at the
                // front of the pile.
                queryTotalCopyPrintedCount(PageCountsPile);

                // Runs after the copy-printed count and before the digital-send count. Each call
                // only appends to the shared pile.
                queryCopyJobScanCount(PageCountsPile);

                queryDigitalSendCount(PageCountsPile);

                // This is the last query before the flag is set. Any exception not caught here
                // propagates out of the method.
                queryInFaxCounts(PageCountsPile);

                // The flag is set only after every query above returns. If one throws, the flag
                // stays false and the next call rebuilds the whole pile from a new Pile.
                PageCountsQueried = true;
            }
        }


        /// <summary>
        /// Creates a record for each of black, cyan, magenta and yellow toner, using supply indexes
        /// 1 to 4. Each colour is queried in its own try block, then one trap-table query checks
        /// low and out alerts for all four, and finally each record is added to the pile if it was
        /// read or flagged.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // The guard makes the toner queries run once; later calls keep the existing
            // TonerInfoPile.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                
                // All four records are created before any query, so the trap-table query below can
                // still mark a toner whose level read failed.
                TrackedInfo blackToner = this.CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanToner = this.CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaToner = this.CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowToner = this.CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // The flag is set right after the level query returns. If that query throws, the
                // flag stays false and the rest of the block is skipped. If a later call in the
                // block throws, the toner still counts as read.
                bool blackLevelRead = false;
                try
                {
                    // The level is read from a current-level OID and a maximum-level OID. This is
                    // the step that decides whether blackLevelRead becomes true.
                    queryToner_Ink_Levels(
                        blackToner,
                        SnmpDefs.kOID_BLACK_TONER_LEVEL,
                        SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    blackLevelRead = true;

                    this.queryConsumStatManufactDate(
                        blackToner,
                        SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_BLACK_CART_MANUFACTURE_DATE");

                    // The model number comes from the supplies-description OID with "1" appended.
                    // The same index is passed to RetrieveCartridgeVerificationInfo and used as
                    // black's key in the trap table.
                    this.QueryConsumableModelNumber(
                        blackToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP1");

                    this.queryConsumStatCartSerialNum(
                        blackToner,
                        SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_BLACK_CART_SERIAL_NUMBER");
                    // This is the last step for black. If an earlier call in the block throws
                    // NoDataAddedException, it does not run.
                    RetrieveCartridgeVerificationInfo(blackToner, "1");

                }
                catch (NoDataAddedException) { }

                // Cyan follows the black pattern with supply index "2" throughout.
                bool cyanLevelRead = false;
                try
                {
                    queryToner_Ink_Levels(
                        cyanToner,
                        SnmpDefs.kOID_CYAN_TONER_LEVEL,
                        SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    // Set only once the cyan level query has returned, as with black.
                    cyanLevelRead = true;

                    this.queryConsumStatManufactDate(
                        cyanToner,
                        SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_CYAN_CART_MANUFACTURE_DATE");

                    this.QueryConsumableModelNumber(
                        cyanToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP2");

                    this.queryConsumStatCartSerialNum(
                        cyanToner,
                        SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_CYAN_CART_SERIAL_NUMBER");
                    // Uses index "2", matching cyan's description OID and its trap-table key.
                    RetrieveCartridgeVerificationInfo(cyanToner, "2");

                }
                catch (NoDataAddedException) { }

                // Magenta follows the same pattern with supply index "3".
                bool magentaLevelRead = false;
                try
                {
                    queryToner_Ink_Levels(
                        magentaToner,
                        SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                        SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    // Set only once the magenta level query has returned.
                    magentaLevelRead = true;

                    this.queryConsumStatManufactDate(
                        magentaToner,
                        SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_MAGENTA_CART_MANUFACTURE_DATE");

                    this.QueryConsumableModelNumber(
                        magentaToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP3");

                    this.queryConsumStatCartSerialNum(
                        magentaToner,
                        SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    // Uses index "3", matching magenta's description OID and its trap-table key.
                    RetrieveCartridgeVerificationInfo(magentaToner, "3");

                }
                catch (NoDataAddedException) { }

                // Yellow follows the same pattern with supply index "4".
                bool yellowLevelRead = false;
                try
                {
                    queryToner_Ink_Levels(
                        yellowToner,
                        SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                        SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    // Set only once the yellow level query has returned.
                    yellowLevelRead = true;

                    this.queryConsumStatManufactDate(
                        yellowToner,
                        SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_YELLOW_CART_MANUFACTURE_DATE");

                    this.QueryConsumableModelNumber(
                        yellowToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP4");

                    this.queryConsumStatCartSerialNum(
                        yellowToner,
                        SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_YELLOW_CART_SERIAL_NUMBER");
                    // Uses index "4", matching yellow's description OID and its trap-table key.
                    RetrieveCartridgeVerificationInfo(yellowToner, "4");

                }
                catch (NoDataAddedException) { }




                // do toner trap queries for low use and out use
                try
                {
                    // Maps supply-index strings to single-element lists holding the matching toner
                    // record. The keys must match the indexes appended to the description OIDs
                    // above: "1" black, "2" cyan, "3" magenta, "4" yellow.
                    Hashtable tonersBySupplyIndex = Hashtable.Synchronized(new Hashtable());
                    ArrayList blackArray = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cyanArray = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList magentaArray = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList yellowArray = ArrayList.Synchronized(new ArrayList(1));

                    // Each list holds one record, which matches the capacity of 1 given to each
                    // ArrayList.
                    blackArray.Add(blackToner);
                    cyanArray.Add(cyanToner);
                    magentaArray.Add(magentaToner);
                    yellowArray.Add(yellowToner);

                    tonersBySupplyIndex["1"] = blackArray;
                    tonersBySupplyIndex["2"] = cyanArray;
                    tonersBySupplyIndex["3"] = magentaArray;
                    tonersBySupplyIndex["4"] = yellowArray;

                    // Low and out alerts are checked in one call covering all four toners. A
                    // NoDataAddedException here is caught, so the pile is still filled below.
                    this.queryTrapTable_Toner(
                        tonersBySupplyIndex,
                        SnmpDefs.kALERT_TONER_LOW_12,
                        SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (NoDataAddedException) { }


                // A toner is added if its level was read, or otherwise if the trap query set its
                // control-panel state element. A toner with neither is left out. For example, if
                // the black level query throws but a low-toner alert sets the state element, black
                // is still added.
                if (blackLevelRead)
                {
                    TonerInfoPile.addElement(blackToner);
                }
                else if (blackToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(blackToner);
                }

                // Cyan uses the same rule: level read, or control-panel state set by the trap
                // query.
                if (cyanLevelRead)
                {
                    TonerInfoPile.addElement(cyanToner);
                }
                else if (cyanToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(cyanToner);
                }

                // Magenta uses the same rule: level read, or control-panel state set by the trap
                // query.
                if (magentaLevelRead)
                {
                    TonerInfoPile.addElement(magentaToner);
                }
                else if (magentaToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(magentaToner);
                }

                // Yellow uses the same rule: level read, or control-panel state set by the trap
                // query.
                if (yellowLevelRead)
                {
                    TonerInfoPile.addElement(yellowToner);
                }
                else if (yellowToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(yellowToner);
                }


                // Set only after all four add decisions are made. Toners dropped by the rule above
                // are not queried again on later calls.
                TonerInfosQueried = true;
            }
        }



        /// <summary>
        /// Queries seven consumables in fixed order: the black, cyan, magenta and yellow drums,
        /// then the transfer kit, cleaning kit and fuser. They use supply indexes 5 to 11, which
        /// follow the four toners at 1 to 4. Each item is created and queried inside its own try
        /// block, so one failure does not affect the others.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                // This variable is shared across the blocks. Each block assigns a new record
                // before using it, so a failed item never leaks into the next one.
                TrackedInfo trackedInfo;

                try
                {
                    // do black drum query
                    trackedInfo = CreateConsumable(ApplianceDefs.kATTR_BLACK_DRUM);

                    // Index "5" is appended to the description OID. The same index is appended to
                    // the level and max-capacity OIDs below.
                    this.QueryConsumableModelNumber(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP5");

                    // Reads the level and maximum capacity for index 5. The string arguments are
                    // the matching OID names with the index added.
                    queryMaintenanceKitsCheckForNeg2(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
                        "kOID_PRTMARKERSUPPLIESLEVEL5",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");

                    // Reached only if both queries return. If either throws NoDataAddedException,
                    // the drum record is discarded and not added to the pile.
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (NoDataAddedException) { }


                try
                {
                    // do cyan drum query
                    trackedInfo = CreateConsumable(ApplianceDefs.kATTR_CYAN_DRUM);

                    this.QueryConsumableModelNumber(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP6");

                    queryMaintenanceKitsCheckForNeg2(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
                        "kOID_PRTMARKERSUPPLIESLEVEL6",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");

                    // The cyan drum at index "6" is added under the same both-queries-succeed
                    // rule.
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (NoDataAddedException) { }


                try
                {
                    // do magenta drum query
                    trackedInfo = CreateConsumable(ApplianceDefs.kATTR_MAGENTA_DRUM);

                    this.QueryConsumableModelNumber(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP7");

                    queryMaintenanceKitsCheckForNeg2(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7",
                        "kOID_PRTMARKERSUPPLIESLEVEL7",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");

                    // The magenta drum at index "7" is added under the same rule.
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (NoDataAddedException) { }


                try
                {
                    // do yellow drum query
                    trackedInfo = CreateConsumable(ApplianceDefs.kATTR_YELLOW_DRUM);

                    this.QueryConsumableModelNumber(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP8");

                    queryMaintenanceKitsCheckForNeg2(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8",
                        "kOID_PRTMARKERSUPPLIESLEVEL8",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY8");

                    // The yellow drum at index "8" is added under the same rule.
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (NoDataAddedException) { }


                try
                {
                    // do transfer kit query
                    trackedInfo = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);

                    this.QueryConsumableModelNumber(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP9");

                    queryMaintenanceKitsCheckForNeg2(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9",
                        "kOID_PRTMARKERSUPPLIESLEVEL9",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY9");

                    // The transfer kit at index "9" is added under the same rule.
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (NoDataAddedException) { }


                try
                {
                    // do cleaning kit query
                    trackedInfo = CreateConsumable(ApplianceDefs.kATTR_CLEANING);

                    // The cleaning kit uses index "10". Because the index is appended as a string,
                    // the labels become names such as "kOID_PRTMARKERSUPPLIESDESCRIP10".
                    this.QueryConsumableModelNumber(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP10");

                    queryMaintenanceKitsCheckForNeg2(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10",
                        "kOID_PRTMARKERSUPPLIESLEVEL10",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY10");

                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (NoDataAddedException) { }


                try
                {
                    // do fuser query
                    trackedInfo = CreateConsumable(ApplianceDefs.kATTR_FUSER);

                    this.QueryConsumableModelNumber(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP11");

                    queryMaintenanceKitsCheckForNeg2(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11",
                        "kOID_PRTMARKERSUPPLIESLEVEL11",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY11");

                    // The fuser at index "11" is the last consumable, and it is added under the
                    // same rule.
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (NoDataAddedException) { }


                // The flag is set even if every item failed, so an empty consumables pile is kept
                // and not queried again.
                ConsumablesQueried = true;


            }
        }

        /// <summary>
        /// This method will query all possible data for EioInfos.
        /// Once completed, the EioInfoQueried flag will be set to true.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            // The EIO query runs once per instance while EioInfoQueried is false.
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();

                //////////////////////
                //////////////////////
                // find eio info
                this.queryEioInfo(EioInfoPile);

                // Set after queryEioInfo returns. If it throws, the flag stays false and the next
                // call starts again with a new pile.
                EioInfoQueried = true;
            }
        }

        #region Convienice Methods

        /// <summary>
        /// Called from the constructor. It adds the trap-table toner OIDs that the toner queries
        /// depend on to OidsListToQuery.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            // Snmptable entries.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }

        #endregion



    }
}
