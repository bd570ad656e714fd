using System;
using System.Collections;
using System.Globalization;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
	/// <summary>
	/// Base for Canon device templates: the query helpers add page-count elements to a Pile and
	/// fold alert-table rows into per-colour toner states. Subclasses choose which helpers run.
	/// </summary>
	public abstract class CanonTemplate : DeviceTemplate
	{
		/// <summary>
		/// Alert matching compares string values as returned by the device, so these constants are
		/// compared with string Equals, not parsed.
		/// </summary>
		internal string kCANON_ALERT_GROUP_5 = "5";
		internal string kCANON_PRT_ALERT_CODE_2 = "2";
		internal string kCANON_ALMOST_EMPTY = "1104";
		internal string kCANON_EMPTY = "1101";
		internal string kCANON_WASTE_TONER_ALMOST_FULL = "1107";
		internal string kCANON_WASTE_TONER_FULL = "1109";
		internal string kCANON_ZERO = "0";
		/// <summary>
		/// Bit tests against the first byte of the hrPrinterDetectedErrorState octet string; only
		/// that byte is inspected.
		/// </summary>
		internal int kCANON_TONER_LOW = 0x00000020;
		internal int kCANON_TONER_OUT = 0x00000010;
		/// <summary>
		/// Colour masks share the 0x01020000 bits and differ in the third byte: yellow 0x01,
		/// magenta 0x02, cyan 0x03, black 0x04. Because cyan (0x03) contains the yellow and magenta
		/// bits, getTonerColor must test black and cyan before magenta and yellow.
		/// </summary>
		internal int kCANON_YELLOW_MASK = 0x01020100;
		internal int kCANON_ALERT_YELLOW_OUT = 0x01020101;
		internal int kCANON_ALERT_YELLOW_BUFFER_OUT = 0x01020102;
		internal int kCANON_MAGENTA_MASK = 0x01020200;
		internal int kCANON_ALERT_MAGENTA_OUT = 0x01020201;
		internal int kCANON_ALERT_MAGENTA_BUFFER_OUT = 0x01020202;
		internal int kCANON_CYAN_MASK = 0x01020300;
		internal int kCANON_ALERT_CYAN_OUT = 0x01020301;
		internal int kCANON_ALERT_CYAN_BUFFER_OUT = 0x01020302;
		internal int kCANON_BLACK_MASK = 0x01020400;
		internal int kCANON_ALERT_BLACK_OUT = 0x01020401;
		/// <summary>
		/// Unlike the other buffer-out codes, this one differs from its colour mask in the top
		/// byte, 0x03 rather than 0x01.
		/// </summary>
		internal int kCANON_ALERT_BLACK_BUFFER_OUT = 0x03020400;
		internal int kCANON_WASTE_TONER_MASK = 0x01080000;
		/// <summary>
		/// Both waste-toner masks share 0x01080000, so almost-full matches every full code as well;
		/// mapTonerWasteBottleAlert must test full first.
		/// </summary>
		internal int kCANON_WASTE_TONER_ALMOST_FULL_MASK = 0x01080000;
		internal int kCANON_WASTE_TONER_FULL_MASK = 0x03080000;

		public CanonTemplate(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
		   : base(credentials, deviceAddress)
		{
		}

		/// <summary>
		/// Sets the overall total from the engine counter. An unsupported OID is not caught here,
		/// so the failure propagates to the caller.
		/// </summary>
		protected internal virtual void queryCanonEnginePageCount(TrackedInfo pageCountsElement)
		{
			TrackedInfo responseElement = new TrackedInfo();
			responseElement.Value = QueryIntegerObject(SnmpDefs.kOID_CANON_TOTAL1_COUNT, "kOID_CANON_TOTAL1_COUNT");
			responseElement.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
			pageCountsElement.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, responseElement);
		}

		/// <summary>
		/// Duplex is optional: an unsupported OID leaves the element out instead of failing the
		/// whole page-count query.
		/// </summary>
		protected internal virtual void queryCanonDuplexPageCount(TrackedInfo pageCountsElement)
		{
			try
			{
				AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, QueryIntegerObject(SnmpDefs.kOID_CANON_DUPLEX_COUNT, "kOID_CANON_DUPLEX_COUNT"));
			}
			catch (DeviceQueryUnsupportedOidException)
			{
			}
		}

		/// <summary>
		/// Adds large, small and total colour counts. Both reads must succeed, since an unsupported
		/// OID here is not caught.
		/// </summary>
		protected internal virtual void queryCanonColorPageCounts(Pile root)
		{
			//--large page count
			string colorLarge = QueryIntegerObject(SnmpDefs.kOID_CANON_COLOR_LARGE_COUNT, "kOID_CANON_COLOR_LARGE_COUNT");
			TrackedInfo colorLargeCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_COLOR_LARGE);
			AddTextInfo(colorLargeCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, colorLarge);
			root.addElement(colorLargeCounts);

			//--small page count
			string colorSmall = QueryIntegerObject(SnmpDefs.kOID_CANON_COLOR_SMALL_COUNT, "kOID_CANON_COLOR_SMALL_COUNT");
			TrackedInfo colorSmallCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_COLOR_SMALL);
			AddTextInfo(colorSmallCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, colorSmall);
			root.addElement(colorSmallCounts);

			//--total page count
			int totalCount = Int32.Parse(colorLarge, CultureInfo.InvariantCulture) + Int32.Parse(colorSmall, CultureInfo.InvariantCulture);
			TrackedInfo colorTotalCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
			colorTotalCounts.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
			AddTextInfo(colorTotalCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(totalCount));
			root.addElement(colorTotalCounts);
		}

		/// <summary>
		/// Same layout as the colour counts but for monochrome; the total is the sum of the large
		/// and small counters.
		/// </summary>
		protected internal virtual void queryCanonBlackPageCounts(Pile root)
		{
			//--large page count
			string blackLarge = QueryIntegerObject(SnmpDefs.kOID_CANON_BLACK_LARGE_COUNT, "kOID_CANON_BLACK_LARGE_COUNT");
			TrackedInfo blackLargeCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_BLACK_LARGE);
			AddTextInfo(blackLargeCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, blackLarge);
			root.addElement(blackLargeCounts);

			//--small page count
			string blackSmall = QueryIntegerObject(SnmpDefs.kOID_CANON_BLACK_SMALL_COUNT, "kOID_CANON_BLACK_SMALL_COUNT");
			TrackedInfo blackSmallCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_BLACK_SMALL);
			AddTextInfo(blackSmallCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, blackSmall);
			root.addElement(blackSmallCounts);

			//--total page count
			int totalCount = Int32.Parse(blackLarge, CultureInfo.InvariantCulture) + Int32.Parse(blackSmall, CultureInfo.InvariantCulture);
			TrackedInfo blackTotalCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
			blackTotalCounts.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
			AddTextInfo(blackTotalCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, Convert.ToString(totalCount));
			root.addElement(blackTotalCounts);
		}

		/// <summary>
		/// Copy, scan and received-fax counts are optional: on an unsupported OID the method
		/// returns without adding any element.
		/// </summary>
		protected internal virtual void queryCanonCopyTotal(Pile root)
		{
			//--total copy count
			string copyAll;
			try
			{
				copyAll = QueryIntegerObject(SnmpDefs.kOID_CANON_COPY_TOTAL1_COUNT, "kOID_CANON_COPY_TOTAL1_COUNT");
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				return;
			}
			TrackedInfo copyAllCounts = CreatePageCounts(ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
			AddTextInfo(copyAllCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, copyAll);
			root.addElement(copyAllCounts);
		}

		protected internal virtual void queryCanonScanTotal(Pile root)
		{
			//--total scan count
			string scanAll;
			try
			{
				scanAll = QueryIntegerObject(SnmpDefs.kOID_CANON_SCAN_TOTAL_COUNT, "kOID_CANON_SCAN_TOTAL_COUNT");
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				return;
			}
			TrackedInfo scanAllCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
			AddTextInfo(scanAllCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, scanAll);
			root.addElement(scanAllCounts);
		}

		protected internal virtual void queryCanonInFaxCounts(Pile root)
		{
			string faxIn;
			try
			{
				faxIn = QueryIntegerObject(SnmpDefs.kOID_CANON_FAX_REC_TOTAL1_COUNT, "kOID_CANON_FAX_REC_TOTAL1_COUNT");
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				return;
			}
			TrackedInfo faxInCounts = CreatePageCounts(ApplianceDefs.kATTR_FAXREC, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
			AddTextInfo(faxInCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, faxIn);
			root.addElement(faxInCounts);
		}

		/// <summary>
		/// Walks the Canon MFP alert table row by row and records toner low or out states per
		/// colour in trapHash. Each pass reads one row; the loop stops when the next OID leaves the
		/// severity column, the index stops changing or a read fails.
		/// </summary>
		protected internal virtual void queryCanonTrapTable_Toner(Hashtable trapHash)
		{
			bool traversing;
			//--get an initial index
			string index = "";

			do
			{
				//--default condition is we end
				traversing = false;

				try
				{
					//--get the first instance of the kOID_CANON_MFP_ALERT_SEVERITY
					//--that will tell us about the position of the alert indexing
					string tmp = QueryTableRowObject(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY + index, "kOID_CANON_MFP_ALERT_SEVERITY");

					// The row value comes back as text with the OID before the first ':' and the
					// value after it. This keeps the ':' and everything following it.
					string alertSeverity = tmp.Substring(tmp.IndexOf(':'));

					// Drops the leading ':' and the last character, leaving only the severity
					// value.
					alertSeverity = alertSeverity.Substring(1, alertSeverity.Length - 1 - 1);

					if (alertSeverity == null)
					{
						break;
					}

					// Keeps the OID between the first character and the ':', which is then used to
					// fetch the following row.
					tmp = tmp.Substring(1, tmp.IndexOf(':') - 1);

					string nextOid = QueryTableRowObject(tmp, "kOID_CANON_MFP_ALERT_SEVERITY");

					//--strip the oid and the ':' off the numbering

					nextOid = nextOid.Substring(1, nextOid.IndexOf(':') - 1);

					//--get the next oid.  If it isn't prtAlertTable.prtAlertEntry.prtAlertSeverityLevel
					//--no more indexes to traverse
					if (nextOid.StartsWith(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY))
					{
						// More rows remain only while the next OID is still in the severity
						// column.
						traversing = true;
					}

					// Only severities 3 and 4 are examined, and only rows in the toner group or
					// group 5.
					if (alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_3) || alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_4))
					{
						//--read the next two instances to get the the group, and code.  This will tell use to process this trap
						string alertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, index);
						if (alertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11) || alertGroup.Equals(kCANON_ALERT_GROUP_5))
						{
							string alertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, index);
							int mfpAlertCode = Int32.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, index));

							string colorIndex = getTonerColor(mfpAlertCode);

							if (!colorIndex.Equals(SnmpDefs.kALERT_INVALID))
							{
								// The printer alert code must be almost empty or empty; the MFP
								// alert code then decides between low and out for the colour.
								if (alertCode.Equals(kCANON_ALMOST_EMPTY) || alertCode.Equals(kCANON_EMPTY))
								{
									string tonerAlert = SnmpDefs.kALERT_INVALID;
									if (colorIndex.Equals(SnmpDefs.kALERT_BLACK))
									{
										tonerAlert = getTonerAlert(mfpAlertCode, kCANON_ALERT_BLACK_OUT, kCANON_ALERT_BLACK_BUFFER_OUT);
									}
									else if (colorIndex.Equals(SnmpDefs.kALERT_CYAN))
									{
										tonerAlert = getTonerAlert(mfpAlertCode, kCANON_ALERT_CYAN_OUT, kCANON_ALERT_CYAN_BUFFER_OUT);
									}
									else if (colorIndex.Equals(SnmpDefs.kALERT_MAGENTA))
									{
										tonerAlert = getTonerAlert(mfpAlertCode, kCANON_ALERT_MAGENTA_OUT, kCANON_ALERT_MAGENTA_BUFFER_OUT);
									}
									else if (colorIndex.Equals(SnmpDefs.kALERT_YELLOW))
									{
										tonerAlert = getTonerAlert(mfpAlertCode, kCANON_ALERT_YELLOW_OUT, kCANON_ALERT_YELLOW_BUFFER_OUT);
									}

									if (!tonerAlert.Equals(SnmpDefs.kALERT_INVALID))
									{
										addCPState(trapHash, colorIndex, tonerAlert);
									}
								}
							}
						}
					}

					// The next index is the suffix of the returned OID after the column OID. If it
					// is unchanged the walk would repeat, so it ends. A returned OID shorter than
					// the column OID throws, which also ends the walk.
					if (traversing)
					{

						//--get the length of the index
						int returnedOidLength = tmp.Length;
						//--get the length of the oid
						int columnOidLength = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY.Length;
						//--get the snmp index that was returned from the device
						try
						{
							string returnedIndex = tmp.Substring(columnOidLength, returnedOidLength - columnOidLength);
							//--check the snmp index to see if it is the same that was previously used
							//--if so, we are alone some break
							if (returnedIndex.Equals(index))
							{
								traversing = false;
							}
							else
							{
								index = returnedIndex;
							}
						}
						catch (System.ArgumentOutOfRangeException)
						{
							traversing = false;
						}
					}
				}
				catch (DeviceQueryUnsupportedOidException)
				{
					traversing = false;
				}
				catch (DeviceQueryException)
				{
					traversing = false;
				}
			} while (traversing);
		}

		/// <summary>
		/// Variant of the toner walk for devices reporting printer alert code 2. Low or out comes
		/// from the detected-error-state bits, not from the MFP alert code.
		/// </summary>
		protected internal virtual void queryCanonTrapTable_Toner_Bucket3003(Hashtable trapHash)
		{
			bool traversing;
			//--get an initial index
			string index = "";

			do
			{
				//--default condition is we end
				traversing = false;

				try
				{
					//--get the first instance of the kOID_CANON_MFP_ALERT_SEVERITY
					//--that will tell us about the position of the alert indexing
					string tmp = QueryTableRowObject(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY + index, "kOID_CANON_MFP_ALERT_SEVERITY");

					string alertSeverity = tmp.Substring(tmp.IndexOf(':'));

					alertSeverity = alertSeverity.Substring(1, alertSeverity.Length - 1 - 1);

					if (alertSeverity == null)
					{
						break;
					}

					tmp = tmp.Substring(1, tmp.IndexOf(':') - 1);

					string nextOid = QueryTableRowObject(tmp, "kOID_CANON_MFP_ALERT_SEVERITY");

					//--strip the oid and the ':' off the numbering

					nextOid = nextOid.Substring(1, nextOid.IndexOf(':') - 1);

					//--get the next oid.  If it isn't prtAlertTable.prtAlertEntry.prtAlertSeverityLevel
					//--no more indexes to traverse
					if (nextOid.StartsWith(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY))
					{
						traversing = true;
					}

					if (alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_3) || alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_4))
					{
						//--read the next two instances to get the the group, and code.  This will tell use to process this trap
						string alertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, index);
						if (alertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11) || alertGroup.Equals(kCANON_ALERT_GROUP_5))
						{
							string alertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, index);
							int mfpAlertCode = Int32.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, index));

							string colorIndex = getTonerColor(mfpAlertCode);

							if (!colorIndex.Equals(SnmpDefs.kALERT_INVALID) && alertCode.Equals(kCANON_PRT_ALERT_CODE_2))
							{

								// Re-read for every matching row; the out bit takes precedence
								// over the low bit.
								sbyte[] detectErrorState = QueryGetNexBinaryObject(SnmpDefs.kOID_HR_PRINTER_DETECT_ERROR_STATE, "kOID_HR_PRINTER_DETECT_ERROR_STATE");

								if ((detectErrorState[0] & kCANON_TONER_OUT) == kCANON_TONER_OUT)
								{
									addCPState(trapHash, colorIndex, SnmpDefs.kALERT_OUT);
								}
								else if ((detectErrorState[0] & kCANON_TONER_LOW) == kCANON_TONER_LOW)
								{
									addCPState(trapHash, colorIndex, SnmpDefs.kALERT_LOW);
								}
							}
						}
					}
					if (traversing)
					{

						//--get the length of the index
						int returnedOidLength = tmp.Length;
						//--get the length of the oid
						int columnOidLength = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY.Length;
						//--get the snmp index that was returned from the device
						try
						{
							string returnedIndex = tmp.Substring(columnOidLength, returnedOidLength - columnOidLength);
							//--check the snmp index to see if it is the same that was previously used
							//--if so, we are alone some break
							if (returnedIndex.Equals(index))
							{
								traversing = false;
							}
							else
							{
								index = returnedIndex;
							}
						}
						catch (System.ArgumentOutOfRangeException)
						{
							traversing = false;
						}
					}
				}
				catch (DeviceQueryUnsupportedOidException)
				{
					traversing = false;
				}
				catch (DeviceQueryException)
				{
					traversing = false;
				}
			} while (traversing);
		}

		/// <summary>
		/// Returns kALERT_INVALID when no colour mask is fully present. Order matters because of
		/// the shared mask bits.
		/// </summary>
		protected internal virtual string getTonerColor(int mfpAlertCode)
		{
			string returnValue = SnmpDefs.kALERT_INVALID;
			if ((mfpAlertCode & kCANON_BLACK_MASK) == kCANON_BLACK_MASK)
			{
				returnValue = SnmpDefs.kALERT_BLACK;
			}
			else if ((mfpAlertCode & kCANON_CYAN_MASK) == kCANON_CYAN_MASK)
			{
				returnValue = SnmpDefs.kALERT_CYAN;
			}
			else if ((mfpAlertCode & kCANON_MAGENTA_MASK) == kCANON_MAGENTA_MASK)
			{
				returnValue = SnmpDefs.kALERT_MAGENTA;
			}
			else if ((mfpAlertCode & kCANON_YELLOW_MASK) == kCANON_YELLOW_MASK)
			{
				returnValue = SnmpDefs.kALERT_YELLOW;
			}
			return returnValue;
		}

		/// <summary>
		/// Out when either the toner-out or the buffer-out code is fully present; otherwise the
		/// alert counts as low.
		/// </summary>
		protected internal virtual string getTonerAlert(int mfpAlertCode, int tonerOutMask, int bufferOutMask)
		{
			string returnValue;
			if ((mfpAlertCode & tonerOutMask) == tonerOutMask || (mfpAlertCode & bufferOutMask) == bufferOutMask)
			{
				returnValue = SnmpDefs.kALERT_OUT;
			}
			else
			{
				returnValue = SnmpDefs.kALERT_LOW;
			}
			return returnValue;
		}

		/// <summary>
		/// Walks the alert table in the same way as the toner walk and returns the first
		/// waste-toner state found, or kALERT_INVALID if none is found.
		/// </summary>
		protected internal virtual string queryCanonTrapTable_Waste_Toner_Bottle()
		{
			bool traversing;
			//--get an initial index
			string index = "";
			string returnValue = SnmpDefs.kALERT_INVALID;

			do
			{
				//--default condition is we end
				traversing = false;

				try
				{
					//--get the first instance of the kOID_CANON_MFP_ALERT_SEVERITY
					//--that will tell us about the position of the alert indexing
					string tmp = QueryTableRowObject(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY + index, "kOID_CANON_MFP_ALERT_SEVERITY");

					string alertSeverity = tmp.Substring(tmp.IndexOf(':'));

					alertSeverity = alertSeverity.Substring(1, alertSeverity.Length - 1 - 1);

					if (alertSeverity == null)
					{
						return index;
					}

					//--some debugging code here
					try
					{
						string prtAlertSeverityLevel = GetNextValue(SnmpDefs.kOID_PRTALERT_SEVERITYLEVEL, index);
						string prtAlertTrainingLevel = GetNextValue(SnmpDefs.kOID_PRTALERT_TRAININGLEVEL, index);
						string canMFPAlertDescription = GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_DESCRIP, index);
						string canMFPAlertCode = GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, index);
						int canMFPStatusCode = Int32.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_STATUS_CODE, index));
						string canMFPAlertSeverityLevel = GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY, index);
						string canMFPAlertTrainingLevel = GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_TRAINING, index);
						string prtAlertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, index);
						string prtAlertDescription = GetNextValue(SnmpDefs.kOID_PRTALERT_DESCRIPTION, index);
						string prtAlertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, index);

						Log.Log("index: " + index + "prtAlertSeverityLevel: " + prtAlertSeverityLevel);
						Log.Log("index: " + index + "prtAlertTrainingLevel: " + prtAlertTrainingLevel);
						Log.Log("index: " + index + "prtAlertDescription: " + prtAlertDescription);
						Log.Log("index: " + index + "prtAlertGroup: " + prtAlertGroup);
						Log.Log("index: " + index + "prtAlertCode: " + prtAlertCode);

						Log.Log("index: " + index + "canMFPAlertDescription: " + canMFPAlertDescription);
						Log.Log("index: " + index + "canMFPAlertCode: " + canMFPAlertCode);
						Log.Log("index: " + index + "canMFPStatusCode: " + canMFPStatusCode);
						Log.Log("index: " + index + "canMFPAlertSeverityLevel: " + canMFPAlertSeverityLevel);
						Log.Log("index: " + index + "canMFPAlertTrainingLevel: " + canMFPAlertTrainingLevel);

						sbyte[] detectErrorState = QueryGetNexBinaryObject(SnmpDefs.kOID_HR_PRINTER_DETECT_ERROR_STATE, "kOID_HR_PRINTER_DETECT_ERROR_STATE");

						if ((detectErrorState[0] & kCANON_TONER_LOW) == kCANON_TONER_LOW)
						{
							Log.Log("low Toner byte is set");
						}

						if ((detectErrorState[0] & kCANON_TONER_OUT) == kCANON_TONER_OUT)
						{
							Log.Log("out Toner byte is set");
						}

						if ((detectErrorState[0] & kCANON_TONER_OUT) != kCANON_TONER_OUT && (detectErrorState[0] & kCANON_TONER_LOW) != kCANON_TONER_LOW)
						{
							Log.Log("Toner byte is NOT set");
						}
					}
					catch (Exception)
					{
					}

					//--end debugging code

					tmp = tmp.Substring(1, tmp.IndexOf(':') - 1);

					string nextOid = QueryTableRowObject(tmp, " canon oid: " + tmp);

					//--strip the oid and the ':' off the numbering

					nextOid = nextOid.Substring(1, nextOid.IndexOf(':') - 1);

					//--get the next oid.  If it isn't prtAlertTable.prtAlertEntry.prtAlertSeverityLevel
					//--no more indexes to traverse
					if (nextOid.StartsWith(SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY))
					{
						traversing = true;
					}

					if (alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_3) || alertSeverity.Equals(SnmpDefs.kALERT_SEVERITY_4))
					{
						//--read the next two instances to get the the group, and code.  This will tell use to process this trap
						string alertGroup = GetNextValue(SnmpDefs.kOID_PRTALERT_GROUP, index);
						if (alertGroup.Equals(SnmpDefs.kALERT_TONER_GROUP_11) || alertGroup.Equals(kCANON_ALERT_GROUP_5))
						{
							string alertCode = GetNextValue(SnmpDefs.kOID_PRTALERT_CODE, index);
							int mfpAlertCode = Int32.Parse(GetNextValue(SnmpDefs.kOID_CANON_MFP_ALERT_CODE, index));

							if (isTonerWasteBottleAlert(mfpAlertCode))
							{
								// Stops at the first almost-full or full waste-toner row; later
								// rows are not read.
								if (alertCode.Equals(kCANON_WASTE_TONER_ALMOST_FULL) || alertCode.Equals(kCANON_WASTE_TONER_FULL))
								{
									return mapTonerWasteBottleAlert(mfpAlertCode);
								}
							}
						}
					}

					if (traversing)
					{

						//--get the length of the index
						int returnedOidLength = tmp.Length;
						//--get the length of the oid
						int columnOidLength = SnmpDefs.kOID_CANON_MFP_ALERT_SEVERITY.Length;
						//--get the snmp index that was returned from the device
						try
						{
							string returnedIndex = tmp.Substring(columnOidLength, returnedOidLength - columnOidLength);
							//--check the snmp index to see if it is the same that was previously used
							//--if so, we are alone some break
							if (returnedIndex.Equals(index))
							{
								traversing = false;
							}
							else
							{
								index = returnedIndex;
							}
						}
						catch (System.ArgumentOutOfRangeException)
						{
							traversing = false;
						}
					}
				}
				catch (DeviceQueryUnsupportedOidException)
				{
					traversing = false;
				}
				catch (DeviceQueryException)
				{
					traversing = false;
				}
			} while (traversing);
			return returnValue;
		}

		protected internal virtual bool isTonerWasteBottleAlert(int mfpAlertCode)
		{
			return (mfpAlertCode & kCANON_WASTE_TONER_MASK) == kCANON_WASTE_TONER_MASK;
		}

		protected internal virtual string mapTonerWasteBottleAlert(int mfpAlertCode)
		{
			string returnValue = SnmpDefs.kALERT_INVALID;

			if ((mfpAlertCode & kCANON_WASTE_TONER_FULL_MASK) == kCANON_WASTE_TONER_FULL_MASK)
			{
				returnValue = SnmpDefs.kALERT_OUT;
			}
			else if ((mfpAlertCode & kCANON_WASTE_TONER_ALMOST_FULL_MASK) == kCANON_WASTE_TONER_ALMOST_FULL_MASK)
			{
				returnValue = SnmpDefs.kALERT_LOW;
			}
			return returnValue;
		}

		/// <summary>
		/// Applies a state to every appliance listed under colorIndex. An existing out state is
		/// never downgraded, and a colour with no bucket list is ignored.
		/// </summary>
		protected internal virtual void addCPState(Hashtable trapHash, string colorIndex, string state)
		{

			ArrayList tonerInfos = (ArrayList)trapHash[colorIndex];

			if (tonerInfos != null)
			{
				//--get the countr for bucket arrays
				int arrayCount = tonerInfos.Count;

				//--increment the counters for each of the appliances in this bucket
				for (int i = 0; i < arrayCount; i++)
				{
					// One failing entry is logged and skipped so the rest of the bucket is still
					// updated.
					try
					{
						TrackedInfo cpState = ((TrackedInfo)tonerInfos[i]).getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);

						if (cpState == null)
						{
							AddTextInfo(((TrackedInfo)tonerInfos[i]), ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, state);
						}
						else
						{
							string currentState = cpState.Value;
							if (currentState != null && !currentState.Equals(SnmpDefs.kALERT_OUT))
							{
								AddTextInfo(((TrackedInfo)tonerInfos[i]), ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, state);
							}
						}
					}
					catch (Exception)
					{
						Log.Log("crap addCPState failed");
					}
				}
			}
		}
	}
}
