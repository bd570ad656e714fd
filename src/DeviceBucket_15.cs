/*
 * Queries a printer over SNMP OIDs and fills separate inherited piles with page counts, toner
 * cartridge records, consumables and EIO data. The constructor builds the paper-size table and
 * registers the trap-table toner OIDs before any query runs. Each Do...Queries override runs at
 * most once per instance, guarded by its Queried flag, and builds its pile from scratch on that
 * first call. Toner queries run per color first. All four color records are then passed together
 * to a trap-table query, and only after that does the code decide which colors enter the toner
 * pile.
 */
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using System.Collections;
using System.Collections.Generic;
using log4net;

namespace MPSBilling
{
    public class DeviceBucket_15 : HpTemplate
    {
        /// <summary>
        /// Jagged table built once in the constructor from the supported paper-size attributes and
        /// their OIDs; DoPageCountQueries hands it to the per-paper-size page count query.
        /// </summary>
        readonly string[][] paperSizes;
        public DeviceBucket_15(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Paper-size attributes this device is asked about; adding or removing an entry here
            // changes which per-size page counts DoPageCountQueries requests.
            string[] monoPaperSizes = new string[] {   ApplianceDefs.kATTR_LETTER_2, 
                                                       ApplianceDefs.kATTR_LEGAL_3, 
                                                       ApplianceDefs.kATTR_A4_26, 
                                                       ApplianceDefs.kATTR_EXEC_1, 
                                                       ApplianceDefs.kATTR_11X17_11, 
                                                       ApplianceDefs.kATTR_A3_27, 
                                                       ApplianceDefs.kATTR_COM10_81, 
                                                       ApplianceDefs.kATTR_MONARCH_80, 
                                                       ApplianceDefs.kATTR_INTC5_91, 
                                                       ApplianceDefs.kATTR_INTDL_90, 
                                                       ApplianceDefs.kATTR_JISB4_46, 
                                                       ApplianceDefs.kATTR_JISB5_45, 
                                                       ApplianceDefs.kATTR_INTB5_100, 
                                                       ApplianceDefs.kATTR_CUSTOM_101, 
                                                       ApplianceDefs.kATTR_JPOSTD_72, 
                                                       ApplianceDefs.kATTR_A5_25, 
                                                       ApplianceDefs.kATTR_8K_19, 
                                                       ApplianceDefs.kATTR_16K_17, 
                                                       ApplianceDefs.kATTR_JEXEC_18, 
                                                       ApplianceDefs.kATTR_LETTER_R_258, 
                                                       ApplianceDefs.kATTR_A4_R_282, 
                                                       ApplianceDefs.kATTR_85X13_10, 
                                                       ApplianceDefs.kATTR_55X85_15, 
                                                       ApplianceDefs.kATTR_TABLOID_EXTRA_120, 
                                                       ApplianceDefs.kATTR_ISORA3_39, 
                                                       ApplianceDefs.kATTR_ISOB5_65, 
                                                       ApplianceDefs.kATTR_UNKNOWN_32767 
            };
            // Pairs each attribute with the inherited MonoPaperSizeOids; the result is stored in a
            // readonly field, so the constructor is the only place the size table can be set.
            paperSizes = DeviceTemplate.BuildPaperSizeArray(monoPaperSizes, MonoPaperSizeOids, 6);
            // Appends the trap-table toner OIDs to the inherited OidsListToQuery during
            // construction, so they are in the list before any Do...Queries method runs.
            PopulateListWithSnmpTableGetOids();
        }
        protected override internal void DoPageCountQueries()
        {
            // The flag makes repeat calls no-ops; the pile is replaced only on the first call per
            // instance.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                // Record for total printed pages across all colors; one of the two branches below
                // fills it, and it is added to the pile afterwards.
                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // When the disk total counter is supported, the total, per-paper-size counts and
                // duplex counts come from that path; otherwise the engine count and duplex count
                // are used and no per-size counts are gathered.
                if (DiskTotalPageCountSupported)
                {
                    queryDiskTotalPageCount(pageCounts);
                    // Receives the pile itself rather than pageCounts, so any per-size records it
                    // adds land ahead of the all-colors total added below.
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                    queryMonoDimplexPageCounts(pageCounts);
                }
                else
                {
                    QueryEnginePageCount(pageCounts);
                    queryDuplexPageCount(pageCounts);
                }
                // Added whichever branch ran and whether or not its queries found anything.
                PageCountsPile.addElement(pageCounts);

                // Reuses the variable for a separate color-total record, which goes into the pile
                // after the all-colors one.
                pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryColorPageCount(pageCounts);
                PageCountsPile.addElement(pageCounts);

                // Set only after both records are added; if an exception escapes earlier, the flag
                // stays false and the next call starts over with a new pile.
                PageCountsQueried = true;
            }
        }

        protected override internal void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                #region QueryTonerLevels
                // These first instances make sure B, C, M and Y always hold a record, even when a
                // try block below exits early, because the trap-table step and the final checks
                // use all four.
                TrackedInfo B = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                TrackedInfo C = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);

                TrackedInfo M = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);

                TrackedInfo Y = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Becomes true only after the level query returns. If queryToner_Ink_Levels throws
                // NoDataAddedException, it stays false. If a later detail call throws, it stays
                // true, but the remaining detail queries for black are skipped.
                bool bPopulatedB = false;
                try
                {
                    B = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                    queryToner_Ink_Levels(B, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    bPopulatedB = true;
                    queryConsumStatManufactDate(B, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(B, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    queryConsumStatCartSerialNum(B, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    // The "1" index here matches the PRTMARKERSUPPLIESDESCRIP suffix above and the
                    // trap-table key for black; cyan, magenta and yellow use 2, 3 and 4 in the
                    // same way.
                    RetrieveCartridgeVerificationInfo(B, "1");
                }
                catch (NoDataAddedException) { }

                bool bPopulatedC = false;
                try
                {
                    C = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                    queryToner_Ink_Levels(C, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    bPopulatedC = true;
                    queryConsumStatManufactDate(C, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(C, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    queryConsumStatCartSerialNum(C, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(C, "2");
                }
                catch (NoDataAddedException) { }

                bool bPopulatedM = false;
                try
                {
                    M = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                    queryToner_Ink_Levels(M, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    bPopulatedM = true;
                    queryConsumStatManufactDate(M, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(M, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    queryConsumStatCartSerialNum(M, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(M, "3");
                }
                catch (NoDataAddedException) { }

                bool bPopulatedY = false;
                try
                {
                    Y = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                    queryToner_Ink_Levels(Y, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    bPopulatedY = true;
                    queryConsumStatManufactDate(Y, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(Y, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    queryConsumStatCartSerialNum(Y, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(Y, "4");
                }
                catch (NoDataAddedException) { }
#endregion

                #region QueryTrapTableToner
                try
                {
                    // Maps each supply index "1" to "4" to a one-element list holding that color's
                    // record, so the trap-table query can attach its results to the matching
                    // cartridge.
                    Hashtable tonerInfos = Hashtable.Synchronized(new Hashtable());
                    ArrayList consumableInfoBlack = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList consumableInfoCyan = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList consumableInfoMagenta = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList consumableInfoYellow = ArrayList.Synchronized(new ArrayList(1));

                    consumableInfoBlack.Add(B);
                    consumableInfoCyan.Add(C);
                    consumableInfoMagenta.Add(M);
                    consumableInfoYellow.Add(Y);

                    tonerInfos["1"] = consumableInfoBlack;
                    tonerInfos["2"] = consumableInfoCyan;
                    tonerInfos["3"] = consumableInfoMagenta;
                    tonerInfos["4"] = consumableInfoYellow;

                    // Runs after all level queries, so it works on the final record objects. A
                    // NoDataAddedException here is ignored, and the color decisions below still
                    // run.
                    queryTrapTable_Toner(tonerInfos, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (NoDataAddedException) { }
#endregion

                // A color enters the pile if its level query succeeded, or failing that, if its
                // record carries a control-panel state element. These checks follow the trap-table
                // step, so anything that step recorded on the objects counts. For example, magenta
                // with no level and no state is left out, while the other three may still be
                // added.
                if (bPopulatedB == true) { TonerInfoPile.addElement(B); }
                else if (B.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) { TonerInfoPile.addElement(B); }

                if (bPopulatedC == true) { TonerInfoPile.addElement(C); }
                else if (C.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) { TonerInfoPile.addElement(C); }

                if (bPopulatedM == true) { TonerInfoPile.addElement(M); }
                else if (M.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) { TonerInfoPile.addElement(M); }

                if (bPopulatedY == true) { TonerInfoPile.addElement(Y); }
                else if (Y.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) { TonerInfoPile.addElement(Y); }

                // Set only once all four colors have been considered; an escaping exception leaves
                // it false so the next call rebuilds the pile.
                TonerInfosQueried = true;
            }
        }

        protected override internal void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                // Each consumable is added only when both of its queries finish, because
                // addElement is the last statement in its try block; a NoDataAddedException drops
                // just that consumable.
                ConsumablesPile = new Pile();
                TrackedInfo info;

#region QueryConsumableDescription
                try
                {
                    // The transfer consumable uses supply index 5 for description, level and
                    // capacity; the fuser block below uses 6 in the same way.
                    info = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
                    QueryConsumableModelNumber(info, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    queryMaintenanceKitsCheckForNeg2(info, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    ConsumablesPile.addElement(info);
                }
                catch (NoDataAddedException) { }

                try
                {
                    info = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                    QueryConsumableModelNumber(info, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    queryMaintenanceKitsCheckForNeg2(info, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    ConsumablesPile.addElement(info);
                }
                catch (NoDataAddedException) { }
#endregion

                // Reached even if both consumables were dropped, so an empty pile still counts as
                // queried.
                ConsumablesQueried = true;
            }
        }

        protected override internal void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                // queryEioInfo fills the fresh pile directly; the flag stops later calls from
                // querying again.
                EioInfoPile = new Pile();
                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// Only the constructor calls this, so the OIDs are appended once per instance.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            this.OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
