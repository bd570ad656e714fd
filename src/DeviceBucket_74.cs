/*
 * Reads printer state over SNMP and sorts it into piles of TrackedInfo records: page counts (mono,
 * colour, combined and per paper size), black/cyan/magenta/yellow toner data, two consumables
 * (fuser and collection unit) and EIO info. Each Do...Queries override runs its queries at most
 * once per instance: it checks its "Queried" flag, builds a fresh Pile, fills it, and sets the
 * flag only at the end. The paper size table is static and shared, built by the first constructor
 * and read by the page count queries and the OID list. Supply indices 1 to 4 are black, cyan,
 * magenta and yellow, 5 the fuser and 6 the collection unit, and the same indices appear in the
 * OID table, the queries and the OID list.
 */
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
namespace MPSBilling
{
    /**
 * This is the disk bucket class for the xm7155, xm5163,x651,x652, edu
 * and xm1145 printer family.
 */
    public class DeviceBucket_74 : HpTemplate
    {
        /// <summary>
        /// Shared by every instance. It stays null until the first constructor builds it, and is
        /// then read by DoPageCountQueries and PopulateListWithSnmpGetOids without locking.
        /// </summary>
        private static String[][] _combinedPaperSizes = null;

        /// <summary>
        /// Every single OID that the Do...Queries methods read by name, grouped in the order they
        /// are queried: page charges and simplex/duplex totals, then five OIDs per colour (level,
        /// max level, manufacture date, description, serial) for indices 1 to 4, then the
        /// current-state OIDs "1.0" to "4.0", then the index 5 level, capacity, description and
        /// state, and the index 6 state and description. PopulateListWithSnmpGetOids wraps each
        /// entry as a Get, so a query added to a Do method without an entry here is left out of
        /// that list.
        /// </summary>
        private static string[] bucketLevelOidsToQuery =
        {
            //Data
            SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
            SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
            SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL,
            SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL, 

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
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", 
        };

        /// <summary>
        /// Builds the base template for the given credentials and address, then makes sure the
        /// shared paper size table exists before any query method can read it.
        /// </summary>
        public DeviceBucket_74(NetLibDeviceCredentials credentials,
                                                DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Called on every construction, but only the first call across all instances builds
            // the table; later calls find it set and return.
            createPaperSizeArray();
        }

        /// <summary>
        /// Fills _combinedPaperSizes by passing the list of paper size attributes, the combined
        /// count OIDs and the last argument as given to BuildPaperSizeArray, and keeps the result
        /// for all instances.
        /// </summary>
        private void createPaperSizeArray()
        {
            // The lock is on the type, as the field it guards is static, so two instances built
            // at the same time build the table once.
            lock (typeof(DeviceBucket_74))
            {
                // The null test sits inside the lock, so a second thread waiting on the lock sees
                // the finished table and skips the build. The field is assigned only after
                // BuildPaperSizeArray returns, so other readers see either null or the whole
                // table.
                if (DeviceBucket_74._combinedPaperSizes == null)
                {
                    //Build _combinedPaperSizes array
                    DeviceBucket_74._combinedPaperSizes =
                        BuildPaperSizeArray(new String[]
            {
                               ApplianceDefs.kATTR_EXEC_1,
                               ApplianceDefs.kATTR_LETTER_2,
                               ApplianceDefs.kATTR_LEGAL_3,
                               ApplianceDefs.kATTR_85X13_10,
                               ApplianceDefs.kATTR_55X85_15,
                               ApplianceDefs.kATTR_16K_17,
                               ApplianceDefs.kATTR_A6_24,
                               ApplianceDefs.kATTR_A5_25,
                               ApplianceDefs.kATTR_A4_26,
                               ApplianceDefs.kATTR_16K_195X270_34, ApplianceDefs.kATTR_RA4_36,
                               ApplianceDefs.kATTR_JISB6_44, ApplianceDefs.kATTR_JISB5_45,
                               ApplianceDefs.kATTR_JPOSTS_71, ApplianceDefs.kATTR_JPOSTD_72,
                               ApplianceDefs.kATTR_4X6_74, ApplianceDefs.kATTR_5X8_75,
                               ApplianceDefs.kATTR_MONARCH_80,
                               ApplianceDefs.kATTR_COM10_81,
                               ApplianceDefs.kATTR_16K_184X260_89,
                               ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91,
                               ApplianceDefs.kATTR_INTC6_92, ApplianceDefs.kATTR_INTB5_100,
                               ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_ENV9_102,
                               ApplianceDefs.kATTR_PHOTO10X15_118,
                               ApplianceDefs.kATTR_5X7_122,
                           },
                           DeviceBucket_74.PrintedMediaCombinedCountOids,
                           4);
                }
            }
        }

        /// <summary>
        /// Builds PageCountsPile in a fixed order: mono total, colour total, combined total with
        /// simplex and duplex counts, then the per paper size entries. If any query throws,
        /// PageCountsQueried stays false, so the next call starts again with a new pile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                // A new pile replaces any partial one left by an earlier call that threw.
                PageCountsPile = new Pile();

                TrackedInfo monoTrackedInfo;
                // Each record is tagged print, colour mode and total, so the three records differ
                // only in the middle attribute: monochrome, colour or all.
                monoTrackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                   ApplianceDefs.kATTR_MONOCHROME,
                                                   ApplianceDefs.kATTR_TOTAL);

                //get mono page charge
                queryDiskTotalPageCount(monoTrackedInfo,
                     SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                     "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");

                // The mono record is added even if no value was read into it; only an exception
                // from the query keeps it out.
                PageCountsPile.addElement(monoTrackedInfo);

                TrackedInfo colorTrackedInfo;
                colorTrackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                     ApplianceDefs.kATTR_COLOR,
                                                     ApplianceDefs.kATTR_TOTAL);
                //get color page charge
                queryDiskTotalPageCount(colorTrackedInfo,
                    SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");

                // Added second, so consumers see mono, colour and combined in that order.
                PageCountsPile.addElement(colorTrackedInfo);

                TrackedInfo totalTrackedInfo;
                // The combined record uses the overload with no OID argument, whose OIDs come from
                // the base class; PopulateListWithSnmpGetOids lists them through
                // RetrieveOids.QueryDiskTotalPageCountOids.
                totalTrackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                    ApplianceDefs.kATTR_ALL,
                                                    ApplianceDefs.kATTR_TOTAL);

                // Get combination of color and mono total pages.
                queryDiskTotalPageCount(totalTrackedInfo);

                // Adds the simplex count as an integer element of the combined record, next to its
                // total.
                queryIntegerObjectAndAddToTrackedInfo(
                    totalTrackedInfo,
                    ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT,
                    SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL,
                    "kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL");

                // Adds the duplex count to the same combined record.
                queryIntegerObjectAndAddToTrackedInfo(
                    totalTrackedInfo,
                    ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT,
                    SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL,
                    "kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL");

                // Added only after the simplex and duplex elements have been written to it.
                PageCountsPile.addElement(totalTrackedInfo);

                // Appends the per paper size records to the same pile, using the shared table the
                // constructor built; the table has to be set by now or these entries are built
                // from null.
                queryPaperSizeComboPageCounts(PageCountsPile, _combinedPaperSizes);
                // Set only after every step succeeded, so an exception anywhere above leaves the
                // flag false.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Fills TonerInfoPile with up to four records, black, cyan, magenta and yellow, in that
        /// order. Each colour first reads its level in its own try block; then one shared block
        /// reads and decodes the four state byte arrays. A colour is kept when its level was read
        /// or when decoding set its control panel state, so a cartridge that reports only a state
        /// still shows up. Only NoDataAddedException is swallowed in the per-colour blocks; any
        /// other exception there leaves the method with TonerInfosQueried still false.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                TrackedInfo blackTrackedInfo;
                TrackedInfo cyanTrackedInfo;
                TrackedInfo magentaTrackedInfo;
                TrackedInfo yellowTrackedInfo;

                // All four records are created up front because the state block after the colour
                // blocks writes into them whether or not their level query worked.
                blackTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                cyanTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                magentaTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                yellowTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Stays false if the level query throws, which decides below whether black needs a
                // control panel state to be kept.
                bool addBlackTrackedInfoToPile = false;

                try
                {
                    queryToner_Ink_Levels(blackTrackedInfo,
                                   SnmpDefs.kOID_BLACK_TONER_LEVEL,
                                   SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);

                    // Set right after the level read, before the date, model, serial and
                    // verification queries, so a failure in one of those still keeps black in the
                    // pile but skips the steps after it.
                    addBlackTrackedInfoToPile = true;
                    
                    queryConsumStatManufactDate(blackTrackedInfo,
                                         SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                                         ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                         "kOID_BLACK_CART_MANUFACTURE_DATE");

                    // The description OID with suffix "1" supplies the cartridge model number for
                    // black; cyan, magenta and yellow use "2", "3" and "4".
                    QueryConsumableModelNumber(blackTrackedInfo,
                                   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                                   ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                   "kOID_PRTMARKERSUPPLIESDESCRIP1");

                    queryConsumStatCartSerialNum(blackTrackedInfo,
                                   SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                                   ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                   "kOID_BLACK_CART_SERIAL_NUMBER");

                    // Passes the supply index "1", the same one
                    // RetrieveCartridgeVerificationInfoOids("1") lists for black.
                    RetrieveCartridgeVerificationInfo(blackTrackedInfo, "1");
                }
                catch (NoDataAddedException)
                {
                }

                // Cyan follows the black pattern with index 2; its own flag and try block keep a
                // cyan failure from affecting the other colours.
                bool addCyanTrackedInfoToPile = false;

                try
                {
                    queryToner_Ink_Levels(cyanTrackedInfo,
                                          SnmpDefs.kOID_CYAN_TONER_LEVEL,
                                          SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    // Set after the level read, so cyan stays in the pile even if the later cyan
                    // queries throw.
                    addCyanTrackedInfoToPile = true;
                   
                    queryConsumStatManufactDate(cyanTrackedInfo,
                                                SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                                                ApplianceDefs
                                                    .kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                                "kOID_CYAN_CART_MANUFACTURE_DATE");

                    QueryConsumableModelNumber(cyanTrackedInfo,
                                   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                                   ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                   "kOID_PRTMARKERSUPPLIESDESCRIP2");

                    queryConsumStatCartSerialNum(cyanTrackedInfo,
                                          SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                                          ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                          "kOID_CYAN_CART_SERIAL_NUMBER");

                    RetrieveCartridgeVerificationInfo(cyanTrackedInfo, "2");
                }
                catch (NoDataAddedException)
                {
                }
                
                // Magenta, index 3, same pattern as black.
                bool addMagentaTrackedInfoToPile = false;

                try
                {
                    queryToner_Ink_Levels(magentaTrackedInfo,
                                          SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                                          SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    // Set after the level read, for the same reason as for black.
                    addMagentaTrackedInfoToPile = true;
                    
                    queryConsumStatManufactDate(magentaTrackedInfo,
                                            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                                            ApplianceDefs
                                                .kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                            "kOID_MAGENTA_CART_MANUFACTURE_DATE");

                    QueryConsumableModelNumber(magentaTrackedInfo,
                                   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                                   ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                   "kOID_PRTMARKERSUPPLIESDESCRIP3");

                    queryConsumStatCartSerialNum(magentaTrackedInfo,
                                SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                                ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                "kOID_MAGENTA_CART_SERIAL_NUMBER");

                    RetrieveCartridgeVerificationInfo(magentaTrackedInfo, "3");
                }
                catch (NoDataAddedException)
                {
                }

                // Yellow, index 4, same pattern as black.
                bool addYellowTrackedInfoToPile = false;

                try
                {
                    queryToner_Ink_Levels(yellowTrackedInfo,
                                          SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                                          SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);

                    // Set after the level read, for the same reason as for black.
                    addYellowTrackedInfoToPile = true;
                    
                    queryConsumStatManufactDate(yellowTrackedInfo,
                                                SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                                                ApplianceDefs
                                                    .kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                                                "kOID_YELLOW_CART_MANUFACTURE_DATE");

                    QueryConsumableModelNumber(yellowTrackedInfo,
                                   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                                   ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                   "kOID_PRTMARKERSUPPLIESDESCRIP4");

                    queryConsumStatCartSerialNum(yellowTrackedInfo,
                                      SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                                      ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                      "kOID_YELLOW_CART_SERIAL_NUMBER");

                    RetrieveCartridgeVerificationInfo(yellowTrackedInfo, "4");
                }
                catch (NoDataAddedException)
                {
                }

                // One block covers all four colours, and all four byte arrays are read before any
                // decoding. So if any one read throws, no colour gets a control panel state from
                // here, and the exception is swallowed.
                try
                {
                    // State OIDs end in "1.0" to "4.0", matching the supply indices 1 to 4 used
                    // above.
                    sbyte[] daBlack = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE +
                                                     "1.0",
                            "kOID_CONSUMABLE_CURRENT_STATE1.0");

                    sbyte[] daCyan = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE +
                                                    "2.0",
                            "kOID_CONSUMABLE_CURRENT_STATE2.0");

                    sbyte[] daMagenta = QueryBinaryObject(
                        SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
                            "kOID_CONSUMABLE_CURRENT_STATE3.0");

                    sbyte[] daYellow = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE +
                                                      "4.0",
                            "kOID_CONSUMABLE_CURRENT_STATE4.0");

                    // Each row pairs a constant with a mask for
                    // decodeByteResults_AddTextInfoElement, and row i goes with row i of descrips.
                    // Configurable-low and low both map to the low alert; out and past-out both
                    // map to the out alert.
                    sbyte[][] supplyStates = new sbyte[][]
                                         {
                                             new sbyte[] {(sbyte)SnmpDefs.kONE,
                                                         SnmpDefs.kCONFIGURABLE_LOW_MASK},
                                             new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK},
                                             new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK},
                                             new sbyte[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK},
                                         };

                    // Every row writes the same element, kTONERCONTROLPANELSTATE_ELEMENT, and that
                    // element is what the checks below look for to decide whether a colour without
                    // a level reading is still added.
                    String[][] descrips = new String[][]
                                      {
                                          new String[]
                                              {
                                                   ApplianceDefs
                                                   .kTONERCONTROLPANELSTATE_ELEMENT,
                                                   SnmpDefs.kALERT_LOW
                                              },
                                          new String[]
                                              {
                                                  ApplianceDefs
                                                  .kTONERCONTROLPANELSTATE_ELEMENT,
                                                  SnmpDefs.kALERT_LOW
                                              },
                                          new String[]
                                              {
                                                  ApplianceDefs
                                                  .kTONERCONTROLPANELSTATE_ELEMENT,
                                                  SnmpDefs.kALERT_OUT
                                              },
                                          new String[]
                                              {
                                                  ApplianceDefs
                                                  .kTONERCONTROLPANELSTATE_ELEMENT,
                                                  SnmpDefs.kALERT_OUT
                                              }
                                      };

                    // Decodes the state bytes only when authenticateCartridge accepts them, given
                    // the array, its length, kZERO, kTHREE and kVALID_STATUS_MASK. A null array
                    // would throw on .Length here, and the catch below would then skip every later
                    // colour.
                    if (authenticateCartridge(blackTrackedInfo, 
                                            daBlack, 
                                            daBlack.Length,
                                            SnmpDefs.kZERO, 
                                            SnmpDefs.kTHREE,
                                            SnmpDefs.kVALID_STATUS_MASK))
                    {
                        // Decoding writes the low or out alert into the black record, following
                        // the paired tables above.
                        decodeByteResults_AddTextInfoElement(blackTrackedInfo, daBlack,
                                                            supplyStates, descrips);
                    }

                    // Cyan is checked with the same arguments; it runs only if black's checks did
                    // not throw.
                    if (authenticateCartridge(cyanTrackedInfo,
                                              daCyan,
                                              daCyan.Length, 
                                              SnmpDefs.kZERO,
                                              SnmpDefs.kTHREE,
                                              SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(cyanTrackedInfo,
                                                            daCyan,
                                                            supplyStates, 
                                                            descrips);
                    }

                    // Magenta is checked with the same arguments as black.
                    if (authenticateCartridge(magentaTrackedInfo, 
                                             daMagenta,
                                             daMagenta.Length, 
                                             SnmpDefs.kZERO,
                                             SnmpDefs.kTHREE,
                                             SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(magentaTrackedInfo,
                                                             daMagenta,
                                                             supplyStates,
                                                             descrips);
                    }

                    // Yellow is checked with the same arguments as black.
                    if (authenticateCartridge(yellowTrackedInfo,
                                              daYellow,
                                              daYellow.Length, 
                                              SnmpDefs.kZERO,
                                              SnmpDefs.kTHREE,
                                              SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(yellowTrackedInfo,
                                                           daYellow,
                                                           supplyStates,
                                                           descrips);
                    }
         
                }
                catch (Exception)
                {
                }

                // A colour goes into the pile if its level was read, or else if decoding set its
                // control panel state. A colour with neither is left out, and the pile keeps the
                // order black, cyan, magenta, yellow.
                if (addBlackTrackedInfoToPile == true)
                {
                    TonerInfoPile.addElement(blackTrackedInfo);
                }
                else if (blackTrackedInfo.getElement(ApplianceDefs
                                                    .kTONERCONTROLPANELSTATE_ELEMENT)
                                                    != null)
                {
                    TonerInfoPile.addElement(blackTrackedInfo);
                }

                // Same rule for cyan.
                if (addCyanTrackedInfoToPile == true)
                {
                    TonerInfoPile.addElement(cyanTrackedInfo);
                }
                else if (cyanTrackedInfo.getElement(ApplianceDefs
                                                    .kTONERCONTROLPANELSTATE_ELEMENT)
                                                    != null)
                {
                    TonerInfoPile.addElement(cyanTrackedInfo);
                }
                
                // Same rule for magenta.
                if (addMagentaTrackedInfoToPile == true)
                {
                    TonerInfoPile.addElement(magentaTrackedInfo);
                }
                else if (magentaTrackedInfo.getElement(ApplianceDefs
                                                    .kTONERCONTROLPANELSTATE_ELEMENT)
                                                    != null)
                {
                    TonerInfoPile.addElement(magentaTrackedInfo);
                }
                
                // Same rule for yellow.
                if (addYellowTrackedInfoToPile == true)
                {
                    TonerInfoPile.addElement(yellowTrackedInfo);
                }
                else if (yellowTrackedInfo.getElement(ApplianceDefs
                                                    .kTONERCONTROLPANELSTATE_ELEMENT)
                                                    != null)
                {
                    TonerInfoPile.addElement(yellowTrackedInfo);
                }
                
                // Reached only if no exception other than the caught ones escaped, so
                // TonerInfosQueried stays false after any other failure.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Builds ConsumablesPile with up to two records, the fuser (index 5) and the collection
        /// unit (index 6). Both query blocks for each record swallow every exception, so a failing
        /// query only decides whether that record is added.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                // Reused for both records and reset between them.
                bool addTrackedInfoToPile = false;

                ConsumablesPile = new Pile();
                TrackedInfo consumablesTrackedInfo;
                // Rows pair by index with descrips: the low mask gives the low alert and the out
                // mask gives the out alert.
                sbyte[][] consumableStates = new sbyte[][]
                                         {   
                                             new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK },
                                             new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }
                                         };

                // Both rows write kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, which the checks
                // below read.
                String[][] descrips = new String[][]
                                      {
                                          new String[]
                                              {
                                                  ApplianceDefs
                                                  .kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                                                  SnmpDefs.kALERT_LOW
                                              },
                                          new String[]
                                              {
                                                  ApplianceDefs
                                                  .kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT,
                                                  SnmpDefs.kALERT_OUT
                                              }
                                      };

                // Fuser record, fed by the index 5 OIDs.
                consumablesTrackedInfo = CreateConsumable(ApplianceDefs.kATTR_FUSER);

                try
                {
                    // Reads the index 5 level and capacity. The flag below is set only if this
                    // call returns normally.
                    queryMaintenanceKitsCheckForNeg2(consumablesTrackedInfo,
                                       SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                                       SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
                                       "kOID_PRTMARKERSUPPLIESLEVEL5", 
                                       "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");

                     // Set before the model query, so a failing model number query still keeps the
                     // fuser in the pile.
                     addTrackedInfoToPile = true;

                     QueryConsumableModelNumber(consumablesTrackedInfo,
                                   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                                   ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                                   "kOID_PRTMARKERSUPPLIESDESCRIP5");  
                }
                catch (Exception)
                {
                }

                try
                {
                    sbyte[] daConsume = QueryBinaryObject(SnmpDefs
                                                        .kOID_CONSUMABLE_CURRENT_STATE +
                                                "5.0",
                        "kOID_CONSUMABLE_CURRENT_STATE5.0");
                    // Reads and decodes the "5.0" state bytes separately from the level, so the
                    // fuser can still get into the pile on its state alone when the level read
                    // failed.
                    decodeByteResults_AddTextInfoElement(consumablesTrackedInfo, daConsume,
                                                        consumableStates, descrips);

                    // Decoding set a low or out state, which alone is enough to add the fuser.
                    if (consumablesTrackedInfo
                            .getElement(ApplianceDefs
                                .kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) != null)
                    {
                        addTrackedInfoToPile = true;
                    }
                }
                catch (Exception)
                {
                }

                if (addTrackedInfoToPile == true)
                {
                    ConsumablesPile.addElement(consumablesTrackedInfo);
                }

                // Reset so the fuser's result does not carry over to the collection unit.
                addTrackedInfoToPile = false;

                // Collection unit record; it has no level query and is fed only by the index 6
                // state and description.
                consumablesTrackedInfo = CreateConsumable(ApplianceDefs
                                                        .kATTR_COLLECTION_UNIT);

                try
                {
                    // If this read throws, the whole block is skipped, the flag stays false, and
                    // the collection unit is left out.
                    sbyte[] daConsume = QueryBinaryObject(SnmpDefs
                                                            .kOID_CONSUMABLE_CURRENT_STATE +
                                                    "6.0",
                            "kOID_CONSUMABLE_CURRENT_STATE6.0");
                    decodeByteResults_AddTextInfoElement(consumablesTrackedInfo, daConsume,
                                                        consumableStates, descrips);

                    // No low or out state was decoded, so kMAINTENANCE_KIT_ELEMENT is set to the
                    // OK alert.
                    if (consumablesTrackedInfo
                            .getElement(ApplianceDefs
                                .kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT) == null)
                    {
                        // We have to have a state output
                        AddTextInfo(consumablesTrackedInfo,
                                    ApplianceDefs
                                        .kMAINTENANCE_KIT_ELEMENT,
                                    SnmpDefs.kALERT_OK);
                        addTrackedInfoToPile = true;
                    }
                    else
                    {
                        // Reads back the state that decoding wrote, so that it can be copied into
                        // kMAINTENANCE_KIT_ELEMENT.
                        string daAlertState = consumablesTrackedInfo
                                                .getElement(
                                                    ApplianceDefs
                                                    .kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT)
                                                .Value;
                        if (daAlertState != null)
                        {
                            // Exact, case-sensitive match against the two alerts that descrips can
                            // produce. Any other value leaves kMAINTENANCE_KIT_ELEMENT unset.
                            if (String.CompareOrdinal(daAlertState, SnmpDefs.kALERT_OUT) == 0 ||
                                String.CompareOrdinal(daAlertState, SnmpDefs.kALERT_LOW) == 0)
                            {
                                AddTextInfo(consumablesTrackedInfo,
                                            ApplianceDefs
                                                .kMAINTENANCE_KIT_ELEMENT,
                                            daAlertState);
                                addTrackedInfoToPile = true;
                            }
                        }
                    }

                    // Model number from the index 6 description.
                    QueryConsumableModelNumber(consumablesTrackedInfo,
                                   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                                   ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                                   "kOID_PRTMARKERSUPPLIESDESCRIP6");

                    // Set whenever the block gets this far, so the earlier assignments only matter
                    // when the model number query throws.
                    addTrackedInfoToPile = true;
                }
                catch (Exception)
                {
                }

                // The collection unit is added only if the state read succeeded and the block did
                // not throw before the assignments above.
                if (addTrackedInfoToPile == true)
                {
                    ConsumablesPile.addElement(consumablesTrackedInfo);
                }

               
                // Set once both records have been tried; the catches above mean a failed query
                // does not stop this flag from being set.
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Gives a fresh EioInfoPile to queryEioInfo, which fills it, and sets the flag once that
        /// call returns.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();

                // If this throws, EioInfoQueried stays false, and the next call starts again with
                // a new pile.
                queryEioInfo(EioInfoPile);

                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// Appends to OidsListToQuery every OID this class's queries read: the table entries as Get
        /// operations, the disk total page count OIDs, the paper size combo OIDs, the verification
        /// OIDs for supply indices 1 to 4 and the EIO OIDs. It appends without clearing, so each
        /// call adds the same entries again.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {

            // Wraps each string from bucketLevelOidsToQuery in a tuple with
            // SnmpGetOperationType.Get, keeping the table's order.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));

            //Data
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);

            // Built from the same shared table as queryPaperSizeComboPageCounts in
            // DoPageCountQueries, so the listed OIDs match the ones the page count queries read.
            OidsListToQuery.AddRange(RetrieveOids.QueryPaperSizeComboPageCounts(_combinedPaperSizes, KComboSimplexCount, KComboDuplexCount, KComboSimplexUnit));

            //Color cartridges
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            // Indices "2" to "4" match the cyan, magenta and yellow
            // RetrieveCartridgeVerificationInfo calls.
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));

            //lexEioInfo 
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
            
        }
    }
}
