/*
 * Reads meter counts, supply states and EIO details from one family of networked printers over
 * SNMP and stores each result set in a Pile held by the base class. Each Do...Queries method runs
 * at most once per object, guarded by a Queried flag that is set only after its pile has been
 * filled. The constructor builds five per-mode paper-size tables, which DoPageCountQueries then
 * walks. DoTonerInfoQueries also probes supply slots 6 and 7 and records whether they hold a pen
 * wipe or a collection unit. DoConsumableQueries reads those fields, so it does nothing unless the
 * toner queries have already run and found one of them.
 */
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using System;

namespace MPSBilling
{

	/// <summary>
	/// Overrides the page-count, toner, consumable and EIO query steps of HpTemplate, reusing its
	/// SNMP helpers and TrackedInfo builders.
	/// </summary>
	public class DeviceBucket_66 : HpTemplate
	{
		/// <summary>
		/// Paper-size table for the professional color mode, built once in the constructor from
		/// supportedPaperSizes and passed to queryAllPaperSizePageCounts.
		/// </summary>
		private readonly string[][] colorProfPaperSizes;
		private readonly string[][] colorProfAccentPaperSizes;
		private readonly string[][] colorGenPaperSizes;
		private readonly string[][] colorGenAccentPaperSizes;
		private readonly string[][] monoPaperSizes;
		/// <summary>
		/// Set only by DoTonerInfoQueries when slot 6 or 7 names a wipe, spittoon or collector;
		/// while it stays false, DoConsumableQueries skips its work entirely.
		/// </summary>
		private bool hasConsumables = false;
		/// <summary>
		/// True when the slot 6 description contains "WIPE", ignoring case; DoConsumableQueries
		/// uses it to decide whether the slot 6 level read counts.
		/// </summary>
		private bool hasPenWipe = false;
		/// <summary>
		/// True when the slot 7 description contains "SPITTOON" or "COLLECTOR"; this is the slot 7
		/// counterpart of hasPenWipe.
		/// </summary>
		private bool hasCollectionUnit = false;
		/// <summary>
		/// Raw slot 6 state bytes kept for DoConsumableQueries; stays null when the slot is not a
		/// wipe or its state read failed.
		/// </summary>
		private sbyte[] penWipeConsumableCurrentState = null;
		/// <summary>
		/// Raw slot 7 state bytes kept for DoConsumableQueries; stays null when the slot is not a
		/// spittoon or collector or its state read failed.
		/// </summary>
		private sbyte[] spittoonConsumableCurrentState = null;

		/// <summary>
		/// Master list of paper sizes. It feeds every table built in the constructor and is passed
		/// again to SumIndividualPaperSizeCounts. Field initializers run before the constructor
		/// body, so the list is already filled when the constructor reads it.
		/// </summary>
		private readonly string[] supportedPaperSizes =
		{
			ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3,
			ApplianceDefs.kATTR_85X13_10, ApplianceDefs.kATTR_11X17_11, ApplianceDefs.kATTR_55X85_15,
			ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_8K_19, ApplianceDefs.kATTR_A5_25,
			ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_A3_27, ApplianceDefs.kATTR_8K_270X390_33,
			ApplianceDefs.kATTR_16K_195X270_34, ApplianceDefs.kATTR_8K_260X368_35, ApplianceDefs.kATTR_RA4_36,
			ApplianceDefs.kATTR_SRA4_37, ApplianceDefs.kATTR_ISORA3_39, ApplianceDefs.kATTR_JISB6_44,
			ApplianceDefs.kATTR_JISB5_45, ApplianceDefs.kATTR_JISB4_46, ApplianceDefs.kATTR_4X6_74,
			ApplianceDefs.kATTR_5X8_75, ApplianceDefs.kATTR_16K_184X260_89, ApplianceDefs.kATTR_CUSTOM_101,
			ApplianceDefs.kATTR_TABLOID_EXTRA_120, ApplianceDefs.kATTR_5X7_122, ApplianceDefs.kATTR_UNKNOWN_32767
		};

		/// <summary>
		/// Passes the credentials and address to the base class, then derives the five per-mode
		/// paper-size tables from the same supportedPaperSizes list, each paired with its own OID
		/// set.
		/// </summary>
		public DeviceBucket_66(
			EapNetworkLib.NetLibDeviceCredentials credentials,
			EapNetworkLib.DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
			this.colorProfPaperSizes
				= BuildPaperSizeArray(this.supportedPaperSizes, ColorProfPaperSizeOids, 6);
			this.colorProfAccentPaperSizes
				= BuildPaperSizeArray(this.supportedPaperSizes, ColorProfAccentPaperSizeOids, 6);
			this.colorGenPaperSizes
				= BuildPaperSizeArray(this.supportedPaperSizes, ColorGenPaperSizeOids, 6);
			this.colorGenAccentPaperSizes
				= BuildPaperSizeArray(this.supportedPaperSizes, ColorGenAccentPaperSizeOids, 6);
			this.monoPaperSizes
				= BuildPaperSizeArray(this.supportedPaperSizes, MonoPaperSizeOids, 6);
		}

		/// <summary>
		/// Builds a fresh PageCountsPile on the first call only. The flag is set at the very end,
		/// so if a query throws partway through, the flag stays false and the next call starts
		/// again with a new pile instead of adding to a partial one.
		/// </summary>
		protected internal override void DoPageCountQueries()
		{
			if (false == this.PageCountsQueried)
			{
				this.PageCountsPile = new Pile();
				// The overall total takes no explicit OID and uses the base class's default
				// disk-total query.
				TrackedInfo pcTotal = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				queryDiskTotalPageCount(pcTotal);
				this.PageCountsPile.addElement(pcTotal);
				// Each of the four color categories follows the same pattern: a category total,
				// then duplex, simplex and dimplex totals and a threshold value, all added to one
				// TrackedInfo before it goes on the pile.
				TrackedInfo pcColor = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR_PROF, ApplianceDefs.kATTR_TOTAL);
				queryDiskTotalPageCount(pcColor, SnmpDefs.kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_PROF, "kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_PROF");
				queryIntegerObjectAndAddToTrackedInfo(pcColor, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_DUPLEX_COLOR_PROF_TOTAL, "kOID_PRINT_METER_DUPLEX_COLOR_PROF_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColor, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_SIMPLEX_COLOR_PROF_TOTAL, "kOID_PRINT_METER_SIMPLEX_COLOR_PROF_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColor, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_DIMPLEX_COLOR_PROF_TOTAL, "kOID_PRINT_METER_DIMPLEX_COLOR_PROF_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColor, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT, SnmpDefs.kOID_PRINT_METER_THRESHOLD_1, "kOID_PRINT_METER_THRESHOLD_1");
				this.PageCountsPile.addElement(pcColor);
				// The professional accent category, paired with THRESHOLD_2; the four categories
				// use THRESHOLD_1 through THRESHOLD_4 in turn.
				TrackedInfo pcColorAccent = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR_PROF_ACCENT, ApplianceDefs.kATTR_TOTAL);
				queryDiskTotalPageCount(pcColorAccent, SnmpDefs.kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_PROF_ACCENT, "kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_PROF_ACCENT");
				queryIntegerObjectAndAddToTrackedInfo(pcColorAccent, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_DUPLEX_COLOR_PROF_ACCENT_TOTAL, "kOID_PRINT_METER_DUPLEX_COLOR_PROF_ACCENT_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColorAccent, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_SIMPLEX_COLOR_PROF_ACCENT_TOTAL, "kOID_PRINT_METER_SIMPLEX_COLOR_PROF_ACCENT_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColorAccent, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_DIMPLEX_COLOR_PROF_ACCENT_TOTAL, "kOID_PRINT_METER_DIMPLEX_COLOR_PROF_ACCENT_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColorAccent, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT, SnmpDefs.kOID_PRINT_METER_THRESHOLD_2, "kOID_PRINT_METER_THRESHOLD_2");
				this.PageCountsPile.addElement(pcColorAccent);
				TrackedInfo pcColorGeneral = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
				queryDiskTotalPageCount(pcColorGeneral, SnmpDefs.kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_GENERAL, "kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_GENERAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColorGeneral, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_DUPLEX_COLOR_GEN_TOTAL, "kOID_PRINT_METER_DUPLEX_COLOR_GEN_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColorGeneral, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_SIMPLEX_COLOR_GEN_TOTAL, "kOID_PRINT_METER_SIMPLEX_COLOR_GEN_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColorGeneral, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_DIMPLEX_COLOR_GEN_TOTAL, "kOID_PRINT_METER_DIMPLEX_COLOR_GEN_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColorGeneral, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT, SnmpDefs.kOID_PRINT_METER_THRESHOLD_3, "kOID_PRINT_METER_THRESHOLD_3");
				this.PageCountsPile.addElement(pcColorGeneral);
				TrackedInfo pcColorGeneralAccent = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR_ACCENT, ApplianceDefs.kATTR_TOTAL);
				queryDiskTotalPageCount(pcColorGeneralAccent, SnmpDefs.kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_GEN_ACCENT, "kOID_PRINT_METER_CATEGORY_TOTAL_COLOR_GEN_ACCENT");
				queryIntegerObjectAndAddToTrackedInfo(pcColorGeneralAccent, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_DUPLEX_COLOR_GEN_ACCENT_TOTAL, "kOID_PRINT_METER_DUPLEX_COLOR_GEN_ACCENT_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColorGeneralAccent, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_SIMPLEX_COLOR_GEN_ACCENT_TOTAL, "kOID_PRINT_METER_SIMPLEX_COLOR_GEN_ACCENT_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColorGeneralAccent, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, SnmpDefs.kOID_PRINT_METER_DIMPLEX_COLOR_GEN_ACCENT_TOTAL, "kOID_PRINT_METER_DIMPLEX_COLOR_GEN_ACCENT_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcColorGeneralAccent, ApplianceDefs.kACCENT_THRESHOLD_ELEMENT, SnmpDefs.kOID_PRINT_METER_THRESHOLD_4, "kOID_PRINT_METER_THRESHOLD_4");
				this.PageCountsPile.addElement(pcColorGeneralAccent);
				// Monochrome is read from the usage OIDs rather than the print-meter category OIDs
				// and has no threshold element.
				TrackedInfo pcMono = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
				queryDiskTotalPageCount(pcMono, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
				queryIntegerObjectAndAddToTrackedInfo(pcMono, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, SnmpDefs.kOID_USAGE_PRINTER_MONO_DUPLEX_TOTAL, "kOID_USAGE_PRINTER_MONO_DUPLEX_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcMono, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, SnmpDefs.kOID_USAGE_PRINTER_MONO_SIMPLEX_TOTAL, "kOID_USAGE_PRINTER_MONO_SIMPLEX_TOTAL");
				queryIntegerObjectAndAddToTrackedInfo(pcMono, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, SnmpDefs.kOID_USAGE_PRINTER_MONO_DIMPLEX_TOTAL, "kOID_USAGE_PRINTER_MONO_DIMPLEX_TOTAL");
				this.PageCountsPile.addElement(pcMono);

				// Adds per-paper-size counts for each mode using the tables built in the
				// constructor; the mode attribute and table must stay paired, or counts would be
				// filed under the wrong mode.
				this.queryAllPaperSizePageCounts(this.PageCountsPile, ApplianceDefs.kATTR_COLOR_PROF, this.colorProfPaperSizes, memberDataForCounting: true);
				this.queryAllPaperSizePageCounts(this.PageCountsPile, ApplianceDefs.kATTR_COLOR_PROF_ACCENT, this.colorProfAccentPaperSizes, memberDataForCounting: true);
				this.queryAllPaperSizePageCounts(this.PageCountsPile, ApplianceDefs.kATTR_COLOR, this.colorGenPaperSizes, memberDataForCounting: true);
				this.queryAllPaperSizePageCounts(this.PageCountsPile, ApplianceDefs.kATTR_COLOR_ACCENT, this.colorGenAccentPaperSizes, memberDataForCounting: true);
				this.queryAllPaperSizePageCounts(this.PageCountsPile, ApplianceDefs.kATTR_MONOCHROME, this.monoPaperSizes, memberDataForCounting: true);
				// Called after all five per-size queries, so the pile already holds their entries;
				// it receives the same master size list the tables were built from.
				SumIndividualPaperSizeCounts(this.PageCountsPile, this.supportedPaperSizes);
				// Scan, copy, digital send and incoming fax counts go onto the same pile as the
				// print meters.
				this.queryMopyScanCounts(this.PageCountsPile);
				this.queryTotalCopyPrintedCount(this.PageCountsPile);
				this.queryCopyJobScanCount(this.PageCountsPile);
				this.queryDigitalSendCount(this.PageCountsPile);
				this.queryInFaxCounts(this.PageCountsPile);
				this.PageCountsQueried = true;
			}
		}
		/// <summary>
		/// Builds the TonerInfoPile once. It queries five supplies in slots 1 through 5, then slots
		/// 6 to 9 for staple, wipe or collection-unit data. A supply is added only if something was
		/// actually read for it.
		/// </summary>
		protected internal override void DoTonerInfoQueries()
		{
			if (false == this.TonerInfosQueried)
			{
				this.TonerInfoPile = new Pile();
				// All six TrackedInfo objects are created up front, but each is added to the pile
				// only after the checks at the end of the method.
				TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				TrackedInfo cyanToner = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
				TrackedInfo magentaToner = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
				TrackedInfo yellowToner = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
				TrackedInfo bondingAgent = CreateTonerInfo(ApplianceDefs.kATTR_BONDING_AGENT);
				TrackedInfo staple = CreateTonerInfo(ApplianceDefs.kATTR_STAPLE);

				// Set right after the level read and before the model-number read, so a toner
				// whose level was read still counts even if its model query then throws. Only
				// NoDataAddedException is absorbed here.
				bool blackSuccess = false;
				try
				{
					queryToner_Ink_Levels(blackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					blackSuccess = true;
					// The description OID suffix 1 matches the black level slot; cyan, magenta,
					// yellow and bonding agent use 2 through 5 in the same way.
					QueryConsumableModelNumber(blackToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
				}
				catch (NoDataAddedException) { }
				bool cyanSuccess = false;
				try
				{
					queryToner_Ink_Levels(cyanToner, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
					cyanSuccess = true;
					QueryConsumableModelNumber(cyanToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
				}
				catch (NoDataAddedException) { }
				bool magentaSuccess = false;
				try
				{
					queryToner_Ink_Levels(magentaToner, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
					magentaSuccess = true;
					QueryConsumableModelNumber(magentaToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
				}
				catch (NoDataAddedException) { }
				bool yellowSuccess = false;
				try
				{
					queryToner_Ink_Levels(yellowToner, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
					yellowSuccess = true;
					QueryConsumableModelNumber(yellowToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
				}
				catch (NoDataAddedException) { }
				bool bondingAgentSuccess = false;
				try
				{
					queryToner_Ink_Levels(bondingAgent, SnmpDefs.kOID_BONDING_AGENT_TONER_LEVEL, SnmpDefs.kOID_BONDING_AGENT_MAX_TONER_LEVEL);
					bondingAgentSuccess = true;
					QueryConsumableModelNumber(bondingAgent, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
				}
				catch (NoDataAddedException) { }
				// Staple data may come from slots 6 and 7 or from slots 8 and 9; these four locals
				// carry whatever was found into the decoding step after the try blocks.
				bool stapleSuccessLevel = false;
				bool stapleSuccessState = false;
				int stapleStateValue = 0;
				int stapleLevelValue = 0;
				try
				{
					// All five state reads happen before any decoding, so one failing read, or a
					// null result whose Length is then taken, jumps to the catch and skips the
					// state decoding for all five supplies.
					sbyte[] blackCartridgeInfoStatus = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
					sbyte[] cyanCartridgeInfoStatus = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
					sbyte[] magentaCartridgeInfoStatus = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
					sbyte[] yellowCartridgeInfoStatus = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");
					sbyte[] bondingagentCartridgeInfoStatus = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0", "kOID_CONSUMABLE_CURRENT_STATE5.0");
					// Each row here lines up by position with the textMessages row at the same
					// index, so when a mask matches, the message in that row is added. Reordering
					// or adding a row in one array requires the same change in the other.
					sbyte[][] masksInBytes = new sbyte[][]{
											new sbyte[]{(sbyte)SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK},
											new sbyte[]{(sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK},
											new sbyte[]{(sbyte)SnmpDefs.kONE, SnmpDefs.kEXPIRED_MASK},
											new sbyte[]{(sbyte)SnmpDefs.kONE, SnmpDefs.kFAILURE_MASK},
											new sbyte[]{(sbyte)SnmpDefs.kONE, SnmpDefs.kLEAK_MASK}};
					string[][] textMessages = new string[][]{
											new string[]{ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
											new string[]{ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT},
											new string[]{ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_EXPIRED},
											new string[]{ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_FAILURE},
											new string[]{ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LEAK}};
					// The state bytes are decoded into control panel messages only when
					// authenticateCartridge returns true for the same supply.
					if (authenticateCartridge(blackToner, blackCartridgeInfoStatus, blackCartridgeInfoStatus.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(blackToner, blackCartridgeInfoStatus, masksInBytes, textMessages);
					}
					if (authenticateCartridge(cyanToner, cyanCartridgeInfoStatus, cyanCartridgeInfoStatus.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(cyanToner, cyanCartridgeInfoStatus, masksInBytes, textMessages);
					}
					if (authenticateCartridge(magentaToner, magentaCartridgeInfoStatus, magentaCartridgeInfoStatus.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(magentaToner, magentaCartridgeInfoStatus, masksInBytes, textMessages);
					}
					if (authenticateCartridge(yellowToner, yellowCartridgeInfoStatus, yellowCartridgeInfoStatus.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(yellowToner, yellowCartridgeInfoStatus, masksInBytes, textMessages);
					}
					if (authenticateCartridge(bondingAgent, bondingagentCartridgeInfoStatus, bondingagentCartridgeInfoStatus.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(bondingAgent, bondingagentCartridgeInfoStatus, masksInBytes, textMessages);
					}
				}
				catch (Exception)
				{
				}
				try
				{
					//New staple HP7602 class is maintenence kits after the four colors +2 for a total index of 6
					sbyte[] stapleCartridgeInfoStatus = null;
					// A failed slot 6 state read leaves the bytes null; the description read below
					// still runs.
					try
					{
						stapleCartridgeInfoStatus = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0", "kOID_CONSUMABLE_CURRENT_STATE6.0");
					}
					catch (Exception)
					{
					}
					// If this read throws, control passes to the outer catch and slots 7, 8 and 9
					// are never queried. IndexOf returns -1 when the word is absent, and the
					// comparison ignores case.
					string consumableName = this.QueryAsciiStringObject(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", "kOID_PRTMARKERSUPPLIESDESCRIP6");
					if (-1 != consumableName.IndexOf("STAPLER", StringComparison.InvariantCultureIgnoreCase))
					{
						try
						{
							if (stapleCartridgeInfoStatus != null)
							{
								// Slot 6 state bytes become the staple state word, which the check
								// after the try blocks decodes into a primary level.
								stapleStateValue = convertBytesToInt(stapleCartridgeInfoStatus);
								stapleSuccessState = true;
							}
						}
						catch (Exception)
						{
						}
					}
					else if (-1 != consumableName.IndexOf("WIPE", StringComparison.InvariantCultureIgnoreCase))
					{
						hasConsumables = true;
						hasPenWipe = true;
						try
						{
							// The raw bytes are kept, possibly null, so that DoConsumableQueries
							// can decode them later.
							penWipeConsumableCurrentState = stapleCartridgeInfoStatus;
						}
						catch (Exception)
						{
						}
					}
					//New staple HP7602 class is maintenence kits after the four colors +3 for a total index of 7
					try
					{
						// The same variable is reused for slot 7, cleared first so that a failed read
						// leaves it null rather than holding the slot 6 bytes.
						stapleCartridgeInfoStatus = null;
						stapleCartridgeInfoStatus = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0", "kOID_CONSUMABLE_CURRENT_STATE7.0");
					}
					catch (Exception)
					{
					}
					// The description is read again for slot 7 and tested for the staple, spittoon
					// or collector names.
					consumableName = this.QueryAsciiStringObject(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7", "kOID_PRTMARKERSUPPLIESDESCRIP7");
					if (-1 != consumableName.IndexOf("STAPLER", StringComparison.InvariantCultureIgnoreCase))
					{
						try
						{
							if(stapleCartridgeInfoStatus != null)
							{
								// Slot 7 bytes become the staple level word, which feeds the
								// secondary staple elements.
								stapleLevelValue = convertBytesToInt(stapleCartridgeInfoStatus);
								stapleSuccessLevel = true;
							}
						}
						catch (Exception)
						{
						}
					}
					else if ((-1 != consumableName.IndexOf("SPITTOON", StringComparison.InvariantCultureIgnoreCase))
						|| (-1 != consumableName.IndexOf("COLLECTOR", StringComparison.InvariantCultureIgnoreCase)))
					{
						hasConsumables = true;
						hasCollectionUnit = true;
						try
						{
							// Kept for DoConsumableQueries, like the slot 6 wipe bytes.
							spittoonConsumableCurrentState = stapleCartridgeInfoStatus;
						}
						catch (Exception)
						{
						}
					}
					//New staple HP7602 class is maintenence kits after the four colors +4 for a total index of 8
					try
					{
						// Slots 8 and 9 are read without any name check. When these reads succeed,
						// they replace any state or level value taken from slots 6 and 7.
						sbyte[] stapleCartridgeInfoStatusState = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "8.0", "kOID_CONSUMABLE_CURRENT_STATE8.0");
						stapleStateValue = convertBytesToInt(stapleCartridgeInfoStatusState);
						stapleSuccessState = true;
					}
					catch (Exception)
					{
					}
					try
					{
						sbyte[] stapleCartridgeInfoStatusLevel = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "9.0", "kOID_CONSUMABLE_CURRENT_STATE9.0");
						stapleLevelValue = convertBytesToInt(stapleCartridgeInfoStatusLevel);
						stapleSuccessLevel = true;
					}
					catch (Exception)
					{
					}
				}
				catch (Exception)
				{
				}
				// A supply goes on the pile if its level was read or if decoding added a control
				// panel state, so a supply with only a state alert is still reported.
				if (blackSuccess || null != blackToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
				{
					this.TonerInfoPile.addElement(blackToner);
				}
				if (cyanSuccess || null != cyanToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
				{
					this.TonerInfoPile.addElement(cyanToner);
				}
				if (magentaSuccess || null != magentaToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
				{
					this.TonerInfoPile.addElement(magentaToner);
				}
				if (yellowSuccess || null != yellowToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
				{
					this.TonerInfoPile.addElement(yellowToner);
				}
				if (bondingAgentSuccess || null != bondingAgent.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
				{
					this.TonerInfoPile.addElement(bondingAgent);
				}
				// Bits are checked in order. For example, a word with both kINT_BIT_11 and
				// kINT_BIT_12 set reports low, because the first match wins. With neither bit set,
				// the level is OK and no control panel state is added.
				if (stapleSuccessState)
				{
					string stapleLevelResult;
					string stapleControlPanelStateResult;
					if ( (stapleStateValue & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
					{
						stapleLevelResult = SnmpDefs.kALERT_LOW;
						stapleControlPanelStateResult = SnmpDefs.kALERT_LOW;
					}
					else if ( (stapleStateValue & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
					{
						stapleLevelResult = SnmpDefs.kALERT_EMPTY;
						stapleControlPanelStateResult = SnmpDefs.kALERT_EMPTY;
					}
					else
					{
						stapleLevelResult = SnmpDefs.kALERT_OK;
						stapleControlPanelStateResult = null;
					}
					AddTextInfo(staple, ApplianceDefs.kTONERLEVEL_ELEMENT, stapleLevelResult);
					if (stapleControlPanelStateResult != null)
					{
						AddTextInfo(staple, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, stapleControlPanelStateResult);
					}
				}
				// Same decoding as above, but applied to the level word and written to the
				// secondary elements, so both results can sit on one staple entry.
				if (stapleSuccessLevel)
				{
					string stapleLevelResult;
					string stapleControlPanelStateResult;
					if ( (stapleLevelValue & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
					{
						stapleLevelResult = SnmpDefs.kALERT_LOW;
						stapleControlPanelStateResult = SnmpDefs.kALERT_LOW;
					}
					else if ( (stapleLevelValue & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
					{
						stapleLevelResult = SnmpDefs.kALERT_EMPTY;
						stapleControlPanelStateResult = SnmpDefs.kALERT_EMPTY;
					}
					else
					{
						stapleLevelResult = SnmpDefs.kALERT_OK;
						stapleControlPanelStateResult = null;
					}
					AddTextInfo(staple, ApplianceDefs.kTONERLEVELSECONDARY_ELEMENT, stapleLevelResult);
					if (stapleControlPanelStateResult != null)
					{
						AddTextInfo(staple, ApplianceDefs.kTONERCONTROLPANELSTATESECONDARY_ELEMENT, stapleControlPanelStateResult);
					}
				}
				// The staple entry is added if either word was read; both operands are plain
				// bools, so using | instead of || changes nothing.
				if (stapleSuccessLevel | stapleSuccessState)
				{
					this.TonerInfoPile.addElement(staple);
				}
				this.TonerInfosQueried = true;
			}
		}
		/// <summary>
		/// Runs once, and only after DoTonerInfoQueries has found a wipe or collection unit. It
		/// builds up to two consumable entries: the pen wipe from slot 6 and the collection unit
		/// from slot 7.
		/// </summary>
		protected internal override void DoConsumableQueries()
		{
			if (false == this.ConsumablesQueried && hasConsumables)
			{
				bool wipeConsumableSuccess = false;
				this.ConsumablesPile = new Pile();
				TrackedInfo wipe = CreateConsumable(ApplianceDefs.kATTR_PEN_WIPE);

				// Only the low and out rows are used here; as in the toner decoding, each mask row
				// pairs by index with the textMessages row at the same position.
				sbyte[][] masksInBytes = new sbyte[][]{
											new sbyte[]{(sbyte)SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK},
											new sbyte[]{(sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}};
				string[][] textMessages = new string[][]{
											new string[]{ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
											new string[]{ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}};
				try
				{
					// Slot 6 holds the level and capacity for the pen wipe, matching the slot used
					// for its state in DoTonerInfoQueries; the level counts only when slot 6 is the wipe.
					queryMaintenanceKitsCheckForNeg2(wipe, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
							"kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
					wipeConsumableSuccess = hasPenWipe;
				}
				catch (Exception)
				{
				}
				// The stored state is decoded only when kINT_BIT_12 or kINT_BIT_16 is set in its
				// integer value. A decoded state marks the wipe as found even if the level read
				// failed.
				if (this.penWipeConsumableCurrentState != null)
				{
					int byteValue = this.convertBytesToInt(penWipeConsumableCurrentState);
					if ( (byteValue & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12
							|| (byteValue & SnmpDefs.kINT_BIT_16) == SnmpDefs.kINT_BIT_16)
					{
						try
						{
							decodeByteResults_AddTextInfoElement(wipe, penWipeConsumableCurrentState, masksInBytes, textMessages);
							wipeConsumableSuccess = true;
						}
						catch (Exception)
						{
						}
					}
				}
				if (wipeConsumableSuccess)
				{
					// The wipe is added only when its level counted or its state was decoded;
					// otherwise nothing is reported for slot 6.
					this.ConsumablesPile.addElement(wipe);
				}

				// The flag and the wipe variable are reset and reused for the collection unit, so
				// nothing from the pen wipe carries over.
				wipeConsumableSuccess = false;
				wipe = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
				try
				{
					// Slot 7 holds the collection unit, matching the slot where the spittoon or
					// collector state was found; the level counts only when slot 7 is that unit.
					queryMaintenanceKitsCheckForNeg2(wipe, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7",
							"kOID_PRTMARKERSUPPLIESLEVEL7", "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");
					wipeConsumableSuccess = hasCollectionUnit;
				}
				catch (Exception)
				{
				}
				if (this.spittoonConsumableCurrentState != null)
				{
					// The same bit test as for the wipe, applied to the slot 7 state bytes.
					int byteValue = this.convertBytesToInt(spittoonConsumableCurrentState);
					if ((byteValue & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12
						|| (byteValue & SnmpDefs.kINT_BIT_16) == SnmpDefs.kINT_BIT_16)
					{
						try
						{
							decodeByteResults_AddTextInfoElement(wipe, spittoonConsumableCurrentState, masksInBytes, textMessages);
							wipeConsumableSuccess = true;
						}
						catch (Exception)
						{
						}
					}
				}
				if(wipeConsumableSuccess)
				{
					this.ConsumablesPile.addElement(wipe);
				}

				this.ConsumablesQueried = true;
			}
		}
		/// <summary>
		/// Fills EioInfoPile once through the base class's queryEioInfo; later calls return without
		/// querying the device again.
		/// </summary>
		protected internal override void DoEioInfoQueries()
		{
			if (false == this.EioInfoQueried)
			{
				this.EioInfoPile = new Pile();
				this.queryEioInfo(this.EioInfoPile);
				EioInfoQueried = true;
			}
		}
	}

}
