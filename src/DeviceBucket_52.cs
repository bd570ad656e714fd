using EapNetworkLib;
using log4net;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling {
	/// <summary>
	/// Mono bucket. It reports only the combined page count and one black toner entry, and it does
	/// no EIO query.
	/// </summary>
	public class DeviceBucket_52 : HpTemplate {
		/// <summary>
		///     constructor for Device Template instance for HP LaserJet MFP 420, 425, 431mfp, 431f
		///     model bucket: "DUPLEXUNIT=on; EIO=0" HP Pro MFP 4101, 4102, 4103, 4104, 9121mfp, 9122mfp, 9123mfp, 9124mfp
		///     or Enterprise MFP 9125, 9130mfp, 9131mfp, 9132mfp, 9133mfp, 9134, 9135mfp, 9140mfp, 9520mfp, 9525mfp, 9530mfp,
		///     including the "f" variants and the "z" variants of this printer model
		/// </summary>
		public DeviceBucket_52(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress) {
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
			// One-shot guard. Only the combined entry is produced, with engine and duplex counts
			// on the same object.
			if (!PageCountsQueried) {
				PageCountsPile = new Pile();

				TrackedInfo basePageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
				QueryEnginePageCount(basePageCounts);
				queryDuplexPageCount(basePageCounts);
				PageCountsPile.addElement(basePageCounts);

				PageCountsQueried = true;
			}
		}

		/// <summary>
		///     queries the device for the black toner state and adds it to the <paramref name="TonerInfoPile" /> pile data
		///     structure
		/// </summary>
		protected internal override void DoTonerInfoQueries() {
			// Black toner state comes only from the trap table, as a two-state alert, not from a
			// level reading.
			if (!TonerInfosQueried) {
				var queriedBlack = false;
				TonerInfoPile = new Pile();

				TrackedInfo blackInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

				try {
					// The alert is matched by severity 3, group 10 and code 1104.
					queryTrapTable_BiStateToner(blackInfo, SnmpDefs.kALERT_SEVERITY_3, SnmpDefs.kALERT_GROUP_10, SnmpDefs.kALERT_TONER_LOW_1104);
					queriedBlack = true;
				} catch (NoDataAddedException) { /*Too noisy without cartridge log*/
				}

				// If the trap table threw NoDataAddedException, no black entry is added and the
				// pile stays empty.
				if (queriedBlack) {
					TonerInfoPile.addElement(blackInfo);
				}
				TonerInfosQueried = true;
			}
		}

		/// <summary>
		///     Builds an ArrayList of OIDs to be queried using SNMP for all the information that will compose the data with which
		///     the device
		///     bucket will return to the DeviceDataQueryInterfaceHandler.
		/// </summary>
		private void PopulateListWithSnmpGetOids() {
			OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
			OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
		}

		/// <summary>
		///     Builds an ArrayList of OIDs to be queried using SNMP for all the information that will compose the data with which
		///     the device
		///     bucket will return to the DeviceDataQueryInterfaceHandler.
		/// </summary>
		private void PopulateListWithSnmpTableGetOids() {
			// Only the two-state trap-table OIDs are registered here.
			OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableBiStateToner);
		}
	}
}
