/*
 * Builds page-count and toner records for a four-colour device on top of HpTemplate by replacing
 * its two query hooks. DoPageCountQueries fills PageCountsPile with print totals, then passes the
 * same pile to helper calls for scan and copy counts. DoTonerInfoQueries fills TonerInfoPile with
 * one TrackedInfo per colour, in black, cyan, magenta, yellow order. Each hook is guarded by a
 * flag set only at its end, so repeated calls reuse the piles, and a run that throws early starts
 * over from a fresh pile. Toner records gather level, model and serial data, then read a status
 * token that can add a control-panel-state element.
 */
using System;

using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using EapNetworkLib;

namespace MPSBilling
{
    /// <summary>
    /// The constructor only forwards credentials and address to HpTemplate, which supplies the
    /// query helpers and piles used below.
    /// </summary>
    public class DeviceBucket_63 : HpTemplate
    {
        public DeviceBucket_63(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// No try block guards these queries, so an exception from any of them leaves
        /// PageCountsQueried false and reaches the caller; the entries already added are discarded
        /// when the next call creates a new pile.
        /// </summary>
        internal protected override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                
                //cpageCount
                QueryEnginePageCount(pageCounts);

                // Added before pageCounts is reassigned, so the pile keeps two distinct records:
                // the all-pages total first and the colour total second.
                PageCountsPile.addElement(pageCounts);

                //cpageCountColor
                pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);

                queryColorPageCount(pageCounts);
                PageCountsPile.addElement(pageCounts);

                //    Flatbed Scanner
                queryIntegerObjectAndAddToPile(PageCountsPile,
                    ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                    SnmpDefs.kOID_SCANNER_FLATBED_PAGE_COUNT, "kOID_SCANNER_FLATBED_PAGE_COUNT");

                // Like the integer-query calls around it, queryAllCopierCount receives the pile
                // rather than a record, so it adds its own entries. The surrounding calls all use
                // kATTR_SCAN with kATTR_ALL and tell their records apart by their OID and by
                // kATTR_TOTAL, kATTR_TOCOPY or kATTR_TOFOLDER.
                queryAllCopierCount(PageCountsPile);

                //    Flatbed Copier
                queryIntegerObjectAndAddToPile(PageCountsPile,
                    ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOCOPY, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                    SnmpDefs.kOID_COPIER_FLATBED_PAGE_COUNT, "kOID_COPIER_FLATBED_PAGE_COUNT");

                //    Flatbed Scanner
                queryIntegerObjectAndAddToPile(PageCountsPile,
                    ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOFOLDER, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                    SnmpDefs.kOID_SCAN_FLATBED_PAGE_COUNT, "kOID_SCAN_FLATBED_PAGE_COUNT");

                // Reached only when no count call threw, which is what lets a failed run be
                // retried.
                PageCountsQueried = true;
            }
        }


        

        /// <summary>
        /// Each colour runs in two phases: its own try for level, model and serial queries, then
        /// one shared try that reads and decodes all four status tokens. A colour reaches
        /// TonerInfoPile only if its level query returned or if decoding left a control-panel-state
        /// element on it.
        /// </summary>
        internal protected override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // All four records are created before any query, because the status phase and the
                // pile step refer to every one of them even when its level query failed.
                TrackedInfo ink_black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo ink_cyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo ink_magenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo ink_yellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                //
                //	Black
                //     BLACK Query Toner Levels
                var blackOkayToSetText = false;
                // If queryToner_Ink_Levels throws NoDataAddedException, the flag below stays false
                // and the model and serial queries for black are skipped; other exception types
                // are not caught here and leave the method.
                try
                {
                    queryToner_Ink_Levels(ink_black, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    // Set right after the level query and before the model and serial queries, so
                    // a NoDataAddedException from those later calls still leaves the flag true.
                    blackOkayToSetText = true;

                    //     BLACK Query Cartridge Model Number
                    QueryConsumableModelNumber(ink_black, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");

                    //     BLACK Query Cartridge Serial Number
                    queryConsumStatCartSerialNum(ink_black, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                }
                catch (NoDataAddedException ex)
                {
                    // toner level is a must for estimate calculation, but should not stop further processes
                }



                //	Cyan
                //     CYAN Query Toner Levels
                var cyanOkayToSetText = false;
                try
                {
                    queryToner_Ink_Levels(ink_cyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    cyanOkayToSetText = true;

                    //     CYAN Query Cartridge Model Number
                    QueryConsumableModelNumber(ink_cyan, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");

                    //     CYAN Query Cartridge Serial Number
                    queryConsumStatCartSerialNum(ink_cyan, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                }
                catch (NoDataAddedException ex)
                {
                    // toner level is a must for estimate calculation, but should not stop further processes
                }



                //	Magenta
                //     MAGENTA Query Toner Levels
                var magentaOkayToSetText = false;
                try
                {
                    queryToner_Ink_Levels(ink_magenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    magentaOkayToSetText = true;

                    //     MAGENTA Query Cartridge Model Number
                    QueryConsumableModelNumber(ink_magenta, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");

                    //     MAGENTA Query Cartridge Serial Number
                    queryConsumStatCartSerialNum(ink_magenta, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                }
                catch (NoDataAddedException ex)
                {
                    // toner level is a must for estimate calculation, but should not stop further processes
                }



                //	Yellow
                //     YELLOW Query Toner Levels
                var yellowOkayToSetText = false;
                try
                {
                    queryToner_Ink_Levels(ink_yellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    yellowOkayToSetText = true;

                    //     yellow Query Cartridge Model Number
                    QueryConsumableModelNumber(ink_yellow, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");

                    //     YELLOW Query Cartridge Serial Number
                    queryConsumStatCartSerialNum(ink_yellow, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                }
                catch (NoDataAddedException ex)
                {
                    // toner level is a must for estimate calculation, but should not stop further processes
                }


                
                // All four tokens are fetched before any is checked, so an exception from any
                // fetch skips authentication and decoding for every colour, and one thrown while
                // checking a colour skips the colours after it. The catch swallows every exception
                // type.
                try
                {
                    sbyte[] blackSnmpToken = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                    sbyte[] cyanSnmpToken = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                    sbyte[] magentaSnmpToken = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                    sbyte[] yellowSnmpToken = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");

                    // Rows pair by index with ResultStatus: row 0 with the low alert, and rows 1
                    // and 2 both with the out alert, so the out and past-out masks produce the
                    // same text.
                    sbyte[][] ResultMask = { new sbyte[]{ SnmpDefs.kTWO, SnmpDefs.kLOW_MASK },
                                                new sbyte[]{ SnmpDefs.kTWO, SnmpDefs.kOUT_MASK },
                                                new sbyte[]{ SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK }
                                    };
                    string[][] ResultStatus = { new string[]{ ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                                                 new string[]{ ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } ,
                                                 new string[]{ ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }
                                    };

                    // Decoding happens only when authenticateCartridge returns true for that
                    // token; the same masks and statuses serve every colour.
                    if (authenticateCartridge(ink_black, blackSnmpToken, blackSnmpToken.Length, SnmpDefs.kZERO,
                        SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                        decodeByteResults_AddTextInfoElement(ink_black, blackSnmpToken, ResultMask, ResultStatus); //SNMP Authentication
                    if (authenticateCartridge(ink_cyan, cyanSnmpToken, cyanSnmpToken.Length, SnmpDefs.kZERO,
                        SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                        decodeByteResults_AddTextInfoElement(ink_cyan, cyanSnmpToken, ResultMask, ResultStatus); //SNMP Authentication
                    if (authenticateCartridge(ink_magenta, magentaSnmpToken, magentaSnmpToken.Length, SnmpDefs.kZERO,
                        SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                        decodeByteResults_AddTextInfoElement(ink_magenta, magentaSnmpToken, ResultMask, ResultStatus); //SNMP Authentication
                    if (authenticateCartridge(ink_yellow, yellowSnmpToken, yellowSnmpToken.Length, SnmpDefs.kZERO,
                        SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                        decodeByteResults_AddTextInfoElement(ink_yellow, yellowSnmpToken, ResultMask, ResultStatus); //SNMP Authentication
                }
                catch (Exception ex)
                {
                }



                //If the black ink element reported sucessfully, add it to the pile. Also add it to the pile if we recived an error and added text elements
                //(usually because snmp authentication failed)
                if (blackOkayToSetText)
                {
                    // Both branches add the same record, so it is added once whether the level
                    // query returned or only the status phase left a panel-state element; a colour
                    // with neither is left out of the pile.
                    TonerInfoPile.addElement(ink_black);
                }
                else if (ink_black.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(ink_black);
                }

                // Same rule for cyan; the pile order is always black, cyan, magenta, yellow, minus
                // any colour that was left out.
                if (cyanOkayToSetText)
                {
                    TonerInfoPile.addElement(ink_cyan);
                }
                else if (ink_cyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(ink_cyan);
                }

                if (magentaOkayToSetText)
                {
                    TonerInfoPile.addElement(ink_magenta);
                }
                else if (ink_magenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(ink_magenta);
                }

                if (yellowOkayToSetText)
                {
                    TonerInfoPile.addElement(ink_yellow);
                }
                else if (ink_yellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(ink_yellow);
                }

                // Set only after all four colours are weighed, so a later call returns without
                // touching TonerInfoPile.
                TonerInfosQueried = true;
            }
        }
    }
}
