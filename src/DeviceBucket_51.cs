using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using EapNetworkLib;
using log4net;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling {
	/// <summary>
	///     DeviceTemplate for printer "DUPLEXUNIT=on, EIO=0": HP LaserJet MFP M65a MHP, MHPCRD
	/// 
	///		Render -sys-modules SysVars
	///		------------------------------- Begin Output ------------------------------
	///		io1/slotinfo = 0:EMPTY
	/// 
	/// </summary>
	public class DeviceBucket_51 : HpTemplate {
		/// <summary>
		/// These are the plain SNMP GET OIDs that the toner and page-count queries read. They must
		/// stay in step with the OIDs used in DoTonerInfoQueries.
		/// </summary>
		private static string[] bucketLevelOidsToQuery = (new[] {
			SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
			SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
			SnmpDefs.kOID_BLACK_TONER_LEVEL,
			SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
			SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
			SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
			SnmpDefs.kOID_CYAN_TONER_LEVEL,
			SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
			SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
			SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
			SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
			SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
			SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
			SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
			SnmpDefs.kOID_YELLOW_TONER_LEVEL,
			SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
			SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
			SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
			SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER
		});
		/// <summary>
		///     constructor for Printer Template instance for HP LaserJet MFP M65a MHP, MHPCRD
		///     HP Colour MHPCRD M62x
		///     ".Color MFP Pro m62x";
		///     ".Color MFP Pro M65a";
		/// </summary>
		public DeviceBucket_51(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress) {
			// Add needed SNMP Table Walk OIDs
			// for Toner Level, Serial Number, Model Number, and Status Alert, etc
			// Only send one request
			PopulateListWithSnmpTableGetOids();
		}

		/// <summary>
		///     Gets the device's page counts over SNMP and populates the <xref cref="MPSBilling.HpTemplate.PageCountsPile"></xref>
		///     Pile data structure with the page count data.
		/// </summary>
		protected internal override void DoPageCountQueries() {
			// Runs once per instance until PageCountsQueried is cleared.
			if (!PageCountsQueried) {
				PageCountsPile = new Pile();

				// The combined entry holds the engine count and the duplex count on the same
				// object. The queries run in that order, before the entry is added.
				TrackedInfo basePageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				QueryEnginePageCount(basePageCounts);
				queryDuplexPageCount(basePageCounts);
				PageCountsPile.addElement(basePageCounts);

				// A separate colour entry. Pile order is combined first, then colour.
				TrackedInfo colorPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
				queryColorPageCount(colorPageCounts);
				PageCountsPile.addElement(colorPageCounts);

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
			// One-shot guard. Each colour follows the same level-first rule as the try blocks
			// below.
			if (!TonerInfosQueried) {
				TonerInfoPile = new Pile();

				TrackedInfo blackInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
				TrackedInfo cyanInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
				TrackedInfo magentaInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
				TrackedInfo yellowInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

				// The flag is set right after the level query. A later step that throws keeps the
				// colour eligible for the pile.
				var queriedBlack = false;
				try {
					queryToner_Ink_Levels(blackInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
					queriedBlack = true;
					queryConsumStatManufactDate(blackInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
						ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
					QueryConsumableModelNumber(blackInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
						ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
					queryConsumStatCartSerialNum(blackInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
						"kOID_BLACK_CART_SERIAL_NUMBER");
					// The verification index "1" to "4" must agree with the description suffix and
					// the trap-table key for the same colour.
					RetrieveCartridgeVerificationInfo(blackInfo, "1");
				} catch (NoDataAddedException) { /*Too noisy without cartridge log*/
				}

				var queriedCyan = false;
				try {
					queryToner_Ink_Levels(cyanInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
					queriedCyan = true;
					queryConsumStatManufactDate(cyanInfo, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
						ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kCARTRIDGE_MANUFACTURE_DATE_ELEMENT");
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
					// The keys "1" to "4" must match the colour indexes used above. Each list
					// wraps the TrackedInfo that is already being filled.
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
					// Alert codes 12 and 13 are passed for toner low and toner out.
					queryTrapTable_Toner(colorInfosTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
				} catch (NoDataAddedException) { }

				// A colour goes in the pile if its level was read, or if the trap table set its
				// control-panel state. Otherwise it is left out.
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
			// A one-shot guard. The EIO pile is rebuilt only after EioInfoQueried is cleared.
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
		private void PopulateListWithSnmpGetOids() {
			// Each bucket OID is wrapped as a single Get operation so that it can share the list
			// with the table-walk entries.
			OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));

			OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
			OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
			OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
			// The verification OIDs are registered per cartridge index "1" to "4", matching the
			// per-colour calls in DoTonerInfoQueries.
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
			OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
		}

		/// <summary>
		///     Builds an ArrayList of OIDs to be queried using SNMP for all the information that will compose the data with which
		///     the device
		///     bucket will return to the DeviceDataQueryInterfaceHandler.
		/// </summary>
		private void PopulateListWithSnmpTableGetOids() {
			// Table-walk OIDs for the toner trap table.
			OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
		}
	}
}
