/*
 * Runs the page count, toner and EIO queries for one printer model on top of HpTemplate. The
 * constructor builds a paper-size table that the page count queries use. Each Do*Queries method
 * runs once, guarded by its Queried flag, and fills a new Pile with its results. The toner query
 * tolerates failures and keeps its black toner record only when useful data was gathered.
 */
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using System;
using EapNetworkLib;

namespace MPSBilling
{
	public class DeviceBucket_65 : HpTemplate
	{
		/// <summary>
		/// Built once in the constructor and reused on every page count query.
		/// </summary>
		private readonly string[][] paperSizes;

		public DeviceBucket_65(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
			string[] sizeEntries = { ApplianceDefs.kATTR_LETTER_2,
													ApplianceDefs.kATTR_LEGAL_3,
													ApplianceDefs.kATTR_A4_26,
													ApplianceDefs.kATTR_EXEC_1,
													ApplianceDefs.kATTR_COM10_81,
													ApplianceDefs.kATTR_MONARCH_80,
													ApplianceDefs.kATTR_INTC5_91,
													ApplianceDefs.kATTR_INTDL_90,
													ApplianceDefs.kATTR_JISB5_45,
													ApplianceDefs.kATTR_INTB5_100,
													ApplianceDefs.kATTR_CUSTOM_101,
													ApplianceDefs.kATTR_JPOSTD_72,
													ApplianceDefs.kATTR_A5_25,
													ApplianceDefs.kATTR_16K_17,
													ApplianceDefs.kATTR_85X13_10,
													ApplianceDefs.kATTR_55X85_15,
													ApplianceDefs.kATTR_UNKNOWN_32767 };

			// The order of sizeEntries is the order handed to the builder along with
			// MonoPaperSizeOids.
			paperSizes = DeviceTemplate.BuildPaperSizeArray(sizeEntries, MonoPaperSizeOids, 6);
		}

		protected internal override void DoPageCountQueries()
		{
			// The flag is set only after every query returns, so if one throws, the next call
			// starts again with a fresh pile.
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();
				TrackedInfo pCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				queryDiskTotalPageCount(pCounts);
				queryMonoDimplexPageCounts(pCounts);
				queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
				queryMopyScanCounts(PageCountsPile);
				queryTotalCopyPrintedCount(PageCountsPile);
				queryCopyJobScanCount(PageCountsPile);
				queryDigitalSendCount(PageCountsPile);
				queryInFaxCounts(PageCountsPile);
				// The total counts record is added last, after the other queries have filled the
				// pile.
				PageCountsPile.addElement(pCounts);
				PageCountsQueried = true;
			}
		}

		protected internal override void DoTonerInfoQueries()
		{
			if (!TonerInfosQueried)
			{
				TonerInfoPile = new Pile();
				TrackedInfo tInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				bool reportCartridgeInfo = false;

				// A NoDataAddedException from any step skips the remaining cartridge queries but
				// keeps what was already set on tInfo.
				try
				{
					queryToner_Ink_Levels(tInfo,
												SnmpDefs.kOID_BLACK_TONER_LEVEL,
												SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					// Set only once the level query returns without throwing, so later failures
					// here don't undo it.
					reportCartridgeInfo = true;

					queryConsumStatManufactDate(tInfo,
										SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
										ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
										"kOID_BLACK_CART_MANUFACTURE_DATE");

					QueryConsumableModelNumber(tInfo,
										SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
										ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
										"kOID_PRTMARKERSUPPLIESDESCRIP1");

					queryConsumStatCartSerialNum(tInfo,
										SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
										ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
										"kOID_BLACK_CART_SERIAL_NUMBER");

					RetrieveCartridgeVerificationInfo(tInfo, "1");
				}
				catch (NoDataAddedException)
				{ /* do nothing.*/ }

				try
				{ // toner control panel message relation to CPP
					// Any exception in this block is swallowed, so no control panel state is
					// recorded.
					sbyte[] stateBytes = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
					sbyte[][] mask = new sbyte[][]
											{    new sbyte[]{(sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK},
												 new sbyte[]{(sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}
											};
					string[][] stateTexts = new string[][]
											{     new string[]{ ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW },
												  new string[]{ ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }
											};

					// The state bytes are decoded into low or out alerts only if
					// authenticateCartridge accepts them.
					if (authenticateCartridge(tInfo, stateBytes, stateBytes.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
					{
						decodeByteResults_AddTextInfoElement(tInfo, stateBytes, mask, stateTexts);
					}
				}
				catch (Exception)
				{/* do nothing.*/ }


				// Check for before to add to pile.
				if (reportCartridgeInfo == true)
				{
					TonerInfoPile.addElement(tInfo);
				}
				else if (tInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
				{
					// Without level data, the record is still kept if a control panel state was
					// decoded.
					TonerInfoPile.addElement(tInfo);
				}
				// Set even when nothing was added, so later calls keep the empty pile.
				TonerInfosQueried = true;
			}
		}

		protected internal override void DoEioInfoQueries()
		{
			if (!EioInfoQueried)
			{
				EioInfoPile = new Pile();


				// The pile is filled by queryEioInfo before the flag is set.
				queryEioInfo(EioInfoPile);

				EioInfoQueried = true;
			}
		}
	}
}
