using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
	/// <summary>
	/// Retrieves information from device.
	/// </summary>
	public class DeviceBucket_80 : HpTemplate
	{
		/// <summary>
		/// Shared by every instance and built once by the first constructor that finds it null;
		/// each later instance reuses the same table.
		/// </summary>
		private static string[][] _combinedPaperSizes = null;

		/// <summary>
		/// Creates a DeviceTemplate object that will query the device specified.
		/// </summary>
		/// <param name="credentials"> The user credentials for accessing the device. </param>
		/// <param name="deviceAddress"> The device's network address. </param>
		public DeviceBucket_80( NetLibDeviceCredentials credentials,
							   DeviceAddress deviceAddress )
			: base( credentials, deviceAddress )
		{
			// The paper size table must exist before DoPageCountQueries or
			// PopulateListWithSnmpGetOids read it, so it is built here rather than on first use.
			createPaperSizeArray();
		}

		private void createPaperSizeArray()
		{
			// The lock is on the type, as the field is static, so two instances built at once on
			// different threads build the table once.
			lock ( typeof( DeviceBucket_80 ) )
			{
				if ( _combinedPaperSizes == null )
				{
					// The size list order sets the row order of the table and so the order of the
					// per-size page counts added to the pile. The final argument 4 is passed
					// through to BuildPaperSizeArray unchanged.
					_combinedPaperSizes =
						BuildPaperSizeArray( new string[]
                        {
                            ApplianceDefs.kATTR_EXEC_1,
						    ApplianceDefs.kATTR_LETTER_2,
						    ApplianceDefs.kATTR_LEGAL_3,
						    ApplianceDefs.kATTR_85X13_10,
						    ApplianceDefs.kATTR_55X85_15,
						    ApplianceDefs.kATTR_16K_17,
						    ApplianceDefs.kATTR_A6_24,
						    ApplianceDefs.kATTR_A5_25,
						    ApplianceDefs.kATTR_A4_26,
						    ApplianceDefs.kATTR_16K_195X270_34,
						    ApplianceDefs.kATTR_RA4_36,
						    ApplianceDefs.kATTR_JISB6_44,
						    ApplianceDefs.kATTR_JISB5_45,
						    ApplianceDefs.kATTR_JPOSTS_71,
						    ApplianceDefs.kATTR_JPOSTD_72,
						    ApplianceDefs.kATTR_4X6_74,
						    ApplianceDefs.kATTR_5X8_75,
						    ApplianceDefs.kATTR_MONARCH_80,
						    ApplianceDefs.kATTR_COM10_81,
						    ApplianceDefs.kATTR_16K_184X260_89,
						    ApplianceDefs.kATTR_INTDL_90,
						    ApplianceDefs.kATTR_INTC5_91,
						    ApplianceDefs.kATTR_INTC6_92,
						    ApplianceDefs.kATTR_INTB5_100,
						    ApplianceDefs.kATTR_CUSTOM_101,
						    ApplianceDefs.kATTR_ENV9_102,
						    ApplianceDefs.kATTR_PHOTO10X15_118,
						    ApplianceDefs.kATTR_5X7_122
                        },
                        PrintedMediaCombinedCountOids,
						4 );
				}
			}
		}

		/// <summary>
		/// Called by Query* methods to decide whether page count info needs to be retrieved from device.
		/// </summary>
		protected internal override void DoPageCountQueries()
		{
			// Page counts are read from the device once per instance; later calls reuse
			// PageCountsPile until PageCountsQueried is cleared.
			if ( !PageCountsQueried )
			{
				// A fresh pile replaces any earlier one, so counts from a previous object are
				// never mixed with the new ones.
				PageCountsPile = new Pile();

				TrackedInfo monoPageCount =
					CreatePageCounts( ApplianceDefs.kATTR_PRINT,
									  ApplianceDefs.kATTR_MONOCHROME,
									  ApplianceDefs.kATTR_TOTAL );

				// The OID name string is passed along with the OID, which lets a failed read
				// report which object was asked for.
				queryDiskTotalPageCount( monoPageCount, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE" );
				PageCountsPile.addElement( monoPageCount );

				TrackedInfo colorPageCount =
					CreatePageCounts( ApplianceDefs.kATTR_PRINT,
									  ApplianceDefs.kATTR_COLOR,
									  ApplianceDefs.kATTR_TOTAL );

                queryDiskTotalPageCount(colorPageCount, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
				PageCountsPile.addElement( colorPageCount );

				// Handle simplex/duplex counts
				TrackedInfo totalPageCount =
					CreatePageCounts( ApplianceDefs.kATTR_PRINT,
									  ApplianceDefs.kATTR_ALL,
									  ApplianceDefs.kATTR_TOTAL );

				// This overload takes no OID and fills the all-pages total; the simplex and duplex
				// counts are then added to the same tracked info.
				queryDiskTotalPageCount( totalPageCount );

				queryIntegerObjectAndAddToTrackedInfo( totalPageCount,
													   ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT,
													   SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL,
													   "kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL" );

				queryIntegerObjectAndAddToTrackedInfo( totalPageCount,
													   ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT,
													   SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL,
													   "kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL" );

				PageCountsPile.addElement( totalPageCount );
				// Per-size counts are appended after the three totals, so the totals always come
				// first in the pile.
				queryPaperSizeComboPageCounts( PageCountsPile,  _combinedPaperSizes );
				// The flag is set only after every query above has returned. If one throws, the
				// flag stays false and the next call starts over with a new pile.
				PageCountsQueried = true;
			}
		}

		/// <summary>
		/// Called by Query* methods to decide whether toner info needs to be retrieved from device.
		/// </summary>
		protected internal override void DoTonerInfoQueries()
		{
			// Toner data is read once per instance, in the same way as page counts.
			if ( !TonerInfosQueried )
			{
				TonerInfoPile = new Pile();

				TrackedInfo blackTonerInfo =
					CreateTonerInfo( ApplianceDefs.kATTR_BLACK );

				TrackedInfo cyanTonerInfo =
					CreateTonerInfo( ApplianceDefs.kATTR_CYAN );

				TrackedInfo magentaTonerInfo =
					CreateTonerInfo( ApplianceDefs.kATTR_MAGENTA );

				TrackedInfo yellowTonerInfo =
					CreateTonerInfo( ApplianceDefs.kATTR_YELLOW );

				//While retrieving black toner information, a NoDataAddedException may be thrown. In case no
				//data was retrieved for all other toner/consumables,nullptr level was sent in the notifications
				//Now, a success notification with the retrieved nullptr level should only be sent if some
				//other data was added for the colorant.
				bool blackTonerInfoAdded = false;
				// The try ends at the first call that throws NoDataAddedException, so one colorant
				// that fails does not stop the others from being queried.
				try
				{
					// Get black toner level and capacity
					queryToner_Ink_Levels( blackTonerInfo,
										   SnmpDefs.kOID_BLACK_TONER_LEVEL,
										   SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL );
					// Set only once the level query has returned without throwing, so a colorant
					// whose level could not be read is not marked as added even if later fields
					// would have worked.
					blackTonerInfoAdded = true;

					// Get black toner/ink date manufactured
					queryConsumStatManufactDate( blackTonerInfo,
												 SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
												 ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
												 "kOID_BLACK_CART_MANUFACTURE_DATE" );
					// Get cartdridge model number
					QueryConsumableModelNumber( blackTonerInfo,
										   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
										   ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
										   "kOID_PRTMARKERSUPPLIESDESCRIP1" );

					queryConsumStatCartSerialNum( blackTonerInfo,
												  SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
												  ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
												  "kOID_BLACK_CART_SERIAL_NUMBER" );

					// Supply index "1" matches the "1" suffix used for the model number OID and
					// the "1.0" state OID further down; the four colorants use indexes 1 to 4.
					RetrieveCartridgeVerificationInfo( blackTonerInfo, "1" );
				}
				catch ( NoDataAddedException )
				{
					// just move on to next colorant
				}

				//While retrieving cyan toner information, a NoDataAddedException may be thrown. In case no
				//data was retrieved for all other toner/consumables,nullptr level was sent in the notifications
				//Now, a success notification with the retrieved nullptr level should only be sent if some
				//other data was added for the colorant.
				bool cyanTonerInfoAdded = false;
				try
				{
					// Get cyan toner level and capacity
					queryToner_Ink_Levels( cyanTonerInfo,
										   SnmpDefs.kOID_CYAN_TONER_LEVEL,
										   SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL );
					cyanTonerInfoAdded = true;


					// Get cyan toner/ink date manufactured
					queryConsumStatManufactDate( cyanTonerInfo,
												 SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
												 ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
												 "kOID_CYAN_CART_MANUFACTURE_DATE" );
					QueryConsumableModelNumber( cyanTonerInfo,
										   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
										   ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
										   "kOID_PRTMARKERSUPPLIESDESCRIP2" );

					queryConsumStatCartSerialNum( cyanTonerInfo,
												  SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
												  ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
												  "kOID_CYAN_CART_SERIAL_NUMBER" );

					RetrieveCartridgeVerificationInfo( cyanTonerInfo, "2" );
				}
				catch ( NoDataAddedException )
				{
					// just move on to next colorant
				}

				//While retrieving magenta toner information, a NoDataAddedException may be thrown. In case no
				//data was retrieved for all other toner/consumables,nullptr level was sent in the notifications
				//Now, a success notification with the retrieved nullptr level should only be sent if some
				//other data was added for the colorant.
				bool magentaTonerInfoAdded = false;
				try
				{
					// Get magenta toner level and capacity
					queryToner_Ink_Levels( magentaTonerInfo,
										   SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
										   SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL );
					magentaTonerInfoAdded = true;


					// Get magenta toner/ink date manufactured
					queryConsumStatManufactDate( magentaTonerInfo,
												 SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
												 ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
												 "kOID_MAGENTA_CART_MANUFACTURE_DATE" );
					QueryConsumableModelNumber( magentaTonerInfo,
										   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
										   ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
										   "kOID_PRTMARKERSUPPLIESDESCRIP3" );


					queryConsumStatCartSerialNum( magentaTonerInfo,
												  SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
												  ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
												  "kOID_MAGENTA_CART_SERIAL_NUMBER" );

					RetrieveCartridgeVerificationInfo( magentaTonerInfo, "3" );
				}
				catch ( NoDataAddedException )
				{
					// just move on to next colorant
				}

				//While retrieving yellow toner information, a NoDataAddedException may be thrown. In case no
				//data was retrieved for all other toner/consumables,nullptr level was sent in the notifications
				//Now, a success notification with the retrieved nullptr level should only be sent if some
				//other data was added for the colorant.
				bool yellowTonerInfoAdded = false;
				try
				{
					// Get yellow toner level and capacity
					queryToner_Ink_Levels( yellowTonerInfo,
										   SnmpDefs.kOID_YELLOW_TONER_LEVEL,
										   SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL );
					yellowTonerInfoAdded = true;

					// Get yellow toner/ink date manufactured
					queryConsumStatManufactDate( yellowTonerInfo,
												 SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
												 ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
												 "kOID_YELLOW_CART_MANUFACTURE_DATE" );

					QueryConsumableModelNumber( yellowTonerInfo,
										   SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
										   ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
										   "kOID_PRTMARKERSUPPLIESDESCRIP4" );
					queryConsumStatCartSerialNum( yellowTonerInfo,
												  SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
												  ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
												  "kOID_YELLOW_CART_SERIAL_NUMBER" );

					RetrieveCartridgeVerificationInfo( yellowTonerInfo, "4" );
				}
				catch ( NoDataAddedException )
				{
					// just move on to next colorant
				}


				// Get toner/consumable statuses
				// use old query method for consumable current state (matches bucket)
				try
				{
					// All four state reads come first. If any of them throws, the outer catch
					// skips all state decoding, including colorants whose own read worked.
					sbyte[] blackTonerStateBytes =
						QueryBinaryObject( SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0" );

					sbyte[] cyanTonerStateBytes =
						QueryBinaryObject( SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0" );

					sbyte[] magentaTonerStateBytes =
						QueryBinaryObject( SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0" );

					sbyte[] yellowTonerStateBytes =
						QueryBinaryObject( SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0" );

					// Each row pairs a byte position with a mask, and the row at the same index in
					// bitValues gives the element and alert text to add when that mask matches.
					// The two arrays must keep the same length and order.
					sbyte[][] bits = new sbyte[][]
											{
											    new [] { (sbyte)SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK },
											    new [] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK },
											    new [] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK },
											    new [] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK }
											};

					string[][] bitValues = new string[][]
											{
											    new [] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
											    new [] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
											    new [] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT },
											    new [] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }
											};

					// The state bytes are decoded only when authenticateCartridge accepts them, so
					// a cartridge that fails the check gets no control panel state element.
					if ( authenticateCartridge( blackTonerInfo,
												blackTonerStateBytes,
												blackTonerStateBytes.Length,
												SnmpDefs.kZERO,
												SnmpDefs.kTHREE,
												SnmpDefs.kVALID_STATUS_MASK ) )
					{
						decodeByteResults_AddTextInfoElement( blackTonerInfo,
															  blackTonerStateBytes,
															  bits,
															  bitValues );
					}

					if ( authenticateCartridge( cyanTonerInfo,
												cyanTonerStateBytes,
												cyanTonerStateBytes.Length,
												SnmpDefs.kZERO,
												SnmpDefs.kTHREE,
												SnmpDefs.kVALID_STATUS_MASK ) )
					{
						decodeByteResults_AddTextInfoElement( cyanTonerInfo,
															  cyanTonerStateBytes,
															  bits,
															  bitValues );
					}

					if ( authenticateCartridge( magentaTonerInfo,
												magentaTonerStateBytes,
												magentaTonerStateBytes.Length,
												SnmpDefs.kZERO,
												SnmpDefs.kTHREE,
												SnmpDefs.kVALID_STATUS_MASK ) )
					{
						decodeByteResults_AddTextInfoElement( magentaTonerInfo,
															  magentaTonerStateBytes,
															  bits,
															  bitValues );
					}

					if ( authenticateCartridge( yellowTonerInfo,
												yellowTonerStateBytes,
												yellowTonerStateBytes.Length,
												SnmpDefs.kZERO,
												SnmpDefs.kTHREE,
												SnmpDefs.kVALID_STATUS_MASK ) )
					{
						decodeByteResults_AddTextInfoElement( yellowTonerInfo,
															  yellowTonerStateBytes,
															  bits,
															  bitValues );
					}
				}
				catch ( Exception ) { /* can't do anything here */ }

				// Dump the toner info into the pile if some data was
				// added for this particular colorant, otherwise drop it in the bitbucket
				// It should be noted that a colorant was not added to the Pile if NO
				// data was added to the pile for that colorant.
				if (blackTonerInfoAdded == true)
					TonerInfoPile.addElement(blackTonerInfo);
				else if (blackTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null )
					TonerInfoPile.addElement(blackTonerInfo);

				// A colorant goes into the pile if its level was read or if a control panel state
				// was decoded. Otherwise it is dropped, so the pile can hold fewer than four
				// toners.
				if (cyanTonerInfoAdded == true)
					TonerInfoPile.addElement(cyanTonerInfo);
				else if (cyanTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null )
					TonerInfoPile.addElement(cyanTonerInfo);

				if (magentaTonerInfoAdded == true)
					TonerInfoPile.addElement(magentaTonerInfo);
				else if (magentaTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null )
					TonerInfoPile.addElement(magentaTonerInfo);

				if (yellowTonerInfoAdded == true)
					TonerInfoPile.addElement(yellowTonerInfo);
				else if (yellowTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null )
					TonerInfoPile.addElement(yellowTonerInfo);
                // This is reached even when the state reads fail, because that exception is caught
                // above.
                TonerInfosQueried = true;
            }
        }


        /// <summary>
        /// Called by Query* methods to decide whether consumable info needs to be retrieved from device.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            // Maintenance parts are read once per instance. Each part goes into the pile only if a
            // level was read or a state was found.
            if (!ConsumablesQueried)
            {
                bool successfullyQueriedConsumableLevel = false;
                ConsumablesPile = new Pile();
                TrackedInfo consumableInfo;
                // Only the low and out masks are used here, with no configurable low, so kits
                // report just low or out.
                sbyte[][] bits =
                {
                    new[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK},
                    new[] {(sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}
                };

                string[][] bitValues =
                {
                    new[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
                    new[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }
                };

                // transfer kit
                consumableInfo = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);

                try
                {
                    // The level read comes before the flag, so the flag is true only when the
                    // level query returned. A failing model number read afterwards still leaves
                    // the part counted.
                    queryMaintenanceKitsCheckForNeg2(consumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                    SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    successfullyQueriedConsumableLevel = true;

                    QueryConsumableModelNumber(consumableInfo,
                                         SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                                         ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                                         "kOID_PRTMARKERSUPPLIESDESCRIP5");
                }
                catch (Exception) {}

                try
                {
                    // Get transfer kit state
                    sbyte[] transferKitStateBytes = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",
                        "kOID_CONSUMABLE_CURRENT_STATE5.0");
                    // A decoded state alone is enough to add the part, even when the level query
                    // failed.
                    decodeByteResults_AddTextInfoElement(consumableInfo,transferKitStateBytes,bits,bitValues);

                    if ( consumableInfo.getElement( ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT ) != null )
                        successfullyQueriedConsumableLevel = true;
                }
                catch ( Exception ) { }

                if ( successfullyQueriedConsumableLevel )
                    ConsumablesPile.addElement( consumableInfo );

                // fuser kit
                successfullyQueriedConsumableLevel = false;
                // A new tracked info is made for each part, and the flag is reset before it, so
                // the fuser result never inherits the transfer kit's outcome.
                consumableInfo = CreateConsumable(ApplianceDefs.kATTR_FUSER);

                try
                {
                    queryMaintenanceKitsCheckForNeg2(consumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
                    SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    successfullyQueriedConsumableLevel = true;

                    QueryConsumableModelNumber(consumableInfo,
                                         SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                                         ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                                         "kOID_PRTMARKERSUPPLIESDESCRIP6");
                }
                catch (Exception) {}


                try
                {
                    // Get fuser kit state
                    sbyte[] fuserStateBytes = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
                        "kOID_CONSUMABLE_CURRENT_STATE6.0");
                    decodeByteResults_AddTextInfoElement(consumableInfo, fuserStateBytes, bits, bitValues);

                    if ( consumableInfo.getElement( ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT ) != null )
                        successfullyQueriedConsumableLevel = true;
                }
                catch ( Exception ) { }

                if ( successfullyQueriedConsumableLevel )
                    ConsumablesPile.addElement( consumableInfo );

                // collection unit
                successfullyQueriedConsumableLevel = false;
                // The collection unit has no level query; it is judged only by its state bytes.
                consumableInfo = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);

                try
                {
                    // Get collection unit state
                    sbyte[] collectionUnitStateBytes = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0",
                        "kOID_CONSUMABLE_CURRENT_STATE7.0");
                    decodeByteResults_AddTextInfoElement( consumableInfo,collectionUnitStateBytes,bits,bitValues );

                    // With no low or out state decoded, the unit is reported as OK.
                    if ( consumableInfo.getElement( ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT ) == null )
                    {
                        AddTextInfo(consumableInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, SnmpDefs.kALERT_OK);
                        successfullyQueriedConsumableLevel = true;
                    }
                    else
                    {
                        string state = consumableInfo.getElement( ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT ).Value;
                        // Ordinal comparison against the alert strings. Any other state text adds
                        // no maintenance kit element.
                        if ( state != null && (string.CompareOrdinal( state, SnmpDefs.kALERT_OUT ) == 0 ||
                                string.CompareOrdinal( state, SnmpDefs.kALERT_LOW ) == 0 ))
                        {
                            AddTextInfo(consumableInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, state);
                            successfullyQueriedConsumableLevel = true;
                        }
                    }

                    QueryConsumableModelNumber(consumableInfo,
                                         SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
                                         ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                                         "kOID_PRTMARKERSUPPLIESDESCRIP7");
                    // Once the model number query returns, the unit is added whatever its state.
                    // Only an exception from the state read or the model number query keeps it
                    // out.
                    successfullyQueriedConsumableLevel = true;
                }
                catch ( Exception ) { }

                if ( successfullyQueriedConsumableLevel )
                    ConsumablesPile.addElement( consumableInfo );

                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Called by Query* methods to decide whether EIO info needs to be retrieved from device.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if ( !EioInfoQueried )
            {
                EioInfoPile = new Pile();
                queryEioInfo( EioInfoPile );
                EioInfoQueried = true;
            }
        }

		/// <summary>
		/// The list order follows the query order in the methods above, covering bucket OIDs, page
		/// counts, paper sizes, the four cartridge indexes and EIO. _combinedPaperSizes must
		/// already be built, which the constructor ensures.
		/// </summary>
		private void PopulateListWithSnmpGetOids()
		{
	        OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.AsIs, x)));
	        OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);
	        OidsListToQuery.AddRange(RetrieveOids.QueryPaperSizeComboPageCounts( _combinedPaperSizes, KComboSimplexCount, KComboDuplexCount, KComboSimplexUnit));
		    OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
		    OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
		}

        /// <summary>
        /// Every OID queried directly in this class should appear here. Adding a query above
        /// without adding its OID leaves it out of the list built by PopulateListWithSnmpGetOids.
        /// </summary>
        private static string[] bucketLevelOidsToQuery = {
		    SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
		    SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
		    SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_SIMPLEX_TOTAL,
            SnmpDefs.kOID_PRINTED_MEDIA_COMBINED_DUPLEX_TOTAL,
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
			SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
			SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
			SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
			SnmpDefs.kOID_CYAN_TONER_LEVEL,
			SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
			SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP +"2",
			SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
			SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
			SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
			SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP +"3",
			SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
			SnmpDefs.kOID_YELLOW_TONER_LEVEL,
			SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
			SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP +"4",
			SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
			SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
			SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
			SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
			SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
			SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",
			SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
			SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
			SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
			SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
			SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0",
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7"
        };
	}
}
