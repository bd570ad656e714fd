/*
 * Queries an HP ink device through HpTemplate helpers, producing one total page count and up to
 * four ink-level entries, one per colour. Each colour's level query is tried on its own, so one
 * missing colour does not stop the others. A colour enters the pile only if its level was read.
 * Both Do...Queries methods run once, guarded by a Queried flag set at their end.
 * PopulateListWithSnmpGetOids pairs the four level OIDs with SnmpGet and adds the DeskJet
 * page-count OIDs to OidsListToQuery.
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
    /// Implements the hp specific queries for PageCounts, TonerInfos, and Consumables for DeviceBucket_32 devices.
    /// </summary>
    public class DeviceBucket_32 : HpTemplate
    {
          /// <summary>
          /// The four ink-level OIDs that DoTonerInfoQueries reads, one per colour.
          /// </summary>
          private static string[] bucketLevelOidsToQuery = new []
          {
                SnmpDefs.kOID_BLACK_INK_LEVEL, SnmpDefs.kOID_CYAN_INK_LEVEL,
                SnmpDefs.kOID_MAGENTA_INK_LEVEL, SnmpDefs.kOID_YELLOW_INK_LEVEL
          };
          /// <summary>
          /// Constructor for Devices.
          /// </summary>
          /// <param name="credentials">NetLibDeviceCredentials.</param>
          /// <param name="deviceAddress">DeviceAddress.</param>
          public DeviceBucket_32( NetLibDeviceCredentials credentials, DeviceAddress deviceAddress ) : base( credentials, deviceAddress )
          {
          }

          /// <seealso cref="DeviceTemplate.DoPageCountQueries()"/>
          protected internal override void DoPageCountQueries()
          {
                if ( !PageCountsQueried )
                {
                      PageCountsPile = new Pile();

                      TrackedInfo pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL );
                      // Fills the single print/all/total entry; an exception here escapes before
                      // the flag is set, so the next call starts again.
                      queryDeskJetPageCount( pageCounts );

                      PageCountsPile.addElement( pageCounts );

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

                      // Each flag is set only when queryInkLevel returns without
                      // NoDataAddedException. There is no control panel fallback here, so a colour
                      // with no level is simply absent.
                      bool hasBlackTonerInfo = false;
                      bool hasCyanTonerInfo = false;
                      bool hasMagentaTonerInfo = false;
                      bool hasYellowTonerInfo = false;

                      try
                      {
                            //toner level and combination
                            queryInkLevel( blackTonerInfo, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL" );
                            hasBlackTonerInfo = true;
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryInkLevel( cyanTonerInfo, SnmpDefs.kOID_CYAN_INK_LEVEL, "kOID_CYAN_INK_LEVEL" );
                            hasCyanTonerInfo = true;
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryInkLevel( magentaTonerInfo, SnmpDefs.kOID_MAGENTA_INK_LEVEL, "kOID_MAGENTA_INK_LEVEL" );
                            hasMagentaTonerInfo = true;
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryInkLevel( yellowTonerInfo, SnmpDefs.kOID_YELLOW_INK_LEVEL, "kOID_YELLOW_INK_LEVEL" );
                            hasYellowTonerInfo = true;
                      }
                      catch ( NoDataAddedException ) {}

                      // Entries are added in black, cyan, magenta, yellow order, skipping any
                      // whose level was not read; if none were read, the pile stays empty but is
                      // still marked queried.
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
                // Each OID string becomes an (SnmpGet, oid) tuple before being appended, followed
                // by the DeskJet page-count OID list.
                OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
                OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
          }
    }
}
