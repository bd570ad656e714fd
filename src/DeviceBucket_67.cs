/*
 * Reads page counts, ink-supply and print-head data, and maintenance-kit status from one kind of
 * networked printer through SNMP OID queries, and stores each result set in its own Pile. Each
 * Do...Queries override runs its queries once per instance: a Queried flag set at its end makes
 * later calls return at once, while an exception that escapes leaves the flag unset so the next
 * call starts over. The toner query first reads status bit masks, then walks supply slots and
 * print-head agents, and last applies the low and out masks, merging everything into one table
 * keyed by color name. The static ColorHash turns single-bit color values into names, and
 * CreateColorString joins up to two of them for a head that serves two colors.
 */
using System;
using System.Collections;
using System.Globalization;

namespace MPSBilling
{
    public class DeviceBucket_67 : HpTemplate
    {
        /// <summary>
        /// Shared by every instance and filled once by the static constructor. A lookup of a value
        /// it has no key for returns null, which the toner loops treat as "no color" and skip.
        /// </summary>
        protected internal static Hashtable ColorHash;

        /// <summary>
        /// Upper bound for both the supply-slot and print-head loops and the length of the colors
        /// array, so mask bits 0 to 16 are the only ones examined. The static constructor also uses
        /// it as the ColorHash capacity, which works because this field initializer runs before the
        /// static constructor body.
        /// </summary>
        protected internal static int KMaxColors = 17;

        /// <summary>
        /// Only forwards to HpTemplate; no device query runs until one of the Do...Queries
        /// overrides is called.
        /// </summary>
        public DeviceBucket_67(EapNetworkLib.NetLibDeviceCredentials credentials, EapNetworkLib.DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {}

        protected internal override void DoPageCountQueries()
        {
            if (PageCountsQueried)
                return;

            PageCountsPile = new Pile();

            // A single page record that both the count query and the fallback below fill before it
            // is added to the pile.
            var page = CreatePageCounts(Printers.Common.ApplianceDefs.kATTR_PRINT, Printers.Common.ApplianceDefs.kATTR_ALL,
                Printers.Common.ApplianceDefs.kATTR_TOTAL);

            // Only an unsupported OID is handled here; any other exception leaves the method
            // before the page is added, so PageCountsPile stays empty and the next call retries.
            try
            {
                queryLetterSizeEquivalenceCount(page, Protocols.SnmpDefs.kOID_LETTER_SIMPLEX_COUNT, "kOID_LETTER_SIMPLEX_COUNT");
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                EapNetworkLib.EapLog.EapMPSBillingLog.Error("Unable to query Page Count OID in Bucket67 (DesignJets).  This probably means that the device has old firmware." );
                // The fallback still yields a total page count element, valued "0" and tagged with
                // the image-count source attribute, so the page carries a total even when the
                // count OID is missing.
                var totalPageCounts = new TrackedInfo { Value = "0" };
                totalPageCounts.setAttribute(Printers.Common.ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE , Printers.Common.ApplianceDefs.kATTR_IMAGECOUNT);
                page.setElement(Printers.Common.ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, totalPageCounts);
            }

            PageCountsPile.addElement(page);
            PageCountsQueried = true;
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                // Keyed by color name so that supply slots, print heads and the low and out passes
                // that resolve to the same name all update one TrackedInfo; only the values in
                // this table reach TonerInfoPile at the end.
                Hashtable TonerInfos = Hashtable.Synchronized(new Hashtable(21));

                //query engine status (status of each ink cartridge)
                int engineStatus, cartridgeMissing, outCartridge, lowCartridge;
                // All four masks start at 0, so if the status registers cannot be read no slot is
                // treated as missing, out or low.
                engineStatus = cartridgeMissing = outCartridge = lowCartridge = 0;
                try
                {
                    // The second status register is read only when bit 31 of the first is set;
                    // otherwise engineStatus stays 0 and none of the per-condition registers below
                    // are queried.
                    if ((QueryRegister(Protocols.SnmpDefs.HP_RESTRICTED + Protocols.SnmpDefs.kOID_ENGINE_STATUS1, "kOID_ENGINE_STATUS1") & Protocols.SnmpDefs.kINT_BIT_31) ==
                        Protocols.SnmpDefs.kINT_BIT_31)
                    {
                        engineStatus = QueryRegister(Protocols.SnmpDefs.HP_RESTRICTED + Protocols.SnmpDefs.kOID_ENGINE_STATUS2, "kOID_ENGINE_STATUS2");
                    }
                    // Each engineStatus bit gates one register read, and the results are ORed
                    // together: missing, incorrect and failed cartridges all land in
                    // cartridgeMissing, and low and very-low both land in lowCartridge. Bit n of
                    // each resulting mask stands for supply slot n+1. Example: if only engine bits
                    // 1 and 6 are set, two registers are read and outCartridge stays 0.
                    if ((engineStatus & Protocols.SnmpDefs.kINT_BIT_1) == Protocols.SnmpDefs.kINT_BIT_1)
                        cartridgeMissing |= QueryRegister(Protocols.SnmpDefs.HP_RESTRICTED + Protocols.SnmpDefs.kOID_CARTRIDGE_MISSING, "kOID_CARTRIDGE_MISSING");
                    if ((engineStatus & Protocols.SnmpDefs.kINT_BIT_2) == Protocols.SnmpDefs.kINT_BIT_2)
                        cartridgeMissing |= QueryRegister(Protocols.SnmpDefs.HP_RESTRICTED + Protocols.SnmpDefs.kOID_CARTRIDGE_INCORRECT, "kOID_CARTRIDGE_INCORRECT");
                    if ((engineStatus & Protocols.SnmpDefs.kINT_BIT_3) == Protocols.SnmpDefs.kINT_BIT_3)
                        cartridgeMissing |= QueryRegister(Protocols.SnmpDefs.HP_RESTRICTED + Protocols.SnmpDefs.kOID_CARTRIDGE_FAILED, "kOID_CARTRIDGE_FAILED");
                    if ((engineStatus & Protocols.SnmpDefs.kINT_BIT_0) == Protocols.SnmpDefs.kINT_BIT_0)
                        outCartridge |= QueryRegister(Protocols.SnmpDefs.HP_RESTRICTED + Protocols.SnmpDefs.kOID_CARTRIDGE_OUT, "kOID_CARTRIDGE_OUT");
                    if ((engineStatus & Protocols.SnmpDefs.kINT_BIT_6) == Protocols.SnmpDefs.kINT_BIT_6)
                        lowCartridge |= QueryRegister(Protocols.SnmpDefs.HP_RESTRICTED + Protocols.SnmpDefs.kOID_CARTRIDGE_LOW, "kOID_CARTRIDGE_LOW");
                    if ((engineStatus & Protocols.SnmpDefs.kINT_BIT_7) == Protocols.SnmpDefs.kINT_BIT_7)
                        lowCartridge |= QueryRegister(Protocols.SnmpDefs.HP_RESTRICTED + Protocols.SnmpDefs.kOID_CARTRIDGE_VERY_LOW, "kOID_CARTRIDGE_VERY_LOW");
                }
                catch (Exception)
                {
                } //catch any errors resulting from query ENGINE_STATUS... etc
                // A failure part way through the status reads is swallowed above, so each mask
                // keeps whatever bits were ORed in before it. colors holds the raw color value
                // read at each supply slot, index i-1 for slot i, for the low and out passes.
                var colors = new int[KMaxColors];
                // Slots are numbered from 1 in the OIDs; the scan stops at the first slot whose
                // OID is unsupported, and a slot that fails with another DeviceQueryException is
                // skipped while the scan goes on.
                for (int i = 1; i <= KMaxColors; i++)
                {
                    try
                    {
                        int color = QueryRegister(Protocols.SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i +
                            Protocols.SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_COLORS, "kOID_PREFIX_AGENT_SUPPLYx" + i + "kOID_POSTFIX_AGENT_SUPPLYx_COLORS");
                        // Stored before the missing check, so a slot skipped below still has its
                        // color available to the low and out passes.
                        colors[i - 1] = color;

                        //get ink remaining level
                        int cartridgeStatus = 1 << (i - 1);
                        bool isMissingCartridge = (cartridgeStatus & cartridgeMissing) == cartridgeStatus;
                        bool isOutCartridge = (cartridgeStatus & outCartridge) == cartridgeStatus;
                        // A cartridge flagged missing but not out gets no level, part numbers or
                        // TrackedInfo here; one flagged both missing and out is still read.
                        if (isMissingCartridge && !isOutCartridge) continue;
                        string level = QueryIntegerObject(Protocols.SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i +
                            Protocols.SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS, "kOID_PREFIX_AGENT_SUPPLYx" + i + "kOID_POSTFIX_AGENT_SUPPLYx_LEVELS");
                        try
                        {
                            // Levels 0 to 99 keep the text as returned, 100 becomes kALERT_OK and
                            // anything outside 0..100 becomes kALERT_UNKNOWN. Example: "57" stays
                            // "57", "100" becomes kALERT_OK, "-1" becomes kALERT_UNKNOWN.
                            int levelValue = int.Parse(level, CultureInfo.InvariantCulture);
                            if (levelValue > 100 || levelValue < 0 /*shouldn't happen */)
                                level = Protocols.SnmpDefs.kALERT_UNKNOWN;
                            else if (levelValue == 100)
                                level = Protocols.SnmpDefs.kALERT_OK;
                        }

                        catch (FormatException)
                        {
                            // Non-numeric text is reported as unknown rather than dropping the
                            // slot.
                            level = Protocols.SnmpDefs.kALERT_UNKNOWN;
                        }

                        // Stays null when the query fails, and a null value means the model-number
                        // element is not added below.
                        string modelNumber = null;
                        try
                        {
                            //get cartridge model number
                            modelNumber = QueryStringObject(Protocols.SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i +
                                Protocols.SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_PART_NUM, "kOID_PREFIX_AGENT_SUPPLYx" + i + "kOID_POSTFIX_AGENT_SUPPLYx_PART_NUM");
                        }
                        catch (Exception ex)
                        {
                            //Woops, no such register.  We won't add it then...
                            DeviceTemplate.Log.Log("Caught exception querying  supply part number oid=" +
                                Protocols.SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i +
                                Protocols.SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_PART_NUM + " message=" + ex.Message);

                        }

                        // As with the model number, a failed query leaves this null and the
                        // serial-number element is omitted.
                        string serialNumber = null;
                        try
                        {
                            //get cartridge serial number
                            serialNumber = QueryStringObject(Protocols.SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i +
                                Protocols.SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_SERIAL_NUM, "kOID_PREFIX_AGENT_SUPPLYx" + i + "kOID_POSTFIX_AGENT_SUPPLYx_SERIAL_NUM");
                        }
                        catch (Exception ex)
                        {
                            //Woops, no such register.  We won't add it then...
                            DeviceTemplate.Log.Log("Caught exception querying supply serial number oid=" +
                                Protocols.SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i +
                                Protocols.SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_SERIAL_NUM + " message=" + ex.Message);

                        }

                        //populate toner info
                        string colorString = (string)ColorHash[color];
                        TrackedInfo tonerInfo;
                        // The first loop looks up the color with a single-bit ColorHash key, while
                        // the agent loop uses CreateColorString. The two only share an entry when
                        // both produce the same text. A value that names no color leaves the slot
                        // out.
                        if (colorString == null) continue;
                        // Reuses the entry when another slot with the same color already created
                        // it, so the later slot's values go to the same TrackedInfo through
                        // AddTextInfo.
                        if (TonerInfos.ContainsKey(colorString))
                        {
                            tonerInfo = (TrackedInfo) TonerInfos[colorString];
                        }
                        else
                        {
                            tonerInfo = CreateTonerInfo(colorString);
                            TonerInfos[colorString] = tonerInfo;
                        }

                        // level is either the returned numeric text or one of the alert constants
                        // chosen above.
                        AddTextInfo(tonerInfo, Printers.Common.ApplianceDefs.kTONERLEVEL_ELEMENT, level);

                        if (modelNumber != null)
                            AddTextInfo(tonerInfo, Printers.Common.ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                                modelNumber);

                        if (serialNumber != null)
                            AddTextInfo(tonerInfo, Printers.Common.ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                                serialNumber);
                    }
                    catch (DeviceQueryUnsupportedOidException)
                    {
                        // Ends the supply scan at the first slot whose OID the device does not
                        // support; later slots are not queried and their colors entries stay 0.
                        break;
                    }
                    catch (DeviceQueryException)
                    {
                    }
                }

                //query Design Jets general type status code for colors
                for (int i = 1; i <= KMaxColors; i++)
                {
                    try
                    {
                        // Print-head agents use the same 1..17 numbering and the same stop and
                        // skip rules as the supply slots, but their color value is not stored in
                        // colors.
                        int color = QueryRegister(Protocols.SnmpDefs.kOID_PREFIX_AGENTx + i +
                            Protocols.SnmpDefs.kOID_POSTFIX_AGENTx_COLORS, "kOID_PREFIX_AGENTx" + i + "kOID_POSTFIX_AGENTx_COLORS");
                        // The agent color value is a bit set that may name two colors, so
                        // CreateColorString is used here rather than a direct ColorHash lookup.
                        // A value that names no color leaves the head out.
                        string colorString = CreateColorString(color);
                        if (colorString == null) continue;
                        TrackedInfo tonerInfo;
                        if (TonerInfos.ContainsKey(colorString))
                        {
                            tonerInfo = (TrackedInfo) TonerInfos[colorString];
                        }
                        else
                        {
                            tonerInfo = CreateTonerInfo(colorString);
                            TonerInfos[colorString] = tonerInfo;
                        }

            			// By precedence this reads as _elements == null || (neither primary head
            			// element present). The first head that maps to a color fills the primary
            			// status and consumption elements; once the entry holds either of them,
            			// every later head with the same color string writes the _2ND elements
            			// instead, a third such head included. The null check comes first so
            			// ContainsKey is never called on a missing table.
            			if( tonerInfo._elements == null || !tonerInfo._elements.ContainsKey( Printers.Common.ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT ) &&
							 !tonerInfo._elements.ContainsKey( Printers.Common.ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT ) ) {
							//query print head status
							try {
								// Each head query has its own catch, so a missing status register
								// does not stop the consumption query and neither failure reaches
								// the loop's catches.
								queryPrintHeadStatus( tonerInfo, Protocols.SnmpDefs.kOID_PREFIX_AGENTx + i + Protocols.SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS,
									Printers.Common.ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PREFIX_AGENTx" + i + "kOID_POSTFIX_AGENTx_TEST_STATUS" );
							}
							catch ( Exception ex ) {
								//Woops, no such register.  We won't add it then...
								DeviceTemplate.Log.Log( "Caught exception querying print head status oid=" + Protocols.SnmpDefs.kOID_PREFIX_AGENTx + i +
									Protocols.SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS + " message=" + ex.Message );
							}

							//query print head consumption
							try {
								queryPrintHeadConsumption( tonerInfo, Protocols.SnmpDefs.kOID_PREFIX_AGENTx + i + Protocols.SnmpDefs.kOID_POSTFIX_AGENTx_USAGE_COUNT,
									Printers.Common.ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PREFIX_AGENTx" + i + "kOID_POSTFIX_AGENTx_USAGE_COUNT" );
							}
							catch ( Exception ex ) {
								//Woops, no such register.  We won't add it then...
								DeviceTemplate.Log.Log( "Caught exception querying usage count for print head consumption oid=" + Protocols.SnmpDefs.kOID_PREFIX_AGENTx + i +
									Protocols.SnmpDefs.kOID_POSTFIX_AGENTx_USAGE_COUNT + " message=" + ex.Message );
							}
						}
						else {
							//query print head status ( 2ND )
							try {
								// Same two queries as above, written to the second-head elements
								// so two heads sharing a color string stay apart.
								queryPrintHeadStatus( tonerInfo, Protocols.SnmpDefs.kOID_PREFIX_AGENTx + i + Protocols.SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS,
									Printers.Common.ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT , "kOID_POSTFIX_AGENTx_TEST_STATUS" );
							}
							catch ( Exception ex ) {
								//Woops, no such register.  We won't add it then...
								DeviceTemplate.Log.Log( "Caught exception querying print head status oid=" + Protocols.SnmpDefs.kOID_PREFIX_AGENTx + i +
									Protocols.SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS + " message=" + ex.Message );
							}

							//query print head consumption
							try {
								queryPrintHeadConsumption( tonerInfo, Protocols.SnmpDefs.kOID_PREFIX_AGENTx + i + Protocols.SnmpDefs.kOID_POSTFIX_AGENTx_USAGE_COUNT,
									Printers.Common.ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PREFIX_AGENTx" + i + "kOID_POSTFIX_AGENTx_USAGE_COUNT" );
							}
							catch ( Exception ex ) {
								//Woops, no such register.  We won't add it then...
								DeviceTemplate.Log.Log( "Caught exception querying usage count for print head consumption oid=" + Protocols.SnmpDefs.kOID_PREFIX_AGENTx + i +
									Protocols.SnmpDefs.kOID_POSTFIX_AGENTx_USAGE_COUNT + " message=" + ex.Message );
							}
						}
					}
                    catch (DeviceQueryUnsupportedOidException)
                    {
                        // Ends the head scan at the first agent whose OID is unsupported.
                        break;
                    }
                    catch (DeviceQueryException)
                    {
                    }
                }

                //show almost-empty cartridges
                for (int i = 0; lowCartridge != 0 && KMaxColors > i; i++)
                {
                    // Bit i of the low mask refers to supply slot i+1, so colors[i] is the value
                    // read at slot i+1 in the first loop. A slot never reached stays 0, and a
                    // value with no ColorHash entry gives a null colorString, so the slot is left out.
                    int cartridgeStatus = 1 << i;
                    string colorString = (string)ColorHash[colors[i]];

                    // A low flag sets the control-panel state to kALERT_LOW, and can create a new
                    // entry for a color that got no level above, such as a low slot that was
                    // skipped as missing.
                    if (colorString != null && (lowCartridge & cartridgeStatus) == cartridgeStatus)
                    {
                        //populate toner info
                        TrackedInfo tonerInfo;
                        if (TonerInfos.ContainsKey(colorString))
                        {
                            tonerInfo = (TrackedInfo) TonerInfos[colorString];
                        }
                        else
                        {
                            tonerInfo = CreateTonerInfo(colorString);
                            TonerInfos[colorString] = tonerInfo;
                        }
                        AddTextInfo(tonerInfo, Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, Protocols.SnmpDefs.kALERT_LOW);
                    }
                }

                //show empty cartridges...
                for (int i = 0; outCartridge != 0 && KMaxColors > i; i++)
                {
                    // Same slot mapping as the low-ink loop. A slot that is out is reported here
                    // even when the first loop skipped it, as long as its stored color value names
                    // a color.
                    int cartridgeStatus = 1 << i;
                    string colorString = (string)ColorHash[colors[i]];

                    if (colorString != null && (outCartridge & cartridgeStatus) == cartridgeStatus)
                    {
                        //populate toner info
                        TrackedInfo tonerInfo;
                        if (TonerInfos.ContainsKey(colorString))
                        {
                            tonerInfo = (TrackedInfo) TonerInfos[colorString];
                        }
                        else
                        {
                            tonerInfo = CreateTonerInfo(colorString);
                            TonerInfos[colorString] = tonerInfo;
                        }
                        // This pass runs after the low pass, so a slot flagged both low and out
                        // gets the out state added after the low one.
                        AddTextInfo(tonerInfo, Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, Protocols.SnmpDefs.kALERT_OUT);
                    }
                }

                //populate toner info
                foreach (string t in TonerInfos.Keys)
                    TonerInfoPile.addElement((TrackedInfo)TonerInfos[t]);
                // Set only once the pile holds every entry. Entries were added in Hashtable
                // enumeration order, which is unspecified, so their order does not follow slot or
                // head numbers.
                TonerInfosQueried = true;
            }
        }

        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                //query number of maintenance kit
                int maintCartridges;
                // A count that does not parse as an integer marks consumables as queried with an
                // empty pile, so the kit is not reported and later calls do not retry. An
                // exception from this query is not caught and leaves the flag unset.
                if (!int.TryParse(QueryIntegerObject(Protocols.SnmpDefs.HP_RESTRICTED + Protocols.SnmpDefs.kOID_MAINT_CARTRIDGE_COUNT, "HP_RESTRICTED + kOID_MAINT_CARTRIDGE_COUNT"), out maintCartridges))
                {
                    ConsumablesQueried = true;
                    return;
                }
                DeviceTemplate.Log.Log("src=usage method=DoConsumablesQuery message=Found " + maintCartridges + " cartridges for device address=" + Address);
                // The body runs exactly once, with i = 1, so only the status OID ending ".1.0" is
                // read whatever maintCartridges holds.
                for (int i = 1; i <= 1; i++)
                {
                    try
                    {
                        // Created before the status read, but it reaches ConsumablesPile only in
                        // the branches below that add it.
                        TrackedInfo consumableInfo = CreateConsumable(Printers.Common.ApplianceDefs.kATTR_MAINT_COMBO);

                        //query maintenance kit status
                        int status = QueryRegister(Protocols.SnmpDefs.HP_RESTRICTED + Protocols.SnmpDefs.kOID_MAINT_CARTRIDGE_STATUS + "." + i + ".0", "kOID_MAINT_CARTRIDGE_STATUS." + i + ".0");
                        // If any of bits 0, 1 or 3 is set, no branch runs and no kit entry is
                        // reported. Otherwise the checks go in order: low (bit 5), out (bit 4),
                        // all clear (status 0), failure (bit 2); a status with only other bits set
                        // adds nothing. Example: bits 2 and 5 set gives kALERT_LOW, since bit 5 is
                        // tested first.
                        int ok = Protocols.SnmpDefs.kINT_BIT_0 | Protocols.SnmpDefs.kINT_BIT_1 | Protocols.SnmpDefs.kINT_BIT_3;
                        if ((status & ok) == 0)
                        {
                            if ((status & Protocols.SnmpDefs.kINT_BIT_5) == Protocols.SnmpDefs.kINT_BIT_5)
                            {
                                AddTextInfo(consumableInfo, Printers.Common.ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, Protocols.SnmpDefs.kALERT_LOW);
                                AddTextInfo(consumableInfo, Printers.Common.ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, Protocols.SnmpDefs.kALERT_LOW);
                                ConsumablesPile.addElement(consumableInfo);
                            }
                            else if ((status & Protocols.SnmpDefs.kINT_BIT_4) == Protocols.SnmpDefs.kINT_BIT_4)
                            {
                                AddTextInfo(consumableInfo, Printers.Common.ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, Protocols.SnmpDefs.kALERT_OUT);
                                AddTextInfo(consumableInfo, Printers.Common.ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, Protocols.SnmpDefs.kALERT_OUT);
                                ConsumablesPile.addElement(consumableInfo);
                            }
                            else if (status == 0)
                            {
                                // An OK kit gets only the kit element; the control-panel state
                                // element is left out, unlike the low and out cases.
                                AddTextInfo(consumableInfo, Printers.Common.ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, Protocols.SnmpDefs.kALERT_OK);
                                ConsumablesPile.addElement(consumableInfo);

                            }
                            else if ((status & Protocols.SnmpDefs.kINT_BIT_2) == Protocols.SnmpDefs.kINT_BIT_2)
                            {
                                AddTextInfo(consumableInfo, Printers.Common.ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, Protocols.SnmpDefs.kALERT_FAILURE);
                                ConsumablesPile.addElement(consumableInfo);
                            }
                        }
                    }
                    catch (DeviceQueryGeneralException)
                    {
                    }
                    catch (DeviceQueryUnsupportedOidException)
                    {
                    }
                    catch (DeviceQueryException)
                    {
                    }
                }
                // Every query error for the kit is swallowed by the catches above, so consumables
                // are marked done even when the status could not be read.
                ConsumablesQueried = true;
            }
        }
        
        /// <summary>
        /// Builds the color-name key for a print head. The first set bit with a name goes to slot 0
        /// and each later one overwrites slot 1, and the scan stops at the first set bit with no
        /// ColorHash entry. Two names are joined with "And" in ordinal order, so the same pair
        /// always gives the same key. Example: colorAsInt = 9 sets i = 1 and i = 8; the result is
        /// whichever of ColorHash[1] and ColorHash[8] sorts first, then "And", then the other. A
        /// value of 0, or one whose lowest set bit has no entry, returns null.
        /// </summary>
        protected internal string CreateColorString(int colorAsInt)
        {
            var colorNames = new string[2];
            // i doubles each pass, becomes int.MinValue for the sign bit and then 0, which ends
            // the loop after 32 bits.
            for (int i = 1; i != 0; i <<= 1)
            {
                if ((colorAsInt & i) == i)
                {
                    if (!ColorHash.ContainsKey(i))
                        break;
                    if (colorNames[0] == null)
                        colorNames[0] = (string)ColorHash[i];
                    else
                        colorNames[1] = (string)ColorHash[i];
                }
            }
            // With a single name it is returned as is; a lone null is what the toner loop skips.
            if (colorNames[1] == null)
                return colorNames[0];
            else if (String.CompareOrdinal(colorNames[0], colorNames[1]) > 0)
                return colorNames[1] + "And" + colorNames[0];
            else
                return colorNames[0] + "And" + colorNames[1];
        }

        /// <summary>
        /// Reads the OID as raw bytes and converts them with convertBytesToInt; every mask and
        /// color value in this class comes through here, and the bit tests above rely on that
        /// integer form.
        /// </summary>
        protected internal int QueryRegister(string oid, string debugInfo)
        {
            sbyte[] registerBytes = QueryBinaryObject(oid, debugInfo);
            return convertBytesToInt(registerBytes);
        }



        /// <summary>
        /// Runs once before the class is first used, after KMaxColors is set, and fills 16 entries,
        /// one for each of kINT_BIT_0 to kINT_BIT_15. The Synchronized wrapper serializes writes to
        /// the shared table. A color value equal to none of these keys reads as no color and ends a
        /// CreateColorString scan.
        /// </summary>
        static DeviceBucket_67()
        {
            ColorHash = Hashtable.Synchronized(new Hashtable(KMaxColors));
            ColorHash[Protocols.SnmpDefs.kINT_BIT_0] = Printers.Common.ApplianceDefs.kATTR_CYAN;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_1] = Printers.Common.ApplianceDefs.kATTR_MAGENTA;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_2] = Printers.Common.ApplianceDefs.kATTR_YELLOW;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_3] = Printers.Common.ApplianceDefs.kATTR_BLACK;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_4] = Printers.Common.ApplianceDefs.kATTR_RED;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_5] = Printers.Common.ApplianceDefs.kATTR_GREEN;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_6] = Printers.Common.ApplianceDefs.kATTR_BLUE;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_7] = Printers.Common.ApplianceDefs.kATTR_LIGHT_CYAN;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_8] = Printers.Common.ApplianceDefs.kATTR_LIGHT_MAGENTA;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_9] = Printers.Common.ApplianceDefs.kATTR_ORANGE;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_10] = Printers.Common.ApplianceDefs.kATTR_GRAY;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_11] = Printers.Common.ApplianceDefs.kATTR_LIGHT_GRAY;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_12] = Printers.Common.ApplianceDefs.kATTR_PHOTO_BLACK;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_13] = Printers.Common.ApplianceDefs.kATTR_MATTE_BLACK;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_14] = Printers.Common.ApplianceDefs.kATTR_DARK_GRAY;
            ColorHash[Protocols.SnmpDefs.kINT_BIT_15] = Printers.Common.ApplianceDefs.kATTR_GLOSS_ENHANCER;
        }
    }
}
