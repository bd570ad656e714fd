namespace MPSBilling
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using EapNetworkLib;
    using Printers.Common;
    using Protocols;

    /// <summary>
    /// Contains methods to detect PageCount and TonerInfo metadata.
    /// </summary>
    public class DeviceBucket_56 : HpTemplate
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBucket_56"/> class.
        /// </summary>
        /// <param name="credentials">The network credentials for device.</param>
        /// <param name="deviceAddress">The device address, e.g. IP/hostname.</param>
        public DeviceBucket_56( NetLibDeviceCredentials credentials, DeviceAddress deviceAddress )
            : base( credentials, deviceAddress )
        {
        }

        /// <summary>
        /// SnmpGetOids to be fetched.
        /// </summary>
        private static string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_CYAN_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_YELLOW_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS // string for SNMP Single Object Get Request
        };

        /// <summary>
        /// Queries the DeskJet page count for performing
        /// PageCount query.Adds the Result to PageCountsPile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // The page count comes from the DeskJet-specific query; its OIDs are added in
            // PopulateListWithSnmpGetOids.
            if( !PageCountsQueried )
            {
                // PageCountsPile instance will be kept with reference & used in Device related class files
                PageCountsPile = new Pile();
                TrackedInfo printCounts =
                    CreatePageCounts(
                        ApplianceDefs.kATTR_PRINT,
                        ApplianceDefs.kATTR_ALL,
                        ApplianceDefs.kATTR_TOTAL);

                queryDeskJetPageCount( printCounts );

                PageCountsPile.addElement( printCounts );
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Queries for OIDS kOID_BLACK_TONER_LEVEL & kOID_BLACK_INK_PRINT_HEAD_STATUS ,
        /// kOID_CYAN_TONER_LEVEL , kOID_CYAN_INK_PRINT_HEAD_STATUS , kOID_MAGENTA_TONER_LEVEL ,
        /// kOID_MAGENTA_INK_PRINT_HEAD_STATUS , kOID_YELLOW_TONER_LEVEL and kOID_YELLOW_INK_PRINT_HEAD_STATUS
        /// meta data for performing TonerInfo query.Adds the Result to TonerInfoPile.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Each colour pairs an ink level with one print-head status; only the level decides
            // whether the colour is added.
            if( !TonerInfosQueried )
            {
                // TonerInfoPile instance will be kept with reference & used in Device related class files
                TonerInfoPile = new Pile();
                TrackedInfo blackTonerStats =
                    CreateTonerInfo( ApplianceDefs.kATTR_BLACK );
                bool addedBlackTonerStats = false;
                try
                {
                    // If the level throws, the flag stays false and the head status is not read
                    // for this colour.
                    queryInkLevel(blackTonerStats, SnmpDefs.kOID_BLACK_TONER_LEVEL, "kOID_BLACK_TONER_LEVEL");
                    // Set before the head-status query, so a missing head status still keeps a
                    // colour that has a level.
                    addedBlackTonerStats = true;
                    queryPrintHeadStatus(blackTonerStats,
                        SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
                        ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                        "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                }
                catch ( NoDataAddedException )
                {
                    // Continue plugin processing
                }


                // Cyan record is created here, after black's block, unlike the other buckets,
                // which create all records up front.
                TrackedInfo cyanTonerStats =
                    CreateTonerInfo( ApplianceDefs.kATTR_CYAN );
                bool addedCyanTonerStats = false;
                try
                {
                    queryInkLevel(cyanTonerStats, SnmpDefs.kOID_CYAN_TONER_LEVEL, "kOID_CYAN_TONER_LEVEL");
                    addedCyanTonerStats = true;
                    queryPrintHeadStatus(cyanTonerStats,
                        SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
                        ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                        "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                }
                catch ( NoDataAddedException )
                {
                    // Continue plugin processing
                }

                // Magenta follows the same rule: the level is required and the head status is
                // optional.
                TrackedInfo magentaTonerStats =
                    CreateTonerInfo( ApplianceDefs.kATTR_MAGENTA );
                bool addedMagentaTonerStats = false;
                try
                {
                    queryInkLevel(
                        magentaTonerStats,
                        SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                        "kOID_MAGENTA_TONER_LEVEL");
                    addedMagentaTonerStats = true;
                    queryPrintHeadStatus(magentaTonerStats,
                        SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
                        ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                        "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                }
                catch ( NoDataAddedException )
                {
                    // Continue plugin processing
                }

                // Yellow follows the same rule: the level is required and the head status is
                // optional.
                TrackedInfo yellowTonerStats =
                    CreateTonerInfo( ApplianceDefs.kATTR_YELLOW );
                bool addedYellowTonerStats = false;
                try
                {
                    queryInkLevel(
                        yellowTonerStats,
                        SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                        "kOID_YELLOW_TONER_LEVEL");
                    addedYellowTonerStats = true;
                    queryPrintHeadStatus(yellowTonerStats,
                        SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
                        ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                        "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                }
                catch ( NoDataAddedException )
                {
                    // Continue plugin processing
                }

                // Pile order stays black, cyan, magenta, yellow whatever the order of failures.
                if( addedBlackTonerStats )
                {
                    TonerInfoPile.addElement( blackTonerStats );
                }
                if( addedCyanTonerStats )
                {
                    TonerInfoPile.addElement( cyanTonerStats );
                }
                if( addedMagentaTonerStats )
                {
                    TonerInfoPile.addElement( magentaTonerStats );
                }
                if( addedYellowTonerStats )
                {
                    TonerInfoPile.addElement( yellowTonerStats );
                }

                // Set even with an empty pile, so a device with no readable levels is not queried
                // again.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Populates List of SnmpGetOids with those to be fetched.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // The eight level and head-status OIDs go in as single-variable GETs, followed by the
            // DeskJet page-count OIDs.
            OidsListToQuery.AddRange(
                    bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.GET_SINGLE_VARIABLE, x)));

            OidsListToQuery.AddRange( RetrieveOids.QueryDeskJetPageCountOids );
        }
    }
}
