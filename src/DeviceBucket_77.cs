/*
 * Collects a device's page counts and a single black ink entry over SNMP, as an HpTemplate
 * subclass. The constructor builds a per-instance paper-size table, which DoPageCountQueries hands
 * to queryAllPaperSizePageCounts so that per-size counts are gathered next to the total.
 * DoTonerInfoQueries fills one TrackedInfo from level, cartridge-detail and consumable-state
 * queries. It adds that entry to the pile only when levels or a control-panel state were obtained.
 * Each override runs once per instance, guarded by its Queried flag.
 */
using EapNetworkLib;
using System;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// Description  = 'HP - Deskjet 9xx Ink Printers'.
    /// </summary>
    public class DeviceBucket_77 : HpTemplate
    {
        #region Constants and Fields

        /// <summary>
        /// paperSizes
        /// </summary>
        private readonly String[][] paperSizes;

        #endregion

        #region Methods

        /// <summary>
        /// DeviceBucket_77 constructor
        /// </summary>
        public DeviceBucket_77(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) :
            base(credentials, deviceAddress)
        {
            // Built in each constructor call, so every device object has its own paperSizes table,
            // combined with MonoPaperSizeOids by BuildPaperSizeArray.
            var paperSizeNames = new[]
            {
                ApplianceDefs.kATTR_EXEC_1, // executive/7.25x10.5
                ApplianceDefs.kATTR_LETTER_2, // letter/8.5x11
                ApplianceDefs.kATTR_LEGAL_3, // legal/8.5x14
                ApplianceDefs.kATTR_85X13_10, // 8.5x13
                ApplianceDefs.kATTR_55X85_15, // statement/5.5x8.5
                ApplianceDefs.kATTR_16K_17, // 16k/7.75x10.75
                ApplianceDefs.kATTR_A6_24, // a6/4.12x5.83
                ApplianceDefs.kATTR_A5_25, // a5/5.83x8.27
                ApplianceDefs.kATTR_A4_26, // a4/8.27x11.69
                ApplianceDefs.kATTR_16K_195X270_34, // 16k/7.5x10.6
                ApplianceDefs.kATTR_JISB6_44, // B6(JIS)/4x5.67
                ApplianceDefs.kATTR_JISB5_45, // B5(JIS)/7.13x10.12
                ApplianceDefs.kATTR_JPOSTD_72, // Ouficio/8.5x13.4
                ApplianceDefs.kATTR_4X6_74, // 4X6/4x6
                ApplianceDefs.kATTR_5X8_75, // 5X8/5x8
                ApplianceDefs.kATTR_3X5_78, // 3X5/3x5
                ApplianceDefs.kATTR_MONARCH_80, // Monarch/3.87x7.5
                ApplianceDefs.kATTR_COM10_81, // #10/4.12x9.5
                ApplianceDefs.kATTR_16K_184X260_89, // 16k/7.25x10.25
                ApplianceDefs.kATTR_INTDL_90, // INTL DL/4.33x8.66
                ApplianceDefs.kATTR_INTC5_91, // INTL C5/6.38x9.01
                ApplianceDefs.kATTR_INTB5_100, // INTL B5/7.17x10.12
                ApplianceDefs.kATTR_CUSTOM_101, // Custom
                ApplianceDefs.kATTR_PHOTO10X15_118, // PHOTO10X15/10x15
                ApplianceDefs.kATTR_5X7_122, // 5X7/5x7
                ApplianceDefs.kATTR_UNKNOWN_32767 // Unknown
            };

            paperSizes = BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// DoPageCountQueries
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Runs once per instance. An exception from either query leaves the flag false, and
            // the next call starts over with a new pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                var newInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(newInfo);
                // Per-size entries go straight into PageCountsPile, so they come before the total
                // entry added next.
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                PageCountsPile.addElement(newInfo);
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// DoTonerInfoQueries
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // Create object Tracked Info.
                // Cannot query unless level OID is specified

                var newInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                // Set right after the level query, so a NoDataAddedException from the later
                // cartridge-detail queries still leaves it true and the entry is kept.
                var levelsRead = false;
                try
                {
                    // The date, model number, serial and verification queries below run only if
                    // this level query returns normally. Only NoDataAddedException is caught, so
                    // any other exception leaves the method before the flag is set.
                    queryToner_Ink_Levels(newInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    levelsRead = true;

                    queryConsumStatManufactDate(newInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    // Uses index 1 of the supplies description table, the same index as the
                    // consumable state OID and the verification call.
                    QueryConsumableModelNumber(newInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 1, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    queryConsumStatCartSerialNum(newInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    
                    RetrieveCartridgeVerificationInfo(newInfo, "1");
                }
                catch (NoDataAddedException)
                {
                    // OK - none of the ink level queries worked.
                }

                // Query 'CONTROL_PANEL_STATE'
                try
                {
                    // query state to determine whether the one or two ink cartridges are installed

                    var bytes = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
                        "kOID_CONSUMABLE_CURRENT_STATE1.0");

                    // Each conditions row has a matching assocs row at the same index. The rows of
                    // assocs give a low alert twice, then an out alert.
                    var conditions = new[]
                    {
                        new[] {(sbyte) SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK},
                        new[] {(sbyte) SnmpDefs.kTWO, SnmpDefs.kLOW_MASK},
                        new[] {(sbyte) SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}
                    };

                    var assocs = new[]
                    {
                        new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                        new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                        new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                    };

                    // some databases have bad data for this field, so it is a warning only
                    if (authenticateCartridge(newInfo, bytes, bytes.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        // Runs only when authenticateCartridge accepts the bytes. Any exception in
                        // this try block, including a failed state read, is swallowed and leaves
                        // the entry without a control-panel state.
                        decodeByteResults_AddTextInfoElement(newInfo, bytes, conditions, assocs);
                    }
                }
                catch (Exception)
                {
                }

                // The black entry is dropped when neither step produced data, so a device with no
                // readable ink information gets an empty pile.
                if (levelsRead || newInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(newInfo);
                }

                // Set even when the pile is empty, so a device without ink data is not queried
                // again.
                TonerInfosQueried = true;
            }
        }

        #endregion
    }
}
