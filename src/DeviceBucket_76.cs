/*
 * Collects a device's page counts and per-color ink information over SNMP, as an HpTemplate
 * subclass. Each override fills its pile once and then sets the matching Queried flag, so later
 * calls return at once. Toner collection runs in stages over shared local state. Registers under
 * HP_RESTRICTED give bitmasks of missing, out and low slots, a slot loop reads each slot's color
 * value and level, and two loops turn the low and out bits into control-panel alerts. A color-name
 * table shared by all instances gives the key under which one TrackedInfo per color gathers every
 * element, and queryRegister turns each binary register into the int these masks need.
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
    /// Description = 'HP - DeskJet Ink Printers'.
    /// </summary>
    public class DeviceBucket_76 : HpTemplate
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
        /// Initializes static members of the <see cref="DeviceBucket_76"/> class.
        /// </summary>
        static DeviceBucket_76()
        {
            // The same six OIDs that the first try block of DoTonerInfoQueries reads, in the same
            // order: the engine status register, then the missing, incorrect, failed, out and low
            // registers, each prefixed with HP_RESTRICTED.
            bucketLevelOidsToQuery = new []
            {
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_ENGINE_STATUS2_OJ,
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_MISSING,
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_INCORRECT,
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_FAILED,
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_OUT_OJ,
                SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_LOW_OJ_NONPRO
            };

            // Bounds every loop in DoTonerInfoQueries and the cartridge OID list in
            // PopulateListWithSnmpGetOids. Slot i (1-based) is tested against mask bit 1 << (i -
            // 1), so 4 covers the low four bits of each register.
            kMAX_COLORS = 4;

            // Shared, synchronized table from a color value to a color name. DoTonerInfoQueries
            // looks up a whole register value here, and the indexer returns null for any value
            // that is not one of these four keys, which callers treat as no color.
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
            // Runs the query once per instance. If queryDeskJetPageCount throws, the flag stays
            // false and the next call starts again with a fresh pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                var newInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDeskJetPageCount(newInfo);
                // The entry is added only after it has been filled, so a failed query leaves the
                // new pile empty.
                PageCountsPile.addElement(newInfo);
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// DoTonerInfoQueries
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Guarded like DoPageCountQueries. Any exception that escapes the handlers below, such
            // as one from an uncaught exception type, leaves the flag false, so the whole
            // collection reruns on the next call.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                // Maps a color name to its TrackedInfo, so the level, low and out loops all add to
                // one entry per color. Without it, a color with both a level and an alert would
                // appear twice in the pile.
                var hash = Hashtable.Synchronized(new Hashtable(6));
                // Slot bitmasks in which bit 1 << (i - 1) stands for slot i. They stay 0 unless
                // the registers below are read, and at 0 no slot is skipped and no alert is
                // raised.
                var missingColorBits = 0;
                var outColorBits = 0;
                var lowColorBits = 0;

                // Check for missing, incorrect, and bad cartridges
                // These will have no color listed in the 'agent' tables
                try
                {
                    // The kINT_BIT_1 to kINT_BIT_3 flags of the status register gate reads of the
                    // missing, incorrect and failed registers, all merged into one mask, and
                    // kINT_BIT_0 gates the out register. A throw ends the block and keeps only the
                    // masks already gathered; for example, a failed incorrect-register read leaves
                    // outColorBits and lowColorBits at 0.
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

                    // The low register is read whenever the earlier reads succeeded, with no
                    // status flag gating it.
                    lowColorBits |= queryRegister(
                        SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_LOW_OJ_NONPRO, "kOID_CARTRIDGE_LOW_OJ_NONPRO");
                }
                catch (Exception)
                {
                    // Ok - not the right device
                }

                // collect the color levels and control panel messages
                var colors = new int[kMAX_COLORS];

                // Slots run from 1 because the agent supply OIDs are numbered from 1. colors keeps
                // each slot's color value at index i - 1 for the alert loops, and a skipped slot
                // keeps 0 there.
                for (var i = 1; i <= kMAX_COLORS; ++i)
                {
                    var colorBit = 1 << (i - 1);
                    // A slot flagged missing, incorrect or failed is skipped entirely; for
                    // example, missingColorBits 0x4 skips slot 3 only.
                    if ((colorBit & missingColorBits) != colorBit)
                    {
                        try
                        {
                            var colorAsInt = queryRegister(
                                SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_COLORS,
                                "kOID_PREFIX_AGENT_SUPPLYx" + i + "kOID_POSTFIX_AGENT_SUPPLYx_COLORS");

                            // Stored before the level query, so the alert loops still see this
                            // slot's color value even if the level read then throws.
                            colors[i - 1] = colorAsInt;
                            var levelStr =
                                QueryIntegerObject(
                                    SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i +
                                    SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS,
                                    "kOID_PREFIX_AGENT_SUPPLYx" + i + "kOID_POSTFIX_AGENT_SUPPLYx_LEVELS");

                            try
                            {
                                // check for out-of-bounds values
                                var levelInt = int.Parse(levelStr, CultureInfo.InvariantCulture);
                                // Readings outside 0 to 100 become unknown and exactly 100 becomes
                                // OK. Values 0 to 99 keep their numeric text, so a reading of "45"
                                // is stored as "45".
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

                            // The slot's color value must be a single bit present in _colorHash to
                            // get a color name; a slot without one is left out.
                            var colorStr = (string)_colorHash[colorAsInt];
                            if (colorStr == null)
                            {
                                continue;
                            }
                            TrackedInfo newInfo = null;
                            // Two slots reporting the same color value share this entry, so both
                            // levels are added to one TrackedInfo.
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
                            // An unsupported OID ends the whole loop, so later slots are not
                            // queried and keep 0 in colors. Other query failures skip only this
                            // slot.
                            break;
                        }
                        catch (DeviceQueryException)
                        {
                            // ok, try the other colors
                        }
                    }
                }

                // next, collect the control panel messages for low supplies 
                for (var i = 0; lowColorBits != 0 && kMAX_COLORS > i; ++i)
                {
                    // Here i is 0-based, so bit 1 << i matches slot i + 1 of the level loop, and
                    // colors[i] is that slot's value. For example, lowColorBits 0x2 with colors[1]
                    // equal to the magenta key marks the magenta entry low.
                    var colorBit = 1 << i;
                    if ((missingColorBits & colorBit) != colorBit)
                    {
                        // The name comes from the color value read for this slot in the level
                        // loop, not from the slot position. A slot without a name is left out.
                        var colorStr = (string)_colorHash[colors[i]];
                        // If the level read failed after the color value was stored, the entry is
                        // first created here and carries only the alert.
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

                // next, collect the control panel messages for 'print cartridge' errors 
                for (var i = 0; outColorBits != 0 && kMAX_COLORS > i; ++i)
                {
                    // Same slot mapping as the low loop, using the out mask. A slot with both bits
                    // set gets a low element and then an out element on the same entry.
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


                // Hashtable enumeration order is unspecified, so entries enter the pile in no
                // fixed color or slot order.
                foreach (var key in hash.Keys)
                {
                    TonerInfoPile.addElement((TrackedInfo)hash[key]);
                }

                // Set last, after every entry has been added to the pile.
                TonerInfosQueried = true;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// DeviceBucket_76 constructor
        /// </summary>
        /// <param name="credentials"></param>
        /// <param name="deviceAddress"></param>
        public DeviceBucket_76(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) :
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
            // Scans every bit of colorAsInt from lowest to highest: bit starts at 1 and doubles
            // until the shift past the sign bit turns it to 0, after 32 steps. The first named bit
            // fills colors[0] and each later one overwrites colors[1], so with three named bits
            // only the lowest and the highest survive. A set bit with no table entry stops the
            // scan, and if no bit is named the method returns null.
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

            return string.CompareOrdinal(colors[0], colors[1]) > 0
                ? colors[1] + "And" + colors[0]
                : colors[0] + "And" + colors[1];
        }


        /// <summary>
        /// Query 4byte int value
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="debugInfo"></param>
        /// <returns></returns>
        protected internal int queryRegister(string oid, string debugInfo)
        {
            // Exceptions from QueryBinaryObject are not caught here, so each caller's catch blocks
            // decide whether a failed register ends a stage or only skips a slot.
            var registerBytes = QueryBinaryObject(oid, debugInfo);
            return convertBytesToInt(registerBytes);
        }

        private void PopulateListWithSnmpGetOids()
        {
            // Order: the bucket-level OIDs as plain SNMP gets, then the per-cartridge toner OIDs
            // for kMAX_COLORS slots without 24-bit queries, then the DeskJet page count OIDs.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.TonerInfoForEachCartridgeOids(kMAX_COLORS, does24BitQueried: false));
            OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
        }
        #endregion
    }
}
