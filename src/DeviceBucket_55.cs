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
    public class DeviceBucket_55 : HpTemplate
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBucket_55"/> class.
        /// </summary>
        /// <param name="credentials">The network credentials for device.</param>
        /// <param name="deviceAddress">The device address, e.g. IP/hostname.</param>
        public DeviceBucket_55( NetLibDeviceCredentials credentials, DeviceAddress deviceAddress )
            : base( credentials, deviceAddress )
        {
        }

        /// <summary>
        /// SnmpGetOids to be fetched.
        /// </summary>
        private static string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL, // string for SNMP Single Object Get Request
            SnmpDefs.kOID_TRI_TONER_LEVEL // string for SNMP Single Object Get Request
        };

        /// <summary>
        /// Queries the engine page count for performing
        /// PageCount query.Adds the Result to PageCountsPile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // The engine page count query fills the total; its OIDs are listed under
            // RetrieveOids.QueryEnginePageCountOids for prefetch.
            if( !PageCountsQueried )
            {
                // PageCountsPile instance will be kept with reference & used in Device related class files
                PageCountsPile = new Pile();
                TrackedInfo printCounts =
                    CreatePageCounts(
                        ApplianceDefs.kATTR_PRINT,
                        ApplianceDefs.kATTR_ALL,
                        ApplianceDefs.kATTR_TOTAL);

                QueryEnginePageCount( printCounts );
                PageCountsPile.addElement( printCounts );
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Queries for OIDS kOID_BLACK_TONER_LEVEL , kOID_TRI_TONER_LEVEL meta data for performing
        /// TonerInfo query.Adds the Result to TonerInfoPile.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Two records only: black, and one tri-colour record for a combined colour cartridge.
            if( !TonerInfosQueried )
            {
                // TonerInfoPile instance will be kept with reference & used in Device related class files
                TonerInfoPile = new Pile();
                TrackedInfo blackTonerStats =
                    CreateTonerInfo( ApplianceDefs.kATTR_BLACK );
                TrackedInfo triTonerStats =
                    CreateTonerInfo( ApplianceDefs.kATTR_TRI );
                bool isBlackTonerInfoAdded = false;
                try
                {/* will check for -2 values also*/
                    // A -2 level is handled by queryInkLevel and not treated as missing data.
                    queryInkLevel(blackTonerStats, SnmpDefs.kOID_BLACK_TONER_LEVEL, "kOID_BLACK_TONER_LEVEL");
                    isBlackTonerInfoAdded = true;
                }
                catch ( NoDataAddedException )
                {
                    // Continue plugin processing
                }
                // The tri-colour query runs even when black failed, since each has its own try
                // block.
                bool isTriTonerInfoAdded = false;
                try
                {/* will check for -2 values also*/
                    queryInkLevel(triTonerStats, SnmpDefs.kOID_TRI_TONER_LEVEL, "kOID_TRI_TONER_LEVEL");
                    isTriTonerInfoAdded = true;
                }
                catch ( NoDataAddedException )
                {
                    // Continue plugin processing
                }
                // Black comes before tri-colour in the pile; one with no data is omitted.
                if( isBlackTonerInfoAdded )
                {
                    TonerInfoPile.addElement( blackTonerStats );
                }
                if( isTriTonerInfoAdded )
                {
                    TonerInfoPile.addElement( triTonerStats );
                }

                // Set even when both failed, so the device is not queried again on this instance.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Populates List of SnmpGetOids with those to be fetched.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // Single-variable GETs for the two level OIDs, then the engine page-count OIDs, which
            // must match what DoPageCountQueries reads.
            OidsListToQuery.AddRange(
                    bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.GET_SINGLE_VARIABLE, x)));

            OidsListToQuery.AddRange( RetrieveOids.QueryEnginePageCountOids );
        }
    }
}
