/*
 * Collects page counts, black toner state and waste-toner-bottle state for a Canon device through
 * query helpers inherited from CanonTemplate, and stores the results in new Piles. Each Do method
 * returns at once when its flag is set, and sets that flag only at the end. The toner path reads
 * the level and model number, runs a trap-table query keyed by the black alert code, and lists the
 * toner only if the level is usable or a panel state exists. The constructor registers the toner
 * and waste-bottle trap-table OIDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EapNetworkLib;
using MPSBilling.Protocols;
using MPSBilling.Printers.Common;
using log4net;

namespace MPSBilling
{
    public class DeviceBucket_3001 : CanonTemplate   // Canon iR 4570, IR 5570 & iR 6570 & iR C5035 3-tone
    {
        public DeviceBucket_3001(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            PopulateListWithSnmpTableGetOids();
        }

        protected internal override void DoPageCountQueries()
        {
            if (PageCountsQueried) return;

            PageCountsPile = new Pile();

            TrackedInfo trackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
            // Engine and duplex counts share one total element, which is added first. The helpers
            // that follow receive the whole Pile rather than a single element.
            queryCanonEnginePageCount(trackedInfo); queryCanonDuplexPageCount(trackedInfo);
            PageCountsPile.addElement(trackedInfo);
            queryCanonBlackPageCounts(PageCountsPile);
            queryCanonCopyTotal(PageCountsPile);
            queryCanonScanTotal(PageCountsPile);
            queryCanonInFaxCounts(PageCountsPile);      // iR C5035 & C4580 have fax boards so modelName will determine via Mib II.sysDescr which Mib variables to query
            PageCountsQueried = true;
        } // end of void DoPageCountQueries()

        protected internal override void DoTonerInfoQueries()
        {
            if (TonerInfosQueried) return;

            TonerInfoPile = new Pile();

            TrackedInfo BlackTrackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            bool hasTonerLevel = false;
            // Set to empty so a failed level query leaves it non-null; the hasTonerLevel flag
            // still keeps it from counting.
            string tonerLevel = "";
            try
            {
                // If this throws NoDataAddedException, hasTonerLevel stays false and the model
                // number query at description index 1 is skipped.
                queryToner_Ink_Levels(BlackTrackedInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                hasTonerLevel = true;
                tonerLevel = BlackTrackedInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT)?.Value;
                QueryConsumableModelNumber(BlackTrackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
            }
            catch (NoDataAddedException) { }

            // Toner Trap Table
            try
            {
                Hashtable trackedInfoHashTable = Hashtable.Synchronized(new Hashtable());
                ArrayList alBlack = ArrayList.Synchronized(new ArrayList(1));
                alBlack.Add(BlackTrackedInfo);
                // Unlike the four-color buckets, the key here is SnmpDefs.kALERT_BLACK rather than
                // an index string.
                trackedInfoHashTable[SnmpDefs.kALERT_BLACK] = alBlack;
                queryCanonTrapTable_Toner(trackedInfoHashTable);
            }
            catch (NoDataAddedException) { }

            // The toner is listed when its level query completed and the level read is non-null
            // and differs from kCANON_ZERO, ignoring letter case. A level equal to kCANON_ZERO
            // falls through to the panel-state check, so a zero toner is listed only when a
            // control-panel state is present.
            if (hasTonerLevel && tonerLevel != null && !tonerLevel.ToUpperInvariant().Equals(kCANON_ZERO.ToUpperInvariant())) 
            { TonerInfoPile.addElement(BlackTrackedInfo); }
            else if ((BlackTrackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null))
            { TonerInfoPile.addElement(BlackTrackedInfo); }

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
                    // Out or low records the alert in both elements, while any other result,
                    // including null, records only OK. The flag ends up false only when something
                    // in the try throws, and every exception is swallowed, so no collection unit
                    // is listed then.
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
        /// Toner and waste-bottle table OIDs are both needed, one set for each query method above.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableTonerOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableWasteTonerBottleOids);
        }

    } // end of DeviceBucket_3001
}
