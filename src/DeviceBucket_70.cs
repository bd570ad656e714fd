/*
 * Reads page counts, one black toner record and one maintenance-kit consumable record from the
 * device by OID, each kept in its own Pile. Each Do method runs once per instance. It checks its
 * Queried flag, builds a fresh Pile, fills it and sets the flag last. The constructor prepares the
 * paper-size table that the page-count query walks. Toner and consumable failures that the code
 * catches leave a record out instead of ending the query.
 */
using System;
using MPSBilling.Printers;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using EapNetworkLib;

namespace MPSBilling
{
	public class DeviceBucket_70 : HpTemplate
	{
		/// <summary>
		/// This is built once in the constructor from the attribute list and MonoPaperSizeOids,
		/// then reused by every page-count query.
		/// </summary>
		private readonly string[][] paperSizes;

		public DeviceBucket_70(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
			string[] monoPaperSizes = new string[]
				{
					ApplianceDefs.kATTR_EXEC_1,
					ApplianceDefs.kATTR_LETTER_2,
					ApplianceDefs.kATTR_LEGAL_3,
					ApplianceDefs.kATTR_85X13_10,
					ApplianceDefs.kATTR_11X17_11,
					ApplianceDefs.kATTR_55X85_15,
					ApplianceDefs.kATTR_16K_17,
					ApplianceDefs.kATTR_8K_19,
					ApplianceDefs.kATTR_A5_25,
					ApplianceDefs.kATTR_A4_26,
					ApplianceDefs.kATTR_A3_27,
					ApplianceDefs.kATTR_ISORA3_39,
					ApplianceDefs.kATTR_JISB5_45,
					ApplianceDefs.kATTR_JISB4_46,
					ApplianceDefs.kATTR_JPOSTD_72,
					ApplianceDefs.kATTR_MONARCH_80,
					ApplianceDefs.kATTR_COM10_81,
					ApplianceDefs.kATTR_INTDL_90,
					ApplianceDefs.kATTR_INTC5_91,
					ApplianceDefs.kATTR_INTB5_100,
					ApplianceDefs.kATTR_CUSTOM_101,
					ApplianceDefs.kATTR_TABLOID_EXTRA_120,
					ApplianceDefs.kATTR_LETTER_R_258,
					ApplianceDefs.kATTR_A4_R_282,
					ApplianceDefs.kATTR_UNKNOWN_32767
				};
			paperSizes = BuildPaperSizeArray(monoPaperSizes, MonoPaperSizeOids, 6);
		}

		#region Page Count Queries
		protected internal override void DoPageCountQueries()
		{
			//--------------------------------
			// Page Counts
			//--------------------------------
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();

				TrackedInfo tiPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				// Only these two queries write into tiPageCounts. The paper-size, copy, scan, send
				// and fax queries are given PageCountsPile itself, and tiPageCounts joins it after
				// them.
				queryDiskTotalPageCount(tiPageCounts);
				queryMonoDimplexPageCounts(tiPageCounts);
				queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
				queryMopyScanCounts(PageCountsPile);
				queryTotalCopyPrintedCount(PageCountsPile);
				queryCopyJobScanCount(PageCountsPile);
				queryDigitalSendCount(PageCountsPile);
				queryInFaxCounts(PageCountsPile);

				PageCountsPile.addElement(tiPageCounts);
				// This is reached only if no query threw. Otherwise the flag stays false and a
				// later call rebuilds the pile from scratch.
				PageCountsQueried = true;
			}
		}
		#endregion

		#region Toner Info Queries
		protected internal override void DoTonerInfoQueries()
		{
			if (!TonerInfosQueried)
			{
				TonerInfoPile = new Pile();

				TrackedInfo tiTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				// This becomes true once the level query returns. A failure later in the same
				// block does not clear it.
				bool tonerInfoCreated = false;
				try
				{
					queryToner_Ink_Levels(tiTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					tonerInfoCreated = true;
					queryConsumStatManufactDate(tiTonerInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
						ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
					QueryConsumableModelNumber(tiTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
					queryConsumStatCartSerialNum(tiTonerInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
						ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
					RetrieveCartridgeVerificationInfo(tiTonerInfo, "1");
				}
				catch (NoDataAddedException)
				{
				}

				// The statements above set the toner levels and other info.
				// Now set the control panel state based on the byte results.
				try
				{
					// This runs even when the first block failed. Any exception is swallowed, so a
					// missing or unreadable state value just adds no control-panel element.
					sbyte[] currentState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
					// The two arrays are parallel, with three rows each. Rows one and two both
					// give kALERT_LOW and row three gives kALERT_OUT, all under the toner
					// control-panel element.
					sbyte[][] KEY_BYTES = { new sbyte[] { (sbyte)SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK }, new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }, };
					string[][] KEY_VALUES = { new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };
					// The state bytes are decoded only when authenticateCartridge accepts them.
					if (authenticateCartridge(tiTonerInfo, currentState, currentState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(tiTonerInfo, currentState, KEY_BYTES, KEY_VALUES);
					}
				}
				catch (Exception)
				{
				}

				// The record is kept if the level was read or a control-panel state was decoded.
				// With neither, the pile stays empty, but the flag is still set.
				if (tonerInfoCreated || tiTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(tiTonerInfo);
				}
				TonerInfosQueried = true;
			}
		}
		#endregion

		#region Consumable Queries
		protected internal override void DoConsumableQueries()
		{
			if (!ConsumablesQueried)
			{
				ConsumablesPile = new Pile();
				TrackedInfo tiConsumableInfo = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);

				try
				{
					QueryConsumableModelNumber(tiConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
					queryMaintenanceKitsCheckForNeg2(tiConsumableInfo,
						SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2",
						"kOID_PRTMARKERSUPPLIESLEVEL2", "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");
					// The record is added only when both queries return. A NoDataAddedException
					// skips it, while any other exception escapes before ConsumablesQueried is
					// set.
					ConsumablesPile.addElement(tiConsumableInfo);
				}
				catch (NoDataAddedException)
				{
				}

				ConsumablesQueried = true;
			}
		}
		#endregion
	}
}
