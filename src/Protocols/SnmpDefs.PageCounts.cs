namespace MPSBilling.Protocols
{
	public partial struct SnmpDefs
	{
		/// <summary>
		/// prtMarkerLifeCount of the first marker: the engine's page count.
		/// </summary>
		public static readonly string kOID_PRTMARKER_LIFECOUNT = "1.3.6.1.2.1.43.10.2.1.4.1.1";

		/// <summary>
		/// Print counters of the devices without a disk: duplex sheets, colour, monochrome and
		/// inkjet totals.
		/// </summary>
		public static readonly string kOID_DUPLEX_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.1.0";
		public static readonly string kOID_COLOR_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.2.0";
		public static readonly string kOID_MONO_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.3.0";
		public static readonly string kOID_DESKJET_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.4.0";

		/// <summary>
		/// The disk's billing total of all pages (the combined mono and colour charge) and the
		/// colour dimplex total that goes with kOID_USAGE_PRINTER_MONO_DIMPLEX_TOTAL.
		/// </summary>
		public static readonly string kOID_USAGE_PRINTER_TOTAL_CHARGE = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.5.0";
		public static readonly string kOID_USAGE_PRINTER_COLOR_DIMPLEX_TOTAL = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.6.0";

		/// <summary>
		/// How the device counts pages; kPAGE_COUNT_TYPE_PAPER_SIZE when it counts them per paper
		/// size.
		/// </summary>
		public static readonly string kOID_PAGE_COUNT_TYPE = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.7.0";
		public static readonly string kPAGE_COUNT_TYPE_PAPER_SIZE = "2";

		/// <summary>
		/// Scanner, copier and fax counters of the all-in-one devices.
		/// </summary>
		public static readonly string kOID_SCANNER_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.8.0";
		public static readonly string kOID_COPY_SCAN_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.9.0";
		public static readonly string kOID_SCAN_TO_FOLDER_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.10.0";
		public static readonly string kOID_COPIER_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.11.0";
		public static readonly string kOID_COPIER_MONO_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.12.0";
		public static readonly string kOID_COPIER_COLOR_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.13.0";
		public static readonly string kOID_FAX_IN_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.14.0";
		public static readonly string kOID_FAX_OUT_PAGE_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.16.15.0";

		/// <summary>
		/// Job counters of the multifunction devices with a disk.
		/// </summary>
		public static readonly string kOID_MOPY_SCAN_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.17.1.0";
		public static readonly string kOID_TOTAL_COPY_PRINTED_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.17.2.0";
		public static readonly string kOID_COPY_JOB_SCAN_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.17.3.0";
		public static readonly string kOID_DIGITAL_SEND_COUNT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.17.4.0";

		/// <summary>
		/// Prefixes of the per-category paper-size counter tables and of the combined printed-media
		/// table; HpTemplate appends column "." row.
		/// </summary>
		public static readonly string kOID_PREFIX_PAPER_SIZE_COLOR_PROF = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.18.1.";
		public static readonly string kOID_PREFIX_PAPER_SIZE_COLOR_PROF_ACCENT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.18.2.";
		public static readonly string kOID_PREFIX_PAPER_SIZE_COLOR_GEN = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.18.3.";
		public static readonly string kOID_PREFIX_PAPER_SIZE_COLOR_GEN_ACCENT = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.18.4.";
		public static readonly string kOID_PREFIX_PRINTED_MEDIA_COMBINED = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.18.5.";
	}
}
