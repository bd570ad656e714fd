/*
 * Collects page counts, four-colour toner data, drum consumable data and EIO info for a device
 * through HpTemplate helpers. Each Do*Queries method runs only while its Queried flag is false,
 * builds a new Pile and then sets the flag, so results are kept from the first call. Toner levels
 * and model numbers are read per colour in separate try blocks, then a second pass reads binary
 * cartridge state for all four colours and may add a control-panel alert element. A toner reaches
 * the pile if its level was read or it gained that alert element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MPSBilling
{
	using EapNetworkLib;
	using log4net;
	using MPSBilling.Printers.Common;
	using MPSBilling.Protocols;
	
	public class DeviceBucket_47 : HpTemplate
	{
		//additional buckets to query
		static string[] bucketLevelOidsToQuery = {
			SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
			SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
			SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
			SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
			SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
			SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
			SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5"
		};

		public DeviceBucket_47(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress) { }

		/// <summary>
		/// do all the page count queries for this bucket
		/// </summary>
		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();

				TrackedInfo onePageCountGroup = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				// Engine, colour and mono totals each get their own print group; the scanner,
				// copier, copy-scan, fax and folder-scan helpers after this take the pile itself
				// and add their own groups.
				QueryEnginePageCount(onePageCountGroup);
				PageCountsPile.addElement(onePageCountGroup);

				onePageCountGroup = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
				queryColorPageCount(onePageCountGroup);
				PageCountsPile.addElement(onePageCountGroup);

				onePageCountGroup = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
				queryMonoPageCount(onePageCountGroup);
				PageCountsPile.addElement(onePageCountGroup);

				queryScannerCounts(PageCountsPile);

				queryAllCopierCount(PageCountsPile);

				queryCopyScanCounts(PageCountsPile);

				queryInFaxCounts(PageCountsPile);

				queryOutFaxCounts(PageCountsPile);

				queryToFolderScanCounts(PageCountsPile);

				// No exception is caught in this method, so a throwing helper leaves the flag
				// false and the pile partly filled.
				PageCountsQueried = true;
			}
		}

		/// <summary>
		/// do all the toner info queries for this bucket
		/// </summary>
		protected internal override void DoTonerInfoQueries()
		{
			if (!TonerInfosQueried)
			{
				TonerInfoPile = new Pile();

				TrackedInfo black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				TrackedInfo cyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
				TrackedInfo magenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
				TrackedInfo yellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

				// As in the other colours, the flag is set only after the level query succeeds, so
				// a missing model number still leaves the toner counted as found.
				bool foundBlack = false;
				try
				{
					queryToner_Ink_Levels(black, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					foundBlack = true;

					QueryConsumableModelNumber(black, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
						"kOID_PRTMARKERSUPPLIESDESCRIP1");
				}
				catch (NoDataAddedException) { }

				bool foundCyan = false;
				try
				{
					queryToner_Ink_Levels(cyan, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
					foundCyan = true;

					QueryConsumableModelNumber(cyan, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
						"kOID_PRTMARKERSUPPLIESDESCRIP2");
				}
				catch (NoDataAddedException) { }

				bool foundMagenta = false;
				try
				{
					queryToner_Ink_Levels(magenta, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
					foundMagenta = true;

					QueryConsumableModelNumber(magenta, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
						"kOID_PRTMARKERSUPPLIESDESCRIP3");
				}
				catch (NoDataAddedException) { }

				bool foundYellow = false;
				try
				{
					queryToner_Ink_Levels(yellow, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
					foundYellow = true;

					QueryConsumableModelNumber(yellow, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
						"kOID_PRTMARKERSUPPLIESDESCRIP4");
				}
				catch (NoDataAddedException) { }

				// All four binary state values are fetched before any is decoded, so a failure on
				// any one of them skips decoding for every colour.
				try
				{
					//cartridge (error/alert info)
					sbyte[] blackSnmpBytes = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
						"kOID_CONSUMABLE_CURRENT_STATE1.0");
					sbyte[] cyanSnmpBytes = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
						"kOID_CONSUMABLE_CURRENT_STATE2.0");
					sbyte[] magentaSnmpBytes = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
						"kOID_CONSUMABLE_CURRENT_STATE3.0");
					sbyte[] yellowSnmpBytes = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
						"kOID_CONSUMABLE_CURRENT_STATE4.0");

					// Rows pair by index with byteNewInfo: a match on row 0 adds the control-panel
					// state with the low alert, a match on row 1 adds it with the out alert.
					sbyte[][] byteMatchArray =
					{
						new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK },
						new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }
					};

					string[][] byteNewInfo =
					{
						new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
						new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }
					};

					// The bytes are decoded only when authenticateCartridge accepts them with the
					// given offsets and valid-status mask; otherwise that colour gets no alert
					// element.
					if (authenticateCartridge(black, blackSnmpBytes, blackSnmpBytes.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
						SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(black, blackSnmpBytes, byteMatchArray, byteNewInfo);
					}

					if (authenticateCartridge(cyan, cyanSnmpBytes, cyanSnmpBytes.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
						SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(cyan, cyanSnmpBytes, byteMatchArray, byteNewInfo);
					}

					if (authenticateCartridge(magenta, magentaSnmpBytes, magentaSnmpBytes.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
						SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(magenta, magentaSnmpBytes, byteMatchArray, byteNewInfo);
					}

					if (authenticateCartridge(yellow, yellowSnmpBytes, yellowSnmpBytes.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
						SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(yellow, yellowSnmpBytes, byteMatchArray, byteNewInfo);
					}
				}
				catch (Exception) { }

				// With neither a level nor an alert element, a colour is left out of the pile;
				// each colour is checked on its own.
				if (foundBlack)
				{
					TonerInfoPile.addElement(black);
				}
				else if (black.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(black);
				}

				if (foundCyan)
				{
					TonerInfoPile.addElement(cyan);
				}
				else if (cyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(cyan);
				}

				if (foundMagenta)
				{
					TonerInfoPile.addElement(magenta);
				}
				else if (magenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(magenta);
				}

				if (foundYellow)
				{
					TonerInfoPile.addElement(yellow);
				}
				else if (yellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(yellow);
				}

				TonerInfosQueried = true;
			}
		}

		/// <summary>
		/// do all the consumable queries for this bucket
		/// </summary>
		protected internal override void DoConsumableQueries()
		{
			if (!ConsumablesQueried)
			{
				ConsumablesPile = new Pile();

				// The drum is read from supply index 5 and added only if both its model number and
				// level queries return without NoDataAddedException.
				TrackedInfo consumablesTracked = CreateConsumable(ApplianceDefs.kATTR_DRUM);
				try
				{
					QueryConsumableModelNumber(consumablesTracked, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
						ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");

					queryMaintenanceKitsCheckForNeg2(consumablesTracked, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
						SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5",
						"kOID_PRTMARKERSUPPLIESMAXCAPACITY5");

					ConsumablesPile.addElement(consumablesTracked);
				}
				catch (NoDataAddedException) { }

				ConsumablesQueried = true;
			}
		}

		/// <summary>
		/// do all the EIO info queries for this bucket
		/// </summary>
		protected internal override void DoEioInfoQueries()
		{
			if (!EioInfoQueried)
			{
				EioInfoPile = new Pile();

				// The EIO helper fills the pile itself; nothing is caught here, so a throw leaves
				// EioInfoQueried false.
				queryEioInfo(EioInfoPile);

				EioInfoQueried = true;
			}
		}

		/// <summary>
		/// Wraps each level OID as a Get operation, then appends the OID lists for every page count
		/// helper and the EIO query called above.
		/// </summary>
		private void PopulateListWithSnmpGetOids()
		{
				OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));
				OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
				OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
				OidsListToQuery.AddRange(RetrieveOids.QueryMonoPageCountOids);
				OidsListToQuery.AddRange(RetrieveOids.QueryScannerCountsOids);
				OidsListToQuery.AddRange(RetrieveOids.QueryAllCopierCountOids);
				OidsListToQuery.AddRange(RetrieveOids.QueryCopyScanCountsOids);
				OidsListToQuery.AddRange(RetrieveOids.QueryInFaxCountsOids);
				OidsListToQuery.AddRange(RetrieveOids.QueryOutFaxCountsOids);
				OidsListToQuery.AddRange(RetrieveOids.QueryToFolderScanCountsOids);
				OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
		}

	}
}
