/*
 * Reads billing data over SNMP for a mono HP-style device: page counts, one black toner cartridge
 * and EIO information, each gathered once into its own pile. How page counts are read depends on
 * whether the device supports the disk total page count.
 */
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using EapNetworkLib;
using log4net;

namespace MPSBilling
{
	public class DeviceBucket_3 : HpTemplate
	{
		/// <summary>
		/// One table only, built from the mono paper-size OIDs.
		/// </summary>
		readonly string[][] paperSizes;

		public DeviceBucket_3(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
			string[] orderedPaperSizeAttributes = new string[]
			{
				ApplianceDefs.kATTR_LETTER_2,
				ApplianceDefs.kATTR_LEGAL_3,
				ApplianceDefs.kATTR_A4_26,
				ApplianceDefs.kATTR_EXEC_1,
				ApplianceDefs.kATTR_11X17_11,
				ApplianceDefs.kATTR_A3_27,
				ApplianceDefs.kATTR_COM10_81,
				ApplianceDefs.kATTR_MONARCH_80,
				ApplianceDefs.kATTR_INTC5_91,
				ApplianceDefs.kATTR_INTDL_90,
				ApplianceDefs.kATTR_JISB4_46,
				ApplianceDefs.kATTR_JISB5_45,
				ApplianceDefs.kATTR_INTB5_100,
				ApplianceDefs.kATTR_CUSTOM_101,
				ApplianceDefs.kATTR_JPOSTD_72,
				ApplianceDefs.kATTR_A5_25,
				ApplianceDefs.kATTR_8K_19,
				ApplianceDefs.kATTR_16K_17,
				ApplianceDefs.kATTR_JEXEC_18,
				ApplianceDefs.kATTR_LETTER_R_258,
				ApplianceDefs.kATTR_A4_R_282,
				ApplianceDefs.kATTR_ISOB5_65,
				ApplianceDefs.kATTR_UNKNOWN_32767
			};

			paperSizes = DeviceTemplate.BuildPaperSizeArray(orderedPaperSizeAttributes, MonoPaperSizeOids, 6);
		}

		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();

				TrackedInfo counts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

				// With disk totals, the totals, per-size counts and duplex counts are read;
				// without them, only the engine count and the duplex count.
				if (DiskTotalPageCountSupported)
				{
					queryDiskTotalPageCount(counts);
					// Per-size entries go straight into the pile, so they come before the total
					// entry added below.
					queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
					// The duplex count is written into counts; the returned value is not used
					// here.
					queryMonoDimplexPageCounts(counts);
				}
				else
				{
					QueryEnginePageCount(counts);
					queryDuplexPageCount(counts);
				}

				PageCountsPile.addElement(counts);

				PageCountsQueried = true;
			} // if (! PageCountsQueried)

		} // end DoPageCountQueries()


		protected internal override void DoTonerInfoQueries()
		{
			if (!TonerInfosQueried)
			{
				TonerInfoPile = new Pile();

				TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

				bool blackTonerAdded = false;

				// Same rule as for colour devices: the cartridge is kept once its level is read,
				// even if later fields fail.
				try
				{
					queryToner_Ink_Levels(blackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					blackTonerAdded = true;

					// Cartridge Manufacture Date
					queryConsumStatManufactDate(blackToner, SnmpDefs.kOID_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CART_MANUFACTURE_DATE");

					// Cartridge Model Number
					QueryConsumableModelNumber(blackToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");

					// Cartridge Serial Number
					queryConsumStatCartSerialNum(blackToner, SnmpDefs.kOID_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CART_SERIAL_NUMBER");

					// Cartridge Verification Info
					RetrieveCartridgeVerificationInfo(blackToner, "1");
				}
				catch (NoDataAddedException)
				{
				}

				if (blackTonerAdded)
				{
					TonerInfoPile.addElement(blackToner);
				}

				TonerInfosQueried = true;
			}
		}

		protected internal override void DoEioInfoQueries()
		{
			if (!EioInfoQueried)
			{
				EioInfoPile = new Pile();

				// The EIO query fills the pile directly; the flag stops a second call from
				// querying again.
				queryEioInfo(EioInfoPile);

				EioInfoQueried = true;
			}
		}
	}
}
