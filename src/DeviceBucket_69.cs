/*
 * Reads one printer model's page counters, cartridge data, maintenance supplies and EIO details
 * over SNMP and files each group into its own Pile of TrackedInfo records. Each Do*Queries
 * override runs at most once per instance: its Queried flag is set only on its last line, so an
 * exception that escapes leaves the flag clear and a later call starts over with a fresh Pile. The
 * paper-size tables are static and built once, under a type lock, by the first constructor.
 * DoPageCountQueries and PopulateListWithSnmpGetOids then read them. Most per-item reads sit in
 * their own try blocks, so a failed read drops only that cartridge, staple slot or supply.
 * bucketLevelOidsToQuery and PopulateListWithSnmpGetOids list the same OIDs the query methods read
 * and need to change together with them.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Timers;

using EapNetworkLib;

using MPSBilling.Protocols;
using MPSBilling.Printers;
using log4net;

#endregion

namespace MPSBilling
{
    /// <summary>
    /// Device-specific subclass of HpTemplate. It overrides the four bucket-level query hooks,
    /// supplies its own paper-size tables and OID list, and fills the inherited Piles and Queried
    /// flags.
    /// </summary>
    public class DeviceBucket_69 : HpTemplate
     {          
        #region Constructor

        /// <summary>
        /// C# runs the base constructor before this body, so the static paper-size arrays are still
        /// null while the base part of the very first instance is being constructed.
        /// </summary>
        public DeviceBucket_69(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
            // Every construction calls this, but only the first one in the process builds the
            // arrays. Later calls take the lock, find the arrays set and return.
            createPaperSizeArray();                       
        }
        #endregion

        #region Local Variables
        /// <summary>
        /// The three paper-size tables are shared by every instance of this class. They stay null
        /// until the first constructor builds them and are not reassigned anywhere else here.
        /// DoPageCountQueries and PopulateListWithSnmpGetOids always read all three together.
        /// </summary>
        private static string[][] _comboPaperSizes = null;
        private static string[][] _monoPaperSizes = null;
        private static string[][] _colorPaperSizes = null;
        #endregion Constants
         
        #region Methods
        /// <summary>
        /// Builds the three static tables from one shared list of paper-size names. Taking the lock
        /// on the type object makes the null check and the three assignments a single step, so two
        /// instances constructed at the same moment cannot both build the tables.
        /// </summary>
        private void createPaperSizeArray()
        {
            lock (typeof(DeviceBucket_69))
            {
                // Only _monoPaperSizes is checked. All three arrays are assigned together inside
                // the same lock, so once this one is non-null, the other two have also been set.
                if (_monoPaperSizes == null)
                {
                    // One name list serves all three tables, so adding or removing a size here
                    // changes the combined, mono and colour tables at once.
                    string[] paperSizeNames = { Printers.Common.ApplianceDefs.kATTR_EXEC_1,
                                                   Printers.Common.ApplianceDefs.kATTR_LETTER_2,
                                                   Printers.Common.ApplianceDefs.kATTR_LEGAL_3,
                                                   Printers.Common.ApplianceDefs.kATTR_85X13_10,
                                                   Printers.Common.ApplianceDefs.kATTR_11X17_11,
                                                   Printers.Common.ApplianceDefs.kATTR_55X85_15,
                                                   Printers.Common.ApplianceDefs.kATTR_A6_24,
                                                   Printers.Common.ApplianceDefs.kATTR_A5_25,
                                                   Printers.Common.ApplianceDefs.kATTR_A4_26,
                                                   Printers.Common.ApplianceDefs.kATTR_A3_27,
                                                  Printers.Common.ApplianceDefs.kATTR_8K_270X390_33,
                                                  Printers.Common.ApplianceDefs.kATTR_16K_195X270_34,
                                                  Printers.Common.ApplianceDefs.kATTR_ISO_SRA3_38,
                                                  Printers.Common.ApplianceDefs.kATTR_ISORA3_39,
                                                  Printers.Common.ApplianceDefs.kATTR_JISB6_44,
                                                  Printers.Common.ApplianceDefs.kATTR_JISB5_45,
                                                  Printers.Common.ApplianceDefs.kATTR_JISB4_46,
                                                  Printers.Common.ApplianceDefs.kATTR_JPOSTD_72,
                                                  Printers.Common.ApplianceDefs.kATTR_4X6_74,
                                                  Printers.Common.ApplianceDefs.kATTR_5X8_75,
                                                  Printers.Common.ApplianceDefs.kATTR_MONARCH_80,
                                                  Printers.Common.ApplianceDefs.kATTR_COM10_81,
                                                  Printers.Common.ApplianceDefs.kATTR_INTDL_90,
                                                  Printers.Common.ApplianceDefs.kATTR_INTC5_91,
                                                  Printers.Common.ApplianceDefs.kATTR_INTC6_92,
                                                  Printers.Common.ApplianceDefs.kATTR_INTB5_100,
                                                  Printers.Common.ApplianceDefs.kATTR_CUSTOM_101,
                                                  Printers.Common.ApplianceDefs.kATTR_ENV9_102,
                                                  Printers.Common.ApplianceDefs.kATTR_TABLOID_EXTRA_120,
                                                  Printers.Common.ApplianceDefs.kATTR_LETTER_R_258,
                                                  Printers.Common.ApplianceDefs.kATTR_A4_R_282,
                                                  Printers.Common.ApplianceDefs.kATTR_UNKNOWN_32767};

                    // The same paper-size name list backs all three arrays. Only the OID set and
                    // the last argument differ between combined, mono and colour.
                    _comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, CombinedTotalPaperSizeOids, 2);

                    _monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);

                    _colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, ColorPaperSizeOids, 6);
                }
            }
        }

        #region Get Bucket Level PageCounts Methods

        /// <summary>
        /// Fills PageCountsPile with three print-total records: mono, colour and all. It then lets
        /// the helper queries add paper-size, copy, scan, send and fax counts to the same pile.
        /// Mono and colour run first because their dimplex totals feed the all record.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // PageCountsQueried is set only at the end. If any query throws, the flag stays false,
            // and the next call discards the partial pile and rebuilds from a new Pile.
            if (!PageCountsQueried)
            {
                // A new Pile on each full run, so records from an earlier failed attempt are never
                // mixed in.
                PageCountsPile = new Pile();
                // Each record is created with print, colour-mode and total attributes, then filled
                // from its own queries before it is added to the pile.
                TrackedInfo activeInfoMono = CreatePageCounts(Printers.Common.ApplianceDefs.kATTR_PRINT, Printers.Common.ApplianceDefs.kATTR_MONOCHROME, Printers.Common.ApplianceDefs.kATTR_TOTAL);
                // Reads the mono charge OID into this record. As everywhere in this class, the
                // string argument repeats the name of the OID constant passed beside it.
                queryDiskTotalPageCount(activeInfoMono, Protocols.SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
                // The returned total is kept for the all-modes record further down. A value of -1
                // is treated there as having no usable value.
                int totalDimplexMono = queryMonoDimplexPageCounts(activeInfoMono);
                PageCountsPile.addElement(activeInfoMono);

                // Colour repeats the mono steps with the colour charge OID and keeps its own
                // dimplex total.
                TrackedInfo activeInfoColor = CreatePageCounts(Printers.Common.ApplianceDefs.kATTR_PRINT, Printers.Common.ApplianceDefs.kATTR_COLOR, Printers.Common.ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(activeInfoColor, Protocols.SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
                int totalDimplexColor = queryColorDimplexPageCounts(activeInfoColor);
                PageCountsPile.addElement(activeInfoColor);

                // The all-modes record uses the overload without an OID argument, unlike mono and
                // colour, which each pass a specific charge OID.
                TrackedInfo activeInfo = CreatePageCounts(Printers.Common.ApplianceDefs.kATTR_PRINT, Printers.Common.ApplianceDefs.kATTR_ALL, Printers.Common.ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(activeInfo);

                // Combined dimplex counts are added only when both totals are real values.
                // Example: mono 1200 and colour 300 are both passed on; mono 1200 with colour -1
                // adds nothing, and the all record goes into the pile without any dimplex sum
                // rather than with a partial one.
                if (((-1) != totalDimplexMono) && ((-1) != totalDimplexColor))
                {
                    addTotalDimplexPageCounts(activeInfo, totalDimplexMono, totalDimplexColor);
                }
                // Added only after its dimplex counts, so the pile holds the finished record. The
                // pile order so far is mono, colour, all.
                PageCountsPile.addElement(activeInfo);
                // Relies on the static tables built in the constructor. Any instance that reaches
                // this call has already run createPaperSizeArray, so they are set.
                querySumMonoColorPaperSizeCounts(PageCountsPile, _comboPaperSizes, _monoPaperSizes, _colorPaperSizes);

                // The remaining helpers receive the pile itself and add whatever records they
                // produce directly to it.
                queryMopyScanCounts(PageCountsPile);
                queryTotalCopyPrintedCount(PageCountsPile);
                queryCopyJobScanCount(PageCountsPile);

                queryDigitalSendCount(PageCountsPile);
                queryInFaxCounts(PageCountsPile);

                PageCountsQueried = true;
            }
        }
        #endregion

        #region Get Bucket Level TonerInfo Methods

        /// <summary>
        /// Builds TonerInfoPile from four colour cartridges and one staples record. For each colour
        /// it reads the level first, then the manufacture date, model, serial and verification
        /// data. Next it decodes the consumable-state bytes of all four colours. Finally it adds
        /// each cartridge that had a level or a control-panel state, and adds the staples record if
        /// any staple status was read.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                // A fresh Pile for each run. TonerInfosQueried, set at the end, stops any rerun
                // once this method completes.
                TonerInfoPile = new Pile();

                TrackedInfo trackedInfoK = CreateTonerInfo(Printers.Common.ApplianceDefs.kATTR_BLACK); // black ink
                TrackedInfo trackedInfoC = CreateTonerInfo(Printers.Common.ApplianceDefs.kATTR_CYAN); // cyan ink
                TrackedInfo trackedInfoM = CreateTonerInfo(Printers.Common.ApplianceDefs.kATTR_MAGENTA); // magenta ink
                TrackedInfo trackedInfoY = CreateTonerInfo(Printers.Common.ApplianceDefs.kATTR_YELLOW); // yellow ink
                // The staples record is filled only from the status bits further down, never from
                // level OIDs.
                TrackedInfo trackedInfoStaples = CreateTonerInfo(Printers.Common.ApplianceDefs.kATTR_STAPLE); 
               
                // Set right after the level read succeeds. The cartridge therefore counts as found
                // even if the later date, model, serial or verification reads throw, and any data
                // already written to trackedInfoK stays on it.
                bool blackCartridgeFound = false;

                // Only NoDataAddedException is caught here. Any other exception type from these
                // reads leaves DoTonerInfoQueries entirely, with TonerInfosQueried still false.
                try
                {
                    // If this level read throws NoDataAddedException, none of the remaining black
                    // reads run and blackCartridgeFound stays false.
                    queryToner_Ink_Levels(trackedInfoK, Protocols.SnmpDefs.kOID_BLACK_TONER_LEVEL, Protocols.SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    blackCartridgeFound = true;
                    queryConsumStatManufactDate(trackedInfoK, Protocols.SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, Printers.Common.ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    // The supplies-description OID is suffixed with the cartridge index: 1 black,
                    // 2 cyan, 3 magenta, 4 yellow. The state OIDs and the verification calls use
                    // the same numbering.
                    QueryConsumableModelNumber(trackedInfoK, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", Printers.Common.ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    queryConsumStatCartSerialNum(trackedInfoK, Protocols.SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, Printers.Common.ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    // This index string must match the suffix used for this cartridge in its
                    // description OID and in the RetrieveCartridgeVerificationInfoOids calls in
                    // PopulateListWithSnmpGetOids.
                    RetrieveCartridgeVerificationInfo(trackedInfoK, "1");
                }
                catch (NoDataAddedException)
                {
                    //do nothing
                }

                // Cyan, magenta and yellow repeat the black sequence with their own OIDs and with
                // indices 2, 3 and 4.
                bool cyanCartridgeFound = false;

                try
                {
                    queryToner_Ink_Levels(trackedInfoC, Protocols.SnmpDefs.kOID_CYAN_TONER_LEVEL, Protocols.SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    cyanCartridgeFound = true;
          
                    queryConsumStatManufactDate(trackedInfoC, Protocols.SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, Printers.Common.ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(trackedInfoC, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", Printers.Common.ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    queryConsumStatCartSerialNum(trackedInfoC, Protocols.SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, Printers.Common.ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(trackedInfoC, "2");
                }
                catch (NoDataAddedException)
                {
                    //do nothing
                }

                bool magentaCartridgeFound = false;

                try
                {
                    queryToner_Ink_Levels(trackedInfoM, Protocols.SnmpDefs.kOID_MAGENTA_TONER_LEVEL, Protocols.SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    magentaCartridgeFound = true;
                    queryConsumStatManufactDate(trackedInfoM, Protocols.SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, Printers.Common.ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(trackedInfoM, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", Printers.Common.ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    queryConsumStatCartSerialNum(trackedInfoM, Protocols.SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, Printers.Common.ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(trackedInfoM, "3");
                }
                catch (NoDataAddedException)
                {
                    //do nothing
                }

                bool yellowCartridgeFound = false;

                try
                {
                    queryToner_Ink_Levels(trackedInfoY, Protocols.SnmpDefs.kOID_YELLOW_TONER_LEVEL, Protocols.SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    yellowCartridgeFound = true;
                    queryConsumStatManufactDate(trackedInfoY, Protocols.SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, Printers.Common.ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(trackedInfoY, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", Printers.Common.ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    queryConsumStatCartSerialNum(trackedInfoY, Protocols.SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, Printers.Common.ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(trackedInfoY, "4");
                }
                catch (NoDataAddedException)
                {
                    //do nothing
                }
                    // State decoding for all four colours. The outer catch covers building the
                    // lookup table, and the inner one covers the SNMP reads and the decoding.
                    try
                    {
                        // Maps each index string, "1" to "4", to a one-element synchronized list
                        // holding that colour's record. The keys are the same index strings used
                        // in the OIDs.
                        Hashtable cartridgeHT = Hashtable.Synchronized(new Hashtable());

                        ArrayList blackCartridges = ArrayList.Synchronized(new ArrayList(1));
                        ArrayList cyanCartridges = ArrayList.Synchronized(new ArrayList(1));
                        ArrayList magentaCartridges = ArrayList.Synchronized(new ArrayList(1));
                        ArrayList yellowCartridges = ArrayList.Synchronized(new ArrayList(1));

                        blackCartridges.Add(trackedInfoK);
                        cyanCartridges.Add(trackedInfoC);
                        magentaCartridges.Add(trackedInfoM);
                        yellowCartridges.Add(trackedInfoY);
                   
                        cartridgeHT["1"] = blackCartridges;
                        cartridgeHT["2"] = cyanCartridges;
                        cartridgeHT["3"] = magentaCartridges;
                        cartridgeHT["4"] = yellowCartridges; 

                        // All four state reads happen before any decoding. If any one of them
                        // throws, no colour gets a decoded state in this pass, even colours whose
                        // own reads succeeded.
                        try
                        {
                            // State OIDs take a two-part suffix, the index followed by ".0", so
                            // index 1 gives "1.0". bucketLevelOidsToQuery uses the same strings.
                            sbyte[] blackState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                                + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                            sbyte[] cyanState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                              + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                            sbyte[] magentaState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                             + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                            sbyte[] yellowState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                             + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");
                            // Row i of grid goes with row i of grid_text. Each grid row holds a
                            // small number and a mask constant, and the matching text row holds
                            // the element name and alert text that
                            // decodeByteResults_AddTextInfoElement receives for it. Rows 0 and 1
                            // both carry the low alert through different masks, and row 2 carries
                            // the out alert.
                            sbyte[][] grid = new sbyte[3][];
                            grid[0] = new sbyte[] { (sbyte)Protocols.SnmpDefs.kONE, Protocols.SnmpDefs.kCONFIGURABLE_LOW_MASK };
                            grid[1] = new sbyte[] { (sbyte)Protocols.SnmpDefs.kTWO, Protocols.SnmpDefs.kLOW_MASK };
                            grid[2] = new sbyte[] { (sbyte)Protocols.SnmpDefs.kTWO, Protocols.SnmpDefs.kOUT_MASK };
                            String[][] grid_text = new String[3][];
                            grid_text[0] = new String[] {Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, Protocols.SnmpDefs.kALERT_LOW};
                            grid_text[1] = new String[] { Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, Protocols.SnmpDefs.kALERT_LOW };
                            grid_text[2] = new String[] { Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, Protocols.SnmpDefs.kALERT_OUT };

                            //is black cartridge authenticated?
                            if (authenticateCartridge(trackedInfoK, blackState, blackState.Length, Protocols.SnmpDefs.kZERO, Protocols.SnmpDefs.kTHREE, Protocols.SnmpDefs.kVALID_STATUS_MASK))
                            {      
                                //for black cartridge
                                decodeByteResults_AddTextInfoElement(trackedInfoK, blackState, grid, grid_text);
                            }

                            //is cyan cartridge authenticated?
                            if (authenticateCartridge(trackedInfoC, cyanState, cyanState.Length, Protocols.SnmpDefs.kZERO, Protocols.SnmpDefs.kTHREE, Protocols.SnmpDefs.kVALID_STATUS_MASK))
                            {
                                //for cyan cartridge
                                decodeByteResults_AddTextInfoElement(trackedInfoC, cyanState, grid, grid_text);
                            }
                            //is magenta cartridge authenticated?
                            if (authenticateCartridge(trackedInfoM, magentaState, magentaState.Length, Protocols.SnmpDefs.kZERO, Protocols.SnmpDefs.kTHREE, Protocols.SnmpDefs.kVALID_STATUS_MASK))
                            {
                                //for magenta cartridge
                                decodeByteResults_AddTextInfoElement(trackedInfoM, magentaState, grid, grid_text);
                            }
                            //is yellow cartridge authenticated?
                            if (authenticateCartridge(trackedInfoY, yellowState, yellowState.Length, Protocols.SnmpDefs.kZERO, Protocols.SnmpDefs.kTHREE, Protocols.SnmpDefs.kVALID_STATUS_MASK))
                            {
                                //for yellow cartridge
                                decodeByteResults_AddTextInfoElement(trackedInfoY, yellowState, grid, grid_text);
                            }
                        }
                        catch (Exception)
                        {
                                //do nothing
                        }
                    }
                    catch (Exception)
                    {
                        //do nothing
                    }

                // A cartridge is listed if its level read succeeded or if it carries a
                // control-panel state element. A cartridge whose level read failed but whose state
                // bytes yielded such an element is therefore still reported.
                if (blackCartridgeFound || (null != trackedInfoK.getElement(Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT)))
                {
                    TonerInfoPile.addElement(trackedInfoK);
                }
                if (cyanCartridgeFound || (null != trackedInfoC.getElement(Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT)))
                {
                    TonerInfoPile.addElement(trackedInfoC);
                }
                if (magentaCartridgeFound || (null != trackedInfoM.getElement(Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT)))
                {
                    TonerInfoPile.addElement(trackedInfoM);
                }
                if (yellowCartridgeFound || (null != trackedInfoY.getElement(Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT)))
                {
                    TonerInfoPile.addElement(trackedInfoY);
                }

                // Three staple status slots are read from state indices 13, 14 and 15. Each has a
                // flag recording whether its read and conversion succeeded, and its int value is
                // used only when that flag is true.
                bool cartridgeStapleStatus1valid = false;
                bool cartridgeStapleStatus2valid = false;
                bool cartridgeStapleStatus3valid = false;
                int cartridgeStapleStatus1 = 0;
                int cartridgeStapleStatus2 = 0;
                int cartridgeStapleStatus3 = 0;
                // Each slot has its own try, so a failure on one leaves the others untouched.
                // Unlike the toner reads, every exception type is swallowed here.
                try
                {
                    sbyte[] stapleStatusBytes = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "13.0", "kOID_CONSUMABLE_CURRENT_STATE13.0");
                    // convertBytesToInt turns the state bytes into an int whose bits are tested
                    // further down. The valid flag is set only after the conversion returns.
                    cartridgeStapleStatus1 = convertBytesToInt(stapleStatusBytes);
                    cartridgeStapleStatus1valid = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                try
                {
                    sbyte[] stapleStatusBytes = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "14.0", "kOID_CONSUMABLE_CURRENT_STATE14.0");
                    cartridgeStapleStatus2 = convertBytesToInt(stapleStatusBytes);
                    cartridgeStapleStatus2valid = true;
                }
                catch (Exception)
                {
                    //do nothing
                }

                try
                {
                    sbyte[] stapleStatusBytes = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "15.0", "kOID_CONSUMABLE_CURRENT_STATE15.0");
                    cartridgeStapleStatus3 = convertBytesToInt(stapleStatusBytes);
                    cartridgeStapleStatus3valid = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                    // kINT_BIT_12 is tested before kINT_BIT_11, so a status with both set is
                    // reported as empty, not low. Example: a status with only kINT_BIT_11 set
                    // gives low for both level and control-panel state; with neither bit set the
                    // level is ok and no control-panel state is written.
                    if (cartridgeStapleStatus1valid)
                    {
                        String consumLevel; String control_panel_state;
                        if ((cartridgeStapleStatus1 & Protocols.SnmpDefs.kINT_BIT_12) == Protocols.SnmpDefs.kINT_BIT_12)
                        {
                            consumLevel = Protocols.SnmpDefs.kALERT_EMPTY; control_panel_state = Protocols.SnmpDefs.kALERT_EMPTY;
                        }
                        else if ((cartridgeStapleStatus1 & Protocols.SnmpDefs.kINT_BIT_11) == Protocols.SnmpDefs.kINT_BIT_11)
                        {
                            consumLevel = Protocols.SnmpDefs.kALERT_LOW; control_panel_state = Protocols.SnmpDefs.kALERT_LOW;
                        }
                        else
                        {
                            // A null control-panel state marks the ok case, so the check below
                            // writes only the level element.
                            consumLevel = Protocols.SnmpDefs.kALERT_OK; control_panel_state = null;
                        }
                        AddTextInfo(trackedInfoStaples, Printers.Common.ApplianceDefs.kTONERLEVEL_ELEMENT, consumLevel);
                        if (null != control_panel_state)
                        {
                            AddTextInfo(trackedInfoStaples, Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, control_panel_state);
                        }
                    }
                    // The second slot records the same kind of outcome under the secondary element
                    // names, so the three slots never overwrite each other on the one staples
                    // record.
                    if (cartridgeStapleStatus2valid)
                    {
                        String consumLevel; String control_panel_state;
                        if ((cartridgeStapleStatus2 & Protocols.SnmpDefs.kINT_BIT_12) == Protocols.SnmpDefs.kINT_BIT_12)
                        {
                            consumLevel = Protocols.SnmpDefs.kALERT_EMPTY; control_panel_state = Protocols.SnmpDefs.kALERT_EMPTY;
                        }
                        else if ((cartridgeStapleStatus2 & Protocols.SnmpDefs.kINT_BIT_11) == Protocols.SnmpDefs.kINT_BIT_11)
                        {
                            consumLevel = Protocols.SnmpDefs.kALERT_LOW; control_panel_state = Protocols.SnmpDefs.kALERT_LOW;
                        }
                        else
                        {
                            consumLevel = Protocols.SnmpDefs.kALERT_OK; control_panel_state = null;
                        }
                        AddTextInfo(trackedInfoStaples, Printers.Common.ApplianceDefs.kTONERLEVELSECONDARY_ELEMENT, consumLevel);
                        if (null != control_panel_state)
                        {
                            AddTextInfo(trackedInfoStaples, Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATESECONDARY_ELEMENT, control_panel_state);
                        }
                    }
                    // The third slot records its outcome under the tertiary element names.
                    if (cartridgeStapleStatus3valid)
                    {
                        String consumLevel; String control_panel_state;
                        if ((cartridgeStapleStatus3 & Protocols.SnmpDefs.kINT_BIT_12) == Protocols.SnmpDefs.kINT_BIT_12)
                        {
                            consumLevel = Protocols.SnmpDefs.kALERT_EMPTY; control_panel_state = Protocols.SnmpDefs.kALERT_EMPTY;
                        }
                        else if ((cartridgeStapleStatus3 & Protocols.SnmpDefs.kINT_BIT_11) == Protocols.SnmpDefs.kINT_BIT_11)
                        {
                            consumLevel = Protocols.SnmpDefs.kALERT_LOW; control_panel_state = Protocols.SnmpDefs.kALERT_LOW;
                        }
                        else
                        {
                            consumLevel = Protocols.SnmpDefs.kALERT_OK; control_panel_state = null;
                        }
                        AddTextInfo(trackedInfoStaples, Printers.Common.ApplianceDefs.kTONERLEVELTERTIARY_ELEMENT, consumLevel);
                        if (null != control_panel_state)
                        {
                            AddTextInfo(trackedInfoStaples, Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATETERTIARY_ELEMENT, control_panel_state);
                        }
                    }
               
                // The staples record is added if at least one slot was read, even if others
                // failed. Slots that failed simply have no elements on it.
                if (cartridgeStapleStatus1valid | cartridgeStapleStatus2valid | cartridgeStapleStatus3valid)
                {
                    TonerInfoPile.addElement(trackedInfoStaples);
                }

                // Marks the toner pass as done, so later calls return at once without any SNMP
                // reads.
                TonerInfosQueried = true;
            }
        }
        #endregion

        #region Get Bucket Level Consumable Methods
       
        /// <summary>
        /// Probes eight supply slots, indices 5 to 12: black, cyan, magenta and yellow drum,
        /// transfer, fuser, roller and document feeder kit. A slot is added if it answered either
        /// its model and level reads or its state read. Every exception from these SNMP reads is
        /// swallowed step by step, so a failing slot never aborts the pass.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                // Reset to false before each slot, so one slot's success never carries over to the
                // next.
                bool consumableFound = false;
      
                ConsumablesPile = new Pile();
                TrackedInfo activeInfo;
                // Same row layout as the toner grid. Only the element names in grid_text differ:
                // they point at the maintenance-kit control-panel state instead of the toner one.
                // The grid is built once and reused for all eight slots.
                sbyte[][] grid = new sbyte[3][];
                grid[0] = new sbyte[] { (sbyte)Protocols.SnmpDefs.kONE, Protocols.SnmpDefs.kCONFIGURABLE_LOW_MASK };
                grid[1] = new sbyte[] { (sbyte)Protocols.SnmpDefs.kTWO, Protocols.SnmpDefs.kLOW_MASK };
                grid[2] = new sbyte[] { (sbyte)Protocols.SnmpDefs.kTWO, Protocols.SnmpDefs.kOUT_MASK };
                String[][] grid_text = new String[3][];
                grid_text[0] = new String[] {Printers.Common.ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, Protocols.SnmpDefs.kALERT_LOW};
                grid_text[1] = new String[] { Printers.Common.ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, Protocols.SnmpDefs.kALERT_LOW };
                grid_text[2] = new String[] { Printers.Common.ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, Protocols.SnmpDefs.kALERT_OUT };

                // activeInfo gets a new consumable record for each slot, and the record added to
                // the pile is always the one created for the current slot.
                activeInfo = CreateConsumable(Printers.Common.ApplianceDefs.kATTR_BLACK_DRUM);
                 
                // If the model-number read throws, the level read is skipped, but the state read
                // below still runs and can still mark the slot as found.
                try
                {
                    QueryConsumableModelNumber(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    // Level and maximum capacity are read from the supplies table at the same
                    // index as the description, here 5.
                    queryMaintenanceKitsCheckForNeg2(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");    
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                // Independent of the first try, so a slot with no model or level data is still
                // reported when its state bytes decode.
                try
                {
                    sbyte[] consumableState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "5.0", "kOID_CONSUMABLE_CURRENT_STATE5.0");
                    //for consumables    
                    decodeByteResults_AddTextInfoElement(activeInfo, consumableState, grid, grid_text);
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                // Example: the model read fails and the state read succeeds. consumableFound is
                // then true, and the record, holding only state data, is added.
                if (consumableFound)
                {
                    ConsumablesPile.addElement(activeInfo);
                }
                
                // Cleared before the next slot. Each following block repeats the black-drum
                // pattern with the next index, and each index must stay paired with its
                // CreateConsumable attribute.
                consumableFound = false;

                // Index 6 is the cyan drum. Magenta (7) and yellow (8) follow the same pattern.
                activeInfo = CreateConsumable(Printers.Common.ApplianceDefs.kATTR_CYAN_DRUM);
                 
                try
                {
                    QueryConsumableModelNumber(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    queryMaintenanceKitsCheckForNeg2(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                try
                {
                    sbyte[] consumableState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "6.0", "kOID_CONSUMABLE_CURRENT_STATE6.0");
                    decodeByteResults_AddTextInfoElement(activeInfo, consumableState, grid, grid_text);
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                if (consumableFound)
                {
                    ConsumablesPile.addElement(activeInfo);
                }

                consumableFound = false;

                activeInfo = CreateConsumable(Printers.Common.ApplianceDefs.kATTR_MAGENTA_DRUM);
                 
                try
                {
                    QueryConsumableModelNumber(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7", Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP7");
                    queryMaintenanceKitsCheckForNeg2(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7", Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7", "kOID_PRTMARKERSUPPLIESLEVEL7", "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                try
                {
                    sbyte[] consumableState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "7.0", "kOID_CONSUMABLE_CURRENT_STATE7.0");
                    decodeByteResults_AddTextInfoElement(activeInfo, consumableState, grid, grid_text);
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                if (consumableFound)
                {
                    ConsumablesPile.addElement(activeInfo);
                }
                
                consumableFound = false;

                activeInfo = CreateConsumable(Printers.Common.ApplianceDefs.kATTR_YELLOW_DRUM);
               
                try
                {
                    QueryConsumableModelNumber(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8", Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP8");
                    queryMaintenanceKitsCheckForNeg2(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8", Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8", "kOID_PRTMARKERSUPPLIESLEVEL8", "kOID_PRTMARKERSUPPLIESMAXCAPACITY8");
                    consumableFound = true;                    
                }
                catch (Exception)
                {
                    //do nothing
                }
                try
                {
                    sbyte[] consumableState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "8.0", "kOID_CONSUMABLE_CURRENT_STATE8.0");
                    decodeByteResults_AddTextInfoElement(activeInfo, consumableState, grid, grid_text);
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                if (consumableFound)
                {
                    ConsumablesPile.addElement(activeInfo);
                }
                
                consumableFound = false;

                // Index 9 is the transfer slot.
                activeInfo = CreateConsumable(Printers.Common.ApplianceDefs.kATTR_TRANSFER);
                 
                try
                {
                    QueryConsumableModelNumber(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9", Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP9");
                    queryMaintenanceKitsCheckForNeg2(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9", Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9", "kOID_PRTMARKERSUPPLIESLEVEL9", "kOID_PRTMARKERSUPPLIESMAXCAPACITY9");
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                try
                {
                    sbyte[] consumableState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "9.0", "kOID_CONSUMABLE_CURRENT_STATE9.0");
                    decodeByteResults_AddTextInfoElement(activeInfo, consumableState, grid, grid_text);
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                if (consumableFound)
                {
                    ConsumablesPile.addElement(activeInfo);
                }

                consumableFound = false;

                // Index 10 is the fuser. Two-digit indices follow the same suffix rule, so its
                // state OID ends in "10.0".
                activeInfo = CreateConsumable(Printers.Common.ApplianceDefs.kATTR_FUSER);
                 
                try
                {
                    QueryConsumableModelNumber(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10", Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP10");
                    queryMaintenanceKitsCheckForNeg2(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10", Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10", "kOID_PRTMARKERSUPPLIESLEVEL10", "kOID_PRTMARKERSUPPLIESMAXCAPACITY10");
                    consumableFound = true;
                    
                }
                catch (Exception)
                {
                    //do nothing
                }
                try
                {
                    sbyte[] consumableState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "10.0", "kOID_CONSUMABLE_CURRENT_STATE10.0");
                    decodeByteResults_AddTextInfoElement(activeInfo, consumableState, grid, grid_text);
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                if (consumableFound)
                {
                    ConsumablesPile.addElement(activeInfo);
                }

                consumableFound = false;

                activeInfo = CreateConsumable(Printers.Common.ApplianceDefs.kATTR_ROLLER);
                 
                try
                {
                    QueryConsumableModelNumber(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11", Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP11");
                    queryMaintenanceKitsCheckForNeg2(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11", Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11", "kOID_PRTMARKERSUPPLIESLEVEL11", "kOID_PRTMARKERSUPPLIESMAXCAPACITY11");
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                try
                {
                    sbyte[] consumableState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "11.0", "kOID_CONSUMABLE_CURRENT_STATE11.0");
                    decodeByteResults_AddTextInfoElement(activeInfo, consumableState, grid, grid_text);
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                if (consumableFound)
                {
                    ConsumablesPile.addElement(activeInfo);
                }

                consumableFound = false;

                // Index 12 is the last slot probed here. State indices 13 to 15 belong to the
                // staple statuses read in DoTonerInfoQueries.
                activeInfo = CreateConsumable(Printers.Common.ApplianceDefs.kATTR_DOC_FEEDER_KIT);
                 
                try
                {
                    QueryConsumableModelNumber(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "12", Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP12");
                    queryMaintenanceKitsCheckForNeg2(activeInfo, Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "12", Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "12", "kOID_PRTMARKERSUPPLIESLEVEL12", "kOID_PRTMARKERSUPPLIESMAXCAPACITY12");
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                try
                {
                    sbyte[] consumableState = QueryBinaryObject(Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE
                       + "12.0", "kOID_CONSUMABLE_CURRENT_STATE12.0");
                    decodeByteResults_AddTextInfoElement(activeInfo, consumableState, grid, grid_text);
                    consumableFound = true;
                }
                catch (Exception)
                {
                    //do nothing
                }
                if (consumableFound)
                {
                    ConsumablesPile.addElement(activeInfo);
                }

                // Set only after all eight slots were tried, so the whole probe runs at most once
                // per instance.
                ConsumablesQueried = true;
            }
        }
        #endregion

        #region Get Bucket Level EioInfo Methods
        /// <summary>
        /// Hands the whole EIO collection to queryEioInfo with a fresh pile, using the same
        /// once-only flag pattern as the other Do* methods.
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
        #endregion

        #region Oids Methods

        /// <summary>
        /// Plain SNMP get OIDs that this class reads directly. They are grouped as in the query
        /// methods: the two charge counters; four cartridge blocks of level, max, date, description
        /// and serial; the four colour states; the three staple states; then description, level,
        /// max capacity and state for supply indices 5 to 12. Keep this list in step with the OIDs
        /// the Do* methods read.
        /// </summary>
        private static String[] bucketLevelOidsToQuery = 
            {
                Protocols.SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                Protocols.SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                Protocols.SnmpDefs.kOID_BLACK_TONER_LEVEL,
                Protocols.SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
                Protocols.SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                Protocols.SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                
                Protocols.SnmpDefs.kOID_CYAN_TONER_LEVEL,
                Protocols.SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
                Protocols.SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                Protocols.SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                
                Protocols.SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                Protocols.SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
                Protocols.SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                Protocols.SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                
                Protocols.SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                Protocols.SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
                Protocols.SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                Protocols.SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
                
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "13.0",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "14.0",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "15.0",

                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",
                
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
                
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0",
                
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "8.0",
                
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "9.0",
                
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "10.0",
                
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "11.0",
                
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "12",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "12",
                Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "12",
                Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "12.0",
                
                
            };

        /// <summary>
        /// Builds the OID request list from this class's direct OIDs plus the lists that the shared
        /// helper queries expose. Each plain string above is wrapped as an SnmpGet tuple. The
        /// method reads the static paper-size tables, so it must run after a constructor has built
        /// them.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            //Populate the list of Snmp Get Oids to query.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));

            // These helper lists are added as they are, since they already have the element type
            // of OidsListToQuery, unlike the plain strings above.
            OidsListToQuery.AddRange(RetrieveOids.QueryMonoDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);

            // The paper-size OIDs depend on the three static tables and the K* paper constants
            // passed here, so they follow whatever names createPaperSizeArray put into the tables.
            OidsListToQuery.AddRange(RetrieveOids.QuerySumMonoColorPaperSizeCountsOids(_comboPaperSizes, _monoPaperSizes,
                                                                                       _colorPaperSizes,
                                                                                       KPaperTotalCharge,
                                                                                       KPaperSimplexUnit,
                                                                                       KPaperSimplexCount, KPaperDuplexUnit,
                                                                                       KPaperDuplexCount));

            OidsListToQuery.AddRange(RetrieveOids.QueryMopyScanCountsOids);

            OidsListToQuery.AddRange(RetrieveOids.QueryTotalCopyPrintedCountOids);

            OidsListToQuery.AddRange(RetrieveOids.QueryCopyJobScanCountOids);

            OidsListToQuery.AddRange(RetrieveOids.QueryDigitalSendCountOids);

            OidsListToQuery.AddRange(RetrieveOids.QueryInFaxCountsOids);

            // One verification OID set per colour index, matching the
            // RetrieveCartridgeVerificationInfo calls with "1" to "4" in DoTonerInfoQueries.
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));

            // The last group is the EIO OIDs, obtained from a method call rather than a member
            // read like most helper lists above.
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }
        #endregion Protected Methods
        #endregion Methods
    }
}
