/*
 * Queries a device for a single black toner and a print page total on top of HpTemplate.
 * DoPageCountQueries writes engine and duplex counts into one TrackedInfo, and DoTonerInfoQueries
 * builds one black record, setting an unknown toner level to the low alert when the decoded status
 * says low. PopulateListWithSnmpGetOids appends this class's OIDs, each tagged
 * SnmpGetOperationType.Normal, to OidsListToQuery, followed by the engine and duplex OID lists
 * from RetrieveOids. Both hooks set their flag only at the end, so a run that throws is repeated
 * from an empty pile.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using EapNetworkLib;

namespace MPSBilling
{
    public class DeviceBucket_64 : HpTemplate
    {
        public DeviceBucket_64(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
        }

        #region SUPPORTED OIDs

        /// <summary>
        /// Static and shared by all instances; its four entries are the black level, the black
        /// maximum level, and the marker-supplies description and consumable-state OIDs with
        /// suffixes 1 and 1.0, the same ones DoTonerInfoQueries reads.
        /// </summary>
        private static string[] bucketLevelOidsToQuery = new[]
        {
            //  status / tone
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0"
        };

        #endregion SUPPORTED OIDs
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => System.Tuple.Create(SnmpGetOperationType.Normal, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
        }

        internal protected override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // Both queries are given the same record, so the pile holds a single entry for
                // engine and duplex data.
                QueryEnginePageCount(pageCounts);
                queryDuplexPageCount(pageCounts);
                PageCountsPile.addElement(pageCounts);
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Level and model queries come first, and a NoDataAddedException there leaves
        /// blackOkayToSetText false. The status phase then swallows any exception and passes only
        /// the low mask and the low alert to the decoder.
        /// </summary>
        internal protected override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                var blackTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                //	Black
                //     BLACK Query Toner Levels
                var blackOkayToSetText = false;
                try
                {
                    queryToner_Ink_Levels(blackTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    blackOkayToSetText = true;

                    //     BLACK Query Cartridge Model Number
                    QueryConsumableModelNumber(blackTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                }
                catch (NoDataAddedException ex)
                {
                    // toner level is a must for estimate calculation, but should not stop further processes
                }

                //     BLACK Query Toner level status
                try
                {
                    sbyte[] blackSnmpToken = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");

                    sbyte[][] ResultMask = { new sbyte[]{ SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }
                                    };
                    string[][] ResultStatus = { new string[]{ ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }
                                    };

                    if (authenticateCartridge(blackTonerInfo, blackSnmpToken, blackSnmpToken.Length, SnmpDefs.kZERO,
                        SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                        decodeByteResults_AddTextInfoElement(blackTonerInfo, blackSnmpToken, ResultMask, ResultStatus); //SNMP Authentication
                }
                catch (Exception ex)
                {
                }

                // If the toner element reports low levels, but reports blank values make it low
                if (blackTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    // if we don't have ink-level being low so far (because we don't know) but we know "ink_panel_state" is low,
                    // then set ink level to low
                    if ((blackTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT).Value.Equals(SnmpDefs.kALERT_LOW))
                        && blackOkayToSetText
                        && blackTonerInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT).Value.Equals(SnmpDefs.kALERT_UNKNOWN))
                    {
                        // The order of the && terms matters: the level element is read only after
                        // the panel state is low and the level query returned, so it is never
                        // dereferenced for a record whose level query failed. Example: panel low,
                        // level query returned, level unknown, so the level becomes low.
                        blackTonerInfo.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT).Value = SnmpDefs.kALERT_LOW;
                    }
                    // A record with a panel-state element is added whether or not its level query
                    // returned. Without one, it is added only if the level query returned;
                    // otherwise the pile stays empty.
                    TonerInfoPile.addElement(blackTonerInfo);
                }
                else if (blackOkayToSetText) //Only add the element if we were sent back elements without errors
                {
                    TonerInfoPile.addElement(blackTonerInfo);
                }

                TonerInfosQueried = true;
            }
        }
    }
}
