/*
 * Queries a printer for page counts, per-color toner records with print-head status, and EIO data,
 * storing each in its own inherited pile. The constructor builds the paper-size table and adds the
 * trap-table toner OIDs to the inherited query list. Each Do...Queries override runs at most once
 * per instance through its Queried flag. Toner records are gathered per color, handed together to
 * a trap-table query, and then filtered into the toner pile.
 */
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using System.Collections;
using System.Collections.Generic;
using log4net;

namespace MPSBilling
{
    public class DeviceBucket_16 : HpTemplate
    {
        /// <summary>
        /// Holds the list of paper size attribute constants this bucket supports.
        /// </summary>
        readonly string[][] paperSizes;

        /// <summary>
        /// Grouped per color in the order black, cyan, magenta, yellow, with level, maximum level
        /// and print-head status for each; these are the same OIDs DoTonerInfoQueries passes one by
        /// one.
        /// </summary>
        static string[] bucketLevelOidsToQuery = new string[]{  // OIDs that relate to this bucket's level of functionality
               SnmpDefs.kOID_BLACK_TONER_LEVEL,
               SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
               SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
               SnmpDefs.kOID_CYAN_TONER_LEVEL,
               SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
               SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
               SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
               SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
               SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
               SnmpDefs.kOID_YELLOW_TONER_LEVEL,
               SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
               SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS
        };

        public DeviceBucket_16(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Supported paper-size attributes; paperSizes is built from exactly this list, so it
            // decides which per-size counts are requested.
            string[] monoPaperSizes = new string[] {   ApplianceDefs.kATTR_LETTER_2, 
                                                       ApplianceDefs.kATTR_LEGAL_3, 
                                                       ApplianceDefs.kATTR_A4_26, 
                                                       ApplianceDefs.kATTR_EXEC_1, 
                                                       ApplianceDefs.kATTR_A3_27, 
                                                       ApplianceDefs.kATTR_COM10_81, 
                                                       ApplianceDefs.kATTR_MONARCH_80, 
                                                       ApplianceDefs.kATTR_INTC5_91, 
                                                       ApplianceDefs.kATTR_INTDL_90, 
                                                       ApplianceDefs.kATTR_JISB4_46, 
                                                       ApplianceDefs.kATTR_JISB5_45, 
                                                       ApplianceDefs.kATTR_INTB5_100, 
                                                       ApplianceDefs.kATTR_CUSTOM_101, 
                                                       ApplianceDefs.kATTR_A5_25,
                                                       ApplianceDefs.kATTR_A6_24,
                                                       ApplianceDefs.kATTR_JEXEC_18, 
                                                       ApplianceDefs.kATTR_ISOB5_65, 
                                                       ApplianceDefs.kATTR_UNKNOWN_32767 
                                                 };

            // Combined with the inherited MonoPaperSizeOids into the readonly table that
            // DoPageCountQueries passes to the per-size query.
            paperSizes = DeviceTemplate.BuildPaperSizeArray(monoPaperSizes, MonoPaperSizeOids, 6);
            // Adds the trap-table toner OIDs to the inherited OidsListToQuery while the object is
            // being constructed.
            PopulateListWithSnmpTableGetOids();
        }

        protected override internal void DoPageCountQueries()
        {
            // The flag makes repeat calls no-ops; the pile is rebuilt only on the first call per
            // instance.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                // Always reads the disk total counter for the all-colors record; this class has no
                // engine-count fallback.
                TrackedInfo allPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL); // engine
                queryDiskTotalPageCount(allPageCounts);
                // Added before the per-size query runs, so the pile holds the total first, then
                // any per-size records, then the color total.
                PageCountsPile.addElement(allPageCounts);

                // Passes the pile itself, so per-size records are added to it directly rather than
                // into a single record.
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);    // paper size

                TrackedInfo color = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL); // color
                queryColorPageCount(color);
                PageCountsPile.addElement(color);

                // Set only after all three steps; if an exception escapes first, the next call
                // starts over with a new pile.
                PageCountsQueried = true;
            }
        }

        protected override internal void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                #region QueryTonerLevels
                // Initial records keep each variable assigned for the trap-table step and the
                // final checks, even if the matching try block below exits early.
                TrackedInfo B = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo C = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo M = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo Y = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Becomes true once the level query returns. A NoDataAddedException from the
                // print-head query leaves it true, so black is still added even without head
                // status.
                bool bPopulatedB = false;
                try
                {
                    B = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                    queryToner_Ink_Levels(B, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    bPopulatedB = true;
                    queryPrintHeadStatus(B, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException) { }

                bool bPopulatedC = false;
                try
                {
                    C = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                    queryToner_Ink_Levels(C, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    bPopulatedC = true;
                    queryPrintHeadStatus(C, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException) { }

                bool bPopulatedM = false;
                try
                {
                    M = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                    queryToner_Ink_Levels(M, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    bPopulatedM = true;
                    queryPrintHeadStatus(M, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException) { }

                bool bPopulatedY = false;
                try
                {
                    Y = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                    queryToner_Ink_Levels(Y, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    bPopulatedY = true;
                    queryPrintHeadStatus(Y, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException) { }
                #endregion


                #region QueryTrapTableToner
                try
                {
                    // Keys "1" to "4" pair each color with its supply index for the trap-table
                    // query, one record per list.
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

                    // A NoDataAddedException from this step is ignored, so the filtering below
                    // still happens.
                    queryTrapTable_Toner(tonerInfos, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (NoDataAddedException) { }
                #endregion

                // A color is kept if its level query succeeded, or else if its record carries a
                // control-panel state element. The check runs after the trap-table step, so
                // anything that step recorded counts. A color with neither is left out of the
                // pile.
                if (bPopulatedB == true) { TonerInfoPile.addElement(B); }
                else if (B.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) { TonerInfoPile.addElement(B); }

                if (bPopulatedC == true) { TonerInfoPile.addElement(C); }
                else if (C.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) { TonerInfoPile.addElement(C); }

                if (bPopulatedM == true) { TonerInfoPile.addElement(M); }
                else if (M.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) { TonerInfoPile.addElement(M); }

                if (bPopulatedY == true) { TonerInfoPile.addElement(Y); }
                else if (Y.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) { TonerInfoPile.addElement(Y); }

                // Set only after all four colors are decided; an escaping exception leaves it
                // false and the next call starts again.
                TonerInfosQueried = true;
            }
        }

        protected override internal void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                // queryEioInfo fills the new pile directly, and the flag makes later calls skip
                // the query.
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
