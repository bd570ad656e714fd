/*
 * Queries a Canon device through CanonTemplate helpers and fills three piles: page counts, a
 * single black toner entry, and a waste-toner collection-unit consumable. Each Do...Queries method
 * runs once, guarded by its Queried flag. That flag is set only after the pile is built, so an
 * exception escaping partway leaves it false and the next call starts over with a new pile. The
 * constructor adds the trap-table OID lists to the shared OidsListToQuery before any query method
 * can run. Missing data is absorbed by catching exceptions, and an entry goes into its pile only
 * when enough data was gathered for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// Implements the canon specific queries for PageCounts, TonerInfos, and Consumables for DeviceBucket_3003 devices.
    /// </summary>
    public class DeviceBucket_3003 : CanonTemplate
    {
          /// <summary>
          /// Constructor for Devices
          /// </summary>
          /// <param name="credentials">NetLibDeviceCredentials</param>
          /// <param name="deviceAddress">DeviceAddress</param>
          public DeviceBucket_3003( NetLibDeviceCredentials credentials, DeviceAddress deviceAddress ) : base( credentials, deviceAddress )
          {
                // Runs in the constructor, so the trap-table OIDs are in OidsListToQuery from the
                // moment the object exists.
                PopulateListWithSnmpTableGetOids();
          }


          /// <seealso cref="DeviceTemplate.DoPageCountQueries()"/>
          protected internal override void DoPageCountQueries()
          {
                if ( !PageCountsQueried )
                {
                      PageCountsPile = new Pile();

                      // One combined print/all/total entry; the engine and duplex queries below
                      // both write into this same object before it is added to the pile.
                      TrackedInfo pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL );

                      queryCanonEnginePageCount( pageCounts );
                      queryCanonDuplexPageCount( pageCounts );

                      PageCountsPile.addElement( pageCounts );

                      // These helpers take the whole pile rather than one entry, so they add their
                      // own entries after the combined total.
                      queryCanonBlackPageCounts( PageCountsPile );
                      queryCanonCopyTotal( PageCountsPile );
                      queryCanonScanTotal( PageCountsPile );
                      queryCanonInFaxCounts( PageCountsPile );

                      PageCountsQueried = true;
                }
          }


          /// <seealso cref="DeviceTemplate.DoTonerInfoQueries()"/>
          protected internal override void DoTonerInfoQueries()
          {
                if ( !TonerInfosQueried )
                {
                      TonerInfoPile = new Pile();

                      //Toner status for black
                      TrackedInfo tonerInfo = CreateTonerInfo( ApplianceDefs.kATTR_BLACK);

                      // tonerLevel keeps the level element's value for the filter at the end; it
                      // is null when no level element exists.
                      bool hasTonerInfo = false;
                      string tonerLevel = "";

                      try
                      {
                            //toner level and combination
                            queryToner_Ink_Levels( tonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL );

                            // Set right after the level query returns, so a NoDataAddedException
                            // from the model-number query still leaves the black entry counted as
                            // having data.
                            hasTonerInfo = true;
                            tonerLevel = ( tonerInfo.getElement( ApplianceDefs.kTONERLEVEL_ELEMENT ) ?. Value );
                            //Consumables Other Info
                            QueryConsumableModelNumber( tonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1" );
                      }
                      catch ( NoDataAddedException )
                      {}

                      try
                      {
                            //Trap Table Alerts
                            Hashtable alertsHashtable = Hashtable.Synchronized( new Hashtable() );
                            // The trap-table helper receives kALERT_BLACK mapped to a one-item
                            // list holding the same tonerInfo, so any alert state it finds lands
                            // on the entry built above.
                            ArrayList alertTrackedInfo = ArrayList.Synchronized( new ArrayList( 1 ) );

                            alertTrackedInfo.Add( tonerInfo );
                            alertsHashtable[ SnmpDefs.kALERT_BLACK ] = alertTrackedInfo;

                            // Only NoDataAddedException is caught here; when the trap table adds
                            // nothing, the final filter relies on the level alone.
                            queryCanonTrapTable_Toner_Bucket3003( alertsHashtable );
                      }
                      catch ( NoDataAddedException )
                      {}

                      // Keeps the entry when levels were read and the level is not kCANON_ZERO
                      // (compared case-insensitively). Otherwise it is kept only if the trap table
                      // set a control panel state. Example: a level equal to kCANON_ZERO with no
                      // alert drops black toner from the pile entirely.
                      if ( ( hasTonerInfo ) && ( ( tonerLevel != null ) && ( !tonerLevel.ToUpperInvariant().Equals( kCANON_ZERO.ToUpperInvariant() ) ) ) )
                      {
                            TonerInfoPile.addElement( tonerInfo );
                      }
                      else if ( ( tonerInfo.getElement( ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT ) ) != null )
                      {
                            TonerInfoPile.addElement( tonerInfo );
                      }

                      TonerInfosQueried = true;
                }
          }

          /// <seealso cref="DeviceTemplate.DoConsumableQueries()"/>
          protected internal override void DoConsumableQueries()
          {
                if ( !ConsumablesQueried )
                {
                      ConsumablesPile = new Pile();

                      bool hasWasteTonerCartridgeData = false;

                      TrackedInfo waste = CreateConsumable( ApplianceDefs.kATTR_COLLECTION_UNIT );

                      try
                      {
                            // A null result means no waste-bottle alert was found and is recorded
                            // as OK, the same as any alert other than OUT or LOW.
                            string wasteTonerCartridgeAlert = queryCanonTrapTable_Waste_Toner_Bottle();

                            if ( wasteTonerCartridgeAlert != null )
                            {
                                  // OUT and LOW are written to both the maintenance-kit element
                                  // and its control panel state; any other value records only
                                  // kALERT_OK on the maintenance-kit element.
                                  if ( ( wasteTonerCartridgeAlert.Equals( SnmpDefs.kALERT_OUT ) ) || ( wasteTonerCartridgeAlert.Equals( SnmpDefs.kALERT_LOW ) ) )
                                  {
                                        AddTextInfo( waste, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, wasteTonerCartridgeAlert );
                                        AddTextInfo( waste, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, wasteTonerCartridgeAlert );

                                        hasWasteTonerCartridgeData = true;
                                  }
                                  else
                                  {
                                        AddTextInfo( waste, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK );

                                        hasWasteTonerCartridgeData = true;

                                  }
                            }
                            else
                            {
                                  AddTextInfo( waste, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK );

                                  hasWasteTonerCartridgeData = true;
                            }
                      }
                      catch ( Exception )
                      {}


                      // Every exception in the block above is swallowed, so this flag is true only
                      // when one of the AddTextInfo paths completed; otherwise no collection-unit
                      // entry is added.
                      if ( hasWasteTonerCartridgeData )
                      {
                            ConsumablesPile.addElement( waste );
                      }

                      ConsumablesQueried = true;
                }
          }

          // Move SNMP Get OIDs to central repository.
          private void PopulateListWithSnmpTableGetOids()
          {
                // Both lists are appended as they are; nothing here removes OIDs that appear more
                // than once.
                OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableTonerBucket3003Oids);
                OidsListToQuery.AddRange(RetrieveOids.QueryCanonTrapTableWasteTonerBottleOids);
          }

          /// <summary>
          /// Lists the black level, black maximum-level and first supply-description OIDs, which
          /// are the ones DoTonerInfoQueries reads.
          /// </summary>
          private static string[] bucketLevelOidsToQuery = new[]
          {
                SnmpDefs.kOID_BLACK_TONER_LEVEL,
                SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
                SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1"
          };
    }
}
