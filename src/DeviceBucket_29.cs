/*
 * Reads billing data over SNMP for a colour HP-style device and collects it into three piles: page
 * counters, toner cartridges and maintenance kits. Each Do...Queries method runs once, guarded by
 * its Queried flag, and rebuilds its pile from scratch. Page counts are gathered for mono, colour
 * and combined totals, then per paper size from the three tables the constructor builds. Each
 * toner or kit is queried in its own try block, so one that has no data does not stop the others.
 */
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using EapNetworkLib;
using log4net;

namespace MPSBilling
{
	public class DeviceBucket_29 : HpTemplate
	{
		/// <summary>
		/// Paper-size tables built once in the constructor from the same attribute list, and read
		/// together when summing mono and colour paper-size counts.
		/// </summary>
		readonly string[][] comboPaperSizes;
		readonly string[][] monoPaperSizes;
		readonly string[][] colorPaperSizes;
		
		public DeviceBucket_29(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
			// All three tables come from this one list, so reordering or extending it changes
			// every table at once.
			string[] orderedPaperSizeAttributes = new string[]
			{
				ApplianceDefs.kATTR_EXEC_1,
				ApplianceDefs.kATTR_LETTER_2,
				ApplianceDefs.kATTR_LEGAL_3,
				ApplianceDefs.kATTR_85X13_10,
				ApplianceDefs.kATTR_16K_17,
				ApplianceDefs.kATTR_JEXEC_18,
				ApplianceDefs.kATTR_A5_25,
				ApplianceDefs.kATTR_A4_26,
				ApplianceDefs.kATTR_JISB5_45,
				ApplianceDefs.kATTR_ISOB5_65,
				ApplianceDefs.kATTR_JPOSTD_72,
				ApplianceDefs.kATTR_MONARCH_80,
				ApplianceDefs.kATTR_COM10_81,
				ApplianceDefs.kATTR_INTDL_90,
				ApplianceDefs.kATTR_INTC5_91,
				ApplianceDefs.kATTR_INTB5_100,
				ApplianceDefs.kATTR_CUSTOM_101,
				ApplianceDefs.kATTR_UNKNOWN_32767
			};

			// The three builds differ only in their OID set and final argument; the combined table
			// passes 2, the mono and colour tables pass 6.
			comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(orderedPaperSizeAttributes, CombinedTotalPaperSizeOids, 2);
			monoPaperSizes = BuildPaperSizeArray(orderedPaperSizeAttributes, MonoPaperSizeOids, 6);
			colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(orderedPaperSizeAttributes, ColorPaperSizeOids, 6);
		}

		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				// The flag is set only at the end, so if any exception escapes, the next call
				// starts again with a fresh, empty pile.
				PageCountsPile = new Pile();

				// Create
				TrackedInfo counts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);

				queryDiskTotalPageCount(counts, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");

				// The returned count is kept for the combined total below; -1 is treated as "not
				// available".
				int monoDimplexPageCount = queryMonoDimplexPageCounts(counts);

				PageCountsPile.addElement(counts);

				counts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);

				queryDiskTotalPageCount(counts, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");

				int colorDimplexPageCount = queryColorDimplexPageCounts(counts);

				PageCountsPile.addElement(counts);

				counts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

				// This overload takes no OID, unlike the mono and colour calls above.
				queryDiskTotalPageCount(counts);

				// A combined duplex total is added only when both halves were read, e.g. mono 120
				// and colour 30 are both passed on, while a -1 on either side adds none.
				if ((monoDimplexPageCount != -1) && (colorDimplexPageCount != -1))
				{
					addTotalDimplexPageCounts(counts, monoDimplexPageCount, colorDimplexPageCount);
				}

				PageCountsPile.addElement(counts);

				// Runs after the three total entries are in the pile, and receives the pile
				// itself, so paper-size entries are added after them.
				querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);

				PageCountsQueried = true;
			} // if (! PageCountsQueried)

		} // end DoPageCountQueries()

		protected internal override void DoTonerInfoQueries()
		{
			if (!TonerInfosQueried)
			{
				TonerInfoPile = new Pile();

				TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				TrackedInfo cyanToner = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
				TrackedInfo magentaToner = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
				TrackedInfo yellowToner = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

				// Set only after the level query returns, so a cartridge whose level query throws
				// NoDataAddedException is left out of the pile.
				bool blackTonerAdded = false;

				try
				{
					// A NoDataAddedException from any later query skips the remaining fields, but
					// the cartridge is still added because its flag is already set.
					queryToner_Ink_Levels(blackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					blackTonerAdded = true;

					// Cartridge Manufacture Date
					queryConsumStatManufactDate(blackToner, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");

					// Cartridge Model Number
					QueryConsumableModelNumber(blackToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");

					// Cartridge Serial Number
					queryConsumStatCartSerialNum(blackToner, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");

					// Cartridge Verification Info
					RetrieveCartridgeVerificationInfo(blackToner, "1");
				}
				catch (NoDataAddedException)
				{
				}

				bool cyanTonerAdded = false;

				try
				{
					queryToner_Ink_Levels(cyanToner, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
					cyanTonerAdded = true;

					// Cartridge Manufacture Date
					queryConsumStatManufactDate(cyanToner, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");

					// Cartridge Model Number
					QueryConsumableModelNumber(cyanToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");

					// Cartridge Serial Number
					queryConsumStatCartSerialNum(cyanToner, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");

					// Cartridge Verification Info
					RetrieveCartridgeVerificationInfo(cyanToner, "2");
				}
				catch (NoDataAddedException)
				{
				}

				bool magentaTonerAdded = false;

				try
				{
					queryToner_Ink_Levels(magentaToner, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
					magentaTonerAdded = true;
					// Cartridge Manufacture Date
					queryConsumStatManufactDate(magentaToner, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
					// Cartridge Model Number
					QueryConsumableModelNumber(magentaToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
					// Cartridge Serial Number
					queryConsumStatCartSerialNum(magentaToner, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
					// Cartridge Verification Info
					RetrieveCartridgeVerificationInfo(magentaToner, "3");
				}
				catch (NoDataAddedException)
				{
				}

				bool yellowTonerAdded = false;

				try
				{
					queryToner_Ink_Levels(yellowToner, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
					yellowTonerAdded = true;

					// Cartridge Manufacture Date
					queryConsumStatManufactDate(yellowToner, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");

					// Cartridge Model Number
					QueryConsumableModelNumber(yellowToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");

					// Cartridge Serial Number
					queryConsumStatCartSerialNum(yellowToner, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");

					// Cartridge Verification Info
					RetrieveCartridgeVerificationInfo(yellowToner, "4");
				}
				catch (NoDataAddedException)
				{
				}

				// Cartridges are added only after all four have been tried, always in the order
				// black, cyan, magenta, yellow.
				if (blackTonerAdded)
				{
					TonerInfoPile.addElement(blackToner);
				}

				if (cyanTonerAdded)
				{
					TonerInfoPile.addElement(cyanToner);
				}

				if (magentaTonerAdded)
				{
					TonerInfoPile.addElement(magentaToner);
				}

				if (yellowTonerAdded)
				{
					TonerInfoPile.addElement(yellowToner);
				}

				TonerInfosQueried = true;
			}
		}

		protected internal override void DoConsumableQueries()
		{
			if (!ConsumablesQueried)
			{
				ConsumablesPile = new Pile();

				// Transfer kit
				TrackedInfo transferKit;

				// Unlike the toners, a kit is added only if creation and every query finish
				// without a NoDataAddedException.
				try
				{
					transferKit = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);

					// Model Number
					QueryConsumableModelNumber(transferKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");

					// Level, capacity and description all use supply index 5 for the transfer kit.
					queryMaintenanceKitsCheckForNeg2(transferKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5", "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");

					ConsumablesPile.addElement(transferKit);
				}
				catch (NoDataAddedException)
				{
				}

				// Fuser kit
				TrackedInfo fuserKit;

				try
				{
					fuserKit = CreateConsumable(ApplianceDefs.kATTR_FUSER);

					// Model Number
					QueryConsumableModelNumber(fuserKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");

					// The fuser kit uses supply index 6 throughout.
					queryMaintenanceKitsCheckForNeg2(fuserKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6", "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");

					ConsumablesPile.addElement(fuserKit);
				}
				catch (NoDataAddedException)
				{
				}

				// Set even when neither kit was added, so an empty pile is also cached.
				ConsumablesQueried = true;
			}
		}
	}
}
