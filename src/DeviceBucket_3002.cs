using System;
using System.Collections;

using EapNetworkLib;
using MPSBilling.Protocols;
using MPSBilling.Printers.Common;
using log4net;

namespace MPSBilling
{
    /// <summary>
    /// Four-colour model family; toner uses Canon trap table keys 1 to 4 and also reads colour page
    /// counts.
    /// </summary>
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
            queryCanonEnginePageCount(trackedInfo); queryCanonDuplexPageCount(trackedInfo);
            PageCountsPile.addElement(trackedInfo);
            queryCanonBlackPageCounts(PageCountsPile);
            // Colour counts are queried here, but not in the mono bucket.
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
            TrackedInfo CyanTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            TrackedInfo MagentaTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            TrackedInfo YellowTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

            // Black    
            bool isToner_Ink_Levels_black = false;
            // All four start empty so a colour whose query threw is filtered by its flag, not by a
            // null check.
            string blackRunningOut = ""; string cyanRunningOut = ""; string magentaRunningOut = ""; string yellowRunningOut = "";
            try
            { 
                queryToner_Ink_Levels(BlackTrackedInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL); 
                isToner_Ink_Levels_black = true; 
                // Captured before the trap table step so the zero check uses the level reading,
                // not later changes.
                blackRunningOut = BlackTrackedInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                QueryConsumableModelNumber(BlackTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
            }
            catch (NoDataAddedException) { }
            // Cyan
            bool isToner_Ink_Levels_cyan = false;
            try
            { 
                queryToner_Ink_Levels(CyanTrackedInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL); 
                isToner_Ink_Levels_cyan = true;
                cyanRunningOut = CyanTrackedInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                QueryConsumableModelNumber(CyanTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2"); 
            }
            catch (NoDataAddedException) { }
            // Magenta
            bool isToner_Ink_Levels_magenta = false;
            try
            { 
                queryToner_Ink_Levels(MagentaTrackedInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL); 
                isToner_Ink_Levels_magenta = true;
                magentaRunningOut = MagentaTrackedInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                QueryConsumableModelNumber(MagentaTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
            }
            catch (NoDataAddedException) { }
            // Yellow
            bool isToner_Ink_Levels_yellow = false;
            try
            { 
                queryToner_Ink_Levels(YellowTrackedInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL); 
                isToner_Ink_Levels_yellow = true;
                yellowRunningOut = YellowTrackedInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                QueryConsumableModelNumber(YellowTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
            }
            catch (NoDataAddedException) { }

            // Toner Trap Table
            try
            {
                Hashtable trackedInfoHashTable = Hashtable.Synchronized(new Hashtable());
                ArrayList alBlack = ArrayList.Synchronized(new ArrayList(1));
                ArrayList alCyan = ArrayList.Synchronized(new ArrayList(1));
                ArrayList alMagenta = ArrayList.Synchronized(new ArrayList(1));
                ArrayList alYellow = ArrayList.Synchronized(new ArrayList(1));
                alBlack.Add(BlackTrackedInfo); alCyan.Add(CyanTrackedInfo); alMagenta.Add(MagentaTrackedInfo); alYellow.Add(YellowTrackedInfo);
                // Keys must match the Canon supply index, black 1 to yellow 4; a mismatch would
                // put trap states on the wrong colour.
                trackedInfoHashTable[@"1"] = alBlack; trackedInfoHashTable[@"2"] = alCyan; trackedInfoHashTable[@"3"] = alMagenta; trackedInfoHashTable[@"4"] = alYellow;   // The Canon index is 1 based 
                queryCanonTrapTable_Toner(trackedInfoHashTable);
            }
            catch (NoDataAddedException) { }

            // Each colour is kept when its level was read and is not kCANON_ZERO, or when a trap
            // state was found; colours with neither are left out.
            if (isToner_Ink_Levels_black && blackRunningOut != null && !blackRunningOut.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant())) 
            { TonerInfoPile.addElement(BlackTrackedInfo); }
            else if ((BlackTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(BlackTrackedInfo); }
            if (isToner_Ink_Levels_cyan && cyanRunningOut != null && !cyanRunningOut.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
            { TonerInfoPile.addElement(CyanTrackedInfo); }
            else if ((CyanTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(CyanTrackedInfo); }
            if (isToner_Ink_Levels_magenta && magentaRunningOut != null && !magentaRunningOut.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
            { TonerInfoPile.addElement(MagentaTrackedInfo); }
            else if ((MagentaTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(MagentaTrackedInfo); }
            if (isToner_Ink_Levels_yellow && yellowRunningOut != null && !yellowRunningOut.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant()))
            { TonerInfoPile.addElement(YellowTrackedInfo); }
            else if ((YellowTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(YellowTrackedInfo); }

            TonerInfosQueried = true;

        } // end of void DoTonerInfoQueries()

        protected internal override void DoConsumableQueries()
        {
            if (ConsumablesQueried) return;

            ConsumablesPile = new Pile();

            bool isMntcKitFound = false;

            // The element is created outside the try so a throw inside it just leaves it unadded.
            TrackedInfo anElement = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
            try
            {
                // Waste toner bottle
                string queryResult = queryCanonTrapTable_Waste_Toner_Bottle();
                // A missing result still counts as found and is stored as OK.
                if (queryResult != null)
                {
                    if (queryResult.Equals(SnmpDefs.kALERT_OUT) || queryResult.Equals(SnmpDefs.kALERT_LOW))
                    {
                        AddTextInfo(anElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, queryResult);
                        AddTextInfo(anElement, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, queryResult);
                        isMntcKitFound = true;
                    }
                    else
                    {
                        AddTextInfo(anElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
                        isMntcKitFound = true;
                    }
                }
                else
                {
                    AddTextInfo(anElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
                    isMntcKitFound = true;
                }
            }
            catch (Exception) { }
            if (isMntcKitFound) ConsumablesPile.addElement(anElement);

            ConsumablesQueried = true;

        } // end of void DoConsumableQueries()

        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableTonerOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableWasteTonerBottleOids);
        }

    } // end of DeviceBucket_3002
}
