using System;
using System.Collections.Generic;
using EapNetworkLib;
using MPSBilling.Protocols;

namespace MPSBilling
{
	public static partial class RetrieveOids
	{
		/// <summary>
		/// The first row that HpTemplate.query4500_8500ControlPanelAlert reads of each alert-table
		/// column.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> Query45008500ControlPanelAlertOids = GetNext(
			SnmpDefs.kOID_PRTALERT_CODE,
			SnmpDefs.kOID_PRTALERT_GROUP,
			SnmpDefs.kOID_PRTALERT_GROUP_INDEX);

		/// <summary>
		/// The first row that HpTemplate.query4550ControlPanelAlert reads of each alert-table column.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> Query4550ControlPanelAlertOids = GetNext(
			SnmpDefs.kOID_PRTALERT_CODE,
			SnmpDefs.kOID_PRTALERT_GROUP,
			SnmpDefs.kOID_PRTALERT_GROUP_INDEX);

		/// <summary>
		/// The first row that HpTemplate.query8550ControlPanelAlert reads of each alert-table column.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> Query8550ControlPanelAlertOids = GetNext(
			SnmpDefs.kOID_PRTALERT_CODE,
			SnmpDefs.kOID_PRTALERT_GROUP,
			SnmpDefs.kOID_PRTALERT_GROUP_INDEX);

		/// <summary>
		/// The objects HpTemplate.queryEioInfo(Pile) reads of each slot.
		/// </summary>
		public static List<Tuple<SnmpGetOperationType, string>> QueryEioInfoOids()
		{
			var oids = new List<Tuple<SnmpGetOperationType, string>>();
			for (int slot = SnmpDefs.kEIO_SLOT_NUMBER_1; slot <= SnmpDefs.kEIO_SLOT_NUMBER_4; slot++)
			{
				string slotOid = SnmpDefs.kOID_PREFIX_EIO_SLOTx + slot;
				oids.Add(Tuple.Create(SnmpGetOperationType.Get, slotOid + SnmpDefs.kOID_POSTFIX_EIO_SLOTx_TYPE));
				oids.Add(Tuple.Create(SnmpGetOperationType.Get, slotOid + SnmpDefs.kOID_POSTFIX_EIO_SLOTx_MODEL_NAME));
				oids.Add(Tuple.Create(SnmpGetOperationType.Get, slotOid + SnmpDefs.kOID_POSTFIX_EIO_SLOTx_MANUF_INFO));
			}
			return oids;
		}
	}
}
