/*
 * Collects page counters, toner levels, and drum, developer and waste-unit status from a device,
 * using the query helpers inherited from SharpTemplate. Each Do…Queries override builds a fresh
 * Pile of TrackedInfo records and sets its Queried flag only at the end. Later calls then reuse
 * the cached pile, while a call that threw before the flag was set makes the next call start over
 * with a new pile. Supplies are addressed by appending a fixed index string to shared supply-table
 * OID bases. The paper-size tables are built once in the constructor and read later by the
 * page-count pass.
 */
using System;
using System.Globalization;
using EapNetworkLib;
using log4net;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
	//-------------------------------------------------------------------------
	public class DeviceBucket_4001:SharpTemplate
	{
		/// <summary>
		/// Per-size counter tables for combined, mono and color counts. They are set only in the
		/// constructor and read only by DoPageCountQueries.
		/// </summary>
		private readonly System.String[][] comboPaperSizes;
		private readonly System.String[][] monoPaperSizes;
		private readonly System.String[][] colorPaperSizes;
		
		// Consumable indicies
		private const System.String kOidSharpCyanToner = "1";
		private const System.String kOidSharpMagentaToner = "2";
		private const System.String kOidSharpYellowToner = "3";
		private const System.String kOidSharpBlackToner = "4";
		private const System.String kOidSharpWasteTonerUnit = "5";
		/// <summary>
		/// Drum indices 6–9 and developer indices 10–13 are walked by GetDrumConsumables and
		/// GetDeveloperConsumables, which map each index back to a kit type by string equality, so
		/// every value here must stay distinct.
		/// </summary>
		private const System.String kOidSharpCyanDrum = "6";
		private const System.String kOidSharpMagentaDrum = "7";
		private const System.String kOidSharpYellowDrum = "8";
		private const System.String kOidSharpBlackDrum = "9";
		private const System.String kOidSharpCyanDeveloper = "10";
		private const System.String kOidSharpMagentaDeveloper = "11";
		private const System.String kOidSharpYellowDeveloper = "12";
		private const System.String kOidSharpBlackDeveloper = "13";
		
		//-----
		public DeviceBucket_4001(NetLibDeviceCredentials credentials, DeviceAddress address) : base(credentials, address)
		{
			// The same size list feeds all three tables below; only the OID set and the trailing
			// number differ between the three BuildPaperSizeArray calls.
			System.String[] sizes = new System.String[]{MPSBilling.Printers.Common.ApplianceDefs.kATTR_EXEC_1, MPSBilling.Printers.Common.ApplianceDefs.kATTR_LETTER_2, MPSBilling.Printers.Common.ApplianceDefs.kATTR_LEGAL_3, MPSBilling.Printers.Common.ApplianceDefs.kATTR_85X13_10, MPSBilling.Printers.Common.ApplianceDefs.kATTR_11X17_11, MPSBilling.Printers.Common.ApplianceDefs.kATTR_55X85_15, MPSBilling.Printers.Common.ApplianceDefs.kATTR_16K_17, MPSBilling.Printers.Common.ApplianceDefs.kATTR_JEXEC_18, MPSBilling.Printers.Common.ApplianceDefs.kATTR_8K_19, MPSBilling.Printers.Common.ApplianceDefs.kATTR_A6_24, MPSBilling.Printers.Common.ApplianceDefs.kATTR_A5_25, MPSBilling.Printers.Common.ApplianceDefs.kATTR_A4_26, MPSBilling.Printers.Common.ApplianceDefs.kATTR_A3_27, MPSBilling.Printers.Common.ApplianceDefs.kATTR_ISORA3_39, MPSBilling.Printers.Common.ApplianceDefs.kATTR_JISB6_44, MPSBilling.Printers.Common.ApplianceDefs.kATTR_JISB5_45, MPSBilling.Printers.Common.ApplianceDefs.kATTR_JISB4_46, MPSBilling.Printers.Common.ApplianceDefs.kATTR_JPOSTD_72, MPSBilling.Printers.Common.ApplianceDefs.kATTR_MONARCH_80, MPSBilling.Printers.Common.ApplianceDefs.kATTR_COM10_81, MPSBilling.Printers.Common.ApplianceDefs.kATTR_INTDL_90, MPSBilling.Printers.Common.ApplianceDefs.kATTR_INTC5_91, MPSBilling.Printers.Common.ApplianceDefs.kATTR_INTB5_100, MPSBilling.Printers.Common.ApplianceDefs.kATTR_CUSTOM_101, MPSBilling.Printers.Common.ApplianceDefs.kATTR_TABLOID_EXTRA_120, MPSBilling.Printers.Common.ApplianceDefs.kATTR_LETTER_R_258, MPSBilling.Printers.Common.ApplianceDefs.kATTR_A4_R_282, MPSBilling.Printers.Common.ApplianceDefs.kATTR_UNKNOWN_32767};
			
			comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(sizes, CombinedTotalPaperSizeOids, 2);
			monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(sizes, MonoPaperSizeOids, 6);
			colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(sizes, ColorPaperSizeOids, 6);
		}

		//-----
		protected internal override void  DoPageCountQueries()
		{
			// Called on every call, ahead of the guard, so loadHrDeviceTable runs even when page
			// counts are already cached.
			loadHrDeviceTable();
			if (!PageCountsQueried)
			{
				// A new pile replaces any left by an earlier call that threw before
				// PageCountsQueried was set, so records from a failed pass are not carried into
				// the retry.
				PageCountsPile = new Pile();
				// The total, mono and color counters are located at run time through
				// getDynamicOid, with 60, 61 and 63 passed as the last argument, not by fixed
				// OIDs.
				System.String totalOid = getDynamicOid("MULTI-FUNCTIONAL DEVICE", SharpTemplate.KCounterTypeDocument, 60);
				TrackedInfo pageCounts = CreatePageCounts(MPSBilling.Printers.Common.ApplianceDefs.kATTR_PRINT, MPSBilling.Printers.Common.ApplianceDefs.kATTR_ALL, MPSBilling.Printers.Common.ApplianceDefs.kATTR_TOTAL);
				
				//-----
				// Query total duplex counter
				
				System.String duplexTotalOid = SharpTemplate.KOidSharpPageCounterBase + ".1.4.75";
				// The duplex total is attached to the overall print record before
				// querySharpPageCount fills it, and the record enters the pile only after both
				// steps.
				AddTextInfo(pageCounts, MPSBilling.Printers.Common.ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, QueryIntegerObject(duplexTotalOid, duplexTotalOid));
				
				querySharpPageCount(pageCounts, totalOid);                
				PageCountsPile.addElement(pageCounts);
				
				// Mono and color totals each get their own record; the pile keeps insertion order,
				// so the overall, mono and color totals sit ahead of anything the helper queries
				// below add.
				System.String monoOid = getDynamicOid("MULTI-FUNCTIONAL DEVICE", SharpTemplate.KCounterTypeDocument, 61);
				pageCounts = CreatePageCounts(MPSBilling.Printers.Common.ApplianceDefs.kATTR_PRINT, MPSBilling.Printers.Common.ApplianceDefs.kATTR_MONOCHROME, MPSBilling.Printers.Common.ApplianceDefs.kATTR_TOTAL);
				querySharpPageCount(pageCounts, monoOid);
				PageCountsPile.addElement(pageCounts);
				
				//-----
				System.String colorOid = getDynamicOid("MULTI-FUNCTIONAL DEVICE", SharpTemplate.KCounterTypeDocument, 63);
				pageCounts = CreatePageCounts(MPSBilling.Printers.Common.ApplianceDefs.kATTR_PRINT, MPSBilling.Printers.Common.ApplianceDefs.kATTR_COLOR, MPSBilling.Printers.Common.ApplianceDefs.kATTR_TOTAL);
				querySharpPageCount(pageCounts, colorOid);
				PageCountsPile.addElement(pageCounts);
				querySharpBlackPageCounts(PageCountsPile);
				querySharpColorPageCounts(PageCountsPile);
				querySharpCopyTotal(PageCountsPile);
				querySharpDigitalSendTotal(PageCountsPile);
				querySharpFaxTotal(PageCountsPile);
				querySharpScanTotal(PageCountsPile);
				
				// Uses the three tables built in the constructor; it is the last query, and the
				// cache flag is set only after it returns.
				querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);
				PageCountsQueried = true;
			}
		}

		//-----
		protected internal override void  DoTonerInfoQueries()
		{

			if (!TonerInfosQueried)
			{
				TonerInfoPile = new Pile();
				TrackedInfo blackTonerInfo = CreateTonerInfo(MPSBilling.Printers.Common.ApplianceDefs.kATTR_BLACK);
				TrackedInfo cyanTonerInfo = CreateTonerInfo(MPSBilling.Printers.Common.ApplianceDefs.kATTR_CYAN);
				TrackedInfo magentaTonerInfo = CreateTonerInfo(MPSBilling.Printers.Common.ApplianceDefs.kATTR_MAGENTA);
				TrackedInfo yellowTonerInfo = CreateTonerInfo(MPSBilling.Printers.Common.ApplianceDefs.kATTR_YELLOW);

				// A color's found flag turns true only once its level query returns. A
				// NoDataAddedException from that query leaves the flag false, so the color is left
				// out of the pile. The same exception from the model-number query that follows
				// leaves the flag true, so the record is kept. Any other exception type is not
				// caught and leaves TonerInfosQueried false.
				var blackLevelFound = false;
				try
				{
					queryToner_Ink_Levels(blackTonerInfo, SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + kOidSharpBlackToner, SharpTemplate.KOidSharpPrtMarkerSuppliesMaxCapacity + kOidSharpBlackToner); // Black Toner's index number is 4.
					blackLevelFound = true;
					// The model number is read from the description OID at the same index, and
					// only after the level query succeeded.
					QueryConsumableModelNumber(blackTonerInfo, SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + kOidSharpBlackToner, MPSBilling.Printers.Common.ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + kOidSharpBlackToner);
				}

				catch (NoDataAddedException)
				{
					DeviceTemplate.Log.Log("Black toner level not found. OID=" + SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + kOidSharpBlackToner);
				}

				var cyanLevelFound = false;
				try
				{
					queryToner_Ink_Levels(cyanTonerInfo, SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + kOidSharpCyanToner, SharpTemplate.KOidSharpPrtMarkerSuppliesMaxCapacity + kOidSharpCyanToner); // Cyan Toner's index number is 1.
					cyanLevelFound = true;
					QueryConsumableModelNumber(cyanTonerInfo, SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + kOidSharpCyanToner, MPSBilling.Printers.Common.ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + kOidSharpCyanToner);
				}

				catch (NoDataAddedException)
				{
					DeviceTemplate.Log.Log("Cyan toner level not found. OID=" + SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + kOidSharpCyanToner);
				}

				var magentaLevelFound = false;
				try
				{
					queryToner_Ink_Levels(magentaTonerInfo, SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + kOidSharpMagentaToner, SharpTemplate.KOidSharpPrtMarkerSuppliesMaxCapacity + kOidSharpMagentaToner); // Magenta Toner's index number is 2.
					magentaLevelFound = true;
					QueryConsumableModelNumber(magentaTonerInfo, SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + kOidSharpMagentaToner, MPSBilling.Printers.Common.ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + kOidSharpMagentaToner);
				}

				catch (NoDataAddedException)
				{
					DeviceTemplate.Log.Log("Magenta toner level not found. OID=" + SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + kOidSharpMagentaToner);
				}

				var yellowLevelFound = false;
				try
				{
					queryToner_Ink_Levels(yellowTonerInfo, SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + kOidSharpYellowToner, SharpTemplate.KOidSharpPrtMarkerSuppliesMaxCapacity + kOidSharpYellowToner); // Yellow Toner's index number is 3.
					yellowLevelFound = true;
					QueryConsumableModelNumber(yellowTonerInfo, SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + kOidSharpYellowToner, MPSBilling.Printers.Common.ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + kOidSharpYellowToner);
				}

				catch (NoDataAddedException)
				{
					DeviceTemplate.Log.Log("Yellow toner level not found. OID=" + SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + kOidSharpYellowToner);
				}

				// Records are added only after all four queries, in black, cyan, magenta, yellow
				// order; colors without a level are skipped, so the pile may hold fewer than four
				// records or none.
				if (blackLevelFound)
				{
					TonerInfoPile.addElement(blackTonerInfo);
				}

				if (cyanLevelFound)
				{
					TonerInfoPile.addElement(cyanTonerInfo);
				}

				if (magentaLevelFound)
				{
					TonerInfoPile.addElement(magentaTonerInfo);
				}

				if (yellowLevelFound)
				{
					TonerInfoPile.addElement(yellowTonerInfo);
				}

				// Set even when no color was found, so an empty pile is cached and the queries are
				// not repeated.
				TonerInfosQueried = true;
			}
		}

		//-----
		protected internal override void  DoConsumableQueries()
		{
			if (!ConsumablesQueried)
			{
				ConsumablesPile = new Pile();
				// Drums are queried before developers, and the waste unit (index 5) comes last;
				// the drum and developer helpers catch and log each failing kit, so one missing
				// kit does not stop the rest.
				GetDrumConsumables();
				GetDeveloperConsumables();
				getWasteConsumable(kOidSharpWasteTonerUnit);
				// Reached only if getWasteConsumable returns normally, since the two helpers above
				// handle their own failures.
				ConsumablesQueried = true;
			}
		}

		//-----
		private void GetDeveloperConsumables()
		{
			// Developers are visited black, cyan, yellow, magenta, and their records enter the
			// pile in that order.
			System.String[] developers = new System.String[]{kOidSharpBlackDeveloper, kOidSharpCyanDeveloper, kOidSharpYellowDeveloper, kOidSharpMagentaDeveloper};
			foreach (System.String item in developers)
			{
				try
				{
					// kitType would stay empty only for an item matching none of the four
					// developer indices, which the fixed array above never supplies.
					System.String kitType = "";
					if (item != null)
					{
						if (item.Equals(kOidSharpBlackDeveloper))
						{
							kitType = MPSBilling.Printers.Common.ApplianceDefs.kATTR_BLACK_DEVELOPER;
						}
						else if (item.Equals(kOidSharpCyanDeveloper))
						{
							kitType = MPSBilling.Printers.Common.ApplianceDefs.kATTR_CYAN_DEVELOPER;
						}
						else if (item.Equals(kOidSharpMagentaDeveloper))
						{
							kitType = MPSBilling.Printers.Common.ApplianceDefs.kATTR_MAGENTA_DEVELOPER;
						}
						else if (item.Equals(kOidSharpYellowDeveloper))
						{
							kitType = MPSBilling.Printers.Common.ApplianceDefs.kATTR_YELLOW_DEVELOPER;
						}
					}
					
					TrackedInfo consumableInfo = CreateConsumable(kitType);
					
					// The model number is read before the level, so a failing description query
					// skips the kit before the level OID is queried.
					var modelNumber = QueryAsciiStringObject(SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + item, SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + item);
					
					// The level arrives as text and is parsed; text that is not an integer throws
					// FormatException, which the last catch logs, and the kit is left out.
					int itemRemaining = Int32.Parse(QueryIntegerObject(SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + item, SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + item), CultureInfo.InvariantCulture);
					String strSupplyLevel;
					// Non-negative levels are stored as their decimal text, e.g. 45 becomes "45".
					// Negative levels map to alert strings: -3 to low, -1 to failure, and any
					// other value, such as -2, to unknown.
					if (itemRemaining >= 0)
					{
						strSupplyLevel = itemRemaining.ToString(CultureInfo.InvariantCulture);
					}
					else
					{
						switch (itemRemaining)
						{
							
							case -3: 
								strSupplyLevel = SnmpDefs.kALERT_LOW; 
								break;
							
							case -1: 
								strSupplyLevel = SnmpDefs.kALERT_FAILURE; 
								break;
							
							default: 
								strSupplyLevel = SnmpDefs.kALERT_UNKNOWN; 
								break;
							
						}
					}
					
					AddTextInfo(consumableInfo, MPSBilling.Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, modelNumber);
					AddTextInfo(consumableInfo, MPSBilling.Printers.Common.ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, strSupplyLevel);
					
					// Added only after both text elements are set, so a query that throws never
					// leaves a half-filled record in the pile.
					ConsumablesPile.addElement(consumableInfo);
				}
				
				catch (DeviceQueryUnsupportedOidException unsupportedOidException)
				{
					// Each catch logs the OID and message, then the loop moves on to the next
					// index; no failure from the queries or parsing leaves this method.
					DeviceTemplate.Log.Log("Developer kit not found. OID=" + SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + item + "  " + unsupportedOidException.Message);
				}
				
				catch (DeviceQueryException deviceException)
				{
					DeviceTemplate.Log.Log("Developer kit not found. OID=" + SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + item + "  " + deviceException.Message);
				}
				
				catch (Exception e)
				{
					DeviceTemplate.Log.Log("Developer kit not found. OID=" + SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + item + "  " + e.Message);
				}
			}
		}

		//-----
		private void GetDrumConsumables()
		{
			// Same flow as GetDeveloperConsumables, using drum indices 6 to 9 in black, cyan,
			// yellow, magenta order. DoConsumableQueries calls this first, so drum records precede
			// developer records in the pile.
			System.String[] drums = new System.String[]{kOidSharpBlackDrum, kOidSharpCyanDrum, kOidSharpYellowDrum, kOidSharpMagentaDrum};
			foreach (System.String item in drums)
			{
				try
				{
					System.String kitType = "";
					if (item != null)
					{
						if (item.Equals(kOidSharpBlackDrum))
						{
							kitType = MPSBilling.Printers.Common.ApplianceDefs.kATTR_BLACK_DRUM;
						}
						else if (item.Equals(kOidSharpCyanDrum))
						{
							kitType = MPSBilling.Printers.Common.ApplianceDefs.kATTR_CYAN_DRUM;
						}
						else if (item.Equals(kOidSharpMagentaDrum))
						{
							kitType = MPSBilling.Printers.Common.ApplianceDefs.kATTR_MAGENTA_DRUM;
						}
						else if (item.Equals(kOidSharpYellowDrum))
						{
							kitType = MPSBilling.Printers.Common.ApplianceDefs.kATTR_YELLOW_DRUM;
						}
					}
					
					TrackedInfo consumableInfo = CreateConsumable(kitType);
					
					// Description and level OIDs share the drum's index; for the cyan drum, "6" is
					// appended to both bases.
					var modelNumber = QueryAsciiStringObject(SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + item, SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + item);
					
					int itemRemaining = Int32.Parse(QueryIntegerObject(SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + item, SharpTemplate.KOidSharpPrtMarkerSuppliesLevel + item), CultureInfo.InvariantCulture);
                    
					String strSupplyLevel;
					if (itemRemaining >= 0)
					{
						strSupplyLevel = itemRemaining.ToString(CultureInfo.InvariantCulture);
					}
					else
					{
						// Uses the same mapping as for developers: -3 becomes the low alert, -1
						// the failure alert, and any other negative value the unknown alert, in
						// place of a number.
						switch (itemRemaining)
						{
							
							case -3: 
								strSupplyLevel = SnmpDefs.kALERT_LOW; 
								break;
							
							case -1: 
								strSupplyLevel = SnmpDefs.kALERT_FAILURE; 
								break;
							
							default: 
								strSupplyLevel = SnmpDefs.kALERT_UNKNOWN; 
								break;
							
						}
					}
					
					AddTextInfo(consumableInfo, MPSBilling.Printers.Common.ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, modelNumber);
					AddTextInfo(consumableInfo, MPSBilling.Printers.Common.ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, strSupplyLevel);
					
					ConsumablesPile.addElement(consumableInfo);
				}
				
				catch (DeviceQueryUnsupportedOidException unsupportedOidException)
				{
					DeviceTemplate.Log.Log("Drum kit not found. OID=" + SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + item + "  " + unsupportedOidException.Message);
				}
				
				catch (DeviceQueryException deviceException)
				{
					DeviceTemplate.Log.Log("Drum kit not found. OID=" + SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + item + "  " + deviceException.Message);
				}
				
				catch (System.Exception e)
				{
					DeviceTemplate.Log.Log("Drum kit not found. OID=" + SharpTemplate.KOidSharpPrtMarkerSuppliesDescrip + item + "  " + e.Message);
				}
			}
		}
	}
	//-------------------------------------------------------------------------
}
