using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
	/// <summary>
	/// The HP supply queries: toner and ink levels, alert-table toner states, print heads and the
	/// cartridge data. Each query adds to the TrackedInfo it is handed; a query that adds nothing
	/// throws NoDataAddedException, which the device classes catch to leave the entry out.
	/// </summary>
	public abstract partial class HpTemplate
	{
		/// <summary>
		/// Newer print head firmware counts the usage in thousandths of the unit older firmware
		/// counts in; queryPrintHeadConsumption divides by this to report the older unit.
		/// </summary>
		internal const long kPRINT_HEAD_USAGE_COUNT_SCALE = 1000;

		#region alert table
		/// <summary>
		/// Walks the Printer MIB alert table and sets the control-panel state of the entries that
		/// trapHash lists under each marker-supply alert's supply index (prtAlertGroupIndex): low
		/// for lowAlertCode, out for outAlertCode. An out state is never turned back into low.
		/// The table being read to its end without a matching alert adds nothing and is no
		/// failure; a failed read throws NoDataAddedException.
		/// </summary>
		protected internal void queryTrapTable_Toner(Hashtable trapHash, string lowAlertCode, string outAlertCode)
		{
			foreach (string[] alert in queryAlertTableRows(SnmpDefs.kOID_PRTALERT_CODE, SnmpDefs.kOID_PRTALERT_GROUP, SnmpDefs.kOID_PRTALERT_GROUP_INDEX))
			{
				if (!alert[1].Equals(SnmpDefs.kALERT_TONER_GROUP_11))
				{
					continue;
				}
				if (alert[0].Equals(outAlertCode))
				{
					addTrapControlPanelState(trapHash[alert[2]] as IList, SnmpDefs.kALERT_OUT);
				}
				else if (alert[0].Equals(lowAlertCode))
				{
					addTrapControlPanelState(trapHash[alert[2]] as IList, SnmpDefs.kALERT_LOW);
				}
			}
		}

		/// <summary>
		/// Toner that has two states, told by the alert table alone: low while an alert of the
		/// given severity, group and code is present, otherwise OK. The state is the level, and a
		/// low one the control-panel state too. A failed read of the table throws
		/// NoDataAddedException.
		/// </summary>
		protected internal void queryTrapTable_BiStateToner(TrackedInfo tonerInfo, string severity, string group, string lowAlertCode)
		{
			string state = SnmpDefs.kALERT_OK;
			foreach (string[] alert in queryAlertTableRows(SnmpDefs.kOID_PRTALERT_CODE, SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL, SnmpDefs.kOID_PRTALERT_GROUP))
			{
				if (alert[0].Equals(lowAlertCode) && alert[1].Equals(severity) && alert[2].Equals(group))
				{
					state = SnmpDefs.kALERT_LOW;
				}
			}
			AddTextInfo(tonerInfo, ApplianceDefs.kTONERLEVEL_ELEMENT, state);
			if (state.Equals(SnmpDefs.kALERT_LOW))
			{
				AddTextInfo(tonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, state);
			}
		}

		/// <summary>
		/// The alert table, one row after another by GETNEXT on the first column: for each row the
		/// values of columnOids in their order. The other columns are read at the same row, through
		/// the index of the row before it. The walk ends where the answer leaves the first column or
		/// the device has nothing further; any other failure throws NoDataAddedException.
		/// </summary>
		private List<string[]> queryAlertTableRows(params string[] columnOids)
		{
			var rows = new List<string[]>();
			string index = "";
			try
			{
				while (true)
				{
					string row = QueryTableRowObject(columnOids[0] + index, columnOids[0] + index);
					int colon = row.IndexOf(':');
					string returnedOid = row.Substring(1, colon - 1);
					if (!returnedOid.StartsWith(columnOids[0] + ".", StringComparison.Ordinal))
					{
						break;
					}

					var values = new string[columnOids.Length];
					values[0] = row.Substring(colon + 1, row.Length - colon - 2);
					for (int column = 1; column < columnOids.Length; column++)
					{
						values[column] = GetNextValue(columnOids[column], index);
					}
					rows.Add(values);

					string nextIndex = returnedOid.Substring(columnOids[0].Length);
					if (nextIndex.Equals(index))
					{
						break;
					}
					index = nextIndex;
				}
			}
			catch (DeviceQueryUnsupportedOidException)
			{
			}
			catch (DeviceQueryException e)
			{
				throw new NoDataAddedException("Caught query exception for alert table at " + columnOids[0] + index + ": " + e.Message);
			}
			return rows;
		}

		/// <summary>
		/// Sets the control-panel state of every entry of the list (none when the list is null),
		/// leaving an entry that is already out as it is.
		/// </summary>
		private void addTrapControlPanelState(IList tonerInfos, string state)
		{
			if (tonerInfos == null)
			{
				return;
			}
			foreach (TrackedInfo tonerInfo in tonerInfos)
			{
				TrackedInfo current = tonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
				if (current == null || !SnmpDefs.kALERT_OUT.Equals(current.Value))
				{
					AddTextInfo(tonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, state);
				}
			}
		}
		#endregion

		#region levels
		/// <summary>
		/// A level read from a device that tells three states, full, low and out: a level at the
		/// maximum (or above, or with no maximum known) is OK, -3 (some remains) or a level below
		/// the maximum is low, 0 is out. Any other marker, or a failed query, adds nothing.
		/// </summary>
		protected internal void queryTriStateTonerLevel(TrackedInfo tonerInfo, string levelOid, string maxOid, string levelName, string maxName)
		{
			int level = querySupplyLevel(levelOid, levelName);
			string state;
			if (level == 0)
			{
				state = SnmpDefs.kALERT_OUT;
			}
			else if (level == -3)
			{
				state = SnmpDefs.kALERT_LOW;
			}
			else if (level > 0)
			{
				int max = querySupplyLevel(maxOid, maxName);
				state = (max > 0 && level < max) ? SnmpDefs.kALERT_LOW : SnmpDefs.kALERT_OK;
			}
			else
			{
				throw new NoDataAddedException("No toner state in " + levelName + ": " + level);
			}
			AddTextInfo(tonerInfo, ApplianceDefs.kTONERLEVEL_ELEMENT, state);
		}

		/// <summary>
		/// A level read from a device that tells two states only: some toner remains (a positive
		/// level, or -3) is OK, none (0) is out. Any other marker, or a failed query, adds nothing.
		/// </summary>
		protected internal void queryBiStateTonerLevel(TrackedInfo tonerInfo, string levelOid)
		{
			int level = querySupplyLevel(levelOid, levelOid);
			string state;
			if (level > 0 || level == -3)
			{
				state = SnmpDefs.kALERT_OK;
			}
			else if (level == 0)
			{
				state = SnmpDefs.kALERT_OUT;
			}
			else
			{
				throw new NoDataAddedException("No toner state in " + levelOid + ": " + level);
			}
			AddTextInfo(tonerInfo, ApplianceDefs.kTONERLEVEL_ELEMENT, state);
		}

		/// <summary>
		/// A toner level the device reports as the percentage remaining, with no maximum to read:
		/// -3 (some remains) is low; any other marker, or a failed query, adds nothing.
		/// </summary>
		protected internal void queryHawksTonerLevel(TrackedInfo tonerInfo, string levelOid)
		{
			AddTextInfo(tonerInfo, ApplianceDefs.kTONERLEVEL_ELEMENT, supplyLevelText(querySupplyLevel(levelOid, levelOid), false, levelOid));
		}

		/// <summary>
		/// An ink level the device reports as the percentage remaining: -3 (some remains) is low,
		/// -2 (the device cannot tell) is unknown and still counts as data; any other marker, or a
		/// failed query, adds nothing.
		/// </summary>
		protected internal void queryInkLevel(TrackedInfo tonerInfo, string levelOid, string name)
		{
			AddTextInfo(tonerInfo, ApplianceDefs.kTONERLEVEL_ELEMENT, supplyLevelText(querySupplyLevel(levelOid, name), true, name));
		}

		/// <summary>
		/// A maintenance kit's level as the percentage of its maximum capacity remaining: -3 (some
		/// remains) is low, and -2 (the device cannot tell), or a maximum that is not positive, is
		/// unknown and still counts as data; any other marker, or a failed query, adds nothing.
		/// </summary>
		protected internal void queryMaintenanceKitsCheckForNeg2(TrackedInfo consumableInfo, string levelOid, string maxOid, string levelName, string maxName)
		{
			int level = querySupplyLevel(levelOid, levelName);
			string levelStr;
			if (level >= 0)
			{
				int max = querySupplyLevel(maxOid, maxName);
				levelStr = max > 0 ? (level * 100 / max).ToString(CultureInfo.InvariantCulture) : SnmpDefs.kALERT_UNKNOWN;
			}
			else
			{
				levelStr = supplyLevelText(level, true, levelName);
			}
			AddTextInfo(consumableInfo, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, levelStr);
		}

		/// <summary>
		/// A level that is a percentage as it stands, or its marker: -3 is low, -2 unknown where
		/// unknownIsData; any other negative value throws NoDataAddedException.
		/// </summary>
		private static string supplyLevelText(int level, bool unknownIsData, string name)
		{
			if (level >= 0)
			{
				return level.ToString(CultureInfo.InvariantCulture);
			}
			if (level == -3)
			{
				return SnmpDefs.kALERT_LOW;
			}
			if (level == -2 && unknownIsData)
			{
				return SnmpDefs.kALERT_UNKNOWN;
			}
			throw new NoDataAddedException("No level in " + name + ": " + level);
		}

		/// <summary>
		/// An integer object; a failed query or a value that is not a number throws
		/// NoDataAddedException.
		/// </summary>
		private int querySupplyLevel(string oid, string name)
		{
			string value;
			try
			{
				value = QueryIntegerObject(oid, name);
			}
			catch (DeviceQueryException e)
			{
				throw new NoDataAddedException("Caught query exception for " + name + ": " + e.Message);
			}
			int level;
			if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out level))
			{
				throw new NoDataAddedException("Not a level in " + name + ": " + value);
			}
			return level;
		}
		#endregion

		#region print heads
		/// <summary>
		/// Sets elementName to the print head's status as the device reports it.
		/// </summary>
		protected internal void queryPrintHeadStatus(TrackedInfo tonerInfo, string oid, string elementName, string name)
		{
			try
			{
				AddTextInfo(tonerInfo, elementName, QueryIntegerObject(oid, name));
			}
			catch (DeviceQueryException e)
			{
				throw new NoDataAddedException("Caught query exception for " + name + ": " + e.Message);
			}
		}

		/// <summary>
		/// Whether the print head cleaner's user-reported status is replaceStatus. A device without
		/// the object has no cleaner to replace; any other failure throws NoDataAddedException.
		/// </summary>
		protected internal bool queryPrintHeadCleanerStatus(string oid, int replaceStatus, string name)
		{
			try
			{
				int status;
				return int.TryParse(QueryIntegerObject(oid, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out status) && status == replaceStatus;
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				return false;
			}
			catch (DeviceQueryException e)
			{
				throw new NoDataAddedException("Caught query exception for " + name + ": " + e.Message);
			}
		}

		/// <summary>
		/// Sets elementName to the print head's total usage count as newer firmware reports it,
		/// scaled down to the unit of older firmware.
		/// </summary>
		protected internal void queryPrintHeadConsumption(TrackedInfo tonerInfo, string oid, string elementName, string name)
		{
			AddTextInfo(tonerInfo, elementName, (queryPrintHeadUsageCount(oid, name) / kPRINT_HEAD_USAGE_COUNT_SCALE).ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Sets elementName to the print head's total usage count as older firmware reports it.
		/// </summary>
		protected internal void queryPrintHeadConsumption_NoDivision(TrackedInfo tonerInfo, string oid, string elementName, string name)
		{
			AddTextInfo(tonerInfo, elementName, queryPrintHeadUsageCount(oid, name).ToString(CultureInfo.InvariantCulture));
		}

		private long queryPrintHeadUsageCount(string oid, string name)
		{
			string value;
			try
			{
				value = QueryCounter32Object(oid, name);
			}
			catch (DeviceQueryException e)
			{
				throw new NoDataAddedException("Caught query exception for " + name + ": " + e.Message);
			}
			long count;
			if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
			{
				throw new NoDataAddedException("Not a usage count in " + name + ": " + value);
			}
			return count;
		}
		#endregion

		#region cartridge data
		/// <summary>
		/// Sets elementName to the supply's part number.
		/// </summary>
		protected internal void queryPartNumber(TrackedInfo tonerInfo, string oid, string elementName, string name)
		{
			QueryConsumableModelNumber(tonerInfo, oid, elementName, name);
		}

		/// <summary>
		/// Sets elementName to the cartridge's serial number.
		/// </summary>
		protected internal void queryConsumStatCartSerialNum(TrackedInfo tonerInfo, string oid, string elementName, string name)
		{
			QueryConsumableModelNumber(tonerInfo, oid, elementName, name);
		}

		/// <summary>
		/// Sets elementName to the cartridge's manufacture date.
		/// </summary>
		protected internal void queryConsumStatManufactDate(TrackedInfo tonerInfo, string oid, string elementName, string name)
		{
			QueryConsumableModelNumber(tonerInfo, oid, elementName, name);
		}

		/// <summary>
		/// Sets the cartridge validation data of supply index (the consumable status objects of
		/// row index, binary ones as hexadecimal text) and the firmware date code. An object the
		/// device lacks is left out; no object at all, or any other failure, throws
		/// NoDataAddedException.
		/// </summary>
		protected internal void RetrieveCartridgeVerificationInfo(TrackedInfo tonerInfo, string index)
		{
			string suffix = index + ".0";
			bool added = false;
			added |= addCartridgeVerificationInfo(tonerInfo, ApplianceDefs.kCONSUMABLE_STATUS_CARTRIDGE_MODEL_ELEMENT, "kOID_CONSUMABLE_STATUS_CARTRIDGE_MODEL" + suffix,
				name => QueryAsciiStringObject(SnmpDefs.kOID_CONSUMABLE_STATUS_CARTRIDGE_MODEL + suffix, name));
			added |= addCartridgeVerificationInfo(tonerInfo, ApplianceDefs.kCONSUMABLE_STATUS_TOTAL_CAPACITY_ELEMENT, "kOID_CONSUMABLE_STATUS_TOTAL_CAPACITY" + suffix,
				name => QueryIntegerObject(SnmpDefs.kOID_CONSUMABLE_STATUS_TOTAL_CAPACITY + suffix, name));
			added |= addCartridgeVerificationInfo(tonerInfo, ApplianceDefs.kCONSUMABLE_STATUS_MANUFACTURING_DATE_ELEMENT, "kOID_CONSUMABLE_STATUS_MANUFACTURING_DATE" + suffix,
				name => QueryAsciiStringObject(SnmpDefs.kOID_CONSUMABLE_STATUS_MANUFACTURING_DATE + suffix, name));
			added |= addCartridgeVerificationInfo(tonerInfo, ApplianceDefs.kCONSUMABLE_STATUS_SERIAL_NUMBER_ELEMENT, "kOID_CONSUMABLE_STATUS_SERIAL_NUMBER" + suffix,
				name => QueryAsciiStringObject(SnmpDefs.kOID_CONSUMABLE_STATUS_SERIAL_NUMBER + suffix, name));
			added |= addCartridgeVerificationInfo(tonerInfo, ApplianceDefs.kCONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE_ELEMENT, "kOID_CONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE" + suffix,
				name => supplyBytesToHex(QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_STATUS_MANUFACTURING_DIGITAL_SIGNATURE + suffix, name)));
			added |= addCartridgeVerificationInfo(tonerInfo, ApplianceDefs.kCONSUMABLE_CURRENT_STATE_ELEMENT, "kOID_CONSUMABLE_CURRENT_STATE" + suffix,
				name => supplyBytesToHex(QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + suffix, name)));
			if (!added)
			{
				throw new NoDataAddedException("No cartridge verification data for supply " + index);
			}
			addCartridgeVerificationInfo(tonerInfo, ApplianceDefs.kFIRMWARE_DATE_CODE_ELEMENT, "kOID_FIRMWARE_DATE_CODE",
				name => QueryAsciiStringObject(SnmpDefs.kOID_FIRMWARE_DATE_CODE, name));
		}

		/// <summary>
		/// Sets elementName to the answer of query, handed name; false when the device lacks the
		/// object, and NoDataAddedException for any other failure.
		/// </summary>
		private bool addCartridgeVerificationInfo(TrackedInfo tonerInfo, string elementName, string name, Func<string, string> query)
		{
			try
			{
				AddTextInfo(tonerInfo, elementName, query(name));
				return true;
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				return false;
			}
			catch (DeviceQueryException e)
			{
				throw new NoDataAddedException("Caught query exception for " + name + ": " + e.Message);
			}
		}

		private static string supplyBytesToHex(sbyte[] bytes)
		{
			return BitConverter.ToString((byte[])(Array)bytes).Replace("-", "");
		}

		/// <summary>
		/// Whether the cartridge's current-state block, of which length bytes are read, is
		/// authentic: its status byte, statusOffset bytes after start, has every bit of validMask
		/// set. Sets the cartridge authentication to OK or failure and logs a failure.
		/// </summary>
		protected internal bool authenticateCartridge(TrackedInfo tonerInfo, sbyte[] currentState, int length, int start, int statusOffset, int validMask)
		{
			int statusIndex = start + statusOffset;
			bool authentic = statusIndex < length && (currentState[statusIndex] & validMask) == validMask;
			AddTextInfo(tonerInfo, ApplianceDefs.kCARTRIDGE_AUTHENTICATION_ELEMENT, authentic ? SnmpDefs.kALERT_OK : SnmpDefs.kALERT_FAILURE);
			if (!authentic)
			{
				Log.Log("cartridge authentication failed for " + tonerInfo.getAttribute(ApplianceDefs.kTONERCOLOR_ATTRIBUTE) + " at " + Address
					+ ": state " + supplyBytesToHex(currentState) + ", status byte " + statusIndex + ", mask " + validMask);
			}
			return authentic;
		}
		#endregion
	}
}
