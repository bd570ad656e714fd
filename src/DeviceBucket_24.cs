/*
 * Collects a print total and ink data for four colours from one device group over SNMP.
 * DoTonerInfoQueries builds a separate entry for each of black, cyan, magenta and yellow, reading
 * an ink level and then a print head status. It adds only the colours whose level was read. Each
 * query method does its work once and skips later calls while its Queried flag is true.
 */
using System;
using EapNetworkLib;
using static MPSBilling.Printers.Common.ApplianceDefs;
using System.Linq;
using MPSBilling.Protocols;

namespace MPSBilling
{
	public class DeviceBucket_24 : HpTemplate
	{
        /// <summary>
        /// Eight OIDs, one ink level and one print head status per colour. These are the same pairs
        /// that DoTonerInfoQueries reads.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = { SnmpDefs.kOID_BLACK_INK_LEVEL, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_CYAN_INK_LEVEL, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_MAGENTA_INK_LEVEL, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_YELLOW_INK_LEVEL, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS };

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="credentials">credentials for SNMP queries</param>
		/// <param name="deviceAddress">device's IP address to query</param>
		public DeviceBucket_24(NetLibDeviceCredentials credentials,DeviceAddress deviceAddress)
			: base(credentials, deviceAddress) 
		{
			
		}

		protected internal override void DoPageCountQueries ()
		{
			if (false == PageCountsQueried) {
				PageCountsPile = new Pile ();
				TrackedInfo printTotal = CreatePageCounts (kATTR_PRINT, kATTR_ALL, kATTR_TOTAL);
				// Only one total entry is built, so the pile has no per-size or per-colour
				// breakdown.
				queryDeskJetPageCount (printTotal);
				PageCountsPile.addElement (printTotal);
				PageCountsQueried = true;
			}
		}

		protected internal override void DoTonerInfoQueries ()
		{
			if (false == TonerInfosQueried) {
				TonerInfoPile = new Pile ();
				TrackedInfo tonerInfo = CreateTonerInfo (kATTR_BLACK);
				bool retrievedTonerInfo = false;
				try {
					// The level is read first. If it throws NoDataAddedException, the head status
					// query is skipped and black is left out. A throw from the head status query
					// still keeps black.
					queryInkLevel (tonerInfo, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
					retrievedTonerInfo = true;
					queryPrintHeadStatus (tonerInfo, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
						MPSBilling.Printers.Common.ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
						"kOID_BLACK_INK_PRINT_HEAD_STATUS");
				} catch (NoDataAddedException) {
				}

				// Each colour has its own entry, flag and try block, so a failure on one colour
				// does not stop the others being queried.
				TrackedInfo tonerInfoc = CreateTonerInfo (kATTR_CYAN);
				bool retrievedTonerInfoc = false;
				try {
					queryInkLevel (tonerInfoc, SnmpDefs.kOID_CYAN_INK_LEVEL, "kOID_CYAN_INK_LEVEL");
					retrievedTonerInfoc = true;
					queryPrintHeadStatus (tonerInfoc, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, MPSBilling.Printers.Common.ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
				} catch (NoDataAddedException) {
				}

				TrackedInfo tonerInfom = CreateTonerInfo (kATTR_MAGENTA);
				bool retrievedTonerInfom = false;
				try {
					queryInkLevel (tonerInfom, SnmpDefs.kOID_MAGENTA_INK_LEVEL, "kOID_MAGENTA_INK_LEVEL");
					retrievedTonerInfom = true;
					queryPrintHeadStatus (tonerInfom, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, MPSBilling.Printers.Common.ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
				} catch (NoDataAddedException) {
				}

				TrackedInfo tonerInfoy = CreateTonerInfo (kATTR_YELLOW);
				bool retrievedTonerInfoy = false;
				try {
					queryInkLevel (tonerInfoy, SnmpDefs.kOID_YELLOW_INK_LEVEL, "kOID_YELLOW_INK_LEVEL");
					retrievedTonerInfoy = true;
					queryPrintHeadStatus (tonerInfoy, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, MPSBilling.Printers.Common.ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
				} catch (NoDataAddedException) {
				}


				// processed sequentially in order
				if (retrievedTonerInfo) {
					// Entries are added only after all four colours are queried, always in black,
					// cyan, magenta, yellow order. A colour whose level failed is skipped, so the
					// pile holds zero to four entries.
					TonerInfoPile.addElement (tonerInfo);
				}
				if (retrievedTonerInfoc) {
					TonerInfoPile.addElement (tonerInfoc);
				}
				if (retrievedTonerInfom) {
					TonerInfoPile.addElement (tonerInfom);
				}
				if (retrievedTonerInfoy) {
					TonerInfoPile.addElement (tonerInfoy);
				}

				// This is set whatever the outcome, so colours that failed are not retried on
				// later calls.
				TonerInfosQueried = true;
			}
		}



        /// <summary> 
        /// Populates the OID's to query list.  
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // Wraps the eight colour OIDs as Get operations and appends the page-count OIDs used
            // by DoPageCountQueries.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
        }
    }
}
