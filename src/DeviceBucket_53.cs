namespace MPSBilling
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using EapNetworkLib;
    using Printers.Common;
    using Protocols;

    /// <summary>
    /// Contains methods to detect PageCount, TonerInfo, and MaintenanceKitStatus (also when MaintenanceKit -2 status is present) with the hp printers having Bucket value 53.
    /// </summary>
    public class DeviceBucket_53 : HpTemplate
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBucket_53"/> class.
        /// </summary>
        /// <param name="credentials">The network credentials for device.</param>
        /// <param name="deviceAddress">The device address, e.g. IP/hostname.</param>
        public DeviceBucket_53( NetLibDeviceCredentials credentials, DeviceAddress deviceAddress )
            : base( credentials, deviceAddress )
        {
        }

        /// <summary>
        /// SnmpGetOids to be fetched.
        /// </summary>
        private static string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_CYAN_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_YELLOW_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", // string for SNMP Single Object Get Request
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", // string for SNMP Single Object Get Request
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", // string for SNMP Single Object Get Request,
        };

        /// <summary>
        /// Creates the print page counts with a TotalPageCount of "0" sourced from PageCount
        /// and adds the Result to PageCountsPile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Every Do*Queries method runs at most once per instance; the Queried flag is set only
            // at the end, so if something other than NoDataAddedException escapes, the next call
            // starts over with a fresh pile.
            if (!PageCountsQueried)
            {
                // PageCountsPile instance will be kept with reference & used in Device related class files
                PageCountsPile = new Pile();
                // Print, all and total are the attribute set every bucket in this group uses for
                // its single page-count record.
                TrackedInfo printCounts =
                    CreatePageCounts(
                        ApplianceDefs.kATTR_PRINT,
                        ApplianceDefs.kATTR_ALL,
                        ApplianceDefs.kATTR_TOTAL);

                // This bucket reads no counter from the device: the total is always the string
                // "0", so devices in this bucket add no pages to billing.
                var totalPageCountTracked = new TrackedInfo { Value = "0" };
                // The source attribute is still set, so consumers see the same shape as buckets
                // that do read a page count.
                totalPageCountTracked.setAttribute(
                        ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                        ApplianceDefs.kATTR_PAGECOUNT);
                printCounts.setElement(
                    ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                    totalPageCountTracked);
                // Exactly one page-count record is added, even though its total is fixed at zero.
                PageCountsPile.addElement(printCounts);
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Queries for OIDS kOID_BLACK_TONER_LEVEL , kOID_BLACK_MAX_TONER_LEVEL , kOID_CYAN_TONER_LEVEL ,
        /// kOID_CYAN_MAX_TONER_LEVEL , kOID_MAGENTA_TONER_LEVEL , kOID_MAGENTA_MAX_TONER_LEVEL ,
        /// kOID_YELLOW_TONER_LEVEL , kOID_YELLOW_MAX_TONER_LEVEL meta data for performing
        /// TonerInfo query.Adds the Result to TonerInfoPile.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Every colour is created before any query runs; a colour that gets no data is left
            // out of the pile, not added empty.
            if (!TonerInfosQueried)
            {
                // TonerInfoPile instance will be kept with reference & used in Device related class files
                TonerInfoPile = new Pile();
                TrackedInfo blackTonerStats =
                    CreateTonerInfo( ApplianceDefs.kATTR_BLACK );
                TrackedInfo cyanTonerStats =
                    CreateTonerInfo( ApplianceDefs.kATTR_CYAN );
                TrackedInfo magentaTonerStats =
                    CreateTonerInfo( ApplianceDefs.kATTR_MAGENTA );
                TrackedInfo yellowTonerStats =
                    CreateTonerInfo( ApplianceDefs.kATTR_YELLOW );
                // The flag is set only after the query returns, so a NoDataAddedException leaves
                // it false and the black record is never added.
                bool isBlackTonerInfoAdded = false;
                try
                {
                    // This reads the level and the max level as a pair, which lets the base derive
                    // a level against capacity rather than a raw reading.
                    queryToner_Ink_Levels(
                        blackTonerStats,
                        SnmpDefs.kOID_BLACK_TONER_LEVEL,
                        SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL );
                    isBlackTonerInfoAdded = true;
                }
                catch ( NoDataAddedException )
                {
                    // Continue plugin processing
                }
                // Each colour has its own try block, so a failure on one colour does not stop the
                // others from being queried.
                bool isCyanTonerInfoAdded = false;
                try
                {
                    queryToner_Ink_Levels(
                        cyanTonerStats,
                        SnmpDefs.kOID_CYAN_TONER_LEVEL,
                        SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL );
                    isCyanTonerInfoAdded = true;
                }
                catch ( NoDataAddedException )
                {
                    // Continue plugin processing
                }
                bool isMagentaTonerInfoAdded = false;
                try
                {
                    queryToner_Ink_Levels(
                        magentaTonerStats,
                        SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                        SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL );
                    isMagentaTonerInfoAdded = true;
                }
                catch ( NoDataAddedException )
                {
                    // Continue plugin processing
                }
                bool isYellowTonerInfoAdded = false;
                try
                {
                    queryToner_Ink_Levels(
                        yellowTonerStats,
                        SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                        SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL );
                    isYellowTonerInfoAdded = true;
                }
                catch ( NoDataAddedException )
                {
                    // Continue plugin processing
                }
                // Records are added only after all four queries, so TonerInfoPile keeps the order
                // black, cyan, magenta, yellow, whatever fails.
                if( isBlackTonerInfoAdded )
                {
                    TonerInfoPile.addElement( blackTonerStats );
                }
                if( isCyanTonerInfoAdded )
                {
                    TonerInfoPile.addElement( cyanTonerStats );
                }
                if( isMagentaTonerInfoAdded )
                {
                    TonerInfoPile.addElement( magentaTonerStats );
                }
                if( isYellowTonerInfoAdded )
                {
                    TonerInfoPile.addElement( yellowTonerStats );
                }

                // Set even when no colour returned data, so an empty pile counts as a finished
                // result and is not queried again.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Queries for OIDS kOID_PRTMARKERSUPPLIESDESCRIP5,kOID_PRTMARKERSUPPLIESLEVEL5 ,
        /// kOID_PRTMARKERSUPPLIESMAXCAPACITY5 meta data for performing
        /// Consumable Query.Adds the Result to Consumable Pile.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            // Supply index 5 of the printer MIB marker-supplies table is read here as the
            // maintenance kit, stored under the drum attribute.
            if( !ConsumablesQueried )
            {
                ConsumablesPile = new Pile();

                // There is a single consumable record; on no data it is dropped and the pile stays
                // empty.
                TrackedInfo maintKit =
                    CreateConsumable(ApplianceDefs.kATTR_DRUM);
                try
                {
                    // The model number is queried first; if it throws NoDataAddedException, the
                    // level query is skipped and the kit is not added.
                    QueryConsumableModelNumber(maintKit,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP5");

                    // This version also handles a reported level of -2, which SNMP devices use for
                    // a level they cannot state, so such a kit is not dropped as having no data.
                    this.queryMaintenanceKitsCheckForNeg2(maintKit,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
                        "kOID_PRTMARKERSUPPLIESLEVEL5",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");

                    // Reached only when both queries succeed, so a kit with a description but no
                    // usable level is never added.
                    ConsumablesPile.addElement( maintKit );
                }
                catch ( NoDataAddedException )
                {
                }

                // Set even after a failure, so the consumable query is not retried on this
                // instance.
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Populates List of SnmpGetOids with those to be fetched.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // Each OID is tagged as a single-variable GET; this list must stay in step with the
            // OIDs used in the Do*Queries methods above.
            OidsListToQuery.AddRange(
                    bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.GET_SINGLE_VARIABLE, x)));
        }
    }
}
