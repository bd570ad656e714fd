/*
 * Collects, as static fields of a struct, the SNMP object identifiers and the texts, masks and bit
 * values the device classes read and compare. Full scalar OIDs end in the instance ".0" and can be
 * sent unchanged. Others are prefixes, postfixes or column OIDs that callers complete by string
 * concatenation before a GET or GETNEXT, so each piece must keep its dots exactly as stored.
 * Values read back are matched as text against the alert constants, while binary status objects
 * are tested bit by bit with the masks. Only kZERO to kTHREE are const; the rest are static
 * readonly and read at run time.
 */
using System;

namespace MPSBilling.Protocols
{
    /// <summary>
    /// Holds the SNMP object identifiers, alert texts, masks and bits the device classes use; only
    /// static constants, so the struct itself is never instantiated for data. OIDs are dotted, with
    /// no leading dot.
    /// </summary>
    public partial struct SnmpDefs
    {
        #region identity (standard MIBs)
        /// <summary>
        /// Standard MIB columns are addressed at row 1 (the trailing .1). The firmware date code is
        /// a scalar with instance .0 under the enterprise tree used through the rest of this file.
        /// </summary>
        public static readonly string kOID_PRT_GENERAL_SERIAL_NUMBER = "1.3.6.1.2.1.43.5.1.1.17.1";
        public static readonly string kOID_HR_DEVICE_DESCR = "1.3.6.1.2.1.25.3.2.1.3.1";
        public static readonly string kOID_ENT_PHYSICAL_MODEL_NAME = "1.3.6.1.2.1.47.1.1.1.1.13.1";
        public static readonly string kOID_ENT_PHYSICAL_FIRMWARE_REV = "1.3.6.1.2.1.47.1.1.1.1.9.1";
        public static readonly string kOID_FIRMWARE_DATE_CODE = "1.3.6.1.4.1.11.2.50.11.1.0";
        #endregion

        #region Printer MIB and Host Resources MIB
        /// <summary>
        /// Prefixes of the marker supplies columns of device 1; callers append the supply index.
        /// </summary>
        public static readonly string kOID_PRTMARKERSUPPLIESDESCRIP = "1.3.6.1.2.1.43.11.1.1.6.1.";
        /// <summary>
        /// Example: kOID_PRTMARKERSUPPLIESLEVEL + "3" gives "1.3.6.1.2.1.43.11.1.1.9.1.3", the
        /// level of supply 3. The same index on the max capacity prefix gives that supply's
        /// capacity, so level and capacity share one index.
        /// </summary>
        public static readonly string kOID_PRTMARKERSUPPLIESMAXCAPACITY = "1.3.6.1.2.1.43.11.1.1.8.1.";
        public static readonly string kOID_PRTMARKERSUPPLIESLEVEL = "1.3.6.1.2.1.43.11.1.1.9.1.";

        /// <summary>
        /// Alert table columns, without index; read by GETNEXT on the column plus the row index.
        /// </summary>
        public static readonly string kOID_PRTALERT_SEVERITYLEVEL = "1.3.6.1.2.1.43.18.1.1.2";
        /// <summary>
        /// Training level, group, code and description are read at the same row index as severity,
        /// so the five values at one index describe one alert.
        /// </summary>
        public static readonly string kOID_PRTALERT_TRAININGLEVEL = "1.3.6.1.2.1.43.18.1.1.3";
        public static readonly string kOID_PRTALERT_GROUP = "1.3.6.1.2.1.43.18.1.1.4";
        public static readonly string kOID_PRTALERT_CODE = "1.3.6.1.2.1.43.18.1.1.7";
        public static readonly string kOID_PRTALERT_DESCRIPTION = "1.3.6.1.2.1.43.18.1.1.8";

        /// <summary>
        /// Column without index; read by GETNEXT, which returns the first printer's row.
        /// </summary>
        public static readonly string kOID_HR_PRINTER_DETECT_ERROR_STATE = "1.3.6.1.2.1.25.3.5.1.2";
        #endregion

        #region page counts
        /// <summary>
        /// Each page count is a complete OID ending in the instance .0 and goes to a GET unchanged,
        /// unlike the prefixes elsewhere in this file.
        /// </summary>
        public static readonly string kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE = "1.3.6.1.4.1.11.2.50.1.1.0";
        public static readonly string kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE = "1.3.6.1.4.1.11.2.50.1.2.0";
        public static readonly string kOID_USAGE_PRINTER_MONO_SIMPLEX_TOTAL = "1.3.6.1.4.1.11.2.50.1.3.0";
        public static readonly string kOID_USAGE_PRINTER_MONO_DUPLEX_TOTAL = "1.3.6.1.4.1.11.2.50.1.4.0";
        /// <summary>
        /// Dimplex has its own object beside simplex and duplex;
        /// ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT is the matching element name.
        /// </summary>
        public static readonly string kOID_USAGE_PRINTER_MONO_DIMPLEX_TOTAL = "1.3.6.1.4.1.11.2.50.1.5.0";
        public static readonly string kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL = "1.3.6.1.4.1.11.2.50.1.6.0";
        public static readonly string kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL = "1.3.6.1.4.1.11.2.50.1.7.0";
        public static readonly string kOID_LETTER_SIMPLEX_COUNT = "1.3.6.1.4.1.11.2.50.1.8.0";
        public static readonly string kOID_PRINTER_USAGE_MONITORING_DATA = "1.3.6.1.4.1.11.2.50.1.9.0";
        /// <summary>
        /// Copier, scanner and scan flatbed counts are three distinct objects (.10, .11, .12);
        /// reading one does not cover the others.
        /// </summary>
        public static readonly string kOID_COPIER_FLATBED_PAGE_COUNT = "1.3.6.1.4.1.11.2.50.1.10.0";
        public static readonly string kOID_SCANNER_FLATBED_PAGE_COUNT = "1.3.6.1.4.1.11.2.50.1.11.0";
        public static readonly string kOID_SCAN_FLATBED_PAGE_COUNT = "1.3.6.1.4.1.11.2.50.1.12.0";

        // Print meter categories: .1 colour professional, .2 its accent, .3 colour general, .4 its
        // accent; then .1 total, .2 simplex, .3 duplex, .4 dimplex, .5 accent threshold.
        public static readonly string kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_PROF = "1.3.6.1.4.1.11.2.50.2.1.1.0";
        /// <summary>
        /// Worked example of the layout above: category .3 field .2 is
        /// kOID_PRINT_METER_SIMPLEX_COLOR_GEN_TOTAL, "...50.2.3.2.0". Each category ends in its own
        /// threshold object at field .5.
        /// </summary>
        public static readonly string kOID_PRINT_METER_SIMPLEX_COLOR_PROF_TOTAL = "1.3.6.1.4.1.11.2.50.2.1.2.0";
        public static readonly string kOID_PRINT_METER_DUPLEX_COLOR_PROF_TOTAL = "1.3.6.1.4.1.11.2.50.2.1.3.0";
        public static readonly string kOID_PRINT_METER_DIMPLEX_COLOR_PROF_TOTAL = "1.3.6.1.4.1.11.2.50.2.1.4.0";
        /// <summary>
        /// Thresholds 1 to 4 belong to categories .1 to .4 in that order, so THRESHOLD_2 goes with
        /// the professional accent counts, not the general ones.
        /// </summary>
        public static readonly string kOID_PRINT_METER_THRESHOLD_1 = "1.3.6.1.4.1.11.2.50.2.1.5.0";
        public static readonly string kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_PROF_ACCENT = "1.3.6.1.4.1.11.2.50.2.2.1.0";
        public static readonly string kOID_PRINT_METER_SIMPLEX_COLOR_PROF_ACCENT_TOTAL = "1.3.6.1.4.1.11.2.50.2.2.2.0";
        public static readonly string kOID_PRINT_METER_DUPLEX_COLOR_PROF_ACCENT_TOTAL = "1.3.6.1.4.1.11.2.50.2.2.3.0";
        public static readonly string kOID_PRINT_METER_DIMPLEX_COLOR_PROF_ACCENT_TOTAL = "1.3.6.1.4.1.11.2.50.2.2.4.0";
        public static readonly string kOID_PRINT_METER_THRESHOLD_2 = "1.3.6.1.4.1.11.2.50.2.2.5.0";
        public static readonly string kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_GENERAL = "1.3.6.1.4.1.11.2.50.2.3.1.0";
        public static readonly string kOID_PRINT_METER_SIMPLEX_COLOR_GEN_TOTAL = "1.3.6.1.4.1.11.2.50.2.3.2.0";
        public static readonly string kOID_PRINT_METER_DUPLEX_COLOR_GEN_TOTAL = "1.3.6.1.4.1.11.2.50.2.3.3.0";
        public static readonly string kOID_PRINT_METER_DIMPLEX_COLOR_GEN_TOTAL = "1.3.6.1.4.1.11.2.50.2.3.4.0";
        public static readonly string kOID_PRINT_METER_THRESHOLD_3 = "1.3.6.1.4.1.11.2.50.2.3.5.0";
        public static readonly string kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_GEN_ACCENT = "1.3.6.1.4.1.11.2.50.2.4.1.0";
        public static readonly string kOID_PRINT_METER_SIMPLEX_COLOR_GEN_ACCENT_TOTAL = "1.3.6.1.4.1.11.2.50.2.4.2.0";
        public static readonly string kOID_PRINT_METER_DUPLEX_COLOR_GEN_ACCENT_TOTAL = "1.3.6.1.4.1.11.2.50.2.4.3.0";
        public static readonly string kOID_PRINT_METER_DIMPLEX_COLOR_GEN_ACCENT_TOTAL = "1.3.6.1.4.1.11.2.50.2.4.4.0";
        public static readonly string kOID_PRINT_METER_THRESHOLD_4 = "1.3.6.1.4.1.11.2.50.2.4.5.0";

        /// <summary>
        /// Prefixes of the paper-size counter tables; DeviceTemplate appends column "." row.
        /// </summary>
        public static readonly string kOID_PREFIX_PAPER_SIZE_COMBINED = "1.3.6.1.4.1.11.2.50.9.1.";
        /// <summary>
        /// Example: kOID_PREFIX_PAPER_SIZE_MONO + "1" + "." + "26" gives
        /// "1.3.6.1.4.1.11.2.50.9.2.1.26". The composed OID ends at the row with no ".0" added. The
        /// combined, mono and colour tables differ only in the .1, .2 or .3 after .9.
        /// </summary>
        public static readonly string kOID_PREFIX_PAPER_SIZE_MONO = "1.3.6.1.4.1.11.2.50.9.2.";
        public static readonly string kOID_PREFIX_PAPER_SIZE_COLOR = "1.3.6.1.4.1.11.2.50.9.3.";
        #endregion

        #region toner cartridges (.1 level, .2 max level, .3 serial number, .4 manufacture date)
        /// <summary>
        /// Per-colour subtree .3.n: n = 1 black, 2 cyan, 3 magenta and 4 yellow have all four
        /// fields. 5 (bonding agent) has only level and max level, 6 (tri) only level, and 7 (the
        /// single cartridge) only serial number and date.
        /// </summary>
        public static readonly string kOID_BLACK_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.1.1.0";
        public static readonly string kOID_BLACK_MAX_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.1.2.0";
        public static readonly string kOID_BLACK_CART_SERIAL_NUMBER = "1.3.6.1.4.1.11.2.50.3.1.3.0";
        public static readonly string kOID_BLACK_CART_MANUFACTURE_DATE = "1.3.6.1.4.1.11.2.50.3.1.4.0";
        public static readonly string kOID_CYAN_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.2.1.0";
        public static readonly string kOID_CYAN_MAX_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.2.2.0";
        public static readonly string kOID_CYAN_CART_SERIAL_NUMBER = "1.3.6.1.4.1.11.2.50.3.2.3.0";
        public static readonly string kOID_CYAN_CART_MANUFACTURE_DATE = "1.3.6.1.4.1.11.2.50.3.2.4.0";
        public static readonly string kOID_MAGENTA_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.3.1.0";
        public static readonly string kOID_MAGENTA_MAX_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.3.2.0";
        public static readonly string kOID_MAGENTA_CART_SERIAL_NUMBER = "1.3.6.1.4.1.11.2.50.3.3.3.0";
        public static readonly string kOID_MAGENTA_CART_MANUFACTURE_DATE = "1.3.6.1.4.1.11.2.50.3.3.4.0";
        public static readonly string kOID_YELLOW_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.4.1.0";
        public static readonly string kOID_YELLOW_MAX_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.4.2.0";
        public static readonly string kOID_YELLOW_CART_SERIAL_NUMBER = "1.3.6.1.4.1.11.2.50.3.4.3.0";
        public static readonly string kOID_YELLOW_CART_MANUFACTURE_DATE = "1.3.6.1.4.1.11.2.50.3.4.4.0";
        public static readonly string kOID_BONDING_AGENT_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.5.1.0";
        public static readonly string kOID_BONDING_AGENT_MAX_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.5.2.0";
        public static readonly string kOID_TRI_TONER_LEVEL = "1.3.6.1.4.1.11.2.50.3.6.1.0";
        /// <summary>
        /// The single cartridge of a mono device.
        /// </summary>
        public static readonly string kOID_CART_SERIAL_NUMBER = "1.3.6.1.4.1.11.2.50.3.7.3.0";
        public static readonly string kOID_CART_MANUFACTURE_DATE = "1.3.6.1.4.1.11.2.50.3.7.4.0";
        #endregion

        #region ink (.1 level, .2 print head status)
        /// <summary>
        /// Same colour numbering as the toner subtree, with field .1 the level and .2 the print
        /// head status; tri (.5) has only a level.
        /// </summary>
        public static readonly string kOID_BLACK_INK_LEVEL = "1.3.6.1.4.1.11.2.50.4.1.1.0";
        public static readonly string kOID_BLACK_INK_PRINT_HEAD_STATUS = "1.3.6.1.4.1.11.2.50.4.1.2.0";
        public static readonly string kOID_CYAN_INK_LEVEL = "1.3.6.1.4.1.11.2.50.4.2.1.0";
        public static readonly string kOID_CYAN_INK_PRINT_HEAD_STATUS = "1.3.6.1.4.1.11.2.50.4.2.2.0";
        public static readonly string kOID_MAGENTA_INK_LEVEL = "1.3.6.1.4.1.11.2.50.4.3.1.0";
        public static readonly string kOID_MAGENTA_INK_PRINT_HEAD_STATUS = "1.3.6.1.4.1.11.2.50.4.3.2.0";
        public static readonly string kOID_YELLOW_INK_LEVEL = "1.3.6.1.4.1.11.2.50.4.4.1.0";
        public static readonly string kOID_YELLOW_INK_PRINT_HEAD_STATUS = "1.3.6.1.4.1.11.2.50.4.4.2.0";
        public static readonly string kOID_TRI_INK_LEVEL = "1.3.6.1.4.1.11.2.50.4.5.1.0";

        /// <summary>
        /// Six level objects sit directly under "...50.5", one per colour including light cyan and
        /// light magenta. They have no per-colour field layer as the ink subtree above has, and
        /// each still ends in .0.
        /// </summary>
        public static readonly string kOID_DJ5500_BLACK_INK_LEVEL = "1.3.6.1.4.1.11.2.50.5.1.0";
        public static readonly string kOID_DJ5500_CYAN_INK_LEVEL = "1.3.6.1.4.1.11.2.50.5.2.0";
        public static readonly string kOID_DJ5500_MAGENTA_INK_LEVEL = "1.3.6.1.4.1.11.2.50.5.3.0";
        public static readonly string kOID_DJ5500_YELLOW_INK_LEVEL = "1.3.6.1.4.1.11.2.50.5.4.0";
        public static readonly string kOID_DJ5500_LIGHT_CYAN_INK_LEVEL = "1.3.6.1.4.1.11.2.50.5.5.0";
        public static readonly string kOID_DJ5500_LIGHT_MAGENTA_INK_LEVEL = "1.3.6.1.4.1.11.2.50.5.6.0";
        #endregion

        #region supply alerts and states
        /// <summary>
        /// Binary objects; byte kZERO holds one bit per colour (kBLACK_MASK ... kYELLOW_MASK).
        /// </summary>
        public static readonly string kOID_NOT_READY_AGENT_SUPPLY_OUT = "1.3.6.1.4.1.11.2.50.6.1.0";
        /// <summary>
        /// Example: if byte kZERO of the low object is 0x0A, kCYAN_MASK (0x02) and kYELLOW_MASK
        /// (0x08) are set, so cyan and yellow are flagged low; 0x00 flags no colour.
        /// </summary>
        public static readonly string kOID_STATUS_AGENT_SUPPLY_LOW = "1.3.6.1.4.1.11.2.50.6.2.0";
        /// <summary>
        /// Prefix; callers append the cartridge index and ".0" ("1.0" ... "15.0").
        /// </summary>
        public static readonly string kOID_CONSUMABLE_CURRENT_STATE = "1.3.6.1.4.1.11.2.50.6.3.";
        #endregion

        #region agent supplies and print heads
        /// <summary>
        /// Supply x is kOID_PREFIX_AGENT_SUPPLYx + x + a kOID_POSTFIX_AGENT_SUPPLYx_* postfix; the
        /// numbered kOID_AGENT_SUPPLYn_* constants are the same objects for n = 1 to 4.
        /// </summary>
        public static readonly string kOID_PREFIX_AGENT_SUPPLYx = "1.3.6.1.4.1.11.2.50.7.";
        /// <summary>
        /// Example: kOID_PREFIX_AGENT_SUPPLYx + "2" + kOID_POSTFIX_AGENT_SUPPLYx_PART_NUM gives
        /// "1.3.6.1.4.1.11.2.50.7.2.3.0", exactly kOID_AGENT_SUPPLY2_PART_NUMBER. The colours
        /// postfix has no numbered twin, so colours are reached only through the prefix.
        /// </summary>
        public static readonly string kOID_POSTFIX_AGENT_SUPPLYx_COLORS = ".1.0";
        public static readonly string kOID_POSTFIX_AGENT_SUPPLYx_LEVELS = ".2.0";
        public static readonly string kOID_POSTFIX_AGENT_SUPPLYx_PART_NUM = ".3.0";
        public static readonly string kOID_POSTFIX_AGENT_SUPPLYx_SERIAL_NUM = ".4.0";
        public static readonly string kOID_AGENT_SUPPLY1_LEVEL = "1.3.6.1.4.1.11.2.50.7.1.2.0";
        public static readonly string kOID_AGENT_SUPPLY1_PART_NUMBER = "1.3.6.1.4.1.11.2.50.7.1.3.0";
        public static readonly string kOID_AGENT_SUPPLY1_SERIAL_NUMBER = "1.3.6.1.4.1.11.2.50.7.1.4.0";
        public static readonly string kOID_AGENT_SUPPLY2_LEVEL = "1.3.6.1.4.1.11.2.50.7.2.2.0";
        public static readonly string kOID_AGENT_SUPPLY2_PART_NUMBER = "1.3.6.1.4.1.11.2.50.7.2.3.0";
        public static readonly string kOID_AGENT_SUPPLY2_SERIAL_NUMBER = "1.3.6.1.4.1.11.2.50.7.2.4.0";
        public static readonly string kOID_AGENT_SUPPLY3_LEVEL = "1.3.6.1.4.1.11.2.50.7.3.2.0";
        public static readonly string kOID_AGENT_SUPPLY3_PART_NUMBER = "1.3.6.1.4.1.11.2.50.7.3.3.0";
        public static readonly string kOID_AGENT_SUPPLY3_SERIAL_NUMBER = "1.3.6.1.4.1.11.2.50.7.3.4.0";
        public static readonly string kOID_AGENT_SUPPLY4_LEVEL = "1.3.6.1.4.1.11.2.50.7.4.2.0";
        public static readonly string kOID_AGENT_SUPPLY4_PART_NUMBER = "1.3.6.1.4.1.11.2.50.7.4.3.0";
        public static readonly string kOID_AGENT_SUPPLY4_SERIAL_NUMBER = "1.3.6.1.4.1.11.2.50.7.4.4.0";

        /// <summary>
        /// Print head agent x is kOID_PREFIX_AGENTx + x + a kOID_POSTFIX_AGENTx_* postfix; the
        /// numbered kOID_PH_AGENTn_* constants are the same objects for n = 1 to 8.
        /// </summary>
        public static readonly string kOID_PREFIX_AGENTx = "1.3.6.1.4.1.11.2.50.8.";
        /// <summary>
        /// Example: kOID_PREFIX_AGENTx + "5" + kOID_POSTFIX_AGENTx_TEST_STATUS gives
        /// "...50.8.5.2.0", equal to kOID_PH_AGENT5_TEST_STATUS; the colours postfix has no
        /// numbered twin.
        /// </summary>
        public static readonly string kOID_POSTFIX_AGENTx_COLORS = ".1.0";
        public static readonly string kOID_POSTFIX_AGENTx_TEST_STATUS = ".2.0";
        /// <summary>
        /// The usage count postfix (.3.0) lands on the same objects as
        /// kOID_PH_AGENTn_TOTAL_USAGE_COUNT.
        /// </summary>
        public static readonly string kOID_POSTFIX_AGENTx_USAGE_COUNT = ".3.0";
        public static readonly string kOID_PH_AGENT1_TEST_STATUS = "1.3.6.1.4.1.11.2.50.8.1.2.0";
        public static readonly string kOID_PH_AGENT1_TOTAL_USAGE_COUNT = "1.3.6.1.4.1.11.2.50.8.1.3.0";
        public static readonly string kOID_PH_AGENT2_TEST_STATUS = "1.3.6.1.4.1.11.2.50.8.2.2.0";
        public static readonly string kOID_PH_AGENT2_TOTAL_USAGE_COUNT = "1.3.6.1.4.1.11.2.50.8.2.3.0";
        public static readonly string kOID_PH_AGENT3_TEST_STATUS = "1.3.6.1.4.1.11.2.50.8.3.2.0";
        public static readonly string kOID_PH_AGENT3_TOTAL_USAGE_COUNT = "1.3.6.1.4.1.11.2.50.8.3.3.0";
        public static readonly string kOID_PH_AGENT4_TEST_STATUS = "1.3.6.1.4.1.11.2.50.8.4.2.0";
        public static readonly string kOID_PH_AGENT4_TOTAL_USAGE_COUNT = "1.3.6.1.4.1.11.2.50.8.4.3.0";
        public static readonly string kOID_PH_AGENT5_TEST_STATUS = "1.3.6.1.4.1.11.2.50.8.5.2.0";
        public static readonly string kOID_PH_AGENT5_TOTAL_USAGE_COUNT = "1.3.6.1.4.1.11.2.50.8.5.3.0";
        public static readonly string kOID_PH_AGENT6_TEST_STATUS = "1.3.6.1.4.1.11.2.50.8.6.2.0";
        public static readonly string kOID_PH_AGENT6_TOTAL_USAGE_COUNT = "1.3.6.1.4.1.11.2.50.8.6.3.0";
        public static readonly string kOID_PH_AGENT7_TEST_STATUS = "1.3.6.1.4.1.11.2.50.8.7.2.0";
        public static readonly string kOID_PH_AGENT7_TOTAL_USAGE_COUNT = "1.3.6.1.4.1.11.2.50.8.7.3.0";
        public static readonly string kOID_PH_AGENT8_TEST_STATUS = "1.3.6.1.4.1.11.2.50.8.8.2.0";
        public static readonly string kOID_PH_AGENT8_TOTAL_USAGE_COUNT = "1.3.6.1.4.1.11.2.50.8.8.3.0";

        /// <summary>
        /// Two separate black cleaner objects (.10.1 and .10.2), each a full scalar read on its
        /// own.
        /// </summary>
        public static readonly string kOID_CLEANER_USER_REPORTED_STATUS_BLACK_1 = "1.3.6.1.4.1.11.2.50.10.1.0";
        public static readonly string kOID_CLEANER_USER_REPORTED_STATUS_BLACK_2 = "1.3.6.1.4.1.11.2.50.10.2.0";
        /// <summary>
        /// Print head status text written when the cleaner is reported for replacement.
        /// </summary>
        public static readonly string kREPLACE_PH_CLEANER = "ReplaceCleaner";
        #endregion

        #region restricted registers (HP_RESTRICTED + the OID that follows)
        /// <summary>
        /// The trailing dot joins the relative OIDs below: HP_RESTRICTED + kOID_ENGINE_STATUS1
        /// gives "1.3.6.1.4.1.11.2.50.20.1.1.0". Sent without the prefix, a relative OID names a
        /// different object.
        /// </summary>
        public static readonly string HP_RESTRICTED = "1.3.6.1.4.1.11.2.50.20.";
        public static readonly string kOID_ENGINE_STATUS1 = "1.1.0";
        public static readonly string kOID_ENGINE_STATUS2 = "1.2.0";
        /// <summary>
        /// The _OJ and _OJ_NONPRO names are separate objects from their plain counterparts: engine
        /// status 1.3 vs 1.2, cartridge out 2.5 vs 2.4, and low 2.8 vs 2.6.
        /// </summary>
        public static readonly string kOID_ENGINE_STATUS2_OJ = "1.3.0";
        /// <summary>
        /// Cartridge conditions 2.1 to 2.8 are eight independent objects, each read by itself.
        /// </summary>
        public static readonly string kOID_CARTRIDGE_MISSING = "2.1.0";
        public static readonly string kOID_CARTRIDGE_INCORRECT = "2.2.0";
        public static readonly string kOID_CARTRIDGE_FAILED = "2.3.0";
        public static readonly string kOID_CARTRIDGE_OUT = "2.4.0";
        public static readonly string kOID_CARTRIDGE_OUT_OJ = "2.5.0";
        public static readonly string kOID_CARTRIDGE_LOW = "2.6.0";
        public static readonly string kOID_CARTRIDGE_VERY_LOW = "2.7.0";
        public static readonly string kOID_CARTRIDGE_LOW_OJ_NONPRO = "2.8.0";
        /// <summary>
        /// Example for cartridge 2: HP_RESTRICTED + kOID_MAINT_CARTRIDGE_STATUS + ".2.0" gives
        /// "...50.20.3.2.2.0". The status fragment has no trailing dot, unlike
        /// kOID_CONSUMABLE_CURRENT_STATE, so the caller supplies the dot.
        /// </summary>
        public static readonly string kOID_MAINT_CARTRIDGE_COUNT = "3.1.0";
        /// <summary>
        /// Callers append "." + the cartridge number + ".0".
        /// </summary>
        public static readonly string kOID_MAINT_CARTRIDGE_STATUS = "3.2";
        #endregion

        #region Canon
        /// <summary>
        /// Counters in this region and the next sit under their own enterprise arcs of 1.3.6.1.4.1
        /// rather than the tree used above; each is a full scalar with instance .0.
        /// </summary>
        public static readonly string kOID_CANON_TOTAL1_COUNT = "1.3.6.1.4.1.1602.50.1.1.0";
        public static readonly string kOID_CANON_DUPLEX_COUNT = "1.3.6.1.4.1.1602.50.1.2.0";
        /// <summary>
        /// Large and small colour and black counts are four distinct objects, matching
        /// ApplianceDefs.kATTR_COLOR_LARGE and its siblings by name.
        /// </summary>
        public static readonly string kOID_CANON_COLOR_LARGE_COUNT = "1.3.6.1.4.1.1602.50.1.3.0";
        public static readonly string kOID_CANON_COLOR_SMALL_COUNT = "1.3.6.1.4.1.1602.50.1.4.0";
        public static readonly string kOID_CANON_BLACK_LARGE_COUNT = "1.3.6.1.4.1.1602.50.1.5.0";
        public static readonly string kOID_CANON_BLACK_SMALL_COUNT = "1.3.6.1.4.1.1602.50.1.6.0";
        public static readonly string kOID_CANON_COPY_TOTAL1_COUNT = "1.3.6.1.4.1.1602.50.1.7.0";
        public static readonly string kOID_CANON_SCAN_TOTAL_COUNT = "1.3.6.1.4.1.1602.50.1.8.0";
        public static readonly string kOID_CANON_FAX_REC_TOTAL1_COUNT = "1.3.6.1.4.1.1602.50.1.9.0";

        /// <summary>
        /// MFP alert table columns, without index, indexed as the Printer MIB alert table. Every
        /// column is a single digit so that no other column starts with the severity column's text.
        /// </summary>
        public static readonly string kOID_CANON_MFP_ALERT_SEVERITY = "1.3.6.1.4.1.1602.50.2.1.1.2";
        /// <summary>
        /// Example of the rule above: a column "...1.1.20" would begin with the severity text
        /// "...1.1.2". An OID returned from it would then pass a starts-with test meant for column
        /// 2, which single-digit columns 2 to 6 rule out.
        /// </summary>
        public static readonly string kOID_CANON_MFP_ALERT_TRAINING = "1.3.6.1.4.1.1602.50.2.1.1.3";
        public static readonly string kOID_CANON_MFP_ALERT_DESCRIP = "1.3.6.1.4.1.1602.50.2.1.1.4";
        public static readonly string kOID_CANON_MFP_ALERT_CODE = "1.3.6.1.4.1.1602.50.2.1.1.5";
        public static readonly string kOID_CANON_MFP_STATUS_CODE = "1.3.6.1.4.1.1602.50.2.1.1.6";
        #endregion

        #region Sharp
        public static readonly string kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED = "1.3.6.1.4.1.2385.1.1.20.1.0";
        #endregion

        #region alert texts (written as control-panel states and levels)
        /// <summary>
        /// kALERT_UNKNOWN holds the same text as ApplianceDefs.kBOGUS_DATA, so the two cannot be
        /// told apart in the written document; Out and Empty are different texts.
        /// </summary>
        public static readonly string kALERT_OK = "OK";
        public static readonly string kALERT_LOW = "Low";
        public static readonly string kALERT_OUT = "Out";
        public static readonly string kALERT_EMPTY = "Empty";
        public static readonly string kALERT_EXPIRED = "Expired";
        public static readonly string kALERT_FAILURE = "Failure";
        public static readonly string kALERT_LEAK = "Leak";
        public static readonly string kALERT_UNKNOWN = "Unknown";
        /// <summary>
        /// Neither a colour key nor an alert text: the "none found" result.
        /// </summary>
        public static readonly string kALERT_INVALID = "Invalid";
        #endregion

        #region alert colour keys
        /// <summary>
        /// Keys of the colour hashtables; the buckets key the same tables with the supply indexes
        /// "1" to "4", black to yellow.
        /// </summary>
        public static readonly string kALERT_BLACK = "1";
        /// <summary>
        /// The keys are strings, not ints: a key made by 1.ToString() matches kALERT_BLACK in a
        /// hashtable, while a boxed int 1 does not.
        /// </summary>
        public static readonly string kALERT_CYAN = "2";
        public static readonly string kALERT_MAGENTA = "3";
        public static readonly string kALERT_YELLOW = "4";
        #endregion

        #region alert table values (compared with the text the device returns)
        /// <summary>
        /// Compared with text returned by the device, so a value must match exactly. "3" equals
        /// kALERT_SEVERITY_3, but "03" or " 3" does not unless trimmed or parsed first.
        /// </summary>
        public static readonly string kALERT_SEVERITY_3 = "3";
        public static readonly string kALERT_SEVERITY_4 = "4";
        public static readonly string kALERT_SEVERITY_5 = "5";
        /// <summary>
        /// kALERT_GROUP_10 and kALERT_TONER_LOW_10 hold the same text, as do kALERT_TONER_GROUP_11
        /// and kALERT_TONER_OUT_11. The column the value came from, group or code, decides which
        /// meaning applies.
        /// </summary>
        public static readonly string kALERT_GROUP_10 = "10";
        public static readonly string kALERT_TONER_GROUP_11 = "11";
        public static readonly string kALERT_TONER_LOW_10 = "10";
        public static readonly string kALERT_TONER_OUT_11 = "11";
        /// <summary>
        /// Low appears as three codes (10, 12, 1104) and out as two (11, 13), so a low check that
        /// tests only one code misses the others.
        /// </summary>
        public static readonly string kALERT_TONER_LOW_12 = "12";
        public static readonly string kALERT_TONER_OUT_13 = "13";
        public static readonly string kALERT_TONER_LOW_1104 = "1104";
        #endregion

        #region indexes, masks and bits
        /// <summary>
        /// Byte indexes. Constants, because some callers put them uncast into sbyte arrays.
        /// </summary>
        public const int kZERO = 0;
        public const int kONE = 1;
        public const int kTWO = 2;
        public const int kTHREE = 3;

        /// <summary>
        /// Colour bits of byte kZERO of the agent supply out and low objects.
        /// </summary>
        public static readonly int kBLACK_MASK = 0x01;
        /// <summary>
        /// Bits of byte kZERO: black 0x01, cyan 0x02, magenta 0x04, yellow 0x08. For example, 0x05
        /// flags black and magenta, and bits 0x10 and above have no colour constant.
        /// </summary>
        public static readonly int kCYAN_MASK = 0x02;
        public static readonly int kMAGENTA_MASK = 0x04;
        public static readonly int kYELLOW_MASK = 0x08;

        /// <summary>
        /// Tests bit 0 alone, so odd values pass and even values, including 0, fail.
        /// </summary>
        public static readonly int kVALID_STATUS_MASK = 0x01;

        /// <summary>
        /// Bits of the consumable current-state bytes; sbyte, as callers pair them with a byte
        /// index in sbyte arrays. Byte kONE:
        /// </summary>
        public static readonly sbyte kCONFIGURABLE_LOW_MASK = 0x01;
        /// <summary>
        /// Example for byte kONE: 0x06 sets kEXPIRED_MASK and kFAILURE_MASK. Testing (b &amp; mask)
        /// != 0 works whatever the sign of the sbyte holding the byte.
        /// </summary>
        public static readonly sbyte kEXPIRED_MASK = 0x02;
        public static readonly sbyte kFAILURE_MASK = 0x04;
        public static readonly sbyte kLEAK_MASK = 0x08;
        // Byte kTWO:
        public static readonly sbyte kLOW_MASK = 0x01;
        /// <summary>
        /// Byte kTWO reuses the bit values 0x01 and 0x02 with other meanings than byte kONE, so
        /// each mask means something only with its own byte index. For example, 0x05 in byte kTWO
        /// is low plus past out.
        /// </summary>
        public static readonly sbyte kOUT_MASK = 0x02;
        public static readonly sbyte kPASTOUT_MASK = 0x04;

        /// <summary>
        /// Single-bit int values: kINT_BIT_n equals 2 to the power n, for example kINT_BIT_10 is
        /// 1024.
        /// </summary>
        public static readonly int kINT_BIT_0 = 1 << 0;
        public static readonly int kINT_BIT_1 = 1 << 1;
        public static readonly int kINT_BIT_2 = 1 << 2;
        public static readonly int kINT_BIT_3 = 1 << 3;
        public static readonly int kINT_BIT_4 = 1 << 4;
        public static readonly int kINT_BIT_5 = 1 << 5;
        public static readonly int kINT_BIT_6 = 1 << 6;
        public static readonly int kINT_BIT_7 = 1 << 7;
        public static readonly int kINT_BIT_8 = 1 << 8;
        public static readonly int kINT_BIT_9 = 1 << 9;
        public static readonly int kINT_BIT_10 = 1 << 10;
        public static readonly int kINT_BIT_11 = 1 << 11;
        public static readonly int kINT_BIT_12 = 1 << 12;
        public static readonly int kINT_BIT_13 = 1 << 13;
        public static readonly int kINT_BIT_14 = 1 << 14;
        public static readonly int kINT_BIT_15 = 1 << 15;
        public static readonly int kINT_BIT_16 = 1 << 16;
        /// <summary>
        /// 1 &lt;&lt; 31 sets the int sign bit, so this value is -2147483648. Test it with (x &amp;
        /// kINT_BIT_31) != 0, since a &gt; 0 check is false for it.
        /// </summary>
        public static readonly int kINT_BIT_31 = 1 << 31;
        #endregion

        #region firmware and EIO
        /// <summary>
        /// Fields of the oldest firmware version (B.M.F.E) that uses the new print head consumption
        /// formula; compared field by field as integers.
        /// </summary>
        public static readonly int kDJ4000_FW_VERSION_B = 2;
        public static readonly int kDJ4000_FW_VERSION_M = 1;
        public static readonly int kDJ4000_FW_VERSION_F = 0;
        public static readonly int kDJ4000_FW_VERSION_E = 4;

        /// <summary>
        /// Kept as int, so a slot number read as text must be parsed before it is compared with
        /// these.
        /// </summary>
        public static readonly int kEIO_SLOT_NUMBER_1 = 1;
        public static readonly int kEIO_SLOT_NUMBER_4 = 4;
        #endregion
    }
}
