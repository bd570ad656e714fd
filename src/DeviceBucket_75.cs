/*
 * Collects billing data from one networked printer over SNMP: page counts, the four toner
 * cartridges, the fuser and collection unit, and EIO info, each group going into its own Pile for
 * later sending. Every Do*Queries method runs its body only while its queried flag is false,
 * starts a fresh Pile, fills it through base-class query helpers, and sets the flag last, so a
 * call that throws midway can be retried from scratch. The three paper size tables are static,
 * built once by the first constructor under a type lock, and read by both the page count queries
 * and the OID prefetch list. PopulateListWithSnmpGetOids gathers the OIDs these queries read into
 * OidsListToQuery in a fixed order, with the single OIDs taken from the static
 * bucketLevelOidsToQuery table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Protocols;
using MPSBilling.Printers.Common;
using log4net;

namespace MPSBilling
{
    /// <summary>
    /// Device model class built on HpTemplate; it overrides the four query hooks and supplies the
    /// OID slot numbers 1 to 6 that tie each toner, the fuser and the collection unit to their SNMP
    /// entries.
    /// </summary>
    public class DeviceBucket_75 : HpTemplate
    {
        // Used to store the static paper sizes list.
        private static String[][] _comboPaperSizes = null;
        /// <summary>
        /// Mono table; it is also the null test that decides whether all three tables still need
        /// building, since all three are assigned together inside one lock.
        /// </summary>
        private static String[][] _monoPaperSizes = null;
        /// <summary>
        /// Color table, built from the same name list as the mono and combo tables but paired with
        /// ColorPaperSizeOids.
        /// </summary>
        private static String[][] _colorPaperSizes = null;

        /// <summary>
        /// Hands credentials and address to the base class first, so the base is set up before the
        /// shared tables are touched.
        /// </summary>
        public DeviceBucket_75(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Runs on every construction, but only the first one builds anything; later calls take
            // the lock, see the mono table set and return.
            this.createPaperSizeArray();
        }

        /// <summary>
        /// Creates the Combo, Mono, and Color Paper size arrays.
        /// These have been placed in a static so the device starts querying it only gets done the first time.
        /// </summary>
        private void createPaperSizeArray()
        {
            // Locks the type, not the instance, so two instances built at once on different
            // threads cannot both see null or see the mono array before the other two.
            lock (typeof(DeviceBucket_75))
            {
                // Checked inside the lock, so a second thread blocked on the lock sees the tables
                // the first thread just assigned and skips rebuilding them.
                if (_monoPaperSizes == null)
                {
                    // One name list feeds all three tables; each BuildPaperSizeArray call pairs
                    // these names with a different OID set, so the order here fixes the row order
                    // in every table.
                    String[] paperSizeNames =
                    {
                        ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_85X13_10,
                        ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_A6_24, ApplianceDefs.kATTR_A5_25, ApplianceDefs.kATTR_A4_26,
                        ApplianceDefs.kATTR_16K_195X270_34, ApplianceDefs.kATTR_JISB6_44, ApplianceDefs.kATTR_JISB5_45, 
                        ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_4X6_74, ApplianceDefs.kATTR_5X8_75, ApplianceDefs.kATTR_MONARCH_80, 
                        ApplianceDefs.kATTR_COM10_81, ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTC6_92, 
                        ApplianceDefs.kATTR_INTB5_100, ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_ENV9_102, ApplianceDefs.kATTR_UNKNOWN_32767,
                    };

                    // Combo rows use CombinedTotalPaperSizeOids, while mono and color rows use
                    // their own OID sets; the last argument is passed through to the builder as
                    // given.
                    _comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, CombinedTotalPaperSizeOids, 2);
                    _monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);
                    _colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, ColorPaperSizeOids, 6);
                }
            }
        }


        /// <summary>
        /// Builds three TrackedInfo records (mono, color, then all) and adds them in that order,
        /// then lets the helper queries append their own records to the same pile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                // A new pile replaces any earlier one, so records from an earlier attempt that
                // threw before the flag was set are dropped.
                PageCountsPile = new Pile();

                // Holds the mono duplex/simplex total; -1 from the helper means no usable value
                // and blocks the combined total below.
                int monoDimplexTotal;
                TrackedInfo monoPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, 
                    ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);

                // The constant's name is passed as text next to its value, matching every other
                // query call in this file.
                queryDiskTotalPageCount(monoPageCounts, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");

                // Runs after the charge query on the same record, so both results end up on the
                // one mono record that is then added to the pile.
                monoDimplexTotal = queryMonoDimplexPageCounts(monoPageCounts);
                PageCountsPile.addElement(monoPageCounts);


                // Same pattern as mono, on a separate record and with a separate -1 check.
                int colorDimplexTotal;
                TrackedInfo colorPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, 
                    ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);

                queryDiskTotalPageCount(colorPageCounts, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");

                colorDimplexTotal = queryColorDimplexPageCounts(colorPageCounts);                
                PageCountsPile.addElement(colorPageCounts);

                TrackedInfo totalPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, 
                    ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // The all-colors record uses the overload with no OID argument, unlike the mono
                // and color records above.
                queryDiskTotalPageCount(totalPageCounts);

                // Both totals must be valid; for example, mono 500 and color -1 skips the combined
                // dimplex counts, but the total record is still added below.
                if (-1 != monoDimplexTotal && -1 != colorDimplexTotal)
                {
                    addTotalDimplexPageCounts(totalPageCounts, monoDimplexTotal, colorDimplexTotal);
                }

                // Add Total to Billing Device.
                PageCountsPile.addElement(totalPageCounts);

                //Query those OIDs that are less consistent across various devices
                querySumMonoColorPaperSizeCounts(PageCountsPile, _comboPaperSizes, _monoPaperSizes, _colorPaperSizes);
                // Each of these helpers takes the whole pile and adds its own records, so their
                // order sets the order of records after the three totals.
                queryMopyScanCounts(PageCountsPile);
                queryTotalCopyPrintedCount(PageCountsPile);
                queryCopyJobScanCount(PageCountsPile);
                queryDigitalSendCount(PageCountsPile);
                queryInFaxCounts(PageCountsPile);
                // Set only after every query returns; if any helper throws, the flag stays false
                // and the next call redoes all queries with a new pile.
                PageCountsQueried = true;
            }
        }


        /// <summary>
        /// Queries the four cartridges in slots 1 to 4, then their state bytes, and finally chooses
        /// which of the four records go into the pile.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // All four records exist from the start, so the state decoding and the final
                // choice below can use each one even when its level query failed.
                TrackedInfo blacktonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyantonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentatonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowtonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Set true only once the level query succeeds; it is the main test for adding the
                // black record at the end.
                bool black_toner_installed = false;

                try
                {
                    //Get the toner level
                    //30.11.1.1.8.1 == ricoh_message_kit "black-toner.remaining"
                    //30.11.1.1.9.1 == ricoh_message_kit "black-toner.capacity"
                    queryToner_Ink_Levels(blacktonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    // Placed right after the level query, so a later NoDataAddedException from the
                    // date, model or serial query still leaves the cartridge counted as installed.
                    black_toner_installed = true;

                    //Get the mfg date
                    queryConsumStatManufactDate(blacktonerInfo,SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,"kOID_BLACK_CART_MANUFACTURE_DATE");

                    //Get the ModelNumber
                    QueryConsumableModelNumber(blacktonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP+"1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");

                    //Get the serial #
                    queryConsumStatCartSerialNum(blacktonerInfo,SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,"kOID_BLACK_CART_SERIAL_NUMBER");

                    // The slot string "1" is the same index used for the supplies description OID
                    // above and the state OID "1.0" below; cyan, magenta and yellow use 2, 3 and
                    // 4.
                    RetrieveCartridgeVerificationInfo(blacktonerInfo, "1");
                }
                catch (NoDataAddedException)
                {
                }

                // Same pattern as black: only NoDataAddedException is caught here, so any other
                // exception leaves the method and TonerInfosQueried stays false.
                bool cyan_toner_installed = false;

                try
                {
                    queryToner_Ink_Levels(cyantonerInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    cyan_toner_installed = true;

                    //Get the mfg date
                    queryConsumStatManufactDate(cyantonerInfo,SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,"kOID_CYAN_CART_MANUFACTURE_DATE");

                    //Get the ModelNumber
                    QueryConsumableModelNumber(cyantonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP+"2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");

                    //Get the serial #
                    queryConsumStatCartSerialNum(cyantonerInfo,SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,"kOID_CYAN_CART_SERIAL_NUMBER");

                    // Slot "2" ties cyan to description entry 2 and state entry "2.0".
                    RetrieveCartridgeVerificationInfo(cyantonerInfo, "2");
                }
                catch (NoDataAddedException)
                {
                }

                bool magenta_toner_installed = false;

                try
                {
                    queryToner_Ink_Levels(magentatonerInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    magenta_toner_installed = true;

                    //Get the mfg date
                    queryConsumStatManufactDate(magentatonerInfo,SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,"kOID_MAGENTA_CART_MANUFACTURE_DATE");

                    //Get the ModelNumber
                    QueryConsumableModelNumber(magentatonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP+"3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");

                    //Get the serial #
                    queryConsumStatCartSerialNum(magentatonerInfo,SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,"kOID_MAGENTA_CART_SERIAL_NUMBER");

                    // Slot "3" ties magenta to description entry 3 and state entry "3.0".
                    RetrieveCartridgeVerificationInfo(magentatonerInfo, "3");
                }
                catch (NoDataAddedException)
                {
                }

                bool yellow_toner_installed = false;

                try
                {
                    queryToner_Ink_Levels(yellowtonerInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    yellow_toner_installed = true;

                    //Get the mfg date
                    queryConsumStatManufactDate(yellowtonerInfo,SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,"kOID_YELLOW_CART_MANUFACTURE_DATE");

                    //Get the ModelNumber
                    QueryConsumableModelNumber(yellowtonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP+"4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");

                    //Get the serial #
                    queryConsumStatCartSerialNum(yellowtonerInfo,SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,"kOID_YELLOW_CART_SERIAL_NUMBER");

                    // Slot "4" ties yellow to description entry 4 and state entry "4.0".
                    RetrieveCartridgeVerificationInfo(yellowtonerInfo, "4");
                }
                catch (NoDataAddedException)
                {
                }

                // All four state values are fetched before any decoding, and a single catch covers
                // the whole block, so one failed fetch skips decoding for every color.
                try
                {
                    //This is where we query for things that only show up when a toner low or out condition exists.
                    //10.3.1.67.1.4.1 == kOID_CONSUMABLE_CURRENT_STATE = ricoh_message_kit "sentinel/sentinel-next/sentinel-cartridge-low/sentinel-cartridge-info/sentinel-cartridge-state"
                    sbyte[] blackValue = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                    // A null result here would throw at the .Length reads below and end up in the
                    // catch, with the same effect as a failed fetch.
                    sbyte[] cyanValue = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                    sbyte[] magentaValue = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                    sbyte[] yellowValue = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");

                    // Row i of this table goes with row i of stringResults; rows one and two both
                    // produce the low alert and rows three and four both produce the out alert.
                    sbyte[][] bitFields = {
                        new sbyte[] {(sbyte)SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK },
                        new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK },
                        new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK },
                        new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK }
                    };
                    // Every row writes the same control panel state element, so whichever matching
                    // row the decoder applies last sets the value.
                    string[][] stringResults = {
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT },
                        new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT },
                    };

                    // Decoding runs only when authenticateCartridge returns true for this value,
                    // its full length and the given constants; a false result leaves the record
                    // without a panel state.
                    if (authenticateCartridge(blacktonerInfo, blackValue, blackValue.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(blacktonerInfo, blackValue, bitFields, stringResults);
                    }

                    // Each color is checked and decoded on its own, so a false result for cyan
                    // does not stop magenta or yellow.
                    if (authenticateCartridge(cyantonerInfo, cyanValue, cyanValue.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(cyantonerInfo, cyanValue, bitFields, stringResults);
                    }

                    if (authenticateCartridge(magentatonerInfo, magentaValue, magentaValue.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(magentatonerInfo, magentaValue, bitFields, stringResults);
                    }

                    if (authenticateCartridge(yellowtonerInfo, yellowValue, yellowValue.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(yellowtonerInfo, yellowValue, bitFields, stringResults);
                    }
                }
                catch (Exception)
                {
                }

                // OK, at this point we've decided what toner Info records to place in the pile.
                // At a minimum, the panel state is needed.  If the device doesn't support
                // the toner level query, we still need to use the panel state, so check to
                // see whether the toner level is installed.  Then check the control panel
                // state as the last condition.  This ensures that for color devices, if there
                // is a non-black toner installed, but there is no panel state object, it will
                // still be added to the pile.
                if (black_toner_installed)
                {
                    TonerInfoPile.addElement(blacktonerInfo);
                }
                else if (blacktonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    // The decode step above is where this method writes the panel state element,
                    // so this branch keeps a cartridge whose level query failed but whose state
                    // bytes reported low or out.
                    TonerInfoPile.addElement(blacktonerInfo);
                }

                // Same two-step choice as black; a cartridge with neither a level nor a panel
                // state is left out of the pile.
                if (cyan_toner_installed)
                {
                    TonerInfoPile.addElement(cyantonerInfo);
                }
                else if (cyantonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(cyantonerInfo);
                }

                if (magenta_toner_installed)
                {
                    TonerInfoPile.addElement(magentatonerInfo);
                }
                else if (magentatonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(magentatonerInfo);
                }

                if (yellow_toner_installed)
                {
                    TonerInfoPile.addElement(yellowtonerInfo);
                }
                else if (yellowtonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(yellowtonerInfo);
                }

                // Reached only if no exception escaped, which with the narrow catches above means
                // no non-NoDataAddedException error came from the per-color queries.
                TonerInfosQueried = true;
            }
        }



     
        /// <summary>
        /// Handles two units in separate blocks, the fuser in slot 5 and the collection unit in
        /// slot 6, and reuses one installed flag that is reset between them.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                // Shared by both blocks; it decides whether each unit's record is added to the
                // pile.
                bool maintenance_kit_installed = false;

                // A fresh pile each time the body runs, so a retry after an exception escaped does
                // not carry old records.
                ConsumablesPile = new Pile();
                {
                    // Here we query Fuser Maintenance Kit (black toner removal cartridge).  We use
                    // this state to determine a low or out condition.

                    TrackedInfo fuserinfo = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                    try
                    {
                        // A successful level and capacity read marks the fuser installed; any
                        // exception skips the model number query but the state check below still
                        // runs.
                        queryMaintenanceKitsCheckForNeg2(fuserinfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL+"5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY+"5",
                            "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                        maintenance_kit_installed = true;

                        // Runs after the flag is set, so a failure here does not drop the fuser
                        // record.
                        QueryConsumableModelNumber(fuserinfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    }
                    catch (Exception)
                    {
                    }

                    // check manitenace kit state.
                    try
                    {
                        //30.2.1.1.9.5.1 == kOID_CONSUMABLE_CURRENT_STATE= ricoh_message_kit "sentinel/sentinel-collection/sentinel-unit-low/sentinel-unit-info/sentinel-unit-state"
                        sbyte[] results = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0", "kOID_CONSUMABLE_CURRENT_STATE5.0");

                        // Only low and out masks are checked for the fuser, mapped to the low and
                        // out alerts in stringResults.
                        sbyte[][] bitFields = {
                            new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK },
                            new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }
                    };
                        string[][] stringResults = {
                        new string[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                        new string[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                    };

                        decodeByteResults_AddTextInfoElement(fuserinfo, results, bitFields, stringResults);

                        // A low or out state on the front panel means the kit is present.
                        if (fuserinfo.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) != null)
                        {
                            // A decoded panel state alone is enough to add the fuser, even when
                            // the level query above failed.
                            maintenance_kit_installed = true;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // The fuser is added if either the level query succeeded or the state bytes
                    // produced a panel state.
                    if (maintenance_kit_installed)
                    {
                        // Add to pile for sending to NDS.
                        ConsumablesPile.addElement(fuserinfo);
                    }
                }

                // collection Unit (color toner removal cartridge)
                {
                    // Reset so the fuser result does not carry over into the collection unit
                    // decision.
                    maintenance_kit_installed = false;

                    // Only the state bytes and the model number are queried for the collection
                    // unit; no level or capacity OID is read for slot 6.
                    TrackedInfo collectionUnitInfo = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
                    try
                    {
                        //30.2.1.1.9.5.1 == kOID_CONSUMABLE_CURRENT_STATE = ricoh_message_kit "sentinel/sentinel-collection/sentinel-unit-low/sentinel-unit-info/sentinel-unit-state"
                        sbyte[] results = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0", "kOID_CONSUMABLE_CURRENT_STATE6.0");

                        // Same two masks and alerts as the fuser, read from state entry "6.0".
                        sbyte[][] bitFields = {
                            new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK },
                            new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }
                        };
                        string[][] stringResults = {
                            new string[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                            new string[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                        };

                        decodeByteResults_AddTextInfoElement(collectionUnitInfo, results, bitFields, stringResults);

                        // check maintenance kit state...if cannot find it, or if only present
                        // low or out message
                        // for Collection Unit, then we need to set Collection Unit to be ok.
                        // This is because these devices are configured to display Fuser Maintenance
                        // low or out warning on front panel, but do not know how to display Collection
                        // Unit low or out Warning on front panel.

                        if (collectionUnitInfo.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) == null)
                        {
                            // With no decoded panel state the unit is reported as OK under the
                            // maintenance kit element instead.
                            AddTextInfo(collectionUnitInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
                            maintenance_kit_installed = true;
                        }
                        else
                        {
                            // The value was written by the decoder from stringResults, so it is
                            // expected to be the low or the out alert; an exact ordinal match
                            // copies it to the maintenance kit element.
                            String state = collectionUnitInfo.getElement(ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT).Value;
                            if (state != null)
                            {
                                if ((String.CompareOrdinal(state, SnmpDefs.kALERT_OUT) == 0) ||
                                   (String.CompareOrdinal(state, SnmpDefs.kALERT_LOW) == 0))
                                {
                                    AddTextInfo(collectionUnitInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, state);
                                    maintenance_kit_installed = true;
                                }
                            }
                        }

                        // Reached only if the state query and decoding above did not throw.
                        QueryConsumableModelNumber(collectionUnitInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                        // Marks the unit installed once the model number query returns, whatever
                        // the branches above decided, so the flag is false only when an exception
                        // was thrown before any of these assignments.
                        maintenance_kit_installed = true; // hack to force out warning.
                    }
                    catch (Exception)
                    {
                    }

                    // The collection unit record goes into the pile under the same flag rule as
                    // the fuser record.
                    if (maintenance_kit_installed)
                    {
                        // Add to pile for sending to NDS.
                        ConsumablesPile.addElement(collectionUnitInfo);
                    }
                }

                // Both unit blocks catch every Exception, so this flag is set on every run that
                // reaches this point.
                ConsumablesQueried = true;
            }
        }

        //EioInfo object
        protected internal override void DoEioInfoQueries()
        {
            // Unlike the other hooks, this one leaves the filling of the pile entirely to
            // queryEioInfo.
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();

                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// We use this method to use Lazy Evaluation for our Snmp Queries.
        /// This will get all those queries which are defined as concrete Get Operations rather than Walk
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // Order Matters here!
            OidsListToQuery.AddRange(bucketLevelOidsToQuery
                .Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));
            // After the bucket-level OIDs, each RetrieveOids list is appended as supplied, with no
            // change to its operation type.
            OidsListToQuery.AddRange(RetrieveOids.QueryMonoDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);
            // Built from the static tables, which the constructor has already filled for any
            // instance that can reach this method.
            OidsListToQuery.AddRange(RetrieveOids.QuerySumMonoColorPaperSizeCountsOids(
                _comboPaperSizes,
                _monoPaperSizes,
                _colorPaperSizes,
                KPaperTotalCharge,
                KPaperSimplexUnit,
                KPaperSimplexCount,
                KPaperDuplexUnit,
                KPaperDuplexCount));
            // These five lists follow the same order as the helper calls that end
            // DoPageCountQueries.
            OidsListToQuery.AddRange(RetrieveOids.QueryMopyScanCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryTotalCopyPrintedCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopyJobScanCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDigitalSendCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryInFaxCountsOids);
            // Slots 1 to 4 are the same indices the toner queries pass to
            // RetrieveCartridgeVerificationInfo.
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
            // EIO OIDs are added last, matching DoEioInfoQueries being a separate hook.
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }

        /// <summary>
        /// Single OIDs that this file's query calls use directly: the two charge totals, each toner
        /// slot's level, capacity, date, description and serial, the state entries 1.0 to 6.0, and
        /// the fuser and collection unit entries for slots 5 and 6; PopulateListWithSnmpGetOids
        /// marks each one as a Get.
        /// </summary>
        private static string[] bucketLevelOidsToQuery =
        {
            // This needs to be filled in with all Snmp.Get() OIDs and snmp.walk()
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

                // Toner bitfields
                SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
                SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
                SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
                SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",

                // Fuser level and max capacity
                SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
                // Fuser model number
                SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                // Fuser bitfield
                SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",

                // Collection Unit bitfield
                SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
                // Collection Unit model number
                SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
        };
    }
}
