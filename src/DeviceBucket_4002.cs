/*
 * Reads this device model's page counters, black toner level and consumables by OID, and collects
 * the results into piles inherited from the base template. The constructor builds three paper-size
 * tables from one shared list of size names, and these later feed the paper-size count query. Each
 * Do...Queries method works only while its matching "queried" flag is false: it creates a fresh
 * pile, fills it, then sets the flag, so repeat calls keep the earlier results. Consumable queries
 * read a supply's description and level under the same supply index and turn negative levels into
 * alert strings.
 */
using System;

using EapNetworkLib;
using MPSBilling.Printers.Common;
using Protocols = MPSBilling.Protocols;

namespace MPSBilling
{
    public class DeviceBucket_4002 : SharpTemplate
    {
        /// <summary>
        /// Built once in the constructor and passed unchanged to querySumMonoColorPaperSizeCounts
        /// on each page-count query.
        /// </summary>
        private readonly string[][] comboPaperSizes;
        private readonly string[][] monoPaperSizes;
        private readonly string[][] colorPaperSizes;


        /// <summary>
        /// Supply indexes appended to the base supplies OID prefixes, so one index selects the
        /// description, level and max capacity of the same supply; for example, prefix + "1" is the
        /// black toner.
        /// </summary>
        private const string KOidSharpBlackToner = "1";
        private const string KOidSharpWasteTonerUnit = "2";
        private const string KOidSharpBlackDrum = "3";
        private const string KOidSharpBlackDeveloper = "4";


        public DeviceBucket_4002(NetLibDeviceCredentials credentials, DeviceAddress address)
            : base(credentials, address)
        {
            // Shared list of size names handed to each BuildPaperSizeArray call below.
            string[] allSizeNames = {
                                ApplianceDefs.kATTR_EXEC_1,
                                ApplianceDefs.kATTR_LETTER_2,
                                ApplianceDefs.kATTR_LEGAL_3,
                                ApplianceDefs.kATTR_85X13_10,
                                ApplianceDefs.kATTR_11X17_11,
                                ApplianceDefs.kATTR_55X85_15,
                                ApplianceDefs.kATTR_16K_17,
                                ApplianceDefs.kATTR_JEXEC_18,
                                ApplianceDefs.kATTR_8K_19,
                                ApplianceDefs.kATTR_A6_24,
                                ApplianceDefs.kATTR_A5_25,
                                ApplianceDefs.kATTR_A4_26,
                                ApplianceDefs.kATTR_A3_27,
                                ApplianceDefs.kATTR_ISORA3_39,
                                ApplianceDefs.kATTR_JISB6_44,
                                ApplianceDefs.kATTR_JISB5_45,
                                ApplianceDefs.kATTR_JISB4_46,
                                ApplianceDefs.kATTR_JPOSTD_72,
                                ApplianceDefs.kATTR_MONARCH_80,
                                ApplianceDefs.kATTR_COM10_81,
                                ApplianceDefs.kATTR_INTDL_90,
                                ApplianceDefs.kATTR_INTC5_91,
                                ApplianceDefs.kATTR_INTB5_100,
                                ApplianceDefs.kATTR_CUSTOM_101,
                                ApplianceDefs.kATTR_TABLOID_EXTRA_120,
                                ApplianceDefs.kATTR_LETTER_R_258,
                                ApplianceDefs.kATTR_A4_R_282,
                                ApplianceDefs.kATTR_UNKNOWN_32767
            };

            // Each table pairs the same names with a different OID set from the base class; the
            // last argument is 2 for the combined set and 6 for the mono and color sets.
            comboPaperSizes = BuildPaperSizeArray(allSizeNames, CombinedTotalPaperSizeOids, 2);
            monoPaperSizes = BuildPaperSizeArray(allSizeNames, MonoPaperSizeOids, 6);
            colorPaperSizes = BuildPaperSizeArray(allSizeNames, ColorPaperSizeOids, 6);
        }


        /// <summary>
        /// loadHrDeviceTable runs on every call, even when counts were already queried, and comes
        /// before the dynamic OID lookups below.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            loadHrDeviceTable();

            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                // Total pages
                string totalOid = getDynamicOid("MULTI-FUNCTIONAL DEVICE", KCounterTypeDocument, 60);

                // The total element gets both the duplex count and the total page count read from
                // the dynamic OID.
                TrackedInfo pageCounts = CreatePageCounts(
                                                ApplianceDefs.kATTR_PRINT,
                                                ApplianceDefs.kATTR_ALL,
                                                ApplianceDefs.kATTR_TOTAL);
                // The duplex counter is a fixed suffix of the page counter base OID, not a dynamic
                // lookup.
                string oidDuplex = KOidSharpPageCounterBase + ".1.4.75";
                AddTextInfo(pageCounts, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, QueryIntegerObject(oidDuplex, oidDuplex));

                querySharpPageCount(pageCounts, totalOid);

                PageCountsPile.addElement(pageCounts);



                // Mono pages
                string monoOid = getDynamicOid("MULTI-FUNCTIONAL DEVICE", KCounterTypeDocument, 61);

                // Reuses the variable for a new element; the total element is already in the pile.
                pageCounts = CreatePageCounts(
                                                ApplianceDefs.kATTR_PRINT,
                                                ApplianceDefs.kATTR_MONOCHROME,
                                                ApplianceDefs.kATTR_TOTAL);
                querySharpPageCount(pageCounts, monoOid);

                PageCountsPile.addElement(pageCounts);

                // The remaining helpers get the pile itself rather than a single element.
                querySharpBlackPageCounts(PageCountsPile);

                querySharpCopyTotal(PageCountsPile);

                querySharpDigitalSendTotal(PageCountsPile);

                querySharpFaxTotal(PageCountsPile);

                querySharpScanTotal(PageCountsPile);

                querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);

                // No exception is caught in this method, so if any query throws, the flag stays
                // false and the next call starts again with a new pile.
                PageCountsQueried = true;
            }

        }

        /// <summary>
        /// Only the black toner is queried.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Toner info

            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                TrackedInfo tonerElement = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                // Set only after the level query returns. If the model number query then throws
                // NoDataAddedException, the element is still added without a model number. Other
                // exception types propagate and leave the flag false.
                bool foundTonerLevel = false;
                try
                {
                    // Level and max capacity come from the same supply index as the description.
                    queryToner_Ink_Levels(tonerElement, KOidSharpPrtMarkerSuppliesLevel + KOidSharpBlackToner,
                                          KOidSharpPrtMarkerSuppliesMaxCapacity + KOidSharpBlackToner);
                    foundTonerLevel = true;

                    QueryConsumableModelNumber(tonerElement, KOidSharpPrtMarkerSuppliesDescrip + KOidSharpBlackToner,
                                     ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                     KOidSharpPrtMarkerSuppliesDescrip + KOidSharpBlackToner);
                }
                catch (NoDataAddedException)
                {
                    Log.Log("Black toner level not found. OID=" + KOidSharpPrtMarkerSuppliesLevel + KOidSharpBlackToner);
                }
                if (foundTonerLevel)
                {
                    TonerInfoPile.addElement(tonerElement);
                }
                // Set even when no element was added, so an empty pile is kept and not queried
                // again.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Drum, developer and waste toner unit are queried in that order into the same pile.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            // Consumables
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                GetDrumConsumables();
                GetDeveloperConsumables();

                // The waste toner unit uses supply index 2.
                getWasteConsumable(KOidSharpWasteTonerUnit);

                ConsumablesQueried = true;
            }
        }

        private void GetDeveloperConsumables()
        {
            // A one-element list; the loop and the type check below take any number of indexes.
            string[] ConsumableIdDeveloper = { KOidSharpBlackDeveloper };

            foreach (string consumeIdDeveloper in ConsumableIdDeveloper)
            {
                try
                {
                    // Stays empty for any index other than the developer one.
                    string consumableType = "";
                    if (consumeIdDeveloper != null && consumeIdDeveloper.Equals(KOidSharpBlackDeveloper))
                    {
                        consumableType = ApplianceDefs.kATTR_BLACK_DEVELOPER;
                    }

                    TrackedInfo consumableElement = CreateConsumable(consumableType);

                    string modelNumber = QueryAsciiStringObject(KOidSharpPrtMarkerSuppliesDescrip + consumeIdDeveloper,
                                                          KOidSharpPrtMarkerSuppliesDescrip + consumeIdDeveloper);

                    // A non-numeric reply makes int.Parse throw. The general catch below logs it,
                    // and the element is skipped.
                    int level = int.Parse(QueryIntegerObject(KOidSharpPrtMarkerSuppliesLevel + consumeIdDeveloper,
                                                  KOidSharpPrtMarkerSuppliesLevel + consumeIdDeveloper),
                                    System.Globalization.CultureInfo.InvariantCulture);

                    string supplyLevel;
                    // Maps the level to text, for example 42 gives "42", -3 gives the low alert,
                    // -1 the failure alert, and -2 or any other negative value the unknown alert.
                    if (level >= 0)
                    {
                        supplyLevel = level.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (level == -3)
                    {
                        supplyLevel = Protocols.SnmpDefs.kALERT_LOW;
                    }
                    else if (level == -1)
                    {
                        supplyLevel = Protocols.SnmpDefs.kALERT_FAILURE;
                    }
                    else
                    {
                        supplyLevel = Protocols.SnmpDefs.kALERT_UNKNOWN;
                    }

                    AddTextInfo(consumableElement, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, modelNumber);
                    // The mapped level is stored under the maintenance kit element.
                    AddTextInfo(consumableElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, supplyLevel);

                    // Added only after both queries succeed, so a failed index leaves no partial
                    // element in the pile.
                    ConsumablesPile.addElement(consumableElement);
                }
                catch (DeviceQueryUnsupportedOidException e)
                {
                    Log.Log("Developer kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + consumeIdDeveloper + "  " + e.Message);
                }
                catch (DeviceQueryException e)
                {
                    Log.Log("Developer kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + consumeIdDeveloper + "  " + e.Message);
                }
                catch (System.Exception e)
                {
                    // Every failure for one index is logged with its description OID, and the loop
                    // goes on to the next index; nothing propagates to DoConsumableQueries.
                    Log.Log("Developer kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + consumeIdDeveloper + "  " + e.Message);
                }
            }
        }

        /// <summary>
        /// Uses the same queries and level mapping as GetDeveloperConsumables, driven by the drum
        /// index list.
        /// </summary>
        private void GetDrumConsumables()
        {
            string[] ConsumableIdDrum = { };

            foreach (string consumeIdDrum in ConsumableIdDrum)
            {
                try
                {
                    string consumableType = "";
                    if (consumeIdDrum != null && consumeIdDrum.Equals(KOidSharpBlackDrum))
                    {
                        consumableType = ApplianceDefs.kATTR_BLACK_DRUM;
                    }

                    TrackedInfo consumableElement = CreateConsumable(consumableType);

                    string modelNumber = QueryAsciiStringObject(KOidSharpPrtMarkerSuppliesDescrip + consumeIdDrum,
                                                          KOidSharpPrtMarkerSuppliesDescrip + consumeIdDrum);

                    int level = int.Parse(QueryIntegerObject(KOidSharpPrtMarkerSuppliesLevel + consumeIdDrum,
                                                  KOidSharpPrtMarkerSuppliesLevel + consumeIdDrum),
                                    System.Globalization.CultureInfo.InvariantCulture);

                    string supplyLevel;
                    if (level >= 0)
                    {
                        supplyLevel = level.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (level == -3)
                    {
                        supplyLevel = Protocols.SnmpDefs.kALERT_LOW;
                    }
                    else if (level == -1)
                    {
                        supplyLevel = Protocols.SnmpDefs.kALERT_FAILURE;
                    }
                    else
                    {
                        supplyLevel = Protocols.SnmpDefs.kALERT_UNKNOWN;
                    }

                    AddTextInfo(consumableElement, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, modelNumber);
                    AddTextInfo(consumableElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, supplyLevel);

                    ConsumablesPile.addElement(consumableElement);
                }
                catch (DeviceQueryUnsupportedOidException e)
                {
                    Log.Log("Drum kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + consumeIdDrum + "  " + e.Message);
                }
                catch (DeviceQueryException e)
                {
                    Log.Log("Drum kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + consumeIdDrum + "  " + e.Message);
                }
                catch (System.Exception e)
                {
                    Log.Log("Drum kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + consumeIdDrum + "  " + e.Message);
                }
            }
        }
    }
}
