/*
 * Reads page counts, a black toner record and a maintenance-kit consumable record by OID, each
 * into its own Pile created on the call. The constructor builds the paper-size table used by the
 * page-count query. The toner and consumable paths each have two stages, a level and identity read
 * and then a current-state byte decode. A record is kept if either stage produced data, and
 * exceptions inside the stages are swallowed.
 */
using System;
using MPSBilling.Printers;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using EapNetworkLib;

namespace MPSBilling
{
	public class DeviceBucket_71 : HpTemplate
	{

		/// <summary>
		/// This is filled once in the constructor and passed unchanged to
		/// queryAllPaperSizePageCounts on every page-count query.
		/// </summary>
		private readonly string[][] paperSizes;

		public DeviceBucket_71(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
			string[] monoPaperSizes = new string[]
				{
					ApplianceDefs.kATTR_EXEC_1,
					ApplianceDefs.kATTR_LETTER_2,
					ApplianceDefs.kATTR_LEGAL_3,
					ApplianceDefs.kATTR_85X13_10,
					ApplianceDefs.kATTR_55X85_15,
					ApplianceDefs.kATTR_16K_17,
					ApplianceDefs.kATTR_JEXEC_18,
					ApplianceDefs.kATTR_A6_24,
					ApplianceDefs.kATTR_A5_25,
					ApplianceDefs.kATTR_A4_26,
					ApplianceDefs.kATTR_16K_195X270_34,
					ApplianceDefs.kATTR_JISB5_45,
					ApplianceDefs.kATTR_JPOSTD_72,
					ApplianceDefs.kATTR_MONARCH_80,
					ApplianceDefs.kATTR_COM10_81,
					ApplianceDefs.kATTR_16K_184X260_89,
					ApplianceDefs.kATTR_INTDL_90,
					ApplianceDefs.kATTR_INTC5_91,
					ApplianceDefs.kATTR_INTB5_100,
					ApplianceDefs.kATTR_CUSTOM_101,
					ApplianceDefs.kATTR_UNKNOWN_32767
				};
			paperSizes = BuildPaperSizeArray(monoPaperSizes, MonoPaperSizeOids, 6);
		}

		#region Page Count Queries
		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();
				TrackedInfo tiPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				queryDiskTotalPageCount(tiPageCounts);
				queryMonoDimplexPageCounts(tiPageCounts);
				// The paper-size query receives the pile rather than tiPageCounts, so tiPageCounts
				// is added after whatever it puts there.
				queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
				PageCountsPile.addElement(tiPageCounts);
				// This is set only when no query threw, so a failed run leaves the flag false and
				// the next call starts over with a new pile.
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
				// This turns true only after queryToner_Ink_Levels returns. A later
				// NoDataAddedException in the block keeps it true.
				bool createdTonerInfo = false;
				try
				{
					queryToner_Ink_Levels(tiTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					createdTonerInfo = true;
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
					// This still runs when the first block failed. Every exception is caught, so a
					// state value that cannot be read just leaves the control-panel element unset.
					sbyte[] currentState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
					// These are three parallel rows: the first two both map to kALERT_LOW and the
					// third to kALERT_OUT.
					sbyte[][] KEY_BYTES = { new sbyte[] { (sbyte)SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK }, new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }, };
					string[][] KEY_VALUES = { new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, new[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };
					// The decode happens only when authenticateCartridge accepts the bytes.
					if (authenticateCartridge(tiTonerInfo, currentState, currentState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(tiTonerInfo, currentState, KEY_BYTES, KEY_VALUES);
					}
				}
				catch (Exception)
				{
				}

				// The toner record enters the pile if the level was read or a control-panel state
				// was decoded. Otherwise the pile stays empty.
				if (createdTonerInfo || tiTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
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

				//The tiConsumableInfo will not be added until the queries below are complete
				sbyte[][] KEY_BYTES = { new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK } };
				// These are two parallel rows: the first gives kALERT_LOW and the second
				// kALERT_OUT, both under the maintenance-kit control-panel element.
				string[][] KEY_VALUES = { new[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, new[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };
				// Either block below can set this, so the record is kept if the model and level
				// queries return or the state bytes decode without an exception.
				bool createdMaintKit = false;
				TrackedInfo tiConsumableInfo = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);
				// Query the Maintenance kit model number and level
				try
				{
					// Every exception is caught here, so a failure in the model-number query also
					// skips the level query but still lets the state read run.
					QueryConsumableModelNumber(tiConsumableInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
					queryMaintenanceKitsCheckForNeg2(tiConsumableInfo,
						SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2",
						"kOID_PRTMARKERSUPPLIESLEVEL2", "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");
					createdMaintKit = true;
				}
				catch (Exception)
				{
				}

				// Check to see if Maint Kit is OUT or LOW
				try
				{
					// This runs even if the queries above failed. Unlike the toner path, no
					// authenticateCartridge check guards this decode.
					sbyte[] maintKitStateBytes = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
					decodeByteResults_AddTextInfoElement(tiConsumableInfo, maintKitStateBytes, KEY_BYTES, KEY_VALUES);
					createdMaintKit = true;
				}
				catch (Exception)
				{
					// Not fatal, this assumes Maintenance Kit Status is OK
				}
				// If both blocks threw, no consumable record is added and ConsumablesPile stays
				// empty.
				if (createdMaintKit)
				{
					ConsumablesPile.addElement(tiConsumableInfo);
				}
			}
		}
		#endregion
	}
}
