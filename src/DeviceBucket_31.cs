/*
 * Queries an HP ink device through HpTemplate helpers, filling a page-count pile with one total
 * and a toner pile with up to four colour entries. For each of black, cyan, magenta and yellow,
 * the toner method reads an ink level and print-head status. It then reads two binary supply-alert
 * bitfields, out and low, and decodes each colour's bit into a control panel state through a
 * shared hashtable of single-entry lists. A colour is kept when its level was read or when
 * decoding gave it a control panel state. Both Do...Queries methods run once, guarded by a Queried
 * flag set at their end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// Implements the hp specific queries for PageCounts, TonerInfos, and Consumables for DeviceBucket_31 devices.
    /// </summary>
    public class DeviceBucket_31 : HpTemplate
    {
          /// <summary>
          /// Level and print-head status OIDs for each colour, followed by the supply-out and
          /// supply-low bitfield OIDs; PopulateListWithSnmpGetOids pairs each one with SnmpGet.
          /// </summary>
          private static string[] bucketLevelOidsToQuery = new []
          {
                SnmpDefs.kOID_BLACK_INK_LEVEL, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
                SnmpDefs.kOID_CYAN_INK_LEVEL, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
                SnmpDefs.kOID_MAGENTA_INK_LEVEL, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
                SnmpDefs.kOID_YELLOW_INK_LEVEL, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
                SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW
          };
          /// <summary>
          /// Constructor for Devices.
          /// </summary>
          /// <param name="credentials">NetLibDeviceCredentials.</param>
          /// <param name="deviceAddress">DeviceAddress.</param>
          public DeviceBucket_31( NetLibDeviceCredentials credentials, DeviceAddress deviceAddress ) : base( credentials, deviceAddress )
          {
          }

          /// <seealso cref="DeviceTemplate.DoPageCountQueries()"/>
          protected internal override void DoPageCountQueries()
          {
                if ( !PageCountsQueried )
                {
                      PageCountsPile = new Pile();

                      // This device kind has a single page-count entry, print/all/total, filled by
                      // queryDeskJetPageCount.
                      TrackedInfo pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL );
                      queryDeskJetPageCount( pageCounts );

                      PageCountsPile.addElement( pageCounts );

                      // Set last, so an exception from queryDeskJetPageCount leaves the flag false
                      // and a later call rebuilds the pile.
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

                      // Each flag is set only after queryInkLevel returns without
                      // NoDataAddedException. A later print-head failure leaves it true, so a
                      // colour with a level but no head status is still kept.
                      bool hasBlackTonerInfo = false;
                      bool hasCyanTonerInfo = false;
                      bool hasMagentaTonerInfo = false;
                      bool hasYellowTonerInfo = false;

                      try
                      {
                            //levels and print head status
                            queryInkLevel( blackTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, "kOID_BLACK_TONER_LEVEL" );
                            hasBlackTonerInfo = true;
                            queryPrintHeadStatus( blackTonerInfo, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
                                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS" );
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryInkLevel( cyanTonerInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, "kOID_CYAN_TONER_LEVEL" );
                            hasCyanTonerInfo = true;

                            queryPrintHeadStatus( cyanTonerInfo, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
                                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS" );
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryInkLevel( magentaTonerInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, "kOID_MAGENTA_TONER_LEVEL" );
                            hasMagentaTonerInfo = true;

                            queryPrintHeadStatus( magentaTonerInfo, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
                                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS" );
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryInkLevel( yellowTonerInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, "kOID_YELLOW_TONER_LEVEL" );
                            hasYellowTonerInfo = true;

                            queryPrintHeadStatus( yellowTonerInfo, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
                                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS" );
                      }
                      catch ( NoDataAddedException ) {}

                      //Consumable status for black, cyan, magenta, and yellow
                      Hashtable alertsHashtable = Hashtable.Synchronized( new Hashtable() );

                      // Each list holds only its colour's TrackedInfo. The hashtable maps keys "1"
                      // to "4" to these lists in black, cyan, magenta, yellow order, and the
                      // decode calls below look entries up in this table by the kALERT_* key they
                      // are given.
                      ArrayList blackTonerList = ArrayList.Synchronized( new ArrayList( 1 ) );
                      ArrayList cyanTonerList = ArrayList.Synchronized( new ArrayList( 1 ) );
                      ArrayList magentaTonerList = ArrayList.Synchronized( new ArrayList( 1 ) );
                      ArrayList yellowTonerList = ArrayList.Synchronized( new ArrayList( 1 ) );

                      blackTonerList.Add( blackTonerInfo );
                      cyanTonerList.Add( cyanTonerInfo );
                      magentaTonerList.Add( magentaTonerInfo );
                      yellowTonerList.Add( yellowTonerInfo );

                      alertsHashtable["1"] = blackTonerList;
                      alertsHashtable["2"] = cyanTonerList;
                      alertsHashtable["3"] = magentaTonerList;
                      alertsHashtable["4"] = yellowTonerList;

                      try
                      {
                            // Only the first byte (index kZERO) of the returned bitfield is
                            // decoded; an empty array is skipped rather than indexed, since
                            // indexing it would throw.
                            sbyte[] binaryObject = QueryBinaryObject( SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, "kOID_NOT_READY_AGENT_SUPPLY_OUT" );
                            if ( binaryObject.Length != 0 )
                            {
                                  // The same byte is tested once per colour with that colour's
                                  // mask, and matches are tagged kALERT_OUT.
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_BLACK, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_OUT, SnmpDefs.kBLACK_MASK );
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_CYAN, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_OUT, SnmpDefs.kCYAN_MASK );
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_MAGENTA, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_OUT, SnmpDefs.kMAGENTA_MASK );
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_YELLOW, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_OUT, SnmpDefs.kYELLOW_MASK );
                            }

                            // The low bitfield is read only if the out query did not throw,
                            // because both share one try block; a throw from either skips the rest
                            // of the decoding.
                            binaryObject = QueryBinaryObject( SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW, "kOID_STATUS_AGENT_SUPPLY_LOW" );
                            if ( binaryObject.Length != 0 )
                            {
                                  // Same per-colour decoding as above, with matches tagged
                                  // kALERT_LOW.
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_BLACK, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_LOW, SnmpDefs.kBLACK_MASK );
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_CYAN, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_LOW, SnmpDefs.kCYAN_MASK );
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_MAGENTA, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_LOW, SnmpDefs.kMAGENTA_MASK );
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_YELLOW, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_LOW, SnmpDefs.kYELLOW_MASK );
                            }
                      }
                      catch ( DeviceQueryUnsupportedOidException )
                      {}
                      catch ( DeviceQueryException )
                      {}

                      // Fallback: a colour whose level query failed is still reported when bit
                      // decoding gave it a control panel state, so an out or low alert is not
                      // lost.
                      if ( hasBlackTonerInfo )
                      {
                            TonerInfoPile.addElement( blackTonerInfo );
                      }
                      else if ( ( blackTonerInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) ) != null )
                      {
                            TonerInfoPile.addElement( blackTonerInfo );
                      }

                      if ( hasCyanTonerInfo )
                      {
                            TonerInfoPile.addElement( cyanTonerInfo );
                      }
                      else if ( ( cyanTonerInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) ) != null )
                      {
                            TonerInfoPile.addElement( cyanTonerInfo );
                      }

                      if ( hasMagentaTonerInfo )
                      {
                            TonerInfoPile.addElement( magentaTonerInfo );
                      }
                      else if ( ( magentaTonerInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) ) != null )
                      {
                            TonerInfoPile.addElement( magentaTonerInfo );
                      }

                      if ( hasYellowTonerInfo )
                      {
                            TonerInfoPile.addElement( yellowTonerInfo );
                      }
                      else if ( ( yellowTonerInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) ) != null )
                      {
                            TonerInfoPile.addElement( yellowTonerInfo );
                      }

                      // Set only after all four colours are handled; exceptions other than those
                      // caught above escape and leave it false.
                      TonerInfosQueried = true;
                }
          }
          // Move SNMP Get OIDs to central repository.
          private void PopulateListWithSnmpGetOids()
          {
                // Select wraps each plain OID string in a tuple with SnmpGetOperationType.SnmpGet,
                // the element form OidsListToQuery takes, before the DeskJet page-count OID list
                // is appended.
                OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
                OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
          }
    }
}
