/*
 * Collects billing data from one printer model through the query helpers it inherits from
 * HpTemplate. DoPageCountQueries, DoTonerInfoQueries, DoConsumableQueries and DoEioInfoQueries
 * each build a fresh Pile once and then set a matching flag, so repeat calls keep the first
 * results. The constructor builds the paper size table that the page count query reads and adds
 * the toner trap table OIDs to OidsListToQuery. Toner data comes from supplies table row 1, and
 * consumables from rows 2 and 3.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
	public class DeviceBucket_39 : HpTemplate
	{
		/// <summary>
		/// Built once in the constructor and read only by DoPageCountQueries for the per-paper-size
		/// counts.
		/// </summary>
		private readonly string[][] paperSizes;

		public DeviceBucket_39(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
			string[] paperSizeNames =
			{
				ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_A4_26,
				ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_COM10_81, ApplianceDefs.kATTR_MONARCH_80,
				ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_JISB4_46,
				ApplianceDefs.kATTR_JISB5_45, ApplianceDefs.kATTR_INTB5_100, ApplianceDefs.kATTR_CUSTOM_101,
				ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_A5_25, ApplianceDefs.kATTR_8K_19,
				ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_JEXEC_18, ApplianceDefs.kATTR_LETTER_R_258,
				ApplianceDefs.kATTR_A4_R_282, ApplianceDefs.kATTR_A6_24, ApplianceDefs.kATTR_JISB6_44,
				ApplianceDefs.kATTR_85X13_10, ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_TABLOID_EXTRA_120,
				ApplianceDefs.kATTR_ISORA3_39, ApplianceDefs.kATTR_11X17_11, ApplianceDefs.kATTR_A3_27,
				ApplianceDefs.kATTR_UNKNOWN_32767
			};
			paperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);
			PopulateListWithSnmpTableGetOids();
		}
		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();
				// This total-print record is filled by the next two calls but added to the pile
				// only after every other count, so it sits last.
				TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
														  ApplianceDefs.kATTR_TOTAL);
				queryDiskTotalPageCount(pageCounts);
				queryMonoDimplexPageCounts(pageCounts);
				queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
				queryMopyScanCounts(PageCountsPile);
				queryTotalCopyPrintedCount(PageCountsPile);
				queryCopyJobScanCount(PageCountsPile);
				queryDigitalSendCount(PageCountsPile);
				queryInFaxCounts(PageCountsPile);

				PageCountsPile.addElement(pageCounts);
				PageCountsQueried = true;
			}
		}
		protected internal override void DoTonerInfoQueries()
		{
			if (!TonerInfosQueried)
			{
				// Blocks the calling thread for 15 seconds on the first toner query, before any
				// toner OID is read.
				Thread.Sleep(15000);
				TonerInfoPile = new Pile();
				// Bucket 39 supports only one black toner. The value is in the printer supplies table index 1 row
				TrackedInfo blackTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				// Becomes true only if the level query returns without throwing, which later
				// decides whether the black toner record is kept.
				bool isTonerLevelAdded = false;

				// A NoDataAddedException from any call here skips the rest of this block, so the
				// date, model, serial and verification steps run only after a level was read.
				try
				{
					//Read black toner level against its max level
					queryToner_Ink_Levels(blackTonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					isTonerLevelAdded = true;
					queryConsumStatManufactDate(blackTonerInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
												ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
												"kOID_BLACK_CART_MANUFACTURE_DATE");
					QueryConsumableModelNumber(blackTonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
											   ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
											   "kOID_PRTMARKERSUPPLIESDESCRIP1" );
					queryConsumStatCartSerialNum(blackTonerInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
												 ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
												 "kOID_BLACK_CART_SERIAL_NUMBER");
					RetrieveCartridgeVerificationInfo(blackTonerInfo, "1");
				}
				catch (NoDataAddedException)
				{
				}

				try
				{
					// The trap query takes supply index strings mapped to lists of records, so the
					// single black toner is listed under "1".
					var tonersBySupplyIndex = Hashtable.Synchronized(new Hashtable());
					var blackTonerList = ArrayList.Synchronized(new ArrayList(1));
					blackTonerList.Add(blackTonerInfo);
					tonersBySupplyIndex["1"] = blackTonerList;

					//Toner low/out trap Indexes 12 and 13 of printer supplies table
					queryTrapTable_Toner(tonersBySupplyIndex, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
				}
				catch (NoDataAddedException)
				{
				}

				try
				{
					// Any exception from this read or from authenticateCartridge is swallowed, and
					// the record's keep-or-drop choice below does not depend on it.
					var blackCartCurrentState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
					authenticateCartridge(blackTonerInfo, blackCartCurrentState, blackCartCurrentState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
				}
				catch (Exception)
				{
				}

				// The record is kept if the level was read, or else if some earlier step set a
				// control panel state element on it, and otherwise it is dropped.
				if (isTonerLevelAdded)
				{
					TonerInfoPile.addElement(blackTonerInfo);
				}
				else if (blackTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					TonerInfoPile.addElement(blackTonerInfo);
				}
				TonerInfosQueried = true;
			}
		}
		protected internal override void DoConsumableQueries()
		{
			if (!ConsumablesQueried)
			{
				ConsumablesPile = new Pile();

				// Each consumable has its own try block, so missing data for the maintenance kit
				// does not stop the document feeder kit from being read.
				try
				{
					// read maintenance kit
					TrackedInfo maintenanceKit = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);
					QueryConsumableModelNumber(maintenanceKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
											   ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
											   "kOID_PRTMARKERSUPPLIESDESCRIP2");
					//Read Consumables % remaining from table index 2
					queryMaintenanceKitsCheckForNeg2(maintenanceKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2",
													 SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2", "kOID_PRTMARKERSUPPLIESLEVEL2",
													 "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");
					// Reached only when neither query threw, so a kit is added only if its model
					// number and level queries both returned.
					ConsumablesPile.addElement(maintenanceKit);
				}
				catch (NoDataAddedException)
				{
				}
				// Same steps as the maintenance kit, against supplies table row 3.
				try
				{
					// read document feeder kit
					TrackedInfo docFeederKit = CreateConsumable(ApplianceDefs.kATTR_DOC_FEEDER_KIT);
					QueryConsumableModelNumber(docFeederKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
											   ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
											   "kOID_PRTMARKERSUPPLIESDESCRIP3");
					queryMaintenanceKitsCheckForNeg2(docFeederKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "3",
													 SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "3", "kOID_PRTMARKERSUPPLIESLEVEL3",
													 "kOID_PRTMARKERSUPPLIESMAXCAPACITY3");
					ConsumablesPile.addElement(docFeederKit);
				}
				catch (NoDataAddedException)
				{
				}
				ConsumablesQueried = true;
			}
		}
		protected internal override void DoEioInfoQueries()
		{
			if (!EioInfoQueried)
			{
				// EIO results get their own pile, and the flag stops them from being queried
				// again.
				EioInfoPile = new Pile();
				queryEioInfo(EioInfoPile);
				EioInfoQueried = true;
			}
		}
		/// <summary>
		/// Called from the constructor, so the toner trap OIDs are in OidsListToQuery before any
		/// query method runs.
		/// </summary>
		private void PopulateListWithSnmpTableGetOids()
		{
			OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
		}
	}
}
