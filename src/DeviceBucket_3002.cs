/*
 * Gathers page counts, four-color toner state and waste-toner-bottle state for a Canon device
 * through CanonTemplate query helpers, and stores the results in new Piles. Each Do method returns
 * early once its flag is set, and sets that flag only after its last step. Each color's level and
 * model number are read in a separate try, then one trap-table query covers all four colors keyed
 * by index. A color is listed if its level is present and not kCANON_ZERO, or otherwise if it
 * carries a control-panel state. The constructor registers the toner and waste-bottle trap-table
 * OIDs.
 */
using System;
using System.Collections;

using EapNetworkLib;
using MPSBilling.Protocols;
using MPSBilling.Printers.Common;
using log4net;

namespace MPSBilling
{
    public class DeviceBucket_3002 : CanonTemplate   // Canon IR ADV6075  & IR advC5150/advC5180(3)
    {
        public DeviceBucket_3002(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {            
            PopulateListWithSnmpTableGetOids();
        }

        protected internal override void DoPageCountQueries()
        {
            if (PageCountsQueried) return;

            PageCountsPile = new Pile();

            TrackedInfo trackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
            // Engine and duplex counts go onto a single total element, which is added before the
            // helpers that take the whole Pile.
            queryCanonEnginePageCount(trackedInfo); queryCanonDuplexPageCount(trackedInfo);
            PageCountsPile.addElement(trackedInfo);
            queryCanonBlackPageCounts(PageCountsPile);
            // Compared with the black-only Canon bucket, this adds the color page counts, placed
            // after black and before the copy totals.
            queryCanonColorPageCounts(PageCountsPile);
            queryCanonCopyTotal(PageCountsPile);
            queryCanonScanTotal(PageCountsPile);
            queryCanonInFaxCounts(PageCountsPile);      // iR C5035 & C4580 have fax boards so modelName will determine via Mib II.sysDescr which Mib variables to query
            PageCountsQueried = true;

        } // end of void DoPageCountQueries()

        protected internal override void DoTonerInfoQueries()
        {
            if (TonerInfosQueried) return;

            TonerInfoPile = new Pile();

            // 4 Tone
            TrackedInfo BlackTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            // All four TrackedInfo objects exist before any query runs, so the trap-table step can
            // reach colors whose level query failed.
            TrackedInfo CyanTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            TrackedInfo MagentaTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            TrackedInfo YellowTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

            // Black    
            bool hasBlackTonerLevel = false;
            // Each level string starts empty and is replaced only after its level query succeeds.
            // A read that finds no level element yields null, which the listing checks below
            // reject.
            string blackTonerLevel = ""; string cyanTonerLevel = ""; string magentaTonerLevel = ""; string yellowTonerLevel = "";
            try
            { 
                // If this throws NoDataAddedException, the flag and level stay unset and the model
                // number query at description index 1 is skipped. Each color has its own try, so
                // one failure does not stop the rest.
                queryToner_Ink_Levels(BlackTrackedInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL); 
                hasBlackTonerLevel = true; 
                blackTonerLevel = BlackTrackedInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                QueryConsumableModelNumber(BlackTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
            }
            catch (NoDataAddedException) { }
            // Cyan
            bool hasCyanTonerLevel = false;
            try
            { 
                // Cyan reads description index 2, magenta index 3 and yellow index 4, in step with
                // the trap-table keys.
                queryToner_Ink_Levels(CyanTrackedInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL); 
                hasCyanTonerLevel = true;
                cyanTonerLevel = CyanTrackedInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                QueryConsumableModelNumber(CyanTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2"); 
            }
            catch (NoDataAddedException) { }
            // Magenta
            bool hasMagentaTonerLevel = false;
            try
            { 
                queryToner_Ink_Levels(MagentaTrackedInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL); 
                hasMagentaTonerLevel = true;
                magentaTonerLevel = MagentaTrackedInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                QueryConsumableModelNumber(MagentaTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
            }
            catch (NoDataAddedException) { }
            // Yellow
            bool hasYellowTonerLevel = false;
            try
            { 
                queryToner_Ink_Levels(YellowTrackedInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL); 
                hasYellowTonerLevel = true;
                yellowTonerLevel = YellowTrackedInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                QueryConsumableModelNumber(YellowTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
            }
            catch (NoDataAddedException) { }

            // Toner Trap Table
            try
            {
                // Each value is a one-element list holding one color's TrackedInfo. Keys 1 to 4
                // stand for black, cyan, magenta and yellow, matching the description indexes used
                // above.
                Hashtable trackedInfoHashTable = Hashtable.Synchronized(new Hashtable());
                ArrayList alBlack = ArrayList.Synchronized(new ArrayList(1));
                ArrayList alCyan = ArrayList.Synchronized(new ArrayList(1));
                ArrayList alMagenta = ArrayList.Synchronized(new ArrayList(1));
                ArrayList alYellow = ArrayList.Synchronized(new ArrayList(1));
                alBlack.Add(BlackTrackedInfo); alCyan.Add(CyanTrackedInfo); alMagenta.Add(MagentaTrackedInfo); alYellow.Add(YellowTrackedInfo);
                trackedInfoHashTable[@"1"] = alBlack; trackedInfoHashTable[@"2"] = alCyan; trackedInfoHashTable[@"3"] = alMagenta; trackedInfoHashTable[@"4"] = alYellow;   // The Canon index is 1 based 
                queryCanonTrapTable_Toner(trackedInfoHashTable);
            }
            catch (NoDataAddedException) { }

            // Each color is checked the same way: a completed level query with a non-null level
            // that differs from kCANON_ZERO, ignoring letter case, lists the color at once. For
            // example, a level matching kCANON_ZERO in any letter case falls through, and the
            // color is then listed only if a control-panel-state element is present.
            if (hasBlackTonerLevel && blackTonerLevel != null && !blackTonerLevel.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant())) 
            { TonerInfoPile.addElement(BlackTrackedInfo); }
            else if ((BlackTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(BlackTrackedInfo); }
            if (hasCyanTonerLevel && cyanTonerLevel != null && !cyanTonerLevel.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
            { TonerInfoPile.addElement(CyanTrackedInfo); }
            else if ((CyanTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(CyanTrackedInfo); }
            if (hasMagentaTonerLevel && magentaTonerLevel != null && !magentaTonerLevel.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
            { TonerInfoPile.addElement(MagentaTrackedInfo); }
            else if ((MagentaTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(MagentaTrackedInfo); }
            if (hasYellowTonerLevel && yellowTonerLevel != null && !yellowTonerLevel.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
            { TonerInfoPile.addElement(YellowTrackedInfo); }
            else if ((YellowTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(YellowTrackedInfo); }

            // This is reached even when all four colors were dropped, leaving an empty Pile as the
            // result.
            TonerInfosQueried = true;

        } // end of void DoTonerInfoQueries()

        protected internal override void DoConsumableQueries()
        {
            if (ConsumablesQueried) return;

            ConsumablesPile = new Pile();

            bool isMntcKitFound = false;

            TrackedInfo collectionUnit = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
            try
            {
                // Waste toner bottle
                string queryResult = queryCanonTrapTable_Waste_Toner_Bottle();
                if (queryResult != null)
                {
                    // Out or low is written to both elements, while any other result, including
                    // null, records only OK. Because every exception is swallowed, a throw inside
                    // the try leaves the flag false and no collection unit is listed.
                    if (queryResult.Equals(SnmpDefs.kALERT_OUT) || queryResult.Equals(SnmpDefs.kALERT_LOW))
                    {
                        AddTextInfo(collectionUnit, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, queryResult);
                        AddTextInfo(collectionUnit, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, queryResult);
                        isMntcKitFound = true;
                    }
                    else
                    {
                        AddTextInfo(collectionUnit, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
                        isMntcKitFound = true;
                    }
                }
                else
                {
                    AddTextInfo(collectionUnit, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
                    isMntcKitFound = true;
                }
            }
            catch (Exception) { }
            if (isMntcKitFound) ConsumablesPile.addElement(collectionUnit);

            ConsumablesQueried = true;

        } // end of void DoConsumableQueries()

        /// <summary>
        /// These are the same two OID sets the black-only Canon bucket registers.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableTonerOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableWasteTonerBottleOids);
        }

    } // end of DeviceBucket_3002
}
