/*
 * Collects billing data from one networked printer model over SNMP: mono, color and combined page
 * counts with per-paper-size sums, toner cartridge and staple status, seven further consumables,
 * and EIO information. Each Do*Queries override runs only while its base-class flag is false. It
 * fills a fresh Pile of TrackedInfo entries and sets the flag only after its steps return, so
 * repeat calls keep the earlier result. The constructor builds three paper-size tables once per
 * process and shares them across instances; the page-count query and the OID list builder both
 * read them. The static OID array and PopulateListWithSnmpGetOids list the same objects that the
 * query methods read one by one.
 */
using System;
using System.Collections;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// Declares no instance fields of its own, so every query result is kept in the piles and flags
    /// it sets on the base class.
    /// </summary>
    public class DeviceBucket_68 : HpTemplate
    {
        /// <summary>
        /// Built from CombinedTotalPaperSizeOids; like the two tables below it is static, so all
        /// instances share one copy, and it stays null until the first instance is constructed.
        /// </summary>
        private static string[][] _comboPaperSizes = null;
        private static string[][] _monoPaperSizes = null;
        private static string[][] _colorPaperSizes = null;

        /// <summary>
        /// Passes credentials and address to the base template, then makes sure the shared
        /// paper-size tables exist before any query method or PopulateListWithSnmpGetOids reads
        /// them.
        /// </summary>
        public DeviceBucket_68(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Runs on every construction, but only the first call that finds the tables null does
            // any work.
            createPaperSizeArray();
        }

        private void createPaperSizeArray()
        {
            // Locking on the type object serializes concurrent constructors, so two threads
            // creating instances at once cannot both see null and build the tables twice.
            lock (typeof(DeviceBucket_68))
            {
                // Only the mono table is tested because all three are assigned together inside
                // this lock; if a build throws before mono is assigned, the next constructor tries
                // the whole block again.
                if (_monoPaperSizes == null)
                {
                    // The same list of paper-size attribute names is passed to all three builds,
                    // each paired with a different OID set taken from the base class.
                    string[] allPaperSizes = new string[] { ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_85X13_10,
						ApplianceDefs.kATTR_11X17_11, ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_8K_19, ApplianceDefs.kATTR_A6_24, ApplianceDefs.kATTR_A5_25,
						ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_A3_27, ApplianceDefs.kATTR_8K_270X390_33, ApplianceDefs.kATTR_16K_195X270_34, ApplianceDefs.kATTR_8K_260X368_35,
						ApplianceDefs.kATTR_ISO_SRA3_38, ApplianceDefs.kATTR_ISORA3_39, ApplianceDefs.kATTR_JISB6_44, ApplianceDefs.kATTR_JISB5_45, ApplianceDefs.kATTR_JISB4_46,
						ApplianceDefs.kATTR_JPOSTS_71, ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_4X6_74, ApplianceDefs.kATTR_5X8_75, ApplianceDefs.kATTR_MONARCH_80,
						ApplianceDefs.kATTR_COM10_81, ApplianceDefs.kATTR_16K_184X260_89, ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTC6_92,
						ApplianceDefs.kATTR_INTB5_100, ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_ENV9_102, ApplianceDefs.kATTR_TABLOID_EXTRA_120, ApplianceDefs.kATTR_LETTER_R_258,
						ApplianceDefs.kATTR_A4_R_282, ApplianceDefs.kATTR_UNKNOWN_32767 };

                    // The combined table is built with 2 as the third argument, while the mono and
                    // color tables use 6; these values go to DeviceTemplate.BuildPaperSizeArray
                    // unchanged.
                    _comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(allPaperSizes, CombinedTotalPaperSizeOids, 2);
                    _monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(allPaperSizes, MonoPaperSizeOids, 6);
                    _colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(allPaperSizes, ColorPaperSizeOids, 6);
                }
            }
        }

        /// <summary>
        /// Fills PageCountsPile with three TrackedInfo entries in a fixed order (mono, color, then
        /// all) and then passes the pile to querySumMonoColorPaperSizeCounts. If any query throws,
        /// PageCountsQueried stays false, so the next call starts over with a new pile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Once the flag is set, later calls return at once and leave the pile from the first
            // complete run in place.
            if (!PageCountsQueried)
            {
                // A new pile is created on each full run, so entries from an earlier failed run
                // are not carried over.
                PageCountsPile = new Pile();
                TrackedInfo pageCounts;
                int monoDimplexValue;
                int colorDimplexValue;

                // pageCounts is reused for all three entries, so each one is created, filled and
                // added before the next is created.
                pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
                // The mono total comes from the mono total-charge OID; the string beside it is
                // that OID's name.
                queryDiskTotalPageCount(pageCounts, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
                // The returned value is kept for the combined entry; -1 is the value that the
                // check below treats as missing.
                monoDimplexValue = queryMonoDimplexPageCounts(pageCounts);
                PageCountsPile.addElement(pageCounts);  //mono page counts

                // Same steps as mono, using the color total-charge OID and the color dimplex
                // query.
                pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(pageCounts, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
                colorDimplexValue = queryColorDimplexPageCounts(pageCounts);
                PageCountsPile.addElement(pageCounts);  //color page counts

                pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // The combined total uses the overload without an OID, unlike the mono and color
                // calls above.
                queryDiskTotalPageCount(pageCounts);
                // Combined dimplex counts are added only when both values differ from -1; for
                // example, mono 120 with color -1 leaves the combined entry without them.
                if ((-1 != monoDimplexValue) && (-1 != colorDimplexValue))
                {
                    addTotalDimplexPageCounts(pageCounts, monoDimplexValue, colorDimplexValue);
                }
                PageCountsPile.addElement(pageCounts);  //total page counts

                // Runs after all three entries are in the pile and receives the pile itself along
                // with the three static tables the constructor built.
                querySumMonoColorPaperSizeCounts(PageCountsPile, _comboPaperSizes, _monoPaperSizes, _colorPaperSizes);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Builds TrackedInfo entries for black, cyan, magenta, yellow and staples, fills them
        /// through several independent query groups, and adds to TonerInfoPile only the entries
        /// that gathered something. Each color goes through the same steps: level first, then
        /// manufacture date, model number, serial number and verification info, keyed by supply
        /// index 1 to 4.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                TrackedInfo ti_black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo ti_cyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo ti_magenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo ti_yellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                // The staple entry is created with the cartridges but is filled only from the
                // state objects 12.0 to 14.0 further down.
                TrackedInfo ti_staple = CreateTonerInfo(ApplianceDefs.kATTR_STAPLE);

                // The flag is set right after the level query, so a later step that throws
                // NoDataAddedException still keeps the cartridge; if the level query itself
                // throws, the flag stays false. Only NoDataAddedException is caught, so any other
                // exception leaves the method with TonerInfosQueried still false.
                bool blackSuccess = false;
                try
                {
                    queryToner_Ink_Levels(ti_black, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    blackSuccess = true;
                    queryConsumStatManufactDate(ti_black,
                        SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_BLACK_CART_MANUFACTURE_DATE");
                    // Description suffix "1" matches the index given to
                    // RetrieveCartridgeVerificationInfo below and the status object "1.0"; cyan,
                    // magenta and yellow use 2, 3 and 4 the same way.
                    QueryConsumableModelNumber(ti_black,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    queryConsumStatCartSerialNum(ti_black,
                        SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_BLACK_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(ti_black, "1");
                }
                catch (NoDataAddedException)
                {
                }

                // Same steps as black with cyan OIDs and supply index 2; a failure here does not
                // stop the magenta and yellow groups.
                bool cyanSuccess = false;
                try
                {
                    queryToner_Ink_Levels(ti_cyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    cyanSuccess = true;
                    queryConsumStatManufactDate(ti_cyan,
                        SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_CYAN_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(ti_cyan,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    queryConsumStatCartSerialNum(ti_cyan,
                        SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_CYAN_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(ti_cyan, "2");
                }
                catch (NoDataAddedException)
                {
                }

                // Same steps with magenta OIDs and supply index 3.
                bool magentaSuccess = false;
                try
                {
                    queryToner_Ink_Levels(ti_magenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    magentaSuccess = true;
                    queryConsumStatManufactDate(ti_magenta,
                        SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(ti_magenta,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    queryConsumStatCartSerialNum(ti_magenta,
                        SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(ti_magenta, "3");
                }
                catch (NoDataAddedException)
                {
                }

                // Same steps with yellow OIDs and supply index 4.
                bool yellowSuccess = false;
                try
                {
                    queryToner_Ink_Levels(ti_yellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    yellowSuccess = true;
                    queryConsumStatManufactDate(ti_yellow,
                        SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(ti_yellow,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    queryConsumStatCartSerialNum(ti_yellow,
                        SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_YELLOW_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(ti_yellow, "4");
                }
                catch (NoDataAddedException)
                {
                }

                //Staple error states - Handling multiple queries 
                bool haveStapleLevel;
                bool haveStapleControlPanelState;
                bool haveStapleOutPriority;
                int stapleLevel = 0;
                int stapleControlPanelStateValue = 0;
                int stapleOutPriorityValue = 0;

                try
                {
                    Hashtable colorTrackedInfoLists = Hashtable.Synchronized(new Hashtable());
                    ArrayList blackList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cyanList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList magentaList = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList yellowList = ArrayList.Synchronized(new ArrayList(1));
                    blackList.Add(ti_black);
                    cyanList.Add(ti_cyan);
                    magentaList.Add(ti_magenta);
                    yellowList.Add(ti_yellow);
                    colorTrackedInfoLists["1"] = blackList;
                    colorTrackedInfoLists["2"] = cyanList;
                    colorTrackedInfoLists["3"] = magentaList;
                    colorTrackedInfoLists["4"] = yellowList;

                    try
                    {
                        // All four status reads come before any decoding and share one try, so if
                        // any read throws, none of the colors gets a status from this step.
                        sbyte[] blackStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                        sbyte[] cyanStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                        sbyte[] magentaStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                        sbyte[] yellowStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");
                        // Rows of this table pair by position with rows of preconfiguredInfo: row
                        // 0 (kONE with the configurable-low mask) and row 1 (kTWO with the low
                        // mask) both map to a LOW control-panel state, and row 2 (kTWO with the
                        // out mask) maps to OUT.
                        sbyte[][] preconfiguredMask = new sbyte[][] { new sbyte[] { (sbyte)SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK },
                                                                      new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK },
                                                                      new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }};
                        string[][] preconfiguredInfo = new string[][] {
                                                new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                                                new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                                                new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };

                        // Status is decoded only when authenticateCartridge accepts the bytes,
                        // given their length, kZERO, kTHREE and the valid-status mask; a rejected
                        // cartridge gets no control-panel state from this step.
                        if (authenticateCartridge(ti_black, blackStatus, blackStatus.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                        {
                            decodeByteResults_AddTextInfoElement(ti_black, blackStatus, preconfiguredMask, preconfiguredInfo);
                        }
                        // Checks run in color order, so if cyan's check or decode throws, black
                        // keeps what it already gained and magenta and yellow are skipped.
                        if (authenticateCartridge(ti_cyan, cyanStatus, cyanStatus.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                        {
                            decodeByteResults_AddTextInfoElement(ti_cyan, cyanStatus, preconfiguredMask, preconfiguredInfo);
                        }
                        if (authenticateCartridge(ti_magenta, magentaStatus, magentaStatus.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                        {
                            decodeByteResults_AddTextInfoElement(ti_magenta, magentaStatus, preconfiguredMask, preconfiguredInfo);
                        }
                        if (authenticateCartridge(ti_yellow, yellowStatus, yellowStatus.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                        {
                            decodeByteResults_AddTextInfoElement(ti_yellow, yellowStatus, preconfiguredMask, preconfiguredInfo);
                        }
                    }
                    catch (Exception) { }
                }
                catch (Exception) { }

                // Each staple flag is set only by its own successful read below, so each staple
                // object is handled apart from the others and from the color status.
                haveStapleLevel = false;
                haveStapleControlPanelState = false;
                haveStapleOutPriority = false;

                try
                {
                    // Objects 12.0, 13.0 and 14.0 are each read and converted to an int in a
                    // separate try, so one failed read leaves the others usable.
                    sbyte[] stapleStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "12.0", "kOID_CONSUMABLE_CURRENT_STATE12.0");
                    stapleLevel = convertBytesToInt(stapleStatus);
                    haveStapleLevel = true;
                }
                catch (Exception) { }

                try
                {
                    sbyte[] stapleStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "13.0", "kOID_CONSUMABLE_CURRENT_STATE13.0");
                    stapleControlPanelStateValue = convertBytesToInt(stapleStatus);
                    haveStapleControlPanelState = true;
                }
                catch (Exception) { }

                try
                {
                    sbyte[] stapleStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "14.0", "kOID_CONSUMABLE_CURRENT_STATE14.0");
                    stapleOutPriorityValue = convertBytesToInt(stapleStatus);
                    haveStapleOutPriority = true;
                }
                catch (Exception) { }

                // A color cartridge is reported if its level query succeeded or status decoding
                // gave it a control-panel state; for example, a cartridge whose level query threw
                // but whose status decoded to LOW is still added.
                if (blackSuccess || (null != ti_black.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT)))
                {
                    TonerInfoPile.addElement(ti_black);
                }
                if (cyanSuccess || (null != ti_cyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT)))
                {
                    TonerInfoPile.addElement(ti_cyan);
                }
                if (magentaSuccess || (null != ti_magenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT)))
                {
                    TonerInfoPile.addElement(ti_magenta);
                }
                if (yellowSuccess || (null != ti_yellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT)))
                {
                    TonerInfoPile.addElement(ti_yellow);
                }
                // The value from object 12.0 fills the primary level and state elements.
                if (haveStapleLevel)
                {
                    string stapleLevelResult;
                    string stapleControlPanelStateResult;
                    // Bit 11 is tested before bit 12, so a value with both masks set gives LOW,
                    // not EMPTY; bit 12 alone gives EMPTY, and neither gives OK.
                    if ((stapleLevel & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
                    {
                        stapleLevelResult = SnmpDefs.kALERT_LOW;
                        stapleControlPanelStateResult = SnmpDefs.kALERT_LOW;
                    }
                    else if ((stapleLevel & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
                    {
                        stapleLevelResult = SnmpDefs.kALERT_EMPTY;
                        stapleControlPanelStateResult = SnmpDefs.kALERT_EMPTY;
                    }
                    else
                    {
                        stapleLevelResult = SnmpDefs.kALERT_OK;
                        // OK records only the level element; the null state means no control-panel
                        // state element is added.
                        stapleControlPanelStateResult = null;
                    }
                    // The level element is written in every case, so a successful read always
                    // leaves at least one element on the staple entry.
                    AddTextInfo(ti_staple, ApplianceDefs.kTONERLEVEL_ELEMENT, stapleLevelResult);
                    if (stapleControlPanelStateResult != null)
                    {
                        AddTextInfo(ti_staple, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, stapleControlPanelStateResult);
                    }
                }
                // Object 13.0 is decoded by the same rule but into the secondary elements,
                // whatever its variable name suggests.
                if (haveStapleControlPanelState)
                {
                    string stapleLevelResult;
                    string stapleControlPanelStateResult;
                    if ((stapleControlPanelStateValue & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
                    {
                        stapleLevelResult = SnmpDefs.kALERT_LOW;
                        stapleControlPanelStateResult = SnmpDefs.kALERT_LOW;
                    }
                    else if ((stapleControlPanelStateValue & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
                    {
                        stapleLevelResult = SnmpDefs.kALERT_EMPTY;
                        stapleControlPanelStateResult = SnmpDefs.kALERT_EMPTY;
                    }
                    else
                    {
                        stapleLevelResult = SnmpDefs.kALERT_OK;
                        stapleControlPanelStateResult = null;
                    }
                    // Secondary level, filled from object 13.0 only.
                    AddTextInfo(ti_staple, ApplianceDefs.kTONERLEVELSECONDARY_ELEMENT, stapleLevelResult);
                    if (stapleControlPanelStateResult != null)
                    {
                        AddTextInfo(ti_staple, ApplianceDefs.kTONERCONTROLPANELSTATESECONDARY_ELEMENT, stapleControlPanelStateResult);
                    }
                }
                // Object 14.0 goes to the tertiary elements by the same rule.
                if (haveStapleOutPriority)
                {
                    string stapleLevelResult;
                    string stapleControlPanelStateResult;
                    if ((stapleOutPriorityValue & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
                    {
                        stapleLevelResult = SnmpDefs.kALERT_LOW;
                        stapleControlPanelStateResult = SnmpDefs.kALERT_LOW;
                    }
                    else if ((stapleOutPriorityValue & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
                    {
                        stapleLevelResult = SnmpDefs.kALERT_EMPTY;
                        stapleControlPanelStateResult = SnmpDefs.kALERT_EMPTY;
                    }
                    else
                    {
                        stapleLevelResult = SnmpDefs.kALERT_OK;
                        stapleControlPanelStateResult = null;
                    }
                    // Tertiary level, filled from object 14.0 only.
                    AddTextInfo(ti_staple, ApplianceDefs.kTONERLEVELTERTIARY_ELEMENT, stapleLevelResult);
                    if (stapleControlPanelStateResult != null)
                    {
                        AddTextInfo(ti_staple, ApplianceDefs.kTONERCONTROLPANELSTATETERTIARY_ELEMENT, stapleControlPanelStateResult);
                    }
                }

                // The staple entry is added when at least one of the three reads succeeded,
                // whatever states it decoded to.
                if (haveStapleLevel || haveStapleControlPanelState || haveStapleOutPriority)
                {
                    TonerInfoPile.addElement(ti_staple);
                }

                // Reached whenever no exception other than NoDataAddedException escaped a color
                // group, since every other step catches all exceptions.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Reports seven consumables at supply indices 5 to 11: four drums, then transfer, fuser
        /// and roller. Each gets a model-number and level check in one try and a status decode in a
        /// second try, and is added to ConsumablesPile only if at least one try finished. Both
        /// tries catch every exception.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                // Unlike the toner table this has two rows, both with kTWO first: the low mask
                // maps to a maintenance-kit LOW state and the out mask to OUT. No
                // authenticateCartridge check comes before decoding here.
                sbyte[][] preconfiguredMask = new sbyte[][] { new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK}, 
                                                                 new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}};
                string[][] preconfiguredInfo = new string[][] {
                                                new string[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                                                new string[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };

                // Reset after each consumable so that one item's success cannot carry over to the
                // next.
                bool infoFound = false;
                ConsumablesPile = new Pile();
                TrackedInfo consumTI;

                consumTI = CreateConsumable(ApplianceDefs.kATTR_BLACK_DRUM);
                try
                {
                    // If the model-number query throws, the level check after it is skipped;
                    // elements already added stay on consumTI but do not by themselves get the
                    // entry added.
                    QueryConsumableModelNumber(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    // The level and max-capacity OIDs use the same supply index as the description
                    // and status OIDs, and so do the two name strings.
                    queryMaintenanceKitsCheckForNeg2(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
                        "kOID_PRTMARKERSUPPLIESLEVEL5",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    infoFound = true;
                }
                catch (Exception) { }

                try
                {
                    // The status is decoded whether or not the first try succeeded; success of
                    // either try marks the consumable as found.
                    sbyte[] blackDrumStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0", "kOID_CONSUMABLE_CURRENT_STATE5.0");
                    decodeByteResults_AddTextInfoElement(consumTI, blackDrumStatus, preconfiguredMask, preconfiguredInfo);
                    infoFound = true;
                }
                catch (Exception) { }

                // For example, a black drum whose level query fails but whose status is readable
                // is still added; if both tries fail it is left out, even though consumTI was
                // created.
                if (infoFound)
                {
                    ConsumablesPile.addElement(consumTI);
                }
                infoFound = false;

                // Cyan drum: same two tries with supply index 6.
                consumTI = CreateConsumable(ApplianceDefs.kATTR_CYAN_DRUM);
                try
                {
                    QueryConsumableModelNumber(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    queryMaintenanceKitsCheckForNeg2(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
                        "kOID_PRTMARKERSUPPLIESLEVEL6",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    infoFound = true;
                }
                catch (Exception) { }

                try
                {
                    sbyte[] cyanDrumStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0", "kOID_CONSUMABLE_CURRENT_STATE6.0");
                    decodeByteResults_AddTextInfoElement(consumTI, cyanDrumStatus, preconfiguredMask, preconfiguredInfo);
                    infoFound = true;
                }
                catch (Exception) { }

                if (infoFound)
                {
                    ConsumablesPile.addElement(consumTI);
                }
                infoFound = false;

                // Magenta drum: supply index 7.
                consumTI = CreateConsumable(ApplianceDefs.kATTR_MAGENTA_DRUM);
                try
                {
                    QueryConsumableModelNumber(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP7");
                    queryMaintenanceKitsCheckForNeg2(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7",
                        "kOID_PRTMARKERSUPPLIESLEVEL7",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");
                    infoFound = true;
                }
                catch (Exception) { }

                try
                {
                    sbyte[] magentaDrumStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0", "kOID_CONSUMABLE_CURRENT_STATE7.0");
                    decodeByteResults_AddTextInfoElement(consumTI, magentaDrumStatus, preconfiguredMask, preconfiguredInfo);
                    infoFound = true;
                }
                catch (Exception) { }

                if (infoFound)
                {
                    ConsumablesPile.addElement(consumTI);
                }
                infoFound = false;

                // Yellow drum: supply index 8.
                consumTI = CreateConsumable(ApplianceDefs.kATTR_YELLOW_DRUM);
                try
                {
                    QueryConsumableModelNumber(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP8");
                    queryMaintenanceKitsCheckForNeg2(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8",
                        "kOID_PRTMARKERSUPPLIESLEVEL8",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY8");
                    infoFound = true;
                }
                catch (Exception) { }

                try
                {
                    sbyte[] yellowDrumStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "8.0", "kOID_CONSUMABLE_CURRENT_STATE8.0");
                    decodeByteResults_AddTextInfoElement(consumTI, yellowDrumStatus, preconfiguredMask, preconfiguredInfo);
                    infoFound = true;
                }
                catch (Exception) { }

                if (infoFound)
                {
                    ConsumablesPile.addElement(consumTI);
                }
                infoFound = false;

                // Transfer unit: supply index 9.
                consumTI = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
                try
                {
                    QueryConsumableModelNumber(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP9");
                    queryMaintenanceKitsCheckForNeg2(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9",
                        "kOID_PRTMARKERSUPPLIESLEVEL9",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY9");
                    infoFound = true;
                }
                catch (Exception) { }

                try
                {
                    sbyte[] transferStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "9.0", "kOID_CONSUMABLE_CURRENT_STATE9.0");
                    decodeByteResults_AddTextInfoElement(consumTI, transferStatus, preconfiguredMask, preconfiguredInfo);
                    infoFound = true;
                }
                catch (Exception) { }

                if (infoFound)
                {
                    ConsumablesPile.addElement(consumTI);
                }
                infoFound = false;

                // Fuser: supply index 10.
                consumTI = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                try
                {
                    QueryConsumableModelNumber(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP10");
                    queryMaintenanceKitsCheckForNeg2(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10",
                        "kOID_PRTMARKERSUPPLIESLEVEL10",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY10");
                    infoFound = true;
                }
                catch (Exception) { }

                try
                {
                    sbyte[] fuserStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "10.0", "kOID_CONSUMABLE_CURRENT_STATE10.0");
                    decodeByteResults_AddTextInfoElement(consumTI, fuserStatus, preconfiguredMask, preconfiguredInfo);
                    infoFound = true;
                }
                catch (Exception) { }

                if (infoFound)
                {
                    ConsumablesPile.addElement(consumTI);
                }
                infoFound = false;

                // Roller: supply index 11; there is no reset after it because it is the last item.
                consumTI = CreateConsumable(ApplianceDefs.kATTR_ROLLER);
                try
                {
                    QueryConsumableModelNumber(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP11");
                    queryMaintenanceKitsCheckForNeg2(consumTI,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11",
                        "kOID_PRTMARKERSUPPLIESLEVEL11",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY11");
                    infoFound = true;
                }
                catch (Exception) { }

                try
                {
                    sbyte[] rollerStatus = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "11.0", "kOID_CONSUMABLE_CURRENT_STATE11.0");
                    decodeByteResults_AddTextInfoElement(consumTI, rollerStatus, preconfiguredMask, preconfiguredInfo);
                    infoFound = true;
                }
                catch (Exception) { }
                if (infoFound)
                {
                    ConsumablesPile.addElement(consumTI);
                }
                // Set after all seven items, even when none was added, so an empty pile is kept as
                // the result.
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Hands a fresh pile to queryEioInfo to fill; the flag stops a second call from replacing
        /// it.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                //call an HP generic which is passed a Pile object
                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// Appends (operation type, OID) pairs to OidsListToQuery: first every entry of
        /// bucketLevelOidsToQuery as a plain SnmpGet, then the lists RetrieveOids gives for page
        /// counts, paper sizes, cartridge verification and EIO. It reads the static paper-size
        /// tables, which a constructor has built before any instance exists.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // Each string OID is wrapped with SnmpGetOperationType.SnmpGet; the RetrieveOids lists
            // below are added as they come.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));

            // Page-count OIDs cover the dimplex and disk-total queries that DoPageCountQueries
            // calls without naming their OIDs here.
            OidsListToQuery.AddRange(RetrieveOids.QueryMonoDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);
            // Paper-size OIDs come from the same three static tables and the K* values, matching
            // what querySumMonoColorPaperSizeCounts reads.
            OidsListToQuery.AddRange(RetrieveOids.QuerySumMonoColorPaperSizeCountsOids(_comboPaperSizes, _monoPaperSizes,
                _colorPaperSizes, KPaperTotalCharge,
                KPaperSimplexUnit, KPaperSimplexCount,
                KPaperDuplexUnit, KPaperDuplexCount));

            // Verification OIDs for indices 1 to 4, matching the RetrieveCartridgeVerificationInfo
            // calls in DoTonerInfoQueries.
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));

            // EIO OIDs come last, matching DoEioInfoQueries.
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }

        /// <summary>
        /// OIDs the query methods read directly: the mono and color total charges, five per color
        /// cartridge (level, max level, manufacture date, description, serial), status objects 1.0
        /// to 4.0, the staple objects 12.0 to 14.0, then description, level, max capacity and
        /// status for each consumable at indices 5 to 11. A direct read added to a Do method
        /// reaches PopulateListWithSnmpGetOids as a plain GET only if its OID is also listed here.
        /// </summary>
        static string[] bucketLevelOidsToQuery = new string[]
        {
            SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
            SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "12.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "13.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "14.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "8.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "9.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "10.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "11.0"
        };
    }
}
