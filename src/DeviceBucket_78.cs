/*
 * Collects engine page counts, per-color ink levels, print-head status and low and out alerts over
 * SNMP, as an HpTemplate subclass whose overrides each run once and then set a Queried flag. Toner
 * collection runs in stages over shared locals. Status registers under HP_RESTRICTED yield
 * missing, out and low slot masks, and the level loop records each slot's color value in colors.
 * The head loop then adds head status, and two alert loops read colors to name the slots. Every
 * stage adds to one TrackedInfo per key in a local table, keyed by a name from the shared
 * _colorHash or, for heads, by createColorString.
 */
using EapNetworkLib;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// Description = 'HP - OfficeJet Pro Ink Multifunction Printers'.
    /// </summary>
    public class DeviceBucket_78 : HpTemplate
    {
        #region Constants and Fields

        /// <summary>
        /// Bucket level OIDs only queried once
        /// </summary>
        private static string[] bucketLevelOidsToQuery;

        /// <summary>
        /// kMAX_COLORS
        /// </summary>
        protected internal static int kMAX_COLORS;

        /// <summary>
        /// _colorHash
        /// </summary>
        protected internal static Hashtable _colorHash;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes static members of the <see cref="DeviceBucket_78"/> class.
        /// </summary>
        static DeviceBucket_78()
        {
            // Matches the registers read at the top of DoTonerInfoQueries, in order; the last is
            // the low register read there without a status flag.
            bucketLevelOidsToQuery = new []
            {
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_ENGINE_STATUS2_OJ,
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_MISSING,
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_INCORRECT,
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_FAILED,
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_OUT_OJ,
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_LOW
            };

            // Bounds the level, head and alert loops and both per-slot OID lists in
            // PopulateListWithSnmpGetOids. Slot i (1-based) maps to mask bit 1 << (i - 1).
            kMAX_COLORS = 4;

            // Shared by all instances. The level and alert loops look up a whole color value, so
            // only a value equal to one key gets a name, while createColorString tests each set
            // bit of a head's value against these keys.
            _colorHash = Hashtable.Synchronized(new Hashtable(17));
            _colorHash[SnmpDefs.kINT_BIT_0] = ApplianceDefs.kATTR_CYAN; // INT_BIT_0
            _colorHash[SnmpDefs.kINT_BIT_1] = ApplianceDefs.kATTR_MAGENTA; // INT_BIT_1
            _colorHash[SnmpDefs.kINT_BIT_2] = ApplianceDefs.kATTR_YELLOW; // INT_BIT_2
            _colorHash[SnmpDefs.kINT_BIT_3] = ApplianceDefs.kATTR_BLACK; // INT_BIT_3
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// DoPageCountQueries
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Runs once per instance. An exception from QueryEnginePageCount leaves the flag false
            // and the pile empty until the next call.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                var newInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // The single total entry is the only page count here; this override adds no
                // per-paper-size entries.
                QueryEnginePageCount(newInfo);

                PageCountsPile.addElement(newInfo);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// DoTonerInfoQueries
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Guarded by TonerInfosQueried. An exception not handled below leaves the flag false,
            // so every stage reruns on the next call.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // Keys are color names or combined head names. The level, head and alert stages
                // add to the existing entry under a key instead of creating a second one.
                var hash = Hashtable.Synchronized(new Hashtable(6));
                var missingColorBits = 0;
                var outColorBits = 0;
                var lowColorBits = 0;

                // Check for missing, incorrect, and bad cartridges
                // These will have no color listed in the 'agent' tables
                try
                {
                    // The kINT_BIT_1 to kINT_BIT_3 status flags gate the missing, incorrect and
                    // failed registers, all merged into missingColorBits, and kINT_BIT_0 gates the
                    // out register. A throw keeps only the masks read before it.
                    var bits = queryRegister(
                        SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_ENGINE_STATUS2_OJ,
                        "kOID_ENGINE_STATUS2_OJ");

                    // check Missing
                    if ((bits & SnmpDefs.kINT_BIT_1) == SnmpDefs.kINT_BIT_1)
                    {
                        missingColorBits |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_MISSING,
                            "kOID_CARTRIDGE_MISSING");
                    }

                    // check Incorrect
                    if ((bits & SnmpDefs.kINT_BIT_2) == SnmpDefs.kINT_BIT_2)
                    {
                        missingColorBits |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_INCORRECT,
                            "kOID_CARTRIDGE_INCORRECT");
                    }

                    // check Bad
                    if ((bits & SnmpDefs.kINT_BIT_3) == SnmpDefs.kINT_BIT_3)
                    {
                        missingColorBits |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_FAILED,
                            "kOID_CARTRIDGE_FAILED");
                    }

                    if ((bits & SnmpDefs.kINT_BIT_0) == SnmpDefs.kINT_BIT_0)
                    {
                        outColorBits |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_OUT_OJ,
                            "kOID_CARTRIDGE_OUT_OJ");
                    }

                    // Read whenever every earlier read succeeded. A throw anywhere before it
                    // leaves lowColorBits at 0 and suppresses every low alert.
                    lowColorBits |= queryRegister(
                        SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_LOW, "kOID_CARTRIDGE_LOW");
                }
                catch (Exception)
                {
                    // Ok - not the right device
                }

                // collect the color levels and control panel messages
                var colors = new int[kMAX_COLORS];

                // Supply slots are numbered from 1 in the OIDs. colors[i - 1] keeps each slot's
                // color value for the alert loops, and a skipped slot keeps 0.
                for (var i = 1; i <= kMAX_COLORS; ++i)
                {
                    var colorBit = 1 << (i - 1);
                    // Flagged slots are skipped; for example, missingColorBits 0x9 skips slots 1
                    // and 4.
                    if ((colorBit & missingColorBits) != colorBit)
                    {
                        try
                        {
                            var colorAsInt = queryRegister(
                                SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_COLORS,
                                "kOID_PREFIX_AGENT_SUPPLYx" + i + "kOID_POSTFIX_AGENT_SUPPLYx_COLORS");

                            // Stored before the level read, so the alert loops still name this
                            // slot if the level query throws.
                            colors[i - 1] = colorAsInt;
                            var levelStr =
                                QueryIntegerObject(
                                    SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i +
                                    SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS,
                                    "kOID_PREFIX_AGENT_SUPPLYx" + i + "kOID_POSTFIX_AGENT_SUPPLYx_LEVELS");

                            try
                            {
                                var levelInt = int.Parse(levelStr, CultureInfo.InvariantCulture);
                                // For example, "-1" or "150" becomes unknown, "100" becomes OK,
                                // and "37" is kept as "37".
                                if (levelInt > 100 || levelInt < 0)
                                {
                                    levelStr = SnmpDefs.kALERT_UNKNOWN;
                                }
                                else if (levelInt == 100)
                                {
                                    levelStr = SnmpDefs.kALERT_OK;
                                }
                            }
                            catch (FormatException)
                            {
                                levelStr = SnmpDefs.kALERT_UNKNOWN;
                            }

                            // A value that names no color leaves the slot out.
                            var colorStr = (string)_colorHash[colorAsInt];
                            if (colorStr == null)
                            {
                                continue;
                            }
                            TrackedInfo newInfo = null;
                            if (hash.ContainsKey(colorStr))
                            {
                                newInfo = (TrackedInfo)hash[colorStr];
                            }
                            else
                            {
                                newInfo = CreateTonerInfo(colorStr);
                                hash[colorStr] = newInfo;
                            }
                            AddTextInfo(newInfo, ApplianceDefs.kTONERLEVEL_ELEMENT, levelStr);
                        }
                        catch (DeviceQueryUnsupportedOidException)
                        {
                            // An unsupported OID stops the loop, so later slots keep 0 in colors
                            // and get no level. Other query failures skip only this slot.
                            break;
                        }
                        catch (DeviceQueryException)
                        {
                            // ok, try the other colors
                        }
                    }
                }

                // next, collect the status for the print heads
                for (var i = 1; i <= kMAX_COLORS; ++i)
                {
                    // Print heads are not filtered by missingColorBits, so a head is queried even when
                    // its cartridge slot was flagged.
                    try
                    {
                        // Heads 1 to kMAX_COLORS index the agent table, a different OID family
                        // from the supply table, and one head value may set more than one color
                        // bit.
                        var bits = queryRegister(
                            SnmpDefs.kOID_PREFIX_AGENTx + i + SnmpDefs.kOID_POSTFIX_AGENTx_COLORS,
                            "kOID_PREFIX_AGENTx" + i + "kOID_POSTFIX_AGENTx_COLORS");

                        // A head can serve two colors. Its key then becomes a combined name, such
                        // as cyan and yellow joined by "And", separate from the single-color
                        // entries. A value that names no color leaves the head out.
                        var colorStr = createColorString(bits);
                        if (colorStr == null)
                        {
                            continue;
                        }
                        // The head status text is stored as returned, with none of the range
                        // mapping applied to levels.
                        var headStatus =
                            QueryIntegerObject(
                                SnmpDefs.kOID_PREFIX_AGENTx + i + SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS,
                                "kOID_PREFIX_AGENTx" + i + "kOID_POSTFIX_AGENTx_TEST_STATUS");

                        TrackedInfo newInfo = null;
                        // A single-color head maps to the same key as that color's supply. For
                        // example, a head naming only black adds its status to the black entry
                        // made by the level loop.
                        if (hash.ContainsKey(colorStr))
                        {
                            newInfo = (TrackedInfo)hash[colorStr];
                        }
                        else
                        {
                            newInfo = CreateTonerInfo(colorStr);
                            hash[colorStr] = newInfo;
                        }
                        AddTextInfo(newInfo, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, headStatus);
                    }
                    catch (DeviceQueryUnsupportedOidException)
                    {
                        // As in the level loop, an unsupported OID stops the checks on all further
                        // heads, and other failures skip only this head.
                        break;
                    }
                    catch (DeviceQueryException)
                    {
                        // ok, try the other colors
                    }
                }

                // next, collect the control panel messages for low supplies and 'print cartridge' errors
                for (var i = 0; lowColorBits != 0 && kMAX_COLORS > i; ++i)
                {
                    // Here i is 0-based, so bit 1 << i and colors[i] both refer to slot i + 1. The
                    // loop stops at once when lowColorBits is 0.
                    var colorBit = 1 << i;
                    if ((missingColorBits & colorBit) != colorBit)
                    {
                        // Uses the color value stored for this slot by the level loop. A slot
                        // whose value names no color is left out.
                        var colorStr = (string)_colorHash[colors[i]];
                        // If a slot's level read failed after its color was stored, its entry is
                        // first created here and carries only the low alert.
                        if (colorStr != null && (lowColorBits & colorBit) == colorBit)
                        {
                            TrackedInfo newInfo = null;
                            if (hash.ContainsKey(colorStr))
                            {
                                newInfo = (TrackedInfo)hash[colorStr];
                            }
                            else
                            {
                                newInfo = CreateTonerInfo(colorStr);
                                hash[colorStr] = newInfo;
                            }
                            AddTextInfo(newInfo, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                SnmpDefs.kALERT_LOW);
                        }
                    }
                }

                for (var i = 0; outColorBits != 0 && kMAX_COLORS > i; ++i)
                {
                    // Same slot mapping with the out mask. A slot with both bits set gets a low
                    // element and then an out element on one entry.
                    var colorBit = 1 << i;
                    if ((missingColorBits & colorBit) != colorBit)
                    {
                        var colorStr = (string)_colorHash[colors[i]];
                        if (colorStr != null && (outColorBits & colorBit) == colorBit)
                        {
                            TrackedInfo newInfo = null;
                            if (hash.ContainsKey(colorStr))
                            {
                                newInfo = (TrackedInfo)hash[colorStr];
                            }
                            else
                            {
                                newInfo = CreateTonerInfo(colorStr);
                                hash[colorStr] = newInfo;
                            }
                            AddTextInfo(newInfo, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                                SnmpDefs.kALERT_OUT);
                        }
                    }
                }


                // Hashtable enumeration order is unspecified, so single-color and combined head
                // entries enter the pile in no fixed order.
                foreach (var key in hash.Keys)
                {
                    TonerInfoPile.addElement((TrackedInfo)hash[key]);
                }

                // Set last, after every stage has added its entries to the pile.
                TonerInfosQueried = true;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// DeviceBucket_78 constructor
        /// </summary>
        /// <param name="credentials"></param>
        /// <param name="deviceAddress"></param>
        public DeviceBucket_78(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) :
            base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// createColorString
        /// </summary>
        /// <param name="colorAsInt"></param>
        /// <returns></returns>
        protected internal string createColorString(int colorAsInt)
        {
            // Scans all 32 bits from lowest to highest, until the shift past the sign bit turns
            // bit to 0. The first named bit fills colors[0] and each later one overwrites
            // colors[1], and a set bit with no table entry stops the scan. For example, a value
            // whose bits equal the cyan and yellow keys returns both names joined by "And" in
            // ordinal order, and a value with no named bit returns null.
            var colors = new string[2];
            for (var bit = 1; bit != 0x0; bit <<= 1)
            {
                if ((colorAsInt & bit) == bit)
                {
                    if (!_colorHash.ContainsKey(bit))
                    {
                        break;
                    }

                    // assign to colors in the order that they appear
                    if (colors[0] == null)
                    {
                        colors[0] = (string)_colorHash[bit];
                    }
                    else
                    {
                        colors[1] = (string)_colorHash[bit];
                    }
                }
            }

            // one color case is easy
            if (colors[1] == null)
            {
                return colors[0];
            }

            // two color case is trickier due to one color string always starting with the "first"
            // character in the alphabet, which is "a", "b", or "c", because of Cyan, Magenta, and Yellow

            // if the alphabetical ordering does not match the string ordering, then you need to swap

            return string.CompareOrdinal(colors[0], colors[1]) > 0 ? colors[1] + "And" + colors[0] : colors[0] + "And" + colors[1];
        }


        /// <summary>
        /// Query 4byte int value
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="debugInfo"></param>
        /// <returns></returns>
        protected internal int queryRegister(string oid, string debugInfo)
        {
            // Query exceptions pass through unchanged, so the catch blocks in DoTonerInfoQueries
            // decide whether a failure ends a stage or skips one slot or head.
            var registerBytes = QueryBinaryObject(oid, debugInfo);
            return convertBytesToInt(registerBytes);
        }

        private void PopulateListWithSnmpGetOids()
        {
            // Order: the bucket-level OIDs as plain SNMP gets, then the per-cartridge and
            // per-print-head OIDs for kMAX_COLORS each without 24-bit queries, then the engine
            // page count OIDs.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.TonerInfoForEachCartridgeOids(kMAX_COLORS, does24BitQueried: false));
            OidsListToQuery.AddRange(RetrieveOids.TonerInfoForEachPrintHeadOids(kMAX_COLORS, does24BitQueried: false));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }
        #endregion
    }
}
