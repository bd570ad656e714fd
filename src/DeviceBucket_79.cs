/*
 * Collects page counts and four-color toner data from a device over SNMP and stores them in Pile
 * collections inherited from HpTemplate. DoPageCountQueries builds two page-count entries:
 * print/all/total, filled from the engine and duplex queries, and print/color/total.
 * DoTonerInfoQueries builds one entry per color from level, manufacture date, model and serial
 * queries, then reads each consumable's binary state, checks it and decodes alert text into the
 * same entries. Each method fills its pile only when its Queried flag is false and sets the flag
 * at the end, so later calls leave the piles unchanged. The static OID table and
 * PopulateListWithSnmpGetOids list the same OIDs these queries read, for building a list of GET
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using MPSBilling.Protocols;
using MPSBilling.Printers.Common;

using EapNetworkLib;

namespace MPSBilling
{
    // There are three types of buckets in our current model:
    // 1. TEMPLATE. Scar, OID, SNMP stuff. System group/S-W ver 8
    // 2. LJ3330. PML/XML stuff
    public class DeviceBucket_79 : HpTemplate
    {
        /// <summary>
        /// Adds no state of its own; credentials and address go straight to the base template.
        /// </summary>
        public DeviceBucket_79(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {}

        /// <summary>
        /// Builds the page-count pile once. Entries are added in a fixed order: all-total first,
        /// then color-total.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // The flag is set only after both entries are added, so if any query throws, the flag
            // stays false and the next call starts over with a fresh pile.
            if (!PageCountsQueried)
            {
                // A new Pile replaces any earlier pile, so entries left by a failed earlier
                // attempt are dropped rather than duplicated.
                PageCountsPile = new Pile();

                //PRINT/ALL/TOTAL//

                TrackedInfo countInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                         ApplianceDefs.kATTR_ALL,
                                                         ApplianceDefs.kATTR_TOTAL);

                // The engine count and the duplex query below write into the same countInfo, so
                // the all-total entry holds both values.
                QueryEnginePageCount(countInfo);

                // Get the duplex FUI sheet count.
                // We will use this to figure the duplex impression count.
                queryDuplexPageCount(countInfo);

                // Added only after both queries have run, so the stored entry already carries the
                // engine and duplex data.
                PageCountsPile.addElement(countInfo);



                //PRINT/COLOR/TOTAL//
                countInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                             ApplianceDefs.kATTR_COLOR,
                                             ApplianceDefs.kATTR_TOTAL);

                // The color total goes into its own entry, separate from the all-total entry.
                queryColorPageCount(countInfo);

                PageCountsPile.addElement(countInfo);

                // Marks the pile complete. Until this line runs, the Queried guard lets the method
                // run again.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Builds one TrackedInfo per color, fills it from SNMP, and adds to the pile only the
        /// entries that got data.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                // Replaced on every run that passes the guard, so a repeated run does not add
                // duplicate entries.
                TonerInfoPile = new Pile();

                // The supplies-description suffixes used below map 1 to black, 2 to cyan, 3 to
                // magenta and 4 to yellow, matching the order of these four entries.
                TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanToner = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaToner = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowToner = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Each flag records whether that color's level query returned without throwing.
                // The flags decide below whether the entry is kept.
                bool blackOk = false;
                bool cyanOk = false;
                bool magentaOk = false;
                bool yellowOk = false;

                // Each color has its own try, so a NoDataAddedException for one color does not
                // skip the others. Within a color, a throw stops the remaining detail queries for
                // that color only.
                try
                {
                    queryToner_Ink_Levels(blackToner,
                                          SnmpDefs.kOID_BLACK_TONER_LEVEL,
                                          SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);

                    // Set right after the level query so the entry is still kept if the date,
                    // model or serial query that follows throws.
                    blackOk = true;

                    queryConsumStatManufactDate(blackToner,
                                                SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                                "kOID_BLACK_CART_MANUFACTURE_DATE");

                    // The suffix 1 selects black's supplies description. The last argument is the
                    // OID's name, passed as text.
                    QueryConsumableModelNumber(blackToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP1");

                    queryConsumStatCartSerialNum(blackToner,
                                                 SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                                                 ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                                 "kOID_BLACK_CART_SERIAL_NUMBER");
                }
                catch (NoDataAddedException) { }

                try
                {
                    queryToner_Ink_Levels(cyanToner,
                                          SnmpDefs.kOID_CYAN_TONER_LEVEL,
                                          SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);

                    cyanOk = true;

                    queryConsumStatManufactDate(cyanToner,
                                                SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                                "kOID_CYAN_CART_MANUFACTURE_DATE");

                    QueryConsumableModelNumber(cyanToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP2");

                    queryConsumStatCartSerialNum(cyanToner,
                                                 SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                                                 ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                                 "kOID_CYAN_CART_SERIAL_NUMBER");
                }
                catch (NoDataAddedException) { }

                try
                {
                    queryToner_Ink_Levels(magentaToner,
                                          SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                                          SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);

                    magentaOk = true;

                    queryConsumStatManufactDate(magentaToner,
                                                SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                                "kOID_MAGENTA_CART_MANUFACTURE_DATE");

                    QueryConsumableModelNumber(magentaToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP3");

                    queryConsumStatCartSerialNum(magentaToner,
                                                 SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                                                 ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                                 "kOID_MAGENTA_CART_SERIAL_NUMBER");
                }
                catch (NoDataAddedException) { }

                try
                {
                    queryToner_Ink_Levels(yellowToner,
                                          SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                                          SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);

                    yellowOk = true;

                    queryConsumStatManufactDate(yellowToner,
                                                SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                                                ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                                "kOID_YELLOW_CART_MANUFACTURE_DATE");

                    QueryConsumableModelNumber(yellowToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP4");

                    queryConsumStatCartSerialNum(yellowToner,
                                                 SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                                                 ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                                 "kOID_YELLOW_CART_SERIAL_NUMBER");
                }
                catch (NoDataAddedException) { }

                // One try covers all four state reads and all decoding, and it catches any
                // exception type. Because all four reads come before any decoding, a failure
                // reading cyan, for example, leaves even black undecoded.
                try
                {
                    // Suffixes 1.0 to 4.0 follow the same black, cyan, magenta, yellow order as
                    // the entries.
                    sbyte[] blackCurrState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
                                                               "kOID_CONSUMABLE_CURRENT_STATE1.0");

                    sbyte[] cyanCurrState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
                                                              "kOID_CONSUMABLE_CURRENT_STATE2.0");

                    sbyte[] magentaCurrState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
                                                                 "kOID_CONSUMABLE_CURRENT_STATE3.0");

                    sbyte[] yellowCurrState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
                                                                "kOID_CONSUMABLE_CURRENT_STATE4.0");
                    // mask and sValue are parallel tables with four rows each. Rows 0 and 1 pair
                    // with the low alert and rows 2 and 3 with the out alert, all written under
                    // the control-panel state element. Keep the row counts and order matched when
                    // editing either table.
                    sbyte[][] mask = new sbyte[][] { new sbyte[] { (sbyte)SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK },
                          new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK },
                          new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK },
                          new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK} };

                    String[][] sValue = new String[][] { new String[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                          new String[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                          new String[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT },
                          new String[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };

                    // Decoding runs only when authenticateCartridge returns true for the whole
                    // array. If a read returned null, .Length throws here, and the outer catch
                    // then skips every later color's decoding.
                    if (authenticateCartridge(blackToner,
                                              blackCurrState,
                                              blackCurrState.Length,
                                              SnmpDefs.kZERO,
                                              SnmpDefs.kTHREE,
                                              SnmpDefs.kVALID_STATUS_MASK))
                    {
                        // This can add the control-panel state element. The keep rule below uses
                        // that element for entries whose level query failed.
                        decodeByteResults_AddTextInfoElement(blackToner,
                                                             blackCurrState,
                                                             mask,
                                                             sValue);
                    }

                    if (authenticateCartridge(cyanToner,
                                              cyanCurrState,
                                              cyanCurrState.Length,
                                              SnmpDefs.kZERO,
                                              SnmpDefs.kTHREE,
                                              SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(cyanToner,
                                                             cyanCurrState,
                                                             mask,
                                                             sValue);
                    }

                    if (authenticateCartridge(magentaToner,
                                              magentaCurrState,
                                              magentaCurrState.Length,
                                              SnmpDefs.kZERO,
                                              SnmpDefs.kTHREE,
                                              SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(magentaToner,
                                                             magentaCurrState,
                                                             mask,
                                                             sValue);
                    }

                    if (authenticateCartridge(yellowToner,
                                              yellowCurrState,
                                              yellowCurrState.Length,
                                              SnmpDefs.kZERO,
                                              SnmpDefs.kTHREE,
                                              SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(yellowToner,
                                                             yellowCurrState,
                                                             mask,
                                                             sValue);
                    }
                }
                catch (Exception) { }

                // An entry is kept if its level query succeeded or if decoding gave it a
                // control-panel state. For example, if black's level query throws but its state
                // decodes as low, the black entry is still added. Entries are added in the fixed
                // order black, cyan, magenta, yellow.
                if (blackOk)
                {
                    TonerInfoPile.addElement(blackToner);
                }
                else if (blackToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(blackToner);
                }

                if (cyanOk)
                {
                    TonerInfoPile.addElement(cyanToner);
                }
                else if (cyanToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(cyanToner);
                }

                if (magentaOk)
                {
                    TonerInfoPile.addElement(magentaToner);
                }
                else if (magentaToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(magentaToner);
                }

                if (yellowOk)
                {
                    TonerInfoPile.addElement(yellowToner);
                }
                else if (yellowToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(yellowToner);
                }

                // Set even when some colors were dropped, so missing colors are not queried again
                // on later calls.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Lists, in query order, every OID DoTonerInfoQueries reads: five per color, then the four
        /// consumable-state OIDs. Suffixes are built by String.Format, which gives the same strings
        /// as the + concatenation used above. Any change to the toner queries must be made here
        /// too.
        /// </summary>
        private static string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
            String.Format("{0}{1}", SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP, "1"),
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
            String.Format("{0}{1}", SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP, "2"),
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
            String.Format("{0}{1}", SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP, "3"),
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
            String.Format("{0}{1}", SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP, "4"),
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
            String.Format("{0}{1}", SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE, "1.0"),
            String.Format("{0}{1}", SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE, "2.0"),
            String.Format("{0}{1}", SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE, "3.0"),
            String.Format("{0}{1}", SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE, "4.0")
        };

        // For a list of SNMP GET operations.
        private void PopulateListWithSnmpGetOids()
        {
            // Each toner OID is wrapped as a Bulk operation tuple. The page-count OID sets from
            // RetrieveOids are then appended as they are, in engine, duplex, color order.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select<string, Tuple<SnmpGetOperationType, string>>(x => Tuple.Create<SnmpGetOperationType, string>(SnmpGetOperationType.Bulk, x)));
            // Page count.
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            // Matches the duplex query that DoPageCountQueries runs on the all-total entry.
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
            // Matches the color-total query, which is the second entry DoPageCountQueries adds to
            // the pile.
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
        }
    }
}
