/*
 * Gathers page counts, toner data and EIO data from a mono laser device with a hard drive. The
 * constructor builds the paper-size table and adds the toner trap-table OIDs to the shared query
 * list. Page counts are read as a disk total, mono/duplex counts, per-size counts, and copy, scan
 * and send counts. An unsupported OID anywhere in that chain turns into a fatal missing-hard-disk
 * error. Toner data comes from direct level and cartridge queries, and then from the trap table.
 * Each query method runs its queries at most once, guarded by its flag.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using EapNetworkLib;
using MPSBilling.Core;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// A mono-laser printer with a hard drive.
    /// </summary>
    public class DeviceBucket_12 : HpTemplate
    {
        private readonly string[][] paperSizes;

        public DeviceBucket_12(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // The paper-size table is built from this fixed list together with the mono paper-size
            // OIDs. It must exist before the page-count queries use it.
            paperSizes = BuildPaperSizeArray(new[]
            {
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_EXEC_1,
                ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_MONARCH_80,
                ApplianceDefs.kATTR_INTC5_91,
                ApplianceDefs.kATTR_INTDL_90,
                ApplianceDefs.kATTR_JISB5_45,
                ApplianceDefs.kATTR_INTB5_100,
                ApplianceDefs.kATTR_CUSTOM_101,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_16K_17,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_ISOB5_65,
                ApplianceDefs.kATTR_UNKNOWN_32767
            }, MonoPaperSizeOids, 6);

            PopulateListWithSnmpTableGetOids();
        }

        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();

                TrackedInfo pageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                // All the disk-backed queries share one try, so the first unsupported OID skips
                // the rest of them.
                try
                {
                    queryDiskTotalPageCount(pageCount);
                    queryMonoDimplexPageCounts(pageCount);
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                    queryMopyScanCounts(PageCountsPile);
                    queryTotalCopyPrintedCount(PageCountsPile);
                    queryCopyJobScanCount(PageCountsPile);
                    queryDigitalSendCount(PageCountsPile);
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                    // On an unsupported OID, the query aborts with a fatal error whose local code
                    // and description both mean the hard disk is missing. Whatever was already
                    // added stays in the new pile, the total record is not added, and the flag
                    // stays unset.
                    String errorCode = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal,
                        ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY,
                        ApplianceDefs.kLOCAL_ERROR_HARD_DISK_MISSING);
                    String localeDescription = ApplianceDefs.kLOCAL_ERROR_DEF_HARD_DISK_MISSING;

                    throw new DeviceQueryGeneralException((errorCode + " " + localeDescription));
                }

                // Retrieve Fax Page Print Counts
                queryInFaxCounts(PageCountsPile);
                
                // The total record is added after the per-category records that the helpers placed
                // in the pile directly.
                PageCountsPile.addElement(pageCount);

                PageCountsQueried = true;
            }
        }


        /// <summary>
        /// Builds at most one black toner record. Level, manufacture date, model number, serial
        /// number and verification are read in order; a missing-data exception from any of them
        /// skips the steps after it.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                //create TrackedInfo's
                TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                bool tonerIsSupported = false;

                try
                {
                    queryToner_Ink_Levels(blackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL,
                            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);

                    // Set right after the level read, so failures in the later cartridge queries
                    // do not stop the record from being published.
                    tonerIsSupported = true;

                    queryConsumStatManufactDate(blackToner, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");

                    // The description OID is given the suffix "1", the same index passed to
                    // cartridge verification and used as the trap-table key below.
                    QueryConsumableModelNumber(blackToner,SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                           ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");

                    queryConsumStatCartSerialNum(blackToner, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");

                    RetrieveCartridgeVerificationInfo(blackToner, "1");
                }
                catch (NoDataAddedException)
                {
                }

                // The trap-table query is tried even when the level read failed, so a toner alert
                // alone can still give the record a control panel state.
                try
                {
                    Hashtable tonersBySupplyIndex = Hashtable.Synchronized(new Hashtable());
                    ArrayList blackList = ArrayList.Synchronized(new ArrayList(1));
                    blackList.Add(blackToner);
                    tonersBySupplyIndex["1"] = blackList;

                    // The map holds only the black record under key "1". The low and out alert
                    // constants are passed as the alerts to look for.
                    queryTrapTable_Toner(tonersBySupplyIndex, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (NoDataAddedException)
                {
                }

                // Published when levels were read, or when the record holds a control panel state
                // element; otherwise the pile stays empty.
                if (tonerIsSupported)
                {
                    TonerInfoPile.addElement(blackToner);
                }
                else if (blackToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(blackToner);
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// EIO data goes straight into a fresh pile. The flag is set only if queryEioInfo returns
        /// without throwing.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }

        //////////////////////////////////////////////////////////////////////////////////////////////
        /// Ending of public methods.  All subsequent private methods are
        /// helper methods for the Laser Bucket_12 templates
        //////////////////////////////////////////////////////////////////////////////////////////////
        private void PopulateListWithSnmpTableGetOids()
        {
            // Toner trap table OIDs in SNMP get table format
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
