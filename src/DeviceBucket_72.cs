/*
 * Reads ink levels, print-head test status and low and out alerts for up to kMAX_COLORS cartridge
 * slots and heads, plus one page-count record from queryDeskJetPageCount. DoTonerInfoQueries first
 * reads status registers into three bit masks with one bit per slot. It then walks the slots to
 * read each colour and level, walks the heads to read each status, and finally adds low and out
 * alerts for slots whose bit is not set in the missing mask. All records are gathered in a
 * per-call table keyed by colour name and copied into TonerInfoPile at the end. The static
 * _colorHash, shared by every instance, turns colour values into names.
 */
namespace MPSBilling
{
	using System;
	using System.Collections;
	using System.Globalization;
	// This device bucket 'expects' to inherit from HpTemplate
	using MPSBilling.Printers;
	using MPSBilling.Printers.Common;
	using MPSBilling.Protocols;
	using EapNetworkLib;
	using System.Collections.Generic;
	using System.Linq;
	
	public class DeviceBucket_72 : HpTemplate
	{
		/// <summary>
		/// These are the register OIDs that DoTonerInfoQueries reads. PopulateListWithSnmpGetOids
		/// turns them into Get operations.
		/// </summary>
		private static string[] bucketLevelOidsToQuery;
		/// <summary>
		/// This is static and shared by all instances. Its keys are the kINT_BIT_0 to kINT_BIT_3
		/// values and its values are colour names. It is read by whole value in the slot loops and
		/// bit by bit in createColorString.
		/// </summary>
		protected internal static Hashtable _colorHash;
		/// <summary>
		/// The static constructor sets this to 4. It sizes slotColors and bounds every slot and
		/// head loop.
		/// </summary>
		protected internal static int kMAX_COLORS;

		public DeviceBucket_72(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
			: base(credentials, deviceAddress)
		{
		}

		#region DoPageCountQueries
		protected internal override void DoPageCountQueries()
		{
			if (!PageCountsQueried)
			{
				PageCountsPile = new Pile();
				TrackedInfo tiPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                queryDeskJetPageCount(tiPageCounts);

                PageCountsPile.addElement(tiPageCounts);
                PageCountsQueried = true;
			}
		}
		#endregion DoPageCountQueries

		#region Toner Info Queries
		protected internal override void DoTonerInfoQueries()
		{
			if (!TonerInfosQueried)
			{
				TonerInfoPile = new Pile();

				// This is rebuilt on each query and keyed by colour name or combined head name, so
				// slots that report the same colour share one record.
				Hashtable tonerInfoHash = Hashtable.Synchronized(new Hashtable(6));

				// These are per-slot bit masks. If the first register read throws, all three stay
				// 0, no slot counts as missing, and the low and out loops are skipped.
				int missingRegister = 0;
				int outRegister = 0;
				int lowRegister = 0;

				try
				{
					// Engine-status bits 1 to 3 all feed missingRegister, so incorrect or failed
					// cartridges are skipped exactly like missing ones in every later loop.
					int engineStatus2 = queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_ENGINE_STATUS2_OJ, "kOID_ENGINE_STATUS2_OJ");
					if ((engineStatus2 & SnmpDefs.kINT_BIT_1) == SnmpDefs.kINT_BIT_1)
					{ // Cartridge missing
						missingRegister |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_MISSING, "kOID_CARTRIDGE_MISSING");
					}
					if ((engineStatus2 & SnmpDefs.kINT_BIT_2) == SnmpDefs.kINT_BIT_2)
					{ // At least one cartridge is of the wrong type
						missingRegister |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_INCORRECT, "kOID_CARTRIDGE_INCORRECT");
					}
					if ((engineStatus2 & SnmpDefs.kINT_BIT_3) == SnmpDefs.kINT_BIT_3)
					{ // At least one cartridge has failed
						missingRegister |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_FAILED, "kOID_CARTRIDGE_FAILED");
					}
					if ((engineStatus2 & SnmpDefs.kINT_BIT_0) == SnmpDefs.kINT_BIT_0)
					{ // Supply Out
						outRegister |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_OUT_OJ, "kOID_CARTRIDGE_OUT_OJ");
					}
					// This register is read whatever the engine status says. If it throws, the
					// bits already ORed into missingRegister and outRegister are kept.
					lowRegister |= queryRegister(SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_LOW, "kOID_CARTRIDGE_LOW");
				}
				catch (Exception)
				{
				}

				// This keeps each slot's colour value for the low and out loops. Slots that are
				// skipped or whose query fails keep 0.
				int[] slotColors = new int[kMAX_COLORS];

				for (int i = 1; i <= kMAX_COLORS; i++)
				{
					// Slot i owns bit i - 1. For example, slot 3 tests 1 << 2 = 4, and if that bit
					// is set in missingRegister the slot is not queried at all.
					int colorBit = 1 << (i - 1);
					if ((colorBit & missingRegister) != colorBit)
					{
						try
						{
							int color = queryRegister(SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_COLORS, "kOID_PREFIX_AGENT_SUPPLYx" + i + "kOID_POSTFIX_AGENT_SUPPLYx_COLORS");
							slotColors[i - 1] = color;
							string ink = QueryIntegerObject(SnmpDefs.kOID_PREFIX_AGENT_SUPPLYx + i + SnmpDefs.kOID_POSTFIX_AGENT_SUPPLYx_LEVELS, "kOID_PREFIX_AGENT_SUPPLYx" + i + "kOID_POSTFIX_AGENT_SUPPLYx_LEVELS");
							try
							{
								// Levels above 100 or below 0 become kALERT_UNKNOWN and exactly
								// 100 becomes kALERT_OK. Values from 0 to 99 stay as their numeric
								// text, for example "57".
								int inkAsInt = int.Parse(ink, CultureInfo.InvariantCulture);
								if ((inkAsInt > 100) || (inkAsInt < 0))
								{
									ink = SnmpDefs.kALERT_UNKNOWN;
								}
								else if (inkAsInt == 100)
								{
									ink = SnmpDefs.kALERT_OK;
								}
							}
							catch (FormatException)
							{
								ink = SnmpDefs.kALERT_UNKNOWN;
							}
							// One record is kept per colour name, so slots and heads that share a
							// colour add to the same TrackedInfo. A value that names no colour leaves
							// the slot out.
							string colorString = ((string)_colorHash[color]);
							if (colorString == null)
							{
								continue;
							}
							TrackedInfo tiTonerInfo = null;
							if (tonerInfoHash.ContainsKey(colorString))
							{
								tiTonerInfo = (TrackedInfo)tonerInfoHash[colorString];
							}
							else
							{
								tiTonerInfo = CreateTonerInfo(colorString);
								tonerInfoHash[colorString] = tiTonerInfo;
							}
							AddTextInfo(tiTonerInfo, ApplianceDefs.kTONERLEVEL_ELEMENT, ink);
						}
						catch (DeviceQueryUnsupportedOidException)
						{
							// An unsupported OID ends the slot walk for all remaining slots, while
							// any other query error skips only this slot.
							break;
						}
						catch (DeviceQueryException)
						{
						}
					}
				}

				for (int i = 1; i <= kMAX_COLORS; i++)
				{
					try
					{
						int color = queryRegister(SnmpDefs.kOID_PREFIX_AGENTx + i + SnmpDefs.kOID_POSTFIX_AGENTx_COLORS, "kOID_PREFIX_AGENTx" + i + "kOID_POSTFIX_AGENTx_COLORS");
						// A head may serve two colours. Its record key then combines both names,
						// which keeps it separate from the single-colour cartridge records. A
						// value that names no colour leaves the head out.
						string head = createColorString(color);
						if (head == null)
						{
							continue;
						}
						// The head status text is stored exactly as returned, with no range check.
						string status = QueryIntegerObject(SnmpDefs.kOID_PREFIX_AGENTx + i + SnmpDefs.kOID_POSTFIX_AGENTx_TEST_STATUS, "kOID_PREFIX_AGENTx" + i + "kOID_POSTFIX_AGENTx_TEST_STATUS");
						TrackedInfo tiTonerInfo = null;
						if (tonerInfoHash.ContainsKey(head))
						{
							tiTonerInfo = (TrackedInfo)tonerInfoHash[head];
						}
						else
						{
							tiTonerInfo = CreateTonerInfo(head);
							tonerInfoHash[head] = tiTonerInfo;
						}
						AddTextInfo(tiTonerInfo, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, status);
					}
					catch (DeviceQueryUnsupportedOidException)
					{
						// As in the slot loop, an unsupported OID stops the head walk, while other
						// errors skip one head.
						break;
					}
					catch (DeviceQueryException)
					{
					}
				}
				// The slot index here starts at 0, so slot matches i - 1 of the first loop. The
				// whole loop is skipped when no low bit was read.
				for (int slot = 0; lowRegister != 0 && slot < kMAX_COLORS; slot++)
				{
					int colorBit = 1 << slot;

					if ((missingRegister & colorBit) != colorBit)
					{ // skip cartridges flagged missing, incorrect or failed, since we can't trust their status codes
						// This uses the colour read in the first loop. A slot whose query failed
						// still holds 0 in slotColors, which names no colour, so it is left out.
						string colorString = (string)_colorHash[slotColors[slot]];
						if (colorString != null && (lowRegister & colorBit) == colorBit)
						{ // Ink low
							TrackedInfo tiTonerInfo = null;
							if (tonerInfoHash.ContainsKey(colorString))
							{
								tiTonerInfo = (TrackedInfo)tonerInfoHash[colorString];
							}
							else
							{
								tiTonerInfo = CreateTonerInfo(colorString);
								tonerInfoHash[colorString] = tiTonerInfo;
							}
							AddTextInfo(tiTonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW);
						}
					}
				}
				// This is the same walk as the low loop, for out alerts. A slot flagged both low
				// and out gets two AddTextInfo calls for the control-panel element, low first.
				for (int slot = 0; outRegister != 0 && slot < kMAX_COLORS; slot++)
				{
					int colorBit = 1 << slot;
					if ((missingRegister & colorBit) != colorBit)
					{ // skip cartridges flagged missing, incorrect or failed, since we can't trust their status codes
						string colorString = (string)_colorHash[slotColors[slot]];
						if (colorString != null && (outRegister & colorBit) == colorBit)
						{ // Ink out
							TrackedInfo tiTonerInfo = null;
							if (tonerInfoHash.ContainsKey(colorString))
							{
								tiTonerInfo = (TrackedInfo)tonerInfoHash[colorString];
							}
							else
							{
								tiTonerInfo = CreateTonerInfo(colorString);
								tonerInfoHash[colorString] = tiTonerInfo;
							}
							AddTextInfo(tiTonerInfo, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT);
						}
					}
				}

				// Hashtable enumeration does not follow insertion order, so records enter the pile
				// in no fixed slot order.
				foreach (string aKey in tonerInfoHash.Keys)
				{
					TonerInfoPile.addElement((TrackedInfo)tonerInfoHash[aKey]);
				}
				TonerInfosQueried = true;

			}

		}
		#endregion

		/// <summary>
		/// Scans the set bits of colorAsInt upwards from value 1. The loop ends after 32 shifts,
		/// when currBit overflows to 0. The first set bit that is not a _colorHash key stops the
		/// scan, so an input of 0 or an unknown lowest set bit returns null. With three known bits,
		/// the last one overwrites colorList[1]. Two names are joined with "And" in ordinal order,
		/// so names B then A give "AAndB".
		/// </summary>
		protected internal string createColorString(int colorAsInt)
		{
			string[] colorList = new string[2];
			for (int currBit = 1; currBit != 0; currBit <<= 1)
			{
				if ((colorAsInt & currBit) == currBit)
				{
					if (!_colorHash.ContainsKey(currBit))
					{
						break;
					}
					if (colorList[0] == null)
					{
						colorList[0] = (string)_colorHash[currBit];
					}
					else
					{
						colorList[1] = (string)_colorHash[currBit];
					}
				}
			}
			if (colorList[1] == null)
			{
				return colorList[0];
			}
			if (string.CompareOrdinal(colorList[0], colorList[1]) > 0)
			{
				return colorList[1] + "And" + colorList[0];
			}
			return colorList[0] + "And" + colorList[1];
		}

		/// <summary>
		/// Reads the OID as raw bytes and folds them into an int with convertBytesToInt. Exceptions
		/// from QueryBinaryObject pass straight to the caller, which the loops above rely on.
		/// </summary>
		protected internal int queryRegister(string oid, string debugInfo)
		{
			sbyte[] registerBytes = QueryBinaryObject(oid, debugInfo);
			return convertBytesToInt(registerBytes);
		}

		/// <summary>
		/// Runs once before the type is first used and fills the static tables that every instance
		/// reads.
		/// </summary>
		static DeviceBucket_72()
		{
			bucketLevelOidsToQuery = new string[] { SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_ENGINE_STATUS2_OJ, SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_MISSING, SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_INCORRECT, SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_FAILED, SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_OUT_OJ, SnmpDefs.HP_RESTRICTED + SnmpDefs.kOID_CARTRIDGE_LOW }; 
			kMAX_COLORS = 4;
			_colorHash = Hashtable.Synchronized(new Hashtable(17));
			_colorHash[SnmpDefs.kINT_BIT_0] = ApplianceDefs.kATTR_CYAN;
			_colorHash[SnmpDefs.kINT_BIT_1] = ApplianceDefs.kATTR_MAGENTA;
			_colorHash[SnmpDefs.kINT_BIT_2] = ApplianceDefs.kATTR_YELLOW;
			_colorHash[SnmpDefs.kINT_BIT_3] = ApplianceDefs.kATTR_BLACK;
		}
		/// <summary>
		/// Appends Get operations for the register OIDs, then the per-cartridge and per-head OID
		/// lists sized by kMAX_COLORS, then the page-count OIDs, all to OidsListToQuery.
		/// </summary>
		private void PopulateListWithSnmpGetOids()
		{
			OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(oid => Tuple.Create(SnmpGetOperationType.Get, oid)).ToList());
			OidsListToQuery.AddRange(RetrieveOids.TonerInfoForEachCartridgeOids(kMAX_COLORS, false));
			OidsListToQuery.AddRange(RetrieveOids.TonerInfoForEachPrintHeadOids(kMAX_COLORS, false));
			OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
		}
	}
}
