/*
 * Builds the SNMP GET request lists for printer page-count queries, each entry pairing
 * SnmpGetOperationType.Get with one OID. The static fields build fixed lists once, and the methods
 * build lists from paper-size OID tables given as rows of columns. Every list goes through
 * PlainGetPageCounts, which keeps the OIDs in the order they are passed. A caller can therefore
 * match each result to its OID by index alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Protocols;

namespace MPSBilling
{
	/// <summary>
	/// The OIDs of the HpTemplate page-count queries, each list named after its query.
	/// </summary>
	public static partial class RetrieveOids
	{
		/// <summary>
		/// Each field is filled once, when the class is first used. The value is a mutable List
		/// behind a readonly reference, so a caller that adds or removes entries changes the list
		/// for every later query that uses the field.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryEnginePageCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_PRTMARKER_LIFECOUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryDuplexPageCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_DUPLEX_PAGE_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryDeskJetPageCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_DESKJET_PAGE_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryColorPageCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_COLOR_PAGE_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryMonoPageCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_MONO_PAGE_COUNT);

		/// <summary>
		/// The order is fixed: the marker life count is at index 0 and the mono page count is at
		/// index 1, so readers of the results can rely on those positions.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryCalculateColorPageCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_PRTMARKER_LIFECOUNT,
			SnmpDefs.kOID_MONO_PAGE_COUNT);

		/// <summary>
		/// The disk total of the query's one-argument form; the other form asks for the OID its
		/// caller gives.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryDiskTotalPageCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_USAGE_PRINTER_TOTAL_CHARGE);

		public static readonly List<Tuple<SnmpGetOperationType, string>> PaperSizeCountSupportedOids = PlainGetPageCounts(
			SnmpDefs.kOID_PAGE_COUNT_TYPE);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryMonoDimplexPageCountsOids = PlainGetPageCounts(
			SnmpDefs.kOID_USAGE_PRINTER_MONO_DIMPLEX_TOTAL);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryColorDimplexPageCountsOids = PlainGetPageCounts(
			SnmpDefs.kOID_USAGE_PRINTER_COLOR_DIMPLEX_TOTAL);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryScannerCountsOids = PlainGetPageCounts(
			SnmpDefs.kOID_SCANNER_PAGE_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryCopyScanCountsOids = PlainGetPageCounts(
			SnmpDefs.kOID_COPY_SCAN_PAGE_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryToFolderScanCountsOids = PlainGetPageCounts(
			SnmpDefs.kOID_SCAN_TO_FOLDER_PAGE_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryCopierCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_COPIER_PAGE_COUNT);

		/// <summary>
		/// Results come back in this order: the copier total at index 0, mono at index 1 and colour
		/// at index 2.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryAllCopierCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_COPIER_PAGE_COUNT,
			SnmpDefs.kOID_COPIER_MONO_PAGE_COUNT,
			SnmpDefs.kOID_COPIER_COLOR_PAGE_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryInFaxCountsOids = PlainGetPageCounts(
			SnmpDefs.kOID_FAX_IN_PAGE_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryOutFaxCountsOids = PlainGetPageCounts(
			SnmpDefs.kOID_FAX_OUT_PAGE_COUNT);

		/// <summary>
		/// Results come back in this order: the scanner count at index 0, fax-in at index 1 and
		/// fax-out at index 2.
		/// </summary>
		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryAllInOneCountsOids = PlainGetPageCounts(
			SnmpDefs.kOID_SCANNER_PAGE_COUNT,
			SnmpDefs.kOID_FAX_IN_PAGE_COUNT,
			SnmpDefs.kOID_FAX_OUT_PAGE_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryMopyScanCountsOids = PlainGetPageCounts(
			SnmpDefs.kOID_MOPY_SCAN_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryTotalCopyPrintedCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_TOTAL_COPY_PRINTED_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryCopyJobScanCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_COPY_JOB_SCAN_COUNT);

		public static readonly List<Tuple<SnmpGetOperationType, string>> QueryDigitalSendCountOids = PlainGetPageCounts(
			SnmpDefs.kOID_DIGITAL_SEND_COUNT);

		/// <summary>
		/// The given columns of every row of a width-6 paper-size table.
		/// </summary>
		public static List<Tuple<SnmpGetOperationType, string>> QueryAllPaperSizePageCountsOids(string[][] paperSizes, int totalCharge, int simplexCount, int simplexUnit, int duplexCount, int duplexUnit)
		{
			// Each row gives five OIDs, ordered total charge, simplex count, simplex unit, duplex
			// count, duplex unit, and rows follow table order. For example, two rows give 10 OIDs,
			// and index 5 is row 1's total charge. ToArray forces the selection at once, so a
			// column index beyond any row's length throws IndexOutOfRangeException here. An empty
			// table gives an empty list.
			return PlainGetPageCounts(paperSizes.SelectMany(row => new[] { row[totalCharge], row[simplexCount], row[simplexUnit], row[duplexCount], row[duplexUnit] }).ToArray());
		}

		/// <summary>
		/// The total charge of every combined row and the given columns of every mono and colour
		/// row.
		/// </summary>
		public static List<Tuple<SnmpGetOperationType, string>> QuerySumMonoColorPaperSizeCountsOids(string[][] comboPaperSizes, string[][] monoPaperSizes, string[][] colorPaperSizes, int totalCharge, int simplexUnit, int simplexCount, int duplexUnit, int duplexCount)
		{
			// All combined-row totals come first, then the mono rows, then the colour rows. Each
			// mono or colour row gives unit before count, which is the reverse of the order in
			// QueryAllPaperSizePageCountsOids. For example, 2 combined, 1 mono and 1 colour row
			// give 2 + 4 + 4 = 10 OIDs, with the mono row at indexes 2–5 and the colour row at
			// 6–9.
			return PlainGetPageCounts(comboPaperSizes.Select(row => row[totalCharge])
				.Concat(monoPaperSizes.Concat(colorPaperSizes).SelectMany(row => new[] { row[simplexUnit], row[simplexCount], row[duplexUnit], row[duplexCount] }))
				.ToArray());
		}

		/// <summary>
		/// The given columns of every row of a width-4 PrintedMediaCombinedCountOids table.
		/// </summary>
		public static List<Tuple<SnmpGetOperationType, string>> QueryPaperSizeComboPageCounts(string[][] combinedPaperSizes, int simplexCount, int duplexCount, int simplexUnit)
		{
			// Only three columns of each row are asked for, in the order simplex count, duplex
			// count, simplex unit, so three rows give 9 OIDs. Each row's remaining column is never
			// read.
			return PlainGetPageCounts(combinedPaperSizes.SelectMany(row => new[] { row[simplexCount], row[duplexCount], row[simplexUnit] }).ToArray());
		}

		/// <summary>
		/// The total charge of every size queryHawksTotalPaperSizeCounts reads.
		/// </summary>
		public static List<Tuple<SnmpGetOperationType, string>> QueryHawksTotalPaperSizeCountsOids()
		{
			// Unlike the fields above, this reads HpTemplate.HawksPaperSizes on every call and
			// returns a new list each time, one OID per row in table order.
			return PlainGetPageCounts(HpTemplate.HawksPaperSizes.Select(row => row[DeviceTemplate.KPaperTotalCharge]).ToArray());
		}

		/// <summary>
		/// Each call returns a new list, and an empty argument gives an empty list. Entries are not
		/// checked, so a null or blank OID is passed through into the request list unchanged.
		/// </summary>
		private static List<Tuple<SnmpGetOperationType, string>> PlainGetPageCounts(params string[] oids)
		{
			return oids.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)).ToList();
		}
	}
}
