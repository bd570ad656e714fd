using System;
using System.Collections;
using System.Globalization;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
	/// <summary>
	/// The HP status queries: supply states from the control-panel alerts and from status bits,
	/// status registers read as integers, and the add-on (EIO) cards.
	/// </summary>
	public abstract partial class HpTemplate
	{
		/// <summary>
		/// Number of toners at the head of each control-panel supply layout (supply indexes 1 to 4);
		/// the supplies after them are maintenance kits.
		/// </summary>
		private const int kCONTROL_PANEL_TONERS = 4;

		/// <summary>
		/// The marker supplies of each family by supply index (entry i is supply i + 1): the four
		/// toners, then the kits.
		/// </summary>
		private static readonly string[] k4500_8500ControlPanelSupplies =
		{
			ApplianceDefs.kATTR_BLACK, ApplianceDefs.kATTR_CYAN, ApplianceDefs.kATTR_MAGENTA, ApplianceDefs.kATTR_YELLOW,
			ApplianceDefs.kATTR_BLACK_DRUM, ApplianceDefs.kATTR_CYAN_DRUM, ApplianceDefs.kATTR_MAGENTA_DRUM, ApplianceDefs.kATTR_YELLOW_DRUM,
			ApplianceDefs.kATTR_TRANSFER, ApplianceDefs.kATTR_FUSER
		};

		private static readonly string[] k4550ControlPanelSupplies =
		{
			ApplianceDefs.kATTR_BLACK, ApplianceDefs.kATTR_CYAN, ApplianceDefs.kATTR_MAGENTA, ApplianceDefs.kATTR_YELLOW,
			ApplianceDefs.kATTR_DRUM, ApplianceDefs.kATTR_TRANSFER, ApplianceDefs.kATTR_FUSER
		};

		private static readonly string[] k8550ControlPanelSupplies =
		{
			ApplianceDefs.kATTR_BLACK, ApplianceDefs.kATTR_CYAN, ApplianceDefs.kATTR_MAGENTA, ApplianceDefs.kATTR_YELLOW,
			ApplianceDefs.kATTR_TRANSFER, ApplianceDefs.kATTR_FUSER, ApplianceDefs.kATTR_CLEANING
		};

		#region control-panel alerts
		protected internal void query4500_8500ControlPanelAlert(Pile tonerInfos, Pile consumables)
		{
			queryControlPanelAlert(tonerInfos, consumables, k4500_8500ControlPanelSupplies);
		}

		protected internal void query4550ControlPanelAlert(Pile tonerInfos, Pile consumables)
		{
			queryControlPanelAlert(tonerInfos, consumables, k4550ControlPanelSupplies);
		}

		protected internal void query8550ControlPanelAlert(Pile tonerInfos, Pile consumables)
		{
			queryControlPanelAlert(tonerInfos, consumables, k8550ControlPanelSupplies);
		}

		/// <summary>
		/// Reads the alerts the device shows (the Printer MIB alert table) and gives each supply of
		/// the layout the state of its marker-supply alerts: low for almost empty or life almost
		/// over, out for empty or life over; out is never turned back into low. A toner is added to
		/// tonerInfos only with an alert, as its control-panel state; every kit is added to
		/// consumables, OK without an alert, and with an alert also as its control-panel state. A
		/// failed read of the table throws NoDataAddedException and adds nothing.
		/// </summary>
		private void queryControlPanelAlert(Pile tonerInfos, Pile consumables, string[] supplies)
		{
			var states = new string[supplies.Length];
			foreach (string[] alert in queryAlertTableRows(SnmpDefs.kOID_PRTALERT_CODE, SnmpDefs.kOID_PRTALERT_GROUP, SnmpDefs.kOID_PRTALERT_GROUP_INDEX))
			{
				int supplyIndex;
				if (!alert[1].Equals(SnmpDefs.kALERT_TONER_GROUP_11)
					|| !int.TryParse(alert[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out supplyIndex)
					|| supplyIndex < 1 || supplyIndex > supplies.Length)
				{
					continue;
				}
				string state = null;
				if (alert[0].Equals(SnmpDefs.kALERT_TONER_OUT_13) || alert[0].Equals(SnmpDefs.kALERT_TONER_OUT_11))
				{
					state = SnmpDefs.kALERT_OUT;
				}
				else if (alert[0].Equals(SnmpDefs.kALERT_TONER_LOW_12) || alert[0].Equals(SnmpDefs.kALERT_TONER_LOW_10))
				{
					state = SnmpDefs.kALERT_LOW;
				}
				if (state != null && !SnmpDefs.kALERT_OUT.Equals(states[supplyIndex - 1]))
				{
					states[supplyIndex - 1] = state;
				}
			}

			for (int i = 0; i < supplies.Length; i++)
			{
				if (i < kCONTROL_PANEL_TONERS)
				{
					if (states[i] != null)
					{
						TrackedInfo tonerInfo = CreateTonerInfo(supplies[i]);
						AddTextInfo(tonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, states[i]);
						tonerInfos.addElement(tonerInfo);
					}
				}
				else
				{
					TrackedInfo consumable = CreateConsumable(supplies[i]);
					AddTextInfo(consumable, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, states[i] ?? SnmpDefs.kALERT_OK);
					if (states[i] != null)
					{
						AddTextInfo(consumable, ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, states[i]);
					}
					consumables.addElement(consumable);
				}
			}
		}
		#endregion

		#region status bits
		/// <summary>
		/// Where the mask's bit is set in bits, sets state as the control-panel state of every
		/// entry that trapHash lists under colorKey (a kALERT_* colour key), leaving an entry that
		/// is already out as it is.
		/// </summary>
		protected internal void decodeConsumableBitsAndSetControlPanelState(Hashtable trapHash, string colorKey, sbyte bits, string state, int mask)
		{
			IList tonerInfos = trapHash[colorKey] as IList;
			if ((bits & mask) == 0 || tonerInfos == null)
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

		/// <summary>
		/// Row i of byteMasks is {byte index, mask} and row i of elementValues {element name,
		/// value}: where the byte at that index has a bit of the mask set, the value is set under
		/// the element name. Rows are applied in order, so a later match replaces an earlier one
		/// of the same element; a byte index past the end of bytes matches nothing.
		/// </summary>
		protected internal void decodeByteResults_AddTextInfoElement(TrackedInfo info, sbyte[] bytes, sbyte[][] byteMasks, string[][] elementValues)
		{
			for (int i = 0; i < byteMasks.Length; i++)
			{
				int byteIndex = byteMasks[i][0];
				if (byteIndex < bytes.Length && (bytes[byteIndex] & byteMasks[i][1]) != 0)
				{
					AddTextInfo(info, elementValues[i][0], elementValues[i][1]);
				}
			}
		}

		/// <summary>
		/// The octets as a big-endian integer (the first octet the most significant), so that bit
		/// n of the result is bit n of the register; of a longer value the last four octets count.
		/// </summary>
		protected internal int convertBytesToInt(sbyte[] bytes)
		{
			int value = 0;
			foreach (sbyte b in bytes)
			{
				value = (value << 8) | (b & 0xFF);
			}
			return value;
		}
		#endregion

		#region EIO cards
		/// <summary>
		/// Adds one entry to eioInfos for each add-on card in slots kEIO_SLOT_NUMBER_1 to
		/// kEIO_SLOT_NUMBER_4.
		/// </summary>
		protected internal void queryEioInfo(Pile eioInfos)
		{
			for (int slot = SnmpDefs.kEIO_SLOT_NUMBER_1; slot <= SnmpDefs.kEIO_SLOT_NUMBER_4; slot++)
			{
				queryEioInfo(eioInfos, slot);
			}
		}

		/// <summary>
		/// Adds an entry to eioInfos for the card in the slot: the slot number, the card type, and
		/// its model name and manufacturer information where the card reports them. A slot whose
		/// type is unsupported holds no card and adds nothing; any other failure is thrown.
		/// </summary>
		protected internal void queryEioInfo(Pile eioInfos, int slot)
		{
			string slotOid = SnmpDefs.kOID_PREFIX_EIO_SLOTx + slot;
			string slotName = "kOID_PREFIX_EIO_SLOTx" + slot;
			string type;
			try
			{
				type = QueryIntegerObject(slotOid + SnmpDefs.kOID_POSTFIX_EIO_SLOTx_TYPE, slotName + "kOID_POSTFIX_EIO_SLOTx_TYPE");
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				return;
			}

			var eioInfo = new TrackedInfo();
			AddTextInfo(eioInfo, ApplianceDefs.kEIO_SLOT_ELEMENT, slot.ToString(CultureInfo.InvariantCulture));
			AddTextInfo(eioInfo, ApplianceDefs.kEIO_TYPE_ELEMENT, type);
			queryEioText(eioInfo, ApplianceDefs.kEIO_MODEL_NAME_ELEMENT, slotOid + SnmpDefs.kOID_POSTFIX_EIO_SLOTx_MODEL_NAME, slotName + "kOID_POSTFIX_EIO_SLOTx_MODEL_NAME");
			queryEioText(eioInfo, ApplianceDefs.kEIO_MANUF_INFO_ELEMENT, slotOid + SnmpDefs.kOID_POSTFIX_EIO_SLOTx_MANUF_INFO, slotName + "kOID_POSTFIX_EIO_SLOTx_MANUF_INFO");
			eioInfos.addElement(eioInfo);
		}

		/// <summary>
		/// An unsupported object leaves the element out.
		/// </summary>
		private void queryEioText(TrackedInfo eioInfo, string elementName, string oid, string name)
		{
			try
			{
				AddTextInfo(eioInfo, elementName, QueryAsciiStringObject(oid, name));
			}
			catch (DeviceQueryUnsupportedOidException)
			{
			}
		}
		#endregion
	}
}
