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
          /// One plain SNMP Get per entry: level and print head status for each ink colour plus the
          /// two agent supply bitmaps.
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

          /// <seealso cref="Template.DoPageCountQueries()"/>
          protected internal override void DoPageCountQueries()
          {
                if ( !PageCountsQueried )
                {
                      PageCountsPile = new Pile();

                      TrackedInfo pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL );
                      queryDeskJetPageCount( pageCounts );

                      PageCountsPile.addElement( pageCounts );

                      PageCountsQueried = true;
                }
          }

          /// <seealso cref="Template.DoTonerInfoQueries()"/>
          protected internal override void DoTonerInfoQueries()
          {
                if ( !TonerInfosQueried )
                {
                      TonerInfoPile = new Pile();

                      //Toner status for black, cyan, magenta, and yellow
                      TrackedInfo PF_blackTonerInfo = CreateTonerInfo( ApplianceDefs.kATTR_BLACK);
                      TrackedInfo PF_cyanTonerInfo = CreateTonerInfo( ApplianceDefs.kATTR_CYAN);
                      TrackedInfo PF_magentaTonerInfo = CreateTonerInfo( ApplianceDefs.kATTR_MAGENTA);
                      TrackedInfo PF_yellowTonerInfo = CreateTonerInfo( ApplianceDefs.kATTR_YELLOW);

                      bool hasBlackTonerInfo = false;
                      bool hasCyanTonerInfo = false;
                      bool hasMagentaTonerInfo = false;
                      bool hasYellowTonerInfo = false;

                      // Each colour has its own try block so a colour with no level data does not
                      // stop the others from being queried.
                      try
                      {
                            //levels and print head status
                            queryInkLevel( PF_blackTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, "kOID_BLACK_TONER_LEVEL" );
                            // Set before the print head query, so a level reading counts even if
                            // the head status then throws NoDataAddedException.
                            hasBlackTonerInfo = true;
                            queryPrintHeadStatus( PF_blackTonerInfo, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
                                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS" );
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryInkLevel( PF_cyanTonerInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, "kOID_CYAN_TONER_LEVEL" );
                            hasCyanTonerInfo = true;

                            queryPrintHeadStatus( PF_cyanTonerInfo, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
                                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS" );
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryInkLevel( PF_magentaTonerInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, "kOID_MAGENTA_TONER_LEVEL" );
                            hasMagentaTonerInfo = true;

                            queryPrintHeadStatus( PF_magentaTonerInfo, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
                                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS" );
                      }
                      catch ( NoDataAddedException ) {}

                      try
                      {
                            queryInkLevel( PF_yellowTonerInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, "kOID_YELLOW_TONER_LEVEL" );
                            hasYellowTonerInfo = true;

                            queryPrintHeadStatus( PF_yellowTonerInfo, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
                                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS" );
                      }
                      catch ( NoDataAddedException ) {}

                      //Consumable status for black, cyan, magenta, and yellow
                      Hashtable alertsHashtable = Hashtable.Synchronized( new Hashtable() );

                      ArrayList blackTrackedInfo = ArrayList.Synchronized( new ArrayList( 1 ) );
                      ArrayList cyanTrackedInfo = ArrayList.Synchronized( new ArrayList( 1 ) );
                      ArrayList magentaTrackedInfo = ArrayList.Synchronized( new ArrayList( 1 ) );
                      ArrayList yellowTrackedInfo = ArrayList.Synchronized( new ArrayList( 1 ) );

                      blackTrackedInfo.Add( PF_blackTonerInfo );
                      cyanTrackedInfo.Add( PF_cyanTonerInfo );
                      magentaTrackedInfo.Add( PF_magentaTonerInfo );
                      yellowTrackedInfo.Add( PF_yellowTonerInfo );

                      // Keys "1" to "4" hold black, cyan, magenta and yellow; the alert constants
                      // passed to the decoder below are expected to name these same keys.
                      alertsHashtable["1"] = blackTrackedInfo;
                      alertsHashtable["2"] = cyanTrackedInfo;
                      alertsHashtable["3"] = magentaTrackedInfo;
                      alertsHashtable["4"] = yellowTrackedInfo;

                      try
                      {
                            // The first byte of this bitmap holds one bit per colour; each mask
                            // picks one colour's out-of-supply bit.
                            sbyte[] binaryObject = QueryBinaryObject( SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, "kOID_NOT_READY_AGENT_SUPPLY_OUT" );
                            // An empty reply means no bitmap, so no out state is set; indexing
                            // byte zero without this test would throw.
                            if ( binaryObject.Length != 0 )
                            {
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_BLACK, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_OUT, SnmpDefs.kBLACK_MASK );
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_CYAN, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_OUT, SnmpDefs.kCYAN_MASK );
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_MAGENTA, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_OUT, SnmpDefs.kMAGENTA_MASK );
                                  decodeConsumableBitsAndSetControlPanelState( alertsHashtable, SnmpDefs.kALERT_YELLOW, binaryObject[ SnmpDefs.kZERO ],
                                                  SnmpDefs.kALERT_OUT, SnmpDefs.kYELLOW_MASK );
                            }

                            // Same layout as the out bitmap, but a set bit marks the colour as
                            // low; it is read after the out bitmap so its state is applied second.
                            binaryObject = QueryBinaryObject( SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW, "kOID_STATUS_AGENT_SUPPLY_LOW" );
                            if ( binaryObject.Length != 0 )
                            {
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

                      if ( hasBlackTonerInfo )
                      {
                            TonerInfoPile.addElement( PF_blackTonerInfo );
                      }
                      else if ( ( PF_blackTonerInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) ) != null )
                      {
                            TonerInfoPile.addElement( PF_blackTonerInfo );
                      }

                      if ( hasCyanTonerInfo )
                      {
                            TonerInfoPile.addElement( PF_cyanTonerInfo );
                      }
                      else if ( ( PF_cyanTonerInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) ) != null )
                      {
                            TonerInfoPile.addElement( PF_cyanTonerInfo );
                      }

                      if ( hasMagentaTonerInfo )
                      {
                            TonerInfoPile.addElement( PF_magentaTonerInfo );
                      }
                      else if ( ( PF_magentaTonerInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) ) != null )
                      {
                            TonerInfoPile.addElement( PF_magentaTonerInfo );
                      }

                      if ( hasYellowTonerInfo )
                      {
                            TonerInfoPile.addElement( PF_yellowTonerInfo );
                      }
                      else if ( ( PF_yellowTonerInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) ) != null )
                      {
                            TonerInfoPile.addElement( PF_yellowTonerInfo );
                      }

                      TonerInfosQueried = true;
                }
          }
          // Move SNMP Get OIDs to central repository.
          private void PopulateListWithSnmpGetOids()
          {
                // Each OID is paired with the plain Get operation type so the central list knows
                // how to fetch it.
                OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
                OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
          }
    }
}
