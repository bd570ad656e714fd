using System;
using System.Collections;
using System.Linq;
using EapNetworkLib;
using log4net;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling {
	/// <summary>
	///     DeviceTemplate for printer "DUPLEXUNIT=on; EIO=1" HP MFP M575dn, M575f, M525c, M525dn, M525f, M525z, M275dn, M275f, M225dn, M225dw, M275m, M225d
	/// 
	///		Render -sys-modules SysVars
	///		------------------------------- Begin Output ------------------------------
	///		io1/slotinfo = 0:EMPTY 1:jd-Bluetooth 2:jd-HIP-WorkgroupBase
	///		------------------------------- End Output ------------------------------
	///		NOTE: On the jedi device enable bluetooth will cause the following device variables to disappear:
	///		io1/slotinfo = 1:jd-Bluetooth
	///
	///     Volume Change Notification 
	///     	Device Model Name
	///     	FORMATTER0:RADIUS/radius._listen_status = Wed May 19 01:24:07 2021
	///     	FORMATTER1:po/destinations/container._listen_status = Wed May 19 01:24:03 2021
	/// </summary>
	public class DeviceBucket_50 : HpTemplate {

		
		/// <summary>
		/// Per-size page counters for combined, mono and colour printing, built once in the
		/// constructor and reused on every page-count query.
		/// </summary>
		private readonly string[][] comboPaperSizes;
		private readonly string[][] monoPaperSizes;
		private readonly string[][] colorPaperSizes;
		
		/// <summary>
		///     constructor for Device Template instance for HP LaserJet MFP M725dn
		///     model bucket: "DUPLEXUNIT=on; EIO=1" HP MFP M575dn, M575f, M525c, M525dn, M525f, M525z, M275dn, M275f, M225dn,
		///     M225dw, M275m, M225d
		///     Date:2016-01-21 10:50:18 PM
		///     ".Color MFP Enterprise Flow M575"; ".Color MFP Enterprise M525"; ".Color MFP Pro M275";
		///     ".Color MFP Pro M225"; ".Laser MFP Enterprise M525"; ".Laser MFP Pro M225"
		/// </summary>
		public DeviceBucket_50(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress) {
			// Paper sizes in order from least to greatest, with the exception of plus-value paper sizes, which are handled individually. 
			string[] paperSizeNames = {
				ApplianceDefs.kATTR_EXEC_1,
				ApplianceDefs.kATTR_LETTER_2,
				ApplianceDefs.kATTR_LEGAL_3,
				ApplianceDefs.kATTR_85X13_10,
				ApplianceDefs.kATTR_55X85_15,
				ApplianceDefs.kATTR_16K_17,
				ApplianceDefs.kATTR_JEXEC_18,
				ApplianceDefs.kATTR_A5_25,
				ApplianceDefs.kATTR_A4_26,
				ApplianceDefs.kATTR_JISB5_45,
				ApplianceDefs.kATTR_JPOSTD_72,
				ApplianceDefs.kATTR_MONARCH_80,
				ApplianceDefs.kATTR_COM10_81,
				ApplianceDefs.kATTR_INTDL_90,
				ApplianceDefs.kATTR_INTC5_91,
				ApplianceDefs.kATTR_INTB5_100,
				ApplianceDefs.kATTR_CUSTOM_101,
				ApplianceDefs.kATTR_UNKNOWN_32767
			};
			// All three arrays share the same ordered size list, so a given index refers to the
			// same paper size in each. The third argument is 2 for the combined OIDs and 6 for
			// mono and colour, and it must stay matched to the OID set it is paired with.
			comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, CombinedTotalPaperSizeOids, 2);
			monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);
			colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, ColorPaperSizeOids, 6);

			// Only the toner trap-table OIDs are registered here. Page counts and toner levels in
			// this bucket are not added to the list of OIDs to query.
			PopulateListWithSnmpTableGetOids();
		}

		/// <summary>
		///     Gets the device's page counts over SNMP or FTP and populates the <xref cref="MPSBilling.HpTemplate.PageCountsPile"></xref>
		///     Pile data structure with the page count data.
		/// </summary>
		protected internal override void DoPageCountQueries() {
			// The flag makes this method run at most once per instance. A repeat call keeps the
			// existing pile, and the pile is rebuilt only after PageCountsQueried is cleared.
			if (!PageCountsQueried) {
				PageCountsPile = new Pile();

				// The mono total is built from the total-charge OID. The mono dimplex figure is
				// queried against the same object.
				TrackedInfo monoPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
				// Dimplex impressions are included in the below Array that was queried above
				queryDiskTotalPageCount(monoPageCounts, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE, "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
				// We may need to add Dimplex impressions to base on this query based on DIMQTY and DIMFLEX
				int dimplexTotalMono = queryMonoDimplexPageCounts(monoPageCounts);
				// The mono entry is added whether or not the dimplex query succeeded. The -1
				// result only affects the combined total further down.
				PageCountsPile.addElement(monoPageCounts);

				// The colour total follows the same steps as mono. Its dimplex figure is used the
				// same way when the combined total is built.
				TrackedInfo colorPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
				// Dimplex impressions are included in the below Array that was queried above
				queryDiskTotalPageCount(colorPageCounts, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE, "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
				// We may need to add Dimplex impressions to base on this query based on DIMQTY and DIMFLEX
				int dimplexTotalColor = queryColorDimplexPageCounts(colorPageCounts);
				// The colour entry is added now, so the pile order is always mono, colour,
				// combined total, then the paper-size entries.
				PageCountsPile.addElement(colorPageCounts);

				// The SNMP OIDs we need to query to get the Dimplex counts for the device don't include
				// the Dimplex impressions
				// Since the FTP OID includes Dimplex impressions, we must account for queryMonoDimplexPageCounts
				// and queryColorDimplexPageCounts when building the Total Bucket
				TrackedInfo monoColorTotalPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				// Dimplex impressions are included in the page counts that are taken from the below Array Query
				queryDiskTotalPageCount(monoColorTotalPageCounts);
				// Add in the manually calculated Dimplex impressions
				if (-1 != dimplexTotalMono && -1 != dimplexTotalColor) {
					// Dimplex impressions are added to the combined total only if both the mono
					// and colour queries returned a count. If either one returned -1, the total
					// goes out unadjusted rather than half-adjusted. For example, mono 40 and
					// colour 25 would add 65 to the total, but mono 40 and colour -1 adds nothing.
					addTotalDimplexPageCounts(monoColorTotalPageCounts, dimplexTotalMono, dimplexTotalColor);
				}
				PageCountsPile.addElement(monoColorTotalPageCounts);
				// This runs after the three totals so that the paper-size entries come after them
				// in the pile. It uses the arrays built in the constructor.
				querySumMonoColorPaperSizeCounts(PageCountsPile, comboPaperSizes, monoPaperSizes, colorPaperSizes);

				// The flag is set only after every query above has returned. If any query throws,
				// the next call starts again with a fresh pile.
				PageCountsQueried = true;
			}
		}

		/// <summary>
		///     queries the device for all the individual color tonerLevel data and adds them to the <paramref name="TonerInfoPile" /> pile data
		///     structure
		///     If its possible to take the device offline without causing errors we will also retrieve the serial number and
		///     manufacture date when the cartridge is inserted
		/// </summary>
		protected internal override void DoTonerInfoQueries() {
			// A one-shot guard like the page-count one. TonerInfoPile is replaced, not appended
			// to.
			if (!TonerInfosQueried) {
				TonerInfoPile = new Pile();

				TrackedInfo blackInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				TrackedInfo cyanInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
				TrackedInfo magentaInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
				TrackedInfo yellowInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

				// The flag becomes true only once the level query has returned. A later failure on
				// date, model, serial or verification still leaves the colour eligible for the
				// pile with whatever elements were already set.
				var queriedBlack = false;
				try {
					queryToner_Ink_Levels(blackInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					queriedBlack = true;
					queryConsumStatManufactDate(blackInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
						ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kCARTRIDGE_MANUFACTURE_DATE_ELEMENT");
					QueryConsumableModelNumber(blackInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
						ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
					queryConsumStatCartSerialNum(blackInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
						"kOID_BLACK_CART_SERIAL_NUMBER");
					// The index passed here must match the PRTMARKERSUPPLIESDESCRIP suffix and the
					// trap-table key for this colour. Black is "1", cyan "2", magenta "3", yellow
					// "4".
					RetrieveCartridgeVerificationInfo(blackInfo, "1");
				} catch (NoDataAddedException) { /*Too noisy without cartridge log*/
				}

				var queriedCyan = false;
				try {
					queryToner_Ink_Levels(cyanInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
					queriedCyan = true;
					queryConsumStatManufactDate(cyanInfo, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
						ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
					QueryConsumableModelNumber(cyanInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
						ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
					queryConsumStatCartSerialNum(cyanInfo, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
						"kOID_CYAN_CART_SERIAL_NUMBER");
					RetrieveCartridgeVerificationInfo(cyanInfo, "2");
				} catch (NoDataAddedException) { /*Too noisy without cartridge log*/
				}

				var queriedMagenta = false;
				try {
					queryToner_Ink_Levels(magentaInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
					queriedMagenta = true;
					queryConsumStatManufactDate(magentaInfo, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
						ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
					QueryConsumableModelNumber(magentaInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
						ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
					queryConsumStatCartSerialNum(magentaInfo, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
						"kOID_MAGENTA_CART_SERIAL_NUMBER");
					RetrieveCartridgeVerificationInfo(magentaInfo, "3");
				} catch (NoDataAddedException) { /*Too noisy without cartridge log*/
				}

				var queriedYellow = false;
				try {
					queryToner_Ink_Levels(yellowInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
					queriedYellow = true;
					queryConsumStatManufactDate(yellowInfo, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
						ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
					QueryConsumableModelNumber(yellowInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
						ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
					queryConsumStatCartSerialNum(yellowInfo, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
						"kOID_YELLOW_CART_SERIAL_NUMBER");
					RetrieveCartridgeVerificationInfo(yellowInfo, "4");
				} catch (NoDataAddedException) { /*Too noisy without cartridge log*/
				}

				// Query the trap table
				try {
					// The trap-table query maps alerts to colours using the keys "1" to "4". Each
					// key holds a one-item list containing the TrackedInfo object that was created
					// above. This lets alert state land on the same objects whose levels may
					// already be filled in.
					var colorInfosTable = Hashtable.Synchronized(new Hashtable());
					var blackInfoHoldingArray = ArrayList.Synchronized(new ArrayList(1));
					var cyanInfoHoldingArray = ArrayList.Synchronized(new ArrayList(1));
					var magentaInfoHoldingArray = ArrayList.Synchronized(new ArrayList(1));
					var yellowInfoHoldingArray = ArrayList.Synchronized(new ArrayList(1));
					blackInfoHoldingArray.Add(blackInfo);
					cyanInfoHoldingArray.Add(cyanInfo);
					magentaInfoHoldingArray.Add(magentaInfo);
					yellowInfoHoldingArray.Add(yellowInfo);
					colorInfosTable["1"] = blackInfoHoldingArray;
					colorInfosTable["2"] = cyanInfoHoldingArray;
					colorInfosTable["3"] = magentaInfoHoldingArray;
					colorInfosTable["4"] = yellowInfoHoldingArray;
					// A NoDataAddedException here is ignored. The colours still go into the pile
					// according to the level flags or any control-panel state that was already
					// set.
					queryTrapTable_Toner(colorInfosTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
				} catch (NoDataAddedException) { }

				// A colour is added if its level query succeeded, or if the trap table gave it a
				// control-panel state. A colour with neither is left out entirely instead of being
				// reported empty.
				if (queriedBlack) {
					TonerInfoPile.addElement(blackInfo);
				} else if (blackInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) {
					TonerInfoPile.addElement(blackInfo);
				}

				if (queriedCyan) {
					TonerInfoPile.addElement(cyanInfo);
				} else if (cyanInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) {
					TonerInfoPile.addElement(cyanInfo);
				}

				if (queriedMagenta) {
					TonerInfoPile.addElement(magentaInfo);
				} else if (magentaInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) {
					TonerInfoPile.addElement(magentaInfo);
				}

				if (queriedYellow) {
					TonerInfoPile.addElement(yellowInfo);
				} else if (yellowInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) {
					TonerInfoPile.addElement(yellowInfo);
				}

				TonerInfosQueried = true;
			}
		}

		/// <summary>
		///     gets the EIO information if supported on the given printer model and populate the <paramref name="EioInfoPile" />
		///     Pile data structure with EIO information
		/// </summary>
		protected internal override void DoEioInfoQueries() {
			if (!EioInfoQueried) {
				EioInfoPile = new Pile();
				queryEioInfo(EioInfoPile);
				EioInfoQueried = true;
			}
		}

		/// <summary>
		///     Builds an ArrayList of OIDs to be queried using SNMP for all the information that will compose the data with which
		///     the device
		///     bucket will return to the DeviceDataQueryInterfaceHandler.
		/// </summary>
		private void PopulateListWithSnmpTableGetOids() {
			// Only the trap-table OIDs go into the query list.
			OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
		}
	}
}
