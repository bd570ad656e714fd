/*
 * Gathers page counts, toner details and two consumables for a four-color device through query
 * helpers inherited from HpTemplate, and stores each result set in a new Pile. Each Do method
 * returns at once if its queried flag is already set, and sets that flag only as its last step.
 * The toner path first reads each color's level and cartridge details, then runs one trap-table
 * query over all four colors, and finally lists each color that has a level or a control-panel
 * state. The constructor adds the toner trap-table OIDs to OidsListToQuery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Protocols;
using MPSBilling.Printers.Common;
using log4net;

namespace MPSBilling
{
    /// <summary>
    /// The flags are set only after every step has run. An exception other than
    /// NoDataAddedException therefore leaves the flag clear, and the next call starts over with a
    /// new Pile.
    /// </summary>
    public class DeviceBucket_30 : HpTemplate
    {
        // HP 5000 & 8500

        public DeviceBucket_30(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // This runs after the base constructor and appends only the toner trap-table OIDs.
            PopulateListWithSnmpTableGetOids();
        }

       protected internal override void DoPageCountQueries()
        {
            // A completed run is never repeated, so the Pile built by the first run is kept.
            if (PageCountsQueried) return;

            PageCountsPile = new Pile();

            // The first element holds the all-pages print total and the second holds the color
            // print total. Neither query is wrapped in a try, so an exception from either one
            // propagates and leaves PageCountsQueried false.
            TrackedInfo anElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
            QueryEnginePageCount(anElement);
            PageCountsPile.addElement(anElement);

            anElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
            queryColorPageCount(anElement);
            PageCountsPile.addElement(anElement);

            PageCountsQueried = true;
        } // end of void DoPageCountQueries()

        protected internal override void DoTonerInfoQueries()
        {
            if (TonerInfosQueried) return;

            TonerInfoPile = new Pile();

            // All four TrackedInfo objects are created before any query runs. This lets the
            // trap-table step below reach every color, including one whose level query failed.
            TrackedInfo trackedInfoBlack = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            TrackedInfo trackedInfoCyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            TrackedInfo trackedInfoMagenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            TrackedInfo trackedInfoYellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

            // Black
            bool isToner_Ink_Levels_black = false;
            // The steps run in order inside one try. If the level query throws
            // NoDataAddedException, the flag stays false and the manufacture date, model number
            // and serial number queries are skipped. If a later query throws, the flag is already
            // true. Black reads supplies description index 1.
            try { queryToner_Ink_Levels(trackedInfoBlack, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL); isToner_Ink_Levels_black = true; queryConsumStatManufactDate(trackedInfoBlack, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE"); QueryConsumableModelNumber(trackedInfoBlack, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1"); queryConsumStatCartSerialNum(trackedInfoBlack, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER"); }
            catch (NoDataAddedException) { }
            // Cyan
            bool isToner_Ink_Levels_cyan = false;
            // Cyan follows the same pattern with supplies description index 2. Each color has its
            // own try, so one failure does not stop the others.
            try { queryToner_Ink_Levels(trackedInfoCyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL); isToner_Ink_Levels_cyan = true; queryConsumStatManufactDate(trackedInfoCyan, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE"); QueryConsumableModelNumber(trackedInfoCyan, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2"); queryConsumStatCartSerialNum(trackedInfoCyan, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER"); }
            catch (NoDataAddedException) { }
            // Magenta
            bool isToner_Ink_Levels_magenta = false;
            try 
            { 
                // Magenta uses description index 3 and yellow uses index 4, which keeps the
                // numbering in step with the trap-table keys below.
                queryToner_Ink_Levels(trackedInfoMagenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL); 
                isToner_Ink_Levels_magenta = true; 
                queryConsumStatManufactDate(trackedInfoMagenta, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                QueryConsumableModelNumber(trackedInfoMagenta, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                queryConsumStatCartSerialNum(trackedInfoMagenta, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
            }
            catch (NoDataAddedException) { }

            // Yellow
            bool isToner_Ink_Levels_yellow = false;
            try 
            { 
                queryToner_Ink_Levels(trackedInfoYellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL); 
                isToner_Ink_Levels_yellow = true; 
                queryConsumStatManufactDate(trackedInfoYellow, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                QueryConsumableModelNumber(trackedInfoYellow, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                queryConsumStatCartSerialNum(trackedInfoYellow, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
            }
            catch (NoDataAddedException) { }

            // Toner Trap Table
            try
            {
                // The trap-table query takes a map from an index string to a one-element list
                // holding that color's TrackedInfo. Keys 1 to 4 match the description indexes used
                // above (1 black, 2 cyan, 3 magenta, 4 yellow), so change both sides together.
                Hashtable trackedInfoHashTable = Hashtable.Synchronized(new Hashtable());
                ArrayList alBlack = ArrayList.Synchronized(new ArrayList(1));
                ArrayList alCyan = ArrayList.Synchronized(new ArrayList(1));
                ArrayList alMagenta = ArrayList.Synchronized(new ArrayList(1));
                ArrayList alYellow = ArrayList.Synchronized(new ArrayList(1));
                alBlack.Add(trackedInfoBlack);
                alCyan.Add(trackedInfoCyan);
                alMagenta.Add(trackedInfoMagenta);
                alYellow.Add(trackedInfoYellow);
                trackedInfoHashTable[@"1"] = alBlack;
                trackedInfoHashTable[@"2"] = alCyan;
                trackedInfoHashTable[@"3"] = alMagenta;
                trackedInfoHashTable[@"4"] = alYellow;
                // The low and out alert codes are passed in explicitly. A NoDataAddedException
                // here leaves all four colors as they stand and does not stop the listing step.
                queryTrapTable_Toner(trackedInfoHashTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
            }
            catch (NoDataAddedException) { }


            // A color is listed when its level query completed. Otherwise it is listed only if it
            // carries a control-panel-state element after the trap-table step, and a color with
            // neither is dropped. Colors are added in the order black, cyan, magenta, yellow.
            if (isToner_Ink_Levels_black) { TonerInfoPile.addElement(trackedInfoBlack); }
            else if ((trackedInfoBlack.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(trackedInfoBlack); }
            if (isToner_Ink_Levels_cyan) { TonerInfoPile.addElement(trackedInfoCyan); }
            else if ((trackedInfoCyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(trackedInfoCyan); }
            if (isToner_Ink_Levels_magenta) { TonerInfoPile.addElement(trackedInfoMagenta); }
            else if ((trackedInfoMagenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(trackedInfoMagenta); }
            if (isToner_Ink_Levels_yellow) { TonerInfoPile.addElement(trackedInfoYellow); }
            else if ((trackedInfoYellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(trackedInfoYellow); }

            // This is reached even if every color was dropped, so an empty Pile is also final.
            TonerInfosQueried = true;

        } // end of void DoTonerInfoQueries()

        protected internal override void DoConsumableQueries()
        {
            // The guard and the fresh Pile follow the same pattern as the toner method.
            if (ConsumablesQueried) return;

            ConsumablesPile = new Pile();

            TrackedInfo anElement;

            try
            {
                // Transfer Kit
                anElement = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
                // The transfer kit reads supplies index 5. addElement is the last statement in the
                // try, so the kit is listed only when both queries finish without
                // NoDataAddedException.
                QueryConsumableModelNumber(anElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                queryMaintenanceKitsCheckForNeg2(anElement, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                ConsumablesPile.addElement(anElement);
            }
            catch (NoDataAddedException) { }

            try
            {
                // Fuser
                anElement = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                // The fuser uses supplies index 6 in its own try, so a missing transfer kit does
                // not stop it from being listed.
                QueryConsumableModelNumber(anElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                queryMaintenanceKitsCheckForNeg2(anElement, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                ConsumablesPile.addElement(anElement);
            }
            catch (NoDataAddedException) { }

            // If both consumables throw NoDataAddedException, the Pile stays empty and the flag is
            // still set.
            ConsumablesQueried = true;

        } // end of void DoConsumableQueries()

        /// <summary>
        /// These are the OIDs read by the toner and consumable queries above. Each color takes five
        /// entries in the order level, max level, manufacture date, description, serial number, so
        /// color c (0 black to 3 yellow) fills indexes 5c to 5c+4; yellow is 15 to 19. Entries 20
        /// to 22 and 23 to 25 are level, max capacity and description for supplies indexes 5 and 6.
        /// </summary>
        private static string[] bucketLevelOidsToQuery = 
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,     // 0
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL, // 1
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,   // 2
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",   // 3
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,    // 4
            SnmpDefs.kOID_CYAN_TONER_LEVEL,     // 5
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL, // 6
            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,   // 7
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",   // 8
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,    // 9
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,     // 10
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL, // 11
            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,   // 12
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",   // 13
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,    // 14
            SnmpDefs.kOID_YELLOW_TONER_LEVEL,     // 15
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL, // 16
            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,   // 17
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",   // 18
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,    // 19
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", // 20
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", //21
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",    // 22
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", // 23
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", //24
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",    // 25
        };

        /// <summary>
        /// Each array entry is wrapped as a Snmp_Get tuple, and then the engine and color
        /// page-count OID sets are appended, so all plain gets land in the same list as the table
        /// gets.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => System.Tuple.Create(SnmpGetOperationType.Snmp_Get, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
        }

        /// <summary>
        /// This is the only OID set the constructor registers.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }

    } // end of DeviceBucket_30
}
