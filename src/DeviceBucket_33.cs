/*
 * Queries an HP toner device through HpTemplate helpers, producing total, colour and monochrome
 * print counts, copier counts, and up to four colour toner entries. The page-count method creates
 * three separate print entries, fills each with its own query and adds it, then hands the whole
 * pile to queryCopierCount. Toner levels are read with queryBiStateTonerLevel per colour, each in
 * its own try, so one failure does not block the rest. Both methods run once, guarded by a Queried
 * flag set at their end. PopulateListWithSnmpGetOids pairs the toner-level OIDs with SnmpGet and
 * appends the page-count OID lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// Implements the hp specific queries for PageCounts, TonerInfos, and Consumables for DeviceBucket_33 devices.
    /// </summary>
    public class DeviceBucket_33 : HpTemplate
    {
          /// <summary>
          /// One toner-level OID per colour, matching those read in DoTonerInfoQueries.
          /// </summary>
          private static string[] bucketLevelOidsToQuery = new []
          {
                SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_CYAN_TONER_LEVEL,
                SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_YELLOW_TONER_LEVEL
          };
          /// <summary>
          /// Constructor for Device.
          /// </summary>
          /// <param name="credentials">NetLibDeviceCredentials.</param>
          /// <param name="deviceAddress">DeviceAddress.</param>
          public DeviceBucket_33( NetLibDeviceCredentials credentials, DeviceAddress deviceAddress ) : base( credentials, deviceAddress )
          {
          }

          /// <seealso cref="DeviceTemplate.DoPageCountQueries()"/>
          protected internal override void DoPageCountQueries()
          {
                if ( !PageCountsQueried )
                {
                      PageCountsPile = new Pile();

                      TrackedInfo pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL );
                      QueryEnginePageCount( pageCounts );
                      PageCountsPile.addElement( pageCounts );

                      // Reassigning pageCounts creates a new entry; the one already added stays in
                      // the pile, which ends up holding the total, colour and mono entries in that
                      // order.
                      pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL );
                      queryCalculateColorPageCount( pageCounts );
                      PageCountsPile.addElement( pageCounts );

                      pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL );
                      queryMonoPageCount( pageCounts );
                      PageCountsPile.addElement( pageCounts );

                      // Receives the whole pile, so it can add its own copier entries after the
                      // three print entries.
                      queryCopierCount( PageCountsPile );

                      // Set last: if any query above throws, the flag stays false and the next
                      // call starts a fresh pile instead of appending to a partial one.
                      PageCountsQueried = true;
                }
          }

          /// <seealso cref="DeviceTemplate.DoTonerInfoQueries()"/>
          protected internal override void DoTonerInfoQueries()
          {
                if ( !TonerInfosQueried )
                {
                      TonerInfoPile = new Pile();

                      //Toner status for black, cyan, magenta, and yellow
                      TrackedInfo blackTonerInfo = CreateTonerInfo( ApplianceDefs.kATTR_BLACK);
                      TrackedInfo cyanTonerInfo = CreateTonerInfo( ApplianceDefs.kATTR_CYAN);
                      TrackedInfo magentaTonerInfo = CreateTonerInfo( ApplianceDefs.kATTR_MAGENTA);
                      TrackedInfo yellowTonerInfo = CreateTonerInfo( ApplianceDefs.kATTR_YELLOW);

                      // Each flag is set only when queryBiStateTonerLevel returns without
                      // NoDataAddedException; a colour with no data is left out, with no control
                      // panel fallback.
                      bool hasBlackTonerInfo = false;
                      bool hasCyanTonerInfo = false;
                      bool hasMagentaTonerInfo = false;
                      bool hasYellowTonerInfo = false;

                      try
                      {
                            //toner level and combination
                            queryBiStateTonerLevel( blackTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL );
                            hasBlackTonerInfo = true;
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryBiStateTonerLevel( cyanTonerInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL );
                            hasCyanTonerInfo = true;
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryBiStateTonerLevel( magentaTonerInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL );
                            hasMagentaTonerInfo = true;
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryBiStateTonerLevel( yellowTonerInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL );
                            hasYellowTonerInfo = true;
                      }
                      catch ( NoDataAddedException ) {}

                      // Entries go in black, cyan, magenta, yellow order; an empty pile is still
                      // marked queried.
                      if ( hasBlackTonerInfo )
                      {
                            TonerInfoPile.addElement( blackTonerInfo );
                      }

                      if ( hasCyanTonerInfo )
                      {
                            TonerInfoPile.addElement( cyanTonerInfo );
                      }

                      if ( hasMagentaTonerInfo )
                      {
                            TonerInfoPile.addElement( magentaTonerInfo );
                      }

                      if ( hasYellowTonerInfo )
                      {
                            TonerInfoPile.addElement( yellowTonerInfo );
                      }

                      TonerInfosQueried = true;
                }
          }
          // Move SNMP Get OIDs to central repository.
          private void PopulateListWithSnmpGetOids()
          {
                // Plain OID strings become (SnmpGet, oid) tuples; the four RetrieveOids lists that
                // follow are added in that same form and are named for the page-count queries
                // above.
                OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
                OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
                OidsListToQuery.AddRange(RetrieveOids.QueryCopierCountOids);
                OidsListToQuery.AddRange(RetrieveOids.QueryCalculateColorPageCountOids);
                OidsListToQuery.AddRange(RetrieveOids.QueryMonoPageCountOids);
          }
    }
}
