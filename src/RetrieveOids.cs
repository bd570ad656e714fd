using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Protocols;

namespace MPSBilling
{
	/// <summary>
	/// For each query method, the OIDs it asks for, with the operation it asks with. Device classes
	/// register them so that DeviceTemplate.QueryCompositeSnmpOidsValues fetches them together.
	/// </summary>
	public static partial class RetrieveOids
	{
		/// <summary>
		/// The first row that CanonTemplate.queryCanonTrapTable_Toner reads of each column.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonTrapTableTonerOids = GetNext(
			SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY,
			SnmpDefs.kOID_PRTALERT_GROUP,
			SnmpDefs.kOID_PRTALERT_CODE,
			SnmpDefs.kOID_CANON_MFP_ALERT_CODE);

		/// <summary>
		/// The first row that CanonTemplate.queryCanonTrapTable_Toner_Bucket3003 reads of each
		/// column, and the detected error state.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonTrapTableTonerBucket3003Oids = GetNext(
			SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY,
			SnmpDefs.kOID_PRTALERT_GROUP,
			SnmpDefs.kOID_PRTALERT_CODE,
			SnmpDefs.kOID_CANON_MFP_ALERT_CODE,
			SnmpDefs.kOID_HR_PRINTER_DETECT_ERROR_STATE);

		/// <summary>
		/// The first row that CanonTemplate.queryCanonTrapTable_Waste_Toner_Bottle reads of each
		/// column, and the detected error state.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryCanonTrapTableWasteTonerBottleOids = GetNext(
			SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY,
			SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL,
			SnmpDefs.kOID_PRTALERT_TRAININGLEVEL,
			SnmpDefs.kOID_CANON_MFP_ALERT_DESCRIP,
			SnmpDefs.kOID_CANON_MFP_ALERT_CODE,
			SnmpDefs.kOID_CANON_MFP_STATUS_CODE,
			SnmpDefs.kOID_CANON_MFP_ALERT_TRAINING,
			SnmpDefs.kOID_PRTALERT_GROUP,
			SnmpDefs.kOID_PRTALERT_DESCRIPTION,
			SnmpDefs.kOID_PRTALERT_CODE,
			SnmpDefs.kOID_HR_PRINTER_DETECT_ERROR_STATE);

		private static List<Tuple<SnmpGetOperationType, string>> GetNext(params string[] oids)
		{
			return oids.Select(x => Tuple.Create(SnmpGetOperationType.GetNext, x)).ToList();
		}
	}
}
