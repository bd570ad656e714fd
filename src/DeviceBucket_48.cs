/*
 * Collects page counts, toner cartridge data, maintenance-kit consumables and EIO information from
 * one printer model over SNMP, and stores them in the Piles inherited from HpTemplate. The
 * constructor builds three static paper-size tables and adds the trap-table toner OIDs to
 * OidsListToQuery before any query method runs. Each Do*Queries override runs its body once,
 * guarded by a Queried flag that it sets only as its last step; later calls leave the Pile built
 * earlier in place. Missing metrics arrive as NoDataAddedException, which is caught per item, so
 * one absent cartridge or kit does not stop the rest.
 */
using System;
using System.Collections;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;


namespace MPSBilling
{
	/// <summary>
	/// DeviceScript for HP OfficeJet K8600 PS.
	/// Inherits from the base class and overrides the functions
	/// that it needs to.  Most functions don't need to be overridden
	/// and it just inherits the functionality in the base class.
	/// </summary>
	public class DeviceBucket_48 : HpTemplate
	{
		//This is used for Toner 4.0 userRoll page counts
		private static String[][] comboPaperSizes;
		/// <summary>
		/// These tables are static, so every instance shares them, and each new DeviceBucket_48
		/// rebuilds and replaces all three in its constructor.
		/// </summary>
		private static String[][] monoPaperSizes; // used for Toner 4.0 userRoll page counts
		private static String[][] colorPaperSizes; // used for Toner 4.0 userRoll page counts

		public DeviceBucket_48(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base( credentials, deviceAddress)
		{
			// BuildPaperSizeArray pairs this one name list, in this order, with each of the
			// combined, mono and color OID sets below, so adding or removing a name here changes
			// all three tables.
			string[] paperSizeNames = {ApplianceDefs.kATTR_EXEC_1, // 1
				                      ApplianceDefs.kATTR_LETTER_2, // 2
				                      ApplianceDefs.kATTR_LEGAL_3, // 3
				                      ApplianceDefs.kATTR_85X13_10, // 10
				                      ApplianceDefs.kATTR_55X85_15, // 15
				                      ApplianceDefs.kATTR_16K_17, // 17
				                      ApplianceDefs.kATTR_JEXEC_18, // 18
				                      ApplianceDefs.kATTR_A5_25, // 25
				                      ApplianceDefs.kATTR_A4_26, // 26
				                      ApplianceDefs.kATTR_JISB5_45, // 45
				                      ApplianceDefs.kATTR_JPOSTD_72, // 72
				                      ApplianceDefs.kATTR_MONARCH_80, // 80
				                      ApplianceDefs.kATTR_COM10_81, // 81
				                      ApplianceDefs.kATTR_INTDL_90, // 90
				                      ApplianceDefs.kATTR_INTC5_91, // 91
				                      ApplianceDefs.kATTR_INTB5_100, // 100
				                      ApplianceDefs.kATTR_CUSTOM_101, // 101
				                      ApplianceDefs.kATTR_UNKNOWN_32767 // 32767
			                      };
			// The three tables differ only in the OID set and the numeric argument passed: 2 for
			// the combined table, 6 for the mono and color tables.
			comboPaperSizes = BuildPaperSizeArray( paperSizeNames, CombinedTotalPaperSizeOids, 2);
			monoPaperSizes = BuildPaperSizeArray( paperSizeNames, MonoPaperSizeOids, 6);
			colorPaperSizes = BuildPaperSizeArray( paperSizeNames, ColorPaperSizeOids, 6);

			// This runs after the base constructor has finished, so OidsListToQuery already exists
			// when the trap-table OIDs are appended.
			PopulateListWithSnmpTableGetOids();
		}

		protected override internal void DoPageCountQueries()
		{
			// The body runs only while PageCountsQueried is false. If an exception escapes
			// partway, the flag stays false, and the next call starts again with a fresh Pile.
			if (PageCountsQueried == false)
			{
				PageCountsPile = new Pile();

				// Entries are appended in the order mono, color, then all pages. The paper-size
				// and copy, scan, send and fax queries that follow receive the same Pile after
				// these three entries.
				TrackedInfo pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);

				queryDiskTotalPageCount(pageCounts, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
				// The mono duplex count is kept for the combined total built on the ALL entry
				// below. The check there treats -1 as unavailable.
				int monoDuplexCount = queryMonoDimplexPageCounts(pageCounts);

				PageCountsPile.addElement(pageCounts);
				
				pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);

				queryDiskTotalPageCount(pageCounts, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
				int colorDuplexCount = queryColorDimplexPageCounts(pageCounts);

				PageCountsPile.addElement(pageCounts);

				pageCounts = CreatePageCounts( ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

				// The ALL entry uses the overload that takes no explicit OID, unlike the mono and
				// color entries above.
				queryDiskTotalPageCount(pageCounts);

				// The combined duplex total is added only when both counts came back. For example,
				// mono 120 with color -1 leaves the ALL entry without a combined duplex total.
				if (monoDuplexCount != -1 && colorDuplexCount != -1)
				{
					addTotalDimplexPageCounts(pageCounts, monoDuplexCount, colorDuplexCount);
				}

				PageCountsPile.addElement(pageCounts);

				// Page counts with paper size
				querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);

				queryMopyScanCounts( PageCountsPile);

				queryTotalCopyPrintedCount( PageCountsPile);

				queryCopyJobScanCount( PageCountsPile);

				queryDigitalSendCount( PageCountsPile);

				queryInFaxCounts( PageCountsPile);

				// This flag is set last, so any exception thrown earlier leaves the method able to
				// run again.
				PageCountsQueried = true;
			}
		}
		
		protected override internal void DoTonerInfoQueries()
		{
			if (TonerInfosQueried == false)
			{
				// A new Pile replaces any earlier one, so entries from an earlier run that threw
				// are discarded.
				TonerInfoPile = new Pile();

				TrackedInfo black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				TrackedInfo cyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
				TrackedInfo magenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
				TrackedInfo yellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

				// addBlack turns true only when the level query returns normally. If a later step
				// in this block throws NoDataAddedException, the flag stays true, black is still
				// reported, and the remaining metadata steps for black are skipped.
				bool addBlack = false;

				// Only NoDataAddedException is caught here. Any other exception leaves the method
				// with TonerInfosQueried still false.
				try
				{
					queryToner_Ink_Levels(black, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					addBlack = true;
					
					queryConsumStatManufactDate(black, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");

					// One index per color is shared by the supply-description OID suffix,
					// RetrieveCartridgeVerificationInfo and the cartridgeMap keys below: black 1,
					// cyan 2, magenta 3, yellow 4.
					QueryConsumableModelNumber(black, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 1, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");

					queryConsumStatCartSerialNum(black, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");

					RetrieveCartridgeVerificationInfo(black, "1");
				}
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}

				bool addCyan = false;

				try
				{
					queryToner_Ink_Levels(cyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
					addCyan = true;
					
					queryConsumStatManufactDate(cyan, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");

					QueryConsumableModelNumber(cyan, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 2, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");

					queryConsumStatCartSerialNum(cyan, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");

					RetrieveCartridgeVerificationInfo(cyan, "2");
				}
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}
				
				bool addMagenta = false;

				try
				{
					queryToner_Ink_Levels(magenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
					addMagenta = true;
					
					queryConsumStatManufactDate(magenta, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");

					QueryConsumableModelNumber(magenta, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 3, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");

					queryConsumStatCartSerialNum(magenta, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");

					RetrieveCartridgeVerificationInfo(magenta, "3");
				}
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}

				bool addYellow = false;

				try
				{
					queryToner_Ink_Levels(yellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
					addYellow = true;
					
					queryConsumStatManufactDate(yellow, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");

					QueryConsumableModelNumber(yellow, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 4, ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");

					queryConsumStatCartSerialNum(yellow, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");

					RetrieveCartridgeVerificationInfo(yellow, "4");
				}
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}
				
				// Use the trap table to determine toner levels remaining
				try
				{
					// Each cartridge's TrackedInfo sits alone in a one-element synchronized list,
					// keyed by its supply index. queryTrapTable_Toner can therefore reach the
					// object for each index it handles, using the toner-low and toner-out alert
					// codes.
					Hashtable cartridgeMap = Hashtable.Synchronized( new Hashtable());
					ArrayList blackList = ArrayList.Synchronized( new ArrayList(1));
					ArrayList cyanList = ArrayList.Synchronized( new ArrayList(1));
					ArrayList magentaList = ArrayList.Synchronized( new ArrayList(1));
					ArrayList yellowList = ArrayList.Synchronized( new ArrayList(1));

					blackList.Add(black);
					cyanList.Add(cyan);
					magentaList.Add(magenta);
					yellowList.Add(yellow);

                    cartridgeMap["1"] = blackList;
                    cartridgeMap["2"] = cyanList;
                    cartridgeMap["3"] = magentaList;
                    cartridgeMap["4"] = yellowList;

                    // If this call throws NoDataAddedException, the outer catch skips the state
                    // reads and authentication below as well.
                    queryTrapTable_Toner(cartridgeMap, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);

                    // All four state reads happen before any authentication, and this inner block
                    // swallows every exception. If any read fails, or a null array makes its
                    // Length throw, none of the four cartridges is authenticated.
                    try
                    {
                        sbyte[] blackCartridgeState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                        sbyte[] cyanCartridgeState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                        sbyte[] magentaCartridgeState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                        sbyte[] yellowCartridgeState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");

                        // Every color gets the same trailing arguments, so the cartridges differ
                        // only in the TrackedInfo and state array passed in.
                        authenticateCartridge(black, blackCartridgeState, blackCartridgeState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
                        authenticateCartridge(cyan, cyanCartridgeState, cyanCartridgeState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
                        authenticateCartridge(magenta, magentaCartridgeState, magentaCartridgeState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
                        authenticateCartridge(yellow, yellowCartridgeState, yellowCartridgeState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
                    }
                    catch (Exception)
                    {
                        // authenticateCartridge() method has provided error logging for authentication failures
                    }
                }
				catch (NoDataAddedException)
				{
					// Fine, proceed.  These metrics aren't supported on some models.
				}

				// A cartridge enters the Pile if its level was read or, failing that, if any step
				// above set its control-panel state element. For example, black with no level but
				// with that element set is still added, while black with neither is dropped. The
				// Pile order stays black, cyan, magenta, yellow.
				if (addBlack)
				{
					TonerInfoPile.addElement(black);
				}
				else if (black.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(black);
				}
				
				if (addCyan)
				{
					TonerInfoPile.addElement(cyan);
				}
				else if (cyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(cyan);
				}

				if (addMagenta)
				{
					TonerInfoPile.addElement(magenta);
				}
				else if (magenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(magenta);
				}

				if (addYellow)
				{
					TonerInfoPile.addElement(yellow);
				}
				else	if (yellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(yellow);
				}

				TonerInfosQueried = true;
			}
		}

		/// <summary>
		/// Consumables follow the same once-only pattern: a fresh Pile is created and
		/// ConsumablesQueried is set only at the end.
		/// </summary>
		protected override internal void DoConsumableQueries()
		{
			if (ConsumablesQueried == false)
			{
				ConsumablesPile = new Pile();

				TrackedInfo transferKit;

				// Each kit is added only if both of its queries finish without
				// NoDataAddedException. A kit whose level query throws is left out even when its
				// model number was already read.
				try
				{
					transferKit = CreateConsumable( ApplianceDefs.kATTR_TRANSFER);

					// The transfer kit, fuser and document-feeder kit use supply indexes 5, 6 and
					// 7 of the same description, level and capacity OIDs that hold the cartridges
					// at 1 to 4.
					QueryConsumableModelNumber(transferKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 5, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");

					// The level and maximum-capacity OIDs take the same index as the description
					// OID above, so all three queries for one kit refer to a single supply entry.
					queryMaintenanceKitsCheckForNeg2(transferKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + 5, SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + 5, "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");

					ConsumablesPile.addElement(transferKit);
				}
				catch (NoDataAddedException)
				{
					// It's okay.  Some devices don't have one of them.
				}
				
				TrackedInfo fuser;

				try
				{
  					fuser = CreateConsumable( ApplianceDefs.kATTR_FUSER);

					QueryConsumableModelNumber(fuser, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 6, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");

					queryMaintenanceKitsCheckForNeg2(fuser, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + 6, SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + 6, "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");

					ConsumablesPile.addElement(fuser);
				}
				catch (NoDataAddedException)
				{
					// It's okay.  Some devices don't have one of them.
				}

				TrackedInfo adfKit;

				try
				{
					adfKit = CreateConsumable( ApplianceDefs.kATTR_DOC_FEEDER_KIT);

					QueryConsumableModelNumber(adfKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + 7, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP7");

					queryMaintenanceKitsCheckForNeg2(adfKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + 7, SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + 7, "kOID_PRTMARKERSUPPLIESLEVEL7", "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");

					ConsumablesPile.addElement(adfKit);
				}
				catch (NoDataAddedException)
				{
					//Some devices don't have one of them.
				}

				ConsumablesQueried = true;
			}
		}
		
		/// <summary>
		/// EIO data follows the same once-only pattern; all of the gathering is left to
		/// queryEioInfo, which receives the fresh Pile.
		/// </summary>
		protected override internal void DoEioInfoQueries()
		{
			if (EioInfoQueried == false)
			{
				EioInfoPile = new Pile();

				queryEioInfo( EioInfoPile);

				EioInfoQueried = true;
			}
		}

		/// <summary>
		/// This is called only from the constructor. AddRange appends, so each instance's list
		/// gains the trap-table OIDs once per construction.
		/// </summary>
		private void PopulateListWithSnmpTableGetOids()
		{
			OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
		}
	}
}
