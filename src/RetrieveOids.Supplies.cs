using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Protocols;

namespace MPSBilling
{
	public static partial class RetrieveOids
	{
		/// <summary>
		/// The first row that HpTemplate.queryTrapTable_Toner reads of each alert-table column.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryTrapTableToner = GetNext(
			SnmpDefs.kOID_PRTALERT_CODE,
			SnmpDefs.kOID_PRTALERT_GROUP,
			SnmpDefs.kOID_PRTALERT_GROUP_INDEX);

		/// <summary>
		/// The first row that HpTemplate.queryTrapTable_BiStateToner reads of each alert-table
		/// column.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryTrapTableBiStateToner = GetNext(
			SnmpDefs.kOID_PRTALERT_CODE,
			SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL,
			SnmpDefs.kOID_PRTALERT_GROUP);

		/// <summary>
		/// The objects HpTemplate.RetrieveCartridgeVerificationInfo reads for supply index.
		/// </summary>
		public static List<Tuple<SnmpGetOperationType, string>> RetrieveCartridgeVerificationInfoOids(string index)
		{
			string suffix = index + ".0";
			return new[]
			{
				SnmpDefs.kOID_CONSUMABLE_STATUS_CARTRIDGE_MODEL + suffix,
				SnmpDefs.kOID_CONSUMABLE_STATUS_TOTAL_CAPACITY + suffix,
				SnmpDefs.kOID_CONSUMABLE_STATUS_MANUFACTURING_DATE + suffix,
				SnmpDefs.kOID_CONSUMABLE_STATUS_SERIAL_NUMBER + suffix,
				SnmpDefs.kOID_CONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE + suffix,
				SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + suffix,
				SnmpDefs.kOID_FIRMWARE_DATE_CODE
			}.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)).ToList();
		}

		/// <summary>
		/// For ink supplies 1 to maxColors, the colour register and the level that the device
		/// classes read; without the colour registers where does24BitQueried says they were asked
		/// for already.
		/// </summary>
		public static List<Tuple<SnmpGetOperationType, string>> TonerInfoForEachCartridgeOids(int maxColors, bool does24BitQueried)
		{
			var oids = new List<Tuple<SnmpGetOperationType, string>>();
			for (int i = 1; i <= maxColors; i++)
			{
				if (!does24BitQueried)
				{
					oids.Add(Tuple.Create(SnmpGetOperationType.Get, SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_COLORS));
				}
				oids.Add(Tuple.Create(SnmpGetOperationType.Get, SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS));
			}
			return oids;
		}

		/// <summary>
		/// For print heads 1 to maxColors, the colour register and the test status that the device
		/// classes read; without the colour registers where does24BitQueried says they were asked
		/// for already.
		/// </summary>
		public static List<Tuple<SnmpGetOperationType, string>> TonerInfoForEachPrintHeadOids(int maxColors, bool does24BitQueried)
		{
			var oids = new List<Tuple<SnmpGetOperationType, string>>();
			for (int i = 1; i <= maxColors; i++)
			{
				if (!does24BitQueried)
				{
					oids.Add(Tuple.Create(SnmpGetOperationType.Get, SnmpDefs.kOID_PREFIX_AGENTx + i + SnmpDefs.kOID_POSTFIX_AGENTx_COLORS));
				}
				oids.Add(Tuple.Create(SnmpGetOperationType.Get, SnmpDefs.kOID_PREFIX_AGENTx + i + SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS));
			}
			return oids;
		}
	}
}
