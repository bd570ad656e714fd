/*
 * Collects page counts, toner levels and one drum consumable over SNMP for an HP-based device by
 * overriding the HpTemplate query steps. Each Do...Queries method runs once per instance behind
 * its queried flag and fills a fresh Pile using base-class helpers. Toner handling reads only
 * levels and model numbers, with no manufacture dates, serials, alerts or cartridge
 * authentication. The constructor only forwards to the base class and adds nothing to the query
 * list.
 */
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using System;
using System.Linq;

namespace MPSBilling
{
    public class DeviceBucket_35 : HpTemplate
    {
        public DeviceBucket_35(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Builds two elements in fixed order: an all-mode total from the engine page count, then a
        /// color total. No mono element is built here.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // The flag is set only at the end, so an exception escaping midway leaves it false and
            // a later call starts again with a new pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo pileElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                QueryEnginePageCount(pileElement);

                PageCountsPile.addElement(pileElement);

                pileElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);

                queryColorPageCount(pileElement);

                PageCountsPile.addElement(pileElement);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// In each color block the level query is the gate. If it throws NoDataAddedException, the
        /// model query is skipped and the toner is left out; a model-number failure after a good
        /// level still publishes the toner.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanToner = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaToner = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowToner = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                bool blackSuccess = false;

                try
                {
                    queryToner_Ink_Levels(blackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    blackSuccess = true;
                    QueryConsumableModelNumber(blackToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                }
                catch (NoDataAddedException) { }

                bool cyanSuccess = false;

                try
                {
                    queryToner_Ink_Levels(cyanToner, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    cyanSuccess = true;
                    QueryConsumableModelNumber(cyanToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                }
                catch (NoDataAddedException) { }

                bool magentaSuccess = false;

                try
                {
                    queryToner_Ink_Levels(magentaToner, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    magentaSuccess = true;
                    QueryConsumableModelNumber(magentaToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                }
                catch (NoDataAddedException) { }

                bool yellowSuccess = false;

                try
                {
                    queryToner_Ink_Levels(yellowToner, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    yellowSuccess = true;
                    QueryConsumableModelNumber(yellowToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                }
                catch (NoDataAddedException) { }

                // Added in fixed order black, cyan, magenta, yellow, only after all four blocks
                // have run.
                if (blackSuccess)
                {
                    TonerInfoPile.addElement(blackToner);
                }

                if (cyanSuccess)
                {
                    TonerInfoPile.addElement(cyanToner);
                }

                if (magentaSuccess)
                {
                    TonerInfoPile.addElement(magentaToner);
                }

                if (yellowSuccess)
                {
                    TonerInfoPile.addElement(yellowToner);
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Only supply index 5 is read, as a drum. The element is created before the try but is
        /// added only when both the model and level queries finish without NoDataAddedException.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                TrackedInfo pileElement = CreateConsumable(ApplianceDefs.kATTR_DRUM);

                try
                {
                    QueryConsumableModelNumber(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    queryMaintenanceKitsCheckForNeg2(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    ConsumablesPile.addElement(pileElement);
                }
                catch (NoDataAddedException) { }

                ConsumablesQueried = true;
            }
        }
        
        /// <summary>
        /// Lists the same OIDs the toner and drum queries read, grouped by supply index 1 to 5 as
        /// level, max capacity and description; each one is wrapped as a simple SNMP get when
        /// appended to the query list.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = {
            SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
            SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
            SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5"
        };       

        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Simple, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
        }
    }
}
