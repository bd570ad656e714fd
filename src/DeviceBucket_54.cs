/*
 * Fills the page-count and toner piles for one device family by calling inherited per-OID query
 * helpers, each Do method running at most once per instance behind its queried flag. Toner data is
 * gathered per colour into its own TrackedInfo: a successful ink-level read decides whether that
 * colour is published, and part number, serial number and two print-head status and consumption
 * pairs are then attached to the same entry. A NoDataAddedException stops the rest of one colour's
 * queries but not the other colours'. Only black also checks print-head cleaner status.
 */
namespace MPSBilling
{
    using EapNetworkLib;
    using Printers.Common;
    using Protocols;

    /// <summary>
    /// Contains methods to detect - PageCount , TonerInfo .
    /// </summary>
    public class DeviceBucket_54 : HpTemplate
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBucket_54"/> class.
        /// </summary>
        /// <param name="credentials">The network credentials for device.</param>
        /// <param name="deviceAddress">The device address, e.g. IP/hostname.</param>
        public DeviceBucket_54( NetLibDeviceCredentials credentials, DeviceAddress deviceAddress )
            : base( credentials, deviceAddress )
        {
        }

        /// <summary>
        /// Builds a single print/all/total page-count entry, fills it from the letter simplex count
        /// OID, and publishes it in a new pile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Later calls keep the pile from the first completed run instead of querying the
            // device again.
            if( PageCountsQueried )
            {
                return;
            }

            // PageCountsPile instance will be kept with reference & used in Device related class files
            PageCountsPile = new Pile();
            // The three attributes mark this entry as the overall print total, the only page-count
            // entry this class produces.
            TrackedInfo printCounts =
                    CreatePageCounts(
                        ApplianceDefs.kATTR_PRINT,
                        ApplianceDefs.kATTR_ALL,
                        ApplianceDefs.kATTR_TOTAL);

            // There is no catch here, so if this throws, the flag stays false and the new pile
            // stays empty; the next call rebuilds both and retries.
            queryLetterSizeEquivalenceCount(
                printCounts,
                SnmpDefs.kOID_LETTER_SIMPLEX_COUNT,
                "kOID_LETTER_SIMPLEX_COUNT");
            // The entry is added only after the count query returns, so the pile never holds an
            // unfilled entry from this path.
            PageCountsPile.addElement( printCounts );
            // Set last, so the flag is true only after the pile holds the filled entry.
            PageCountsQueried = true;
        }

        /// <summary>
        /// Queries four colours in turn, each in its own try block, then adds the colours whose ink
        /// level was read to a new TonerInfoPile in a fixed order.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if( TonerInfosQueried )
            {
                return;
            }

            // TonerInfoPile instance will be kept with reference & used in Device related class files
            TonerInfoPile = new Pile();

            // All four entries are created before any query; an entry that never passes its
            // ink-level read is simply dropped.
            TrackedInfo blackTonerStats =
                CreateTonerInfo( ApplianceDefs.kATTR_BLACK );
            TrackedInfo cyanTonerStats =
                CreateTonerInfo( ApplianceDefs.kATTR_CYAN );
            TrackedInfo magentaTonerStats =
                CreateTonerInfo( ApplianceDefs.kATTR_MAGENTA );
            TrackedInfo yellowTonerStats =
                CreateTonerInfo( ApplianceDefs.kATTR_YELLOW );

            // Black Toner stat & print head stat #1 & #2

            var blackTonerStatisticsAdded = false;
            // The added flag is set right after the ink-level call, so a later failure in this
            // block still publishes black with whatever fields were filled; a failure in
            // queryInkLevel itself leaves black out.
            try
            {/* will check for -2 values also*/
                // Black uses agent supply index 3 and print-head agents 5 and 6; the indices do
                // not follow colour order, so each colour's supply and print-head OIDs must be
                // changed together.
                queryInkLevel(blackTonerStats, SnmpDefs.kOID_AGENT_SUPPLY3_LEVEL, "kOID_AGENT_SUPPLY3_LEVEL");
                blackTonerStatisticsAdded = true;

                // Part number and serial number are written into the shared cartridge elements of
                // this colour's entry.
                queryPartNumber(blackTonerStats, SnmpDefs.kOID_AGENT_SUPPLY3_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY3_PART_NUMBER");

                queryConsumStatCartSerialNum(blackTonerStats, SnmpDefs.kOID_AGENT_SUPPLY3_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY3_SERIAL_NUMBER");

                // First print head usage of Black Toner
                queryPrintHeadStatus(blackTonerStats,
                    SnmpDefs.kOID_PH_AGENT5_TEST_STATUS,
                    ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                    "kOID_PH_AGENT5_TEST_STATUS");

                // When the cleaner status matches kTHREE, the first head's status already stored
                // by the call above is overwritten with the replace-cleaner value.
                if( queryPrintHeadCleanerStatus(
                    SnmpDefs.kOID_CLEANER_USER_REPORTED_STATUS_BLACK_1,
                    SnmpDefs.kTHREE ,
                    "kOID_CLEANER_USER_REPORTED_STATUS_BLACK_1") )
                {
                    // The status element is absent if the status query above stored nothing, hence
                    // the null check before overwriting.
                    TrackedInfo printHeadStatInfo =
                        blackTonerStats.getElement( ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT );
                    if( printHeadStatInfo != null )
                    {
                        printHeadStatInfo.Value = SnmpDefs.kREPLACE_PH_CLEANER;
                    }
                }

                // Consumption is read after the cleaner check, so the check sees the status but
                // never the usage count.
                queryPrintHeadConsumption(blackTonerStats,
                    SnmpDefs.kOID_PH_AGENT5_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT,
                    "kPRINT_HEAD_CONSUMPTION_ELEMENT");

                // Second print head usage of Black Toner
                queryPrintHeadStatus(blackTonerStats,
                    SnmpDefs.kOID_PH_AGENT6_TEST_STATUS,
                    ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT,
                    "kOID_PH_AGENT6_TEST_STATUS");

                // Same cleaner check for the second black head, targeting the second-head status
                // element set just above.
                if( queryPrintHeadCleanerStatus(
                    SnmpDefs.kOID_CLEANER_USER_REPORTED_STATUS_BLACK_2,
                    SnmpDefs.kTHREE,
                    "kOID_CLEANER_USER_REPORTED_STATUS_BLACK_2") )
                {
                    TrackedInfo printHeadStatInfo =
                        blackTonerStats.getElement( ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT );
                    if( printHeadStatInfo != null )
                    {
                        printHeadStatInfo.Value = SnmpDefs.kREPLACE_PH_CLEANER;
                    }
                }

                // Last black query; a failure here drops only this field, since the flag is
                // already true.
                queryPrintHeadConsumption(blackTonerStats,
                    SnmpDefs.kOID_PH_AGENT6_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT,
                    "kOID_PH_AGENT6_TOTAL_USAGE_COUNT");
            }
            catch ( NoDataAddedException )
            {
            }


            // Cyan Toner stat & print head stat #1 & #2
            var cyanTonerStatisticsAdded = false;
            try
            {/* will check for -2 values also*/
                // Cyan reads supply index 4 and print-head agents 7 and 8, and has no cleaner
                // check.
                queryInkLevel(cyanTonerStats, SnmpDefs.kOID_AGENT_SUPPLY4_LEVEL, "kOID_AGENT_SUPPLY4_LEVEL");
                cyanTonerStatisticsAdded = true;

                queryPartNumber(cyanTonerStats, SnmpDefs.kOID_AGENT_SUPPLY4_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY4_PART_NUMBER");

                queryConsumStatCartSerialNum(cyanTonerStats, SnmpDefs.kOID_AGENT_SUPPLY4_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY4_SERIAL_NUMBER");

                // The first head writes the plain status and consumption elements, the second head
                // the 2ND elements, so the two heads stay apart in one entry.
                queryPrintHeadStatus(cyanTonerStats,
                    SnmpDefs.kOID_PH_AGENT7_TEST_STATUS,
                    ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                    "kOID_PH_AGENT7_TEST_STATUS");

                queryPrintHeadConsumption(cyanTonerStats,
                    SnmpDefs.kOID_PH_AGENT7_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT,
                    "kOID_PH_AGENT7_TOTAL_USAGE_COUNT");

                queryPrintHeadStatus(cyanTonerStats,
                    SnmpDefs.kOID_PH_AGENT8_TEST_STATUS,
                    ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT,
                    "kOID_PH_AGENT8_TEST_STATUS");

                queryPrintHeadConsumption(cyanTonerStats,
                    SnmpDefs.kOID_PH_AGENT8_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT,
                    "kOID_PH_AGENT8_TOTAL_USAGE_COUNT");
            }
            catch ( NoDataAddedException )
            {
            }

            // Magenta Toner stat & print head stat #1 & #2
            var magentaTonerStatisticsAdded = false;
            try
            {/* will check for -2 values also*/
                // Magenta reads supply index 2 and print-head agents 3 and 4.
                queryInkLevel(magentaTonerStats, SnmpDefs.kOID_AGENT_SUPPLY2_LEVEL, "kOID_AGENT_SUPPLY2_LEVEL");
                magentaTonerStatisticsAdded = true;

                queryPartNumber(magentaTonerStats, SnmpDefs.kOID_AGENT_SUPPLY2_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY2_PART_NUMBER");

                queryConsumStatCartSerialNum(magentaTonerStats, SnmpDefs.kOID_AGENT_SUPPLY2_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY2_SERIAL_NUMBER");

                // If this throws, the remaining magenta print-head fields stay unset while the
                // colour is still published.
                queryPrintHeadStatus(magentaTonerStats,
                    SnmpDefs.kOID_PH_AGENT3_TEST_STATUS,
                    ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                    "kOID_PH_AGENT3_TEST_STATUS");

                queryPrintHeadConsumption(magentaTonerStats,
                    SnmpDefs.kOID_PH_AGENT3_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT,
                    "kOID_PH_AGENT3_TOTAL_USAGE_COUNT");

                queryPrintHeadStatus(magentaTonerStats,
                    SnmpDefs.kOID_PH_AGENT4_TEST_STATUS,
                    ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT,
                    "kOID_PH_AGENT4_TEST_STATUS");

                queryPrintHeadConsumption(magentaTonerStats,
                    SnmpDefs.kOID_PH_AGENT4_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT,
                    "kOID_PH_AGENT4_TOTAL_USAGE_COUNT");
            }
            catch ( NoDataAddedException )
            {
            }

            // Yellow Toner stat & print head stat #1 & #2
            var yellowTonerStatisticsAdded = false;
            try
            {/* will check for -2 values also*/
                // Yellow reads supply index 1 and print-head agents 1 and 2.
                queryInkLevel(yellowTonerStats, SnmpDefs.kOID_AGENT_SUPPLY1_LEVEL, "kOID_AGENT_SUPPLY1_LEVEL");
                yellowTonerStatisticsAdded = true;

                queryPartNumber(yellowTonerStats, SnmpDefs.kOID_AGENT_SUPPLY1_PART_NUMBER, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY1_PART_NUMBER");

                queryConsumStatCartSerialNum(yellowTonerStats, SnmpDefs.kOID_AGENT_SUPPLY1_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY1_SERIAL_NUMBER");

                // Same two-head pattern as the other colours, with yellow's own agent indices.
                queryPrintHeadStatus(yellowTonerStats,
                    SnmpDefs.kOID_PH_AGENT1_TEST_STATUS,
                    ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                    "kOID_PH_AGENT1_TEST_STATUS");

                queryPrintHeadConsumption(yellowTonerStats,
                    SnmpDefs.kOID_PH_AGENT1_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT,
                    "kOID_PH_AGENT1_TOTAL_USAGE_COUNT");

                queryPrintHeadStatus(yellowTonerStats,
                    SnmpDefs.kOID_PH_AGENT2_TEST_STATUS,
                    ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT,
                    "kOID_PH_AGENT2_TEST_STATUS");

                queryPrintHeadConsumption(yellowTonerStats,
                    SnmpDefs.kOID_PH_AGENT2_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT,
                    "kOID_PH_AGENT2_TOTAL_USAGE_COUNT");
            }
            catch ( NoDataAddedException )
            {
            }

            // Colours are added only after every query has run, in the order black, cyan, magenta,
            // yellow, whatever failed in between.
            if( blackTonerStatisticsAdded )
            {
                TonerInfoPile.addElement( blackTonerStats );
            }
            // Cyan is included only if its ink-level read returned.
            if( cyanTonerStatisticsAdded )
            {
                TonerInfoPile.addElement( cyanTonerStats );
            }
            if( magentaTonerStatisticsAdded )
            {
                TonerInfoPile.addElement( magentaTonerStats );
            }
            if( yellowTonerStatisticsAdded )
            {
                TonerInfoPile.addElement( yellowTonerStats );
            }

            // Set even when no colour was added, so an empty pile is kept and later calls do not
            // query again.
            TonerInfosQueried = true;
            return;
        }
    }
}
