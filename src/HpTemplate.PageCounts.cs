using System.Collections.Generic;
using System.Globalization;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
	/// <summary>
	/// The HP page-count queries: engine, disk, colour, duplex and dimplex totals, the per paper
	/// size counts, and the scan, copy, fax and digital-send counts of the multifunction devices.
	/// Each query fills the TrackedInfo or Pile it is handed. A failed query throws the query's
	/// own exception, except where a comment below says otherwise.
	/// </summary>
	public abstract partial class HpTemplate
	{
		/// <summary>
		/// Columns of a PrintedMediaCombinedCountOids row: the size name, then the simplex count,
		/// the duplex count and the simplex unit.
		/// </summary>
		public const int KComboSimplexCount = 1;
		public const int KComboDuplexCount = 2;
		public const int KComboSimplexUnit = 3;

		/// <summary>
		/// Width-6 paper-size tables of the colour categories, paired by position with the device
		/// class's size names like MonoPaperSizeOids.
		/// </summary>
		public static readonly string[][] ColorProfPaperSizeOids = PaperSizeOidRows(SnmpDefs.kOID_PREFIX_PAPER_SIZE_COLOR_PROF, 5);
		public static readonly string[][] ColorProfAccentPaperSizeOids = PaperSizeOidRows(SnmpDefs.kOID_PREFIX_PAPER_SIZE_COLOR_PROF_ACCENT, 5);
		public static readonly string[][] ColorGenPaperSizeOids = PaperSizeOidRows(SnmpDefs.kOID_PREFIX_PAPER_SIZE_COLOR_GEN, 5);
		public static readonly string[][] ColorGenAccentPaperSizeOids = PaperSizeOidRows(SnmpDefs.kOID_PREFIX_PAPER_SIZE_COLOR_GEN_ACCENT, 5);

		/// <summary>
		/// Width-4 rows of the combined (mono and colour) printed-media counts: KComboSimplexCount,
		/// KComboDuplexCount and KComboSimplexUnit.
		/// </summary>
		public static readonly string[][] PrintedMediaCombinedCountOids = PaperSizeOidRows(SnmpDefs.kOID_PREFIX_PRINTED_MEDIA_COMBINED, 3);

		/// <summary>
		/// The sizes whose totals queryHawksTotalPaperSizeCounts reads, paired with the combined
		/// total-charge rows.
		/// </summary>
		internal static readonly string[][] HawksPaperSizes = BuildPaperSizeArray(new[]
		{
			ApplianceDefs.kATTR_LETTER_2,
			ApplianceDefs.kATTR_LEGAL_3,
			ApplianceDefs.kATTR_A4_26,
			ApplianceDefs.kATTR_EXEC_1,
			ApplianceDefs.kATTR_11X17_11,
			ApplianceDefs.kATTR_A3_27,
			ApplianceDefs.kATTR_COM10_81,
			ApplianceDefs.kATTR_MONARCH_80,
			ApplianceDefs.kATTR_INTC5_91,
			ApplianceDefs.kATTR_INTDL_90,
			ApplianceDefs.kATTR_JISB4_46,
			ApplianceDefs.kATTR_JISB5_45,
			ApplianceDefs.kATTR_INTB5_100,
			ApplianceDefs.kATTR_CUSTOM_101,
			ApplianceDefs.kATTR_JPOSTD_72,
			ApplianceDefs.kATTR_A5_25,
			ApplianceDefs.kATTR_UNKNOWN_32767
		}, CombinedTotalPaperSizeOids, 2);

		/// <summary>
		/// Per paper size, the simplex and duplex counts and units that queryAllPaperSizePageCounts
		/// gathered for SumIndividualPaperSizeCounts.
		/// </summary>
		private readonly Dictionary<string, TrackedInfo> paperSizeCountSums = new Dictionary<string, TrackedInfo>();

		#region support
		/// <summary>
		/// A device with a disk answers the disk's billing total.
		/// </summary>
		protected internal bool DiskTotalPageCountSupported
		{
			get
			{
				try
				{
					QueryIntegerObject(SnmpDefs.kOID_USAGE_PRINTER_TOTAL_CHARGE, "kOID_USAGE_PRINTER_TOTAL_CHARGE");
					return true;
				}
				catch (DeviceQueryUnsupportedOidException)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// The device counts its pages per paper size; a device without the page-count type
		/// object does not.
		/// </summary>
		protected internal bool PaperSizeCountSupported
		{
			get
			{
				try
				{
					return SnmpDefs.kPAGE_COUNT_TYPE_PAPER_SIZE.Equals(QueryIntegerObject(SnmpDefs.kOID_PAGE_COUNT_TYPE, "kOID_PAGE_COUNT_TYPE"));
				}
				catch (DeviceQueryUnsupportedOidException)
				{
					return false;
				}
			}
		}
		#endregion

		#region totals
		/// <summary>
		/// Sets the total from the engine's page count. A device without the counter leaves the
		/// entry without a total.
		/// </summary>
		protected internal void QueryEnginePageCount(TrackedInfo pageCountsElement)
		{
			try
			{
				setTotalPageCount(pageCountsElement, QueryIntegerObject(SnmpDefs.kOID_PRTMARKER_LIFECOUNT, "kOID_PRTMARKER_LIFECOUNT"), ApplianceDefs.kATTR_PAGECOUNT);
			}
			catch (DeviceQueryUnsupportedOidException e)
			{
				Log.Log("no engine page count at " + Address + ": " + e.Message);
			}
		}

		/// <summary>
		/// Sets the total from the disk's billing total of all pages.
		/// </summary>
		protected internal void queryDiskTotalPageCount(TrackedInfo pageCountsElement)
		{
			queryDiskTotalPageCount(pageCountsElement, SnmpDefs.kOID_USAGE_PRINTER_TOTAL_CHARGE, "kOID_USAGE_PRINTER_TOTAL_CHARGE");
		}

		/// <summary>
		/// Sets the total from the given disk billing counter (a mono, colour or category total).
		/// </summary>
		protected internal void queryDiskTotalPageCount(TrackedInfo pageCountsElement, string oid, string name)
		{
			setTotalPageCount(pageCountsElement, QueryIntegerObject(oid, name), ApplianceDefs.kATTR_PAGECOUNT);
		}

		protected internal void queryDeskJetPageCount(TrackedInfo pageCountsElement)
		{
			setTotalPageCount(pageCountsElement, QueryIntegerObject(SnmpDefs.kOID_DESKJET_PAGE_COUNT, "kOID_DESKJET_PAGE_COUNT"), ApplianceDefs.kATTR_PAGECOUNT);
		}

		protected internal void queryColorPageCount(TrackedInfo pageCountsElement)
		{
			setTotalPageCount(pageCountsElement, QueryIntegerObject(SnmpDefs.kOID_COLOR_PAGE_COUNT, "kOID_COLOR_PAGE_COUNT"), ApplianceDefs.kATTR_PAGECOUNT);
		}

		protected internal void queryMonoPageCount(TrackedInfo pageCountsElement)
		{
			setTotalPageCount(pageCountsElement, QueryIntegerObject(SnmpDefs.kOID_MONO_PAGE_COUNT, "kOID_MONO_PAGE_COUNT"), ApplianceDefs.kATTR_PAGECOUNT);
		}

		/// <summary>
		/// Sets the colour total of a device that has no colour counter: the engine's page count
		/// less the monochrome count.
		/// </summary>
		protected internal void queryCalculateColorPageCount(TrackedInfo pageCountsElement)
		{
			long total = parseCount(QueryIntegerObject(SnmpDefs.kOID_PRTMARKER_LIFECOUNT, "kOID_PRTMARKER_LIFECOUNT"));
			long mono = parseCount(QueryIntegerObject(SnmpDefs.kOID_MONO_PAGE_COUNT, "kOID_MONO_PAGE_COUNT"));
			long color = total > mono ? total - mono : 0;
			setTotalPageCount(pageCountsElement, color.ToString(CultureInfo.InvariantCulture), ApplianceDefs.kATTR_PAGECOUNT);
		}

		/// <summary>
		/// Sets the total from the letter-size equivalent count, which the device reports in images.
		/// </summary>
		protected internal void queryLetterSizeEquivalenceCount(TrackedInfo pageCountsElement, string oid, string name)
		{
			setTotalPageCount(pageCountsElement, QueryIntegerObject(oid, name), ApplianceDefs.kATTR_IMAGECOUNT);
		}

		private void setTotalPageCount(TrackedInfo pageCountsElement, string count, string source)
		{
			AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, count).setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, source);
		}
		#endregion

		#region duplex and dimplex
		/// <summary>
		/// Sets the duplex count from the device's duplex sheet count. Each duplex sheet carries
		/// two of the entry's total impressions, so where the entry already holds its total, the
		/// rest of the total is set as the simplex count.
		/// </summary>
		protected internal void queryDuplexPageCount(TrackedInfo pageCountsElement)
		{
			string duplexSheets = QueryIntegerObject(SnmpDefs.kOID_DUPLEX_PAGE_COUNT, "kOID_DUPLEX_PAGE_COUNT");
			AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, duplexSheets);

			TrackedInfo total = pageCountsElement.getElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT);
			if (total != null)
			{
				long simplex = parseCount(total.Value) - 2 * parseCount(duplexSheets);
				if (simplex >= 0)
				{
					AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALSIMPLEXCOUNT_ELEMENT, simplex.ToString(CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>
		/// Sets the duplex count of an inkjet device from its usage monitoring data object.
		/// </summary>
		protected internal void queryBIJDuplexCount(TrackedInfo pageCountsElement, string usageMonitoringOid)
		{
			AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT, QueryIntegerObject(usageMonitoringOid, usageMonitoringOid));
		}

		/// <summary>
		/// Sets the monochrome dimplex total and returns it; -1, with nothing set, when the device
		/// lacks it.
		/// </summary>
		protected internal int queryMonoDimplexPageCounts(TrackedInfo pageCountsElement)
		{
			return queryDimplexPageCounts(pageCountsElement, SnmpDefs.kOID_USAGE_PRINTER_MONO_DIMPLEX_TOTAL, "kOID_USAGE_PRINTER_MONO_DIMPLEX_TOTAL");
		}

		/// <summary>
		/// Sets the colour dimplex total and returns it; -1, with nothing set, when the device
		/// lacks it.
		/// </summary>
		protected internal int queryColorDimplexPageCounts(TrackedInfo pageCountsElement)
		{
			return queryDimplexPageCounts(pageCountsElement, SnmpDefs.kOID_USAGE_PRINTER_COLOR_DIMPLEX_TOTAL, "kOID_USAGE_PRINTER_COLOR_DIMPLEX_TOTAL");
		}

		private int queryDimplexPageCounts(TrackedInfo pageCountsElement, string oid, string name)
		{
			string dimplex;
			try
			{
				dimplex = QueryIntegerObject(oid, name);
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				return -1;
			}
			AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, dimplex);
			return (int)parseCount(dimplex);
		}

		/// <summary>
		/// Sets the combined entry's dimplex total: the monochrome and colour dimplex totals added.
		/// </summary>
		protected internal void addTotalDimplexPageCounts(TrackedInfo pageCountsElement, int monoDimplexCount, int colorDimplexCount)
		{
			AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALDIMPLEXCOUNT_ELEMENT, ((long)monoDimplexCount + colorDimplexCount).ToString(CultureInfo.InvariantCulture));
		}
		#endregion

		#region single counters
		/// <summary>
		/// Adds an entry of the given attributes to root, holding the counter under elementName.
		/// </summary>
		protected internal void queryIntegerObjectAndAddToPile(Pile root, string hardCopyOutputType, string markingType, string mediaType, string elementName, string oid, string name)
		{
			TrackedInfo pageCounts = CreatePageCounts(hardCopyOutputType, markingType, mediaType);
			queryIntegerObjectAndAddToTrackedInfo(pageCounts, elementName, oid, name);
			root.addElement(pageCounts);
		}

		protected internal void queryIntegerObjectAndAddToTrackedInfo(TrackedInfo pageCountsElement, string elementName, string oid, string name)
		{
			AddTextInfo(pageCountsElement, elementName, QueryIntegerObject(oid, name));
		}

		protected internal void queryScannerCounts(Pile root)
		{
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_SCANNER_PAGE_COUNT, "kOID_SCANNER_PAGE_COUNT");
		}

		protected internal void queryCopyScanCounts(Pile root)
		{
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOCOPY, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_COPY_SCAN_PAGE_COUNT, "kOID_COPY_SCAN_PAGE_COUNT");
		}

		protected internal void queryToFolderScanCounts(Pile root)
		{
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOFOLDER, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_SCAN_TO_FOLDER_PAGE_COUNT, "kOID_SCAN_TO_FOLDER_PAGE_COUNT");
		}

		protected internal void queryCopierCount(Pile root)
		{
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_COPIER_PAGE_COUNT, "kOID_COPIER_PAGE_COUNT");
		}

		/// <summary>
		/// Adds the copy totals of a colour copier: all, monochrome and colour.
		/// </summary>
		protected internal void queryAllCopierCount(Pile root)
		{
			queryCopierCount(root);
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_COPIER_MONO_PAGE_COUNT, "kOID_COPIER_MONO_PAGE_COUNT");
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_COPIER_COLOR_PAGE_COUNT, "kOID_COPIER_COLOR_PAGE_COUNT");
		}

		protected internal void queryInFaxCounts(Pile root)
		{
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_FAXREC, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_FAX_IN_PAGE_COUNT, "kOID_FAX_IN_PAGE_COUNT");
		}

		protected internal void queryOutFaxCounts(Pile root)
		{
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_FAXSEND, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_FAX_OUT_PAGE_COUNT, "kOID_FAX_OUT_PAGE_COUNT");
		}

		/// <summary>
		/// The scanner and fax counts of an all-in-one device.
		/// </summary>
		protected internal void queryAllInOneCounts(Pile root)
		{
			queryScannerCounts(root);
			queryInFaxCounts(root);
			queryOutFaxCounts(root);
		}

		protected internal void queryMopyScanCounts(Pile root)
		{
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_MOPY_SCAN_COUNT, "kOID_MOPY_SCAN_COUNT");
		}

		protected internal void queryTotalCopyPrintedCount(Pile root)
		{
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_TOTAL_COPY_PRINTED_COUNT, "kOID_TOTAL_COPY_PRINTED_COUNT");
		}

		protected internal void queryCopyJobScanCount(Pile root)
		{
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOCOPY, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_COPY_JOB_SCAN_COUNT, "kOID_COPY_JOB_SCAN_COUNT");
		}

		protected internal void queryDigitalSendCount(Pile root)
		{
			queryIntegerObjectAndAddToPile(root, ApplianceDefs.kATTR_DIGITAL_SEND, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_DIGITAL_SEND_COUNT, "kOID_DIGITAL_SEND_COUNT");
		}
		#endregion

		#region paper sizes
		/// <summary>
		/// Adds an entry of markingType for each width-6 row of paperSizes that the device has
		/// printed on (a total charge above zero), with its simplex and duplex counts and units. A
		/// size or a side the device lacks is left out. With memberDataForCounting the counts are
		/// also kept, per size, for SumIndividualPaperSizeCounts.
		/// </summary>
		protected internal void queryAllPaperSizePageCounts(Pile root, string markingType, string[][] paperSizes, bool memberDataForCounting)
		{
			foreach (string[] paperSize in paperSizes)
			{
				if (queryPrintedTotalCharge(paperSize[KPaperTotalCharge]) == null)
				{
					continue;
				}

				TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, markingType, paperSize[KPaperAttr]);
				long? simplex = queryPaperSizeSide(pageCounts, paperSize[KPaperSimplexCount], ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, paperSize[KPaperSimplexUnit], ApplianceDefs.kSIMPLEXUNIT_ELEMENT);
				long? duplex = queryPaperSizeSide(pageCounts, paperSize[KPaperDuplexCount], ApplianceDefs.kDUPLEXCOUNT_ELEMENT, paperSize[KPaperDuplexUnit], ApplianceDefs.kDUPLEXUNIT_ELEMENT);
				if (simplex == null && duplex == null)
				{
					continue;
				}

				root.addElement(pageCounts);
				if (memberDataForCounting)
				{
					TrackedInfo sum;
					if (!paperSizeCountSums.TryGetValue(paperSize[KPaperAttr], out sum))
					{
						sum = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, paperSize[KPaperAttr]);
						paperSizeCountSums[paperSize[KPaperAttr]] = sum;
					}
					addPaperSizeSide(sum, pageCounts, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, ApplianceDefs.kSIMPLEXUNIT_ELEMENT);
					addPaperSizeSide(sum, pageCounts, ApplianceDefs.kDUPLEXCOUNT_ELEMENT, ApplianceDefs.kDUPLEXUNIT_ELEMENT);
				}
			}
		}

		/// <summary>
		/// Adds, for each of paperSizes in its order, an all-categories entry holding the counts
		/// that queryAllPaperSizePageCounts kept for it, and forgets them.
		/// </summary>
		protected internal void SumIndividualPaperSizeCounts(Pile root, string[] paperSizes)
		{
			foreach (string paperSize in paperSizes)
			{
				TrackedInfo sum;
				if (paperSizeCountSums.TryGetValue(paperSize, out sum))
				{
					root.addElement(sum);
				}
			}
			paperSizeCountSums.Clear();
		}

		/// <summary>
		/// For each row index, the all, monochrome and colour entries of the size: the mono and
		/// colour simplex and duplex counts with their units, and on the all entry their sums
		/// (negative device markers left out of a sum) with the monochrome unit. A size whose
		/// combined total charge is not above zero, or that has none of the counts, adds nothing;
		/// otherwise the three entries are added together.
		/// </summary>
		protected internal void querySumMonoColorPaperSizeCounts(Pile root, string[][] comboArray, string[][] monoArray, string[][] colorArray)
		{
			for (int index = 0; index < comboArray.Length; index++)
			{
				if (queryPrintedTotalCharge(comboArray[index][KPaperTotalCharge]) == null)
				{
					continue;
				}

				TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, comboArray[index][KPaperAttr]);
				TrackedInfo monoPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, monoArray[index][KPaperAttr]);
				TrackedInfo colorPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, colorArray[index][KPaperAttr]);

				bool simplexAdded = querySumPaperSizeSide(pageCounts, monoPageCounts, colorPageCounts, monoArray[index], colorArray[index], KPaperSimplexCount, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, KPaperSimplexUnit, ApplianceDefs.kSIMPLEXUNIT_ELEMENT);
				bool duplexAdded = querySumPaperSizeSide(pageCounts, monoPageCounts, colorPageCounts, monoArray[index], colorArray[index], KPaperDuplexCount, ApplianceDefs.kDUPLEXCOUNT_ELEMENT, KPaperDuplexUnit, ApplianceDefs.kDUPLEXUNIT_ELEMENT);

				if (simplexAdded || duplexAdded)
				{
					root.addElement(pageCounts);
					root.addElement(monoPageCounts);
					root.addElement(colorPageCounts);
				}
			}
		}

		/// <summary>
		/// One side of a size for querySumMonoColorPaperSizeCounts: the mono and colour counts and
		/// units, and their sum on the all entry; false when the device has neither count.
		/// </summary>
		private bool querySumPaperSizeSide(TrackedInfo pageCounts, TrackedInfo monoPageCounts, TrackedInfo colorPageCounts, string[] monoRow, string[] colorRow, int countColumn, string countElement, int unitColumn, string unitElement)
		{
			long? mono = queryPaperSizeSide(monoPageCounts, monoRow[countColumn], countElement, monoRow[unitColumn], unitElement);
			long? color = queryPaperSizeSide(colorPageCounts, colorRow[countColumn], countElement, colorRow[unitColumn], unitElement);
			if (mono == null && color == null)
			{
				return false;
			}

			addPaperSizeSide(pageCounts, monoPageCounts, countElement, unitElement);
			addPaperSizeSide(pageCounts, colorPageCounts, countElement, unitElement);
			return true;
		}

		/// <summary>
		/// Adds an all-colours entry for each width-4 row of combinedPaperSizes the device has a
		/// simplex or duplex count above zero for, with the simplex unit.
		/// </summary>
		protected internal void queryPaperSizeComboPageCounts(Pile root, string[][] combinedPaperSizes)
		{
			foreach (string[] paperSize in combinedPaperSizes)
			{
				TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, paperSize[KPaperAttr]);
				long? simplex = queryPaperSizeSide(pageCounts, paperSize[KComboSimplexCount], ApplianceDefs.kSIMPLEXCOUNT_ELEMENT, paperSize[KComboSimplexUnit], ApplianceDefs.kSIMPLEXUNIT_ELEMENT);
				long? duplex = queryPaperSizeSide(pageCounts, paperSize[KComboDuplexCount], ApplianceDefs.kDUPLEXCOUNT_ELEMENT, null, null);
				if (simplex > 0 || duplex > 0)
				{
					root.addElement(pageCounts);
				}
			}
		}

		/// <summary>
		/// Adds an all-colours entry for each size of HawksPaperSizes the device has printed on,
		/// holding the size's total charge as its total.
		/// </summary>
		protected internal void queryHawksTotalPaperSizeCounts(Pile root)
		{
			foreach (string[] paperSize in HawksPaperSizes)
			{
				string totalCharge = queryPrintedTotalCharge(paperSize[KPaperTotalCharge]);
				if (totalCharge == null)
				{
					continue;
				}

				TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, paperSize[KPaperAttr]);
				setTotalPageCount(pageCounts, totalCharge, ApplianceDefs.kATTR_PAGECOUNT);
				root.addElement(pageCounts);
			}
		}

		/// <summary>
		/// The size's total charge when it is above zero; null for a size not printed on or that
		/// the device lacks.
		/// </summary>
		private string queryPrintedTotalCharge(string totalChargeOid)
		{
			string totalCharge;
			try
			{
				totalCharge = QueryFloatObject(totalChargeOid, false, totalChargeOid);
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				return null;
			}
			return float.Parse(totalCharge, CultureInfo.InvariantCulture) > 0f ? totalCharge : null;
		}

		/// <summary>
		/// Sets one side's count and, when unitOid is given and the device has it, its unit, and
		/// returns the count; null, with nothing set, when the device lacks the count.
		/// </summary>
		private long? queryPaperSizeSide(TrackedInfo pageCounts, string countOid, string countElement, string unitOid, string unitElement)
		{
			string count;
			try
			{
				count = QueryIntegerObject(countOid, countOid);
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				return null;
			}
			AddTextInfo(pageCounts, countElement, count);

			if (unitOid != null)
			{
				try
				{
					AddTextInfo(pageCounts, unitElement, QueryFloatObject(unitOid, false, unitOid));
				}
				catch (DeviceQueryUnsupportedOidException)
				{
				}
			}
			return parseCount(count);
		}

		/// <summary>
		/// Adds the part's count of one side, where it has one and it is not a negative marker, to
		/// the sum's, and gives the sum the part's unit if it has none yet.
		/// </summary>
		private static void addPaperSizeSide(TrackedInfo sum, TrackedInfo part, string countElement, string unitElement)
		{
			TrackedInfo count = part.getElement(countElement);
			if (count == null)
			{
				return;
			}

			long partCount = parseCount(count.Value);
			TrackedInfo sumCount = sum.getElement(countElement);
			long total = (sumCount == null ? 0 : parseCount(sumCount.Value)) + (partCount > 0 ? partCount : 0);
			sum.setElement(countElement, new TrackedInfo { Value = total.ToString(CultureInfo.InvariantCulture) });

			TrackedInfo unit = part.getElement(unitElement);
			if (unit != null && sum.getElement(unitElement) == null)
			{
				sum.setElement(unitElement, new TrackedInfo { Value = unit.Value });
			}
		}
		#endregion

		private static long parseCount(string count)
		{
			return long.Parse(count, CultureInfo.InvariantCulture);
		}
	}
}
