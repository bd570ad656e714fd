/*
 * Gathers, over SNMP, the page counts and the toner details for one HP-based device, and files
 * them as TrackedInfo records in two piles on the HpTemplate base. Each override rebuilds its pile
 * only when its queried flag is false, and sets the flag after its last query returns. Toner data
 * comes in two passes. The first pass reads the level, model and serial number for each of the
 * four colours. The second reads binary state objects and turns them into control-panel alert
 * text. Only a colour that yielded a level or a state is kept.
 */
namespace MPSBilling
{
	using MPSBilling.Printers.Common;
	using Protocols;
	using EapNetworkLib;

	public class DeviceBucket_73 : HpTemplate
	{
		/// <summary>
		/// Passes the credentials and address straight to the base; this subclass adds no state of
		/// its own.
		/// </summary>
		public DeviceBucket_73(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
		{
		}

		protected internal override void DoPageCountQueries()
		{
			// Later calls do nothing. An exception thrown part way leaves the flag false, so the
			// next call starts again with a new pile.
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();
				// These two records are built and queried here, then added. The
				// queryIntegerObjectAndAddToPile calls below create and add their records
				// themselves.
				TrackedInfo ti = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				QueryEnginePageCount(ti);
				PageCountsPile.addElement(ti);
				ti = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
				queryColorPageCount(ti);
				PageCountsPile.addElement(ti);
				// The string argument repeats the constant's name next to the OID it describes.
				queryIntegerObjectAndAddToPile(PageCountsPile, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_SCANNER_FLATBED_PAGE_COUNT, "kOID_SCANNER_FLATBED_PAGE_COUNT");
				queryAllCopierCount(PageCountsPile);
				queryIntegerObjectAndAddToPile(PageCountsPile, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOCOPY, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_COPIER_FLATBED_PAGE_COUNT, "kOID_COPIER_FLATBED_PAGE_COUNT");
				queryIntegerObjectAndAddToPile(PageCountsPile, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOFOLDER, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_SCAN_FLATBED_PAGE_COUNT, "kOID_SCAN_FLATBED_PAGE_COUNT");
				queryInFaxCounts(PageCountsPile);
				queryOutFaxCounts(PageCountsPile);
				PageCountsQueried = true;
			}
		}

		protected internal override void DoTonerInfoQueries()
		{
			// Same once-only guard as the page counts; the flag is set only at the end of the
			// block.
			if (!TonerInfosQueried)
			{
				TonerInfoPile = new Pile();
				TrackedInfo black_tonerTI = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				TrackedInfo cyan_tonerTI = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
				TrackedInfo magenta_tonerTI = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
				TrackedInfo yellow_tonerTI = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
				// The flag turns true only when queryToner_Ink_Levels returns without throwing
				// NoDataAddedException. If the model or serial query throws after that, the flag
				// stays true and only the remaining steps for that colour are skipped.
				bool black_toner_level_found = false;
				try
				{
					queryToner_Ink_Levels(black_tonerTI, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					black_toner_level_found = true;
					// The suffixes 1 to 4 follow black, cyan, magenta, yellow, the same order as
					// the state OIDs below.
					QueryConsumableModelNumber(black_tonerTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
					queryConsumStatCartSerialNum(black_tonerTI, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
				}
				catch (NoDataAddedException)
				{
				}
				bool cyan_toner_level_found = false;
				try
				{
					queryToner_Ink_Levels(cyan_tonerTI, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
					cyan_toner_level_found = true;
					QueryConsumableModelNumber(cyan_tonerTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
					queryConsumStatCartSerialNum(cyan_tonerTI, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
				}
				catch (NoDataAddedException)
				{
				}
				bool magenta_toner_level_found = false;
				try
				{
					queryToner_Ink_Levels(magenta_tonerTI, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
					magenta_toner_level_found = true;
					QueryConsumableModelNumber(magenta_tonerTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
					queryConsumStatCartSerialNum(magenta_tonerTI, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
				}
				catch (NoDataAddedException)
				{
				}
				bool yellow_toner_level_found = false;
				try
				{
					queryToner_Ink_Levels(yellow_tonerTI, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
					yellow_toner_level_found = true;
					QueryConsumableModelNumber(yellow_tonerTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
					queryConsumStatCartSerialNum(yellow_tonerTI, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
				}
				catch (NoDataAddedException)
				{
				}
				// A single catch covers all four colours. If any binary query or decode throws,
				// every later colour loses its state, while states already added remain.
				try
				{
					// All four objects are fetched before any is checked, so a failure on any
					// fetch skips all four decodes.
					sbyte[] black_ink_data = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
					sbyte[] cyan_ink_data = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
					sbyte[] magenta_ink_data = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
					sbyte[] yellow_ink_data = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");
					// Rows of stateMasks pair with rows of stateTexts by index: low maps to the
					// low alert, while both out and past out map to the out alert.
					sbyte[][] stateMasks = new sbyte[][]{new sbyte[]{(sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK}, new sbyte[]{(sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}, new sbyte[]{(sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK}};
					string[][] stateTexts = new string[][]{new string[]{ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW}, new string[]{ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}, new string[]{ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}};
					// The state is decoded only when authenticateCartridge returns true for this
					// data, its length, kZERO, kTHREE and kVALID_STATUS_MASK.
					if (authenticateCartridge(black_tonerTI, black_ink_data, black_ink_data.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						// All four colours share the same mask and text tables, so each colour is
						// decoded against the same three rows.
						decodeByteResults_AddTextInfoElement(black_tonerTI, black_ink_data, stateMasks, stateTexts);
					}
					if (authenticateCartridge(cyan_tonerTI, cyan_ink_data, cyan_ink_data.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(cyan_tonerTI, cyan_ink_data, stateMasks, stateTexts);
					}
					if (authenticateCartridge(magenta_tonerTI, magenta_ink_data, magenta_ink_data.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(magenta_tonerTI, magenta_ink_data, stateMasks, stateTexts);
					}
					if (authenticateCartridge(yellow_tonerTI, yellow_ink_data, yellow_ink_data.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(yellow_tonerTI, yellow_ink_data, stateMasks, stateTexts);
					}
				}
				catch (System.Exception)
				{
				}
				// A colour is kept if its level was read, or else if decoding gave it a
				// control-panel state element. A colour with neither is dropped, so the pile holds
				// zero to four records in black, cyan, magenta, yellow order.
				if (black_toner_level_found)
				{
					TonerInfoPile.addElement(black_tonerTI);
				}
				else if (black_tonerTI.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(black_tonerTI);
				}
				if (cyan_toner_level_found)
				{
					TonerInfoPile.addElement(cyan_tonerTI);
				}
				else if (cyan_tonerTI.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(cyan_tonerTI);
				}
				if (magenta_toner_level_found)
				{
					TonerInfoPile.addElement(magenta_tonerTI);
				}
				else if (magenta_tonerTI.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(magenta_tonerTI);
				}
				if (yellow_toner_level_found)
				{
					TonerInfoPile.addElement(yellow_tonerTI);
				}
				else if (yellow_tonerTI.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(yellow_tonerTI);
				}
				// Set even when every colour was dropped, so an empty pile is not queried again.
				TonerInfosQueried = true;
			}
		}
	}
}
