/*
 * Collects billing and supply data over SNMP for a monochrome device built on HpTemplate. It
 * gathers page counts by paper size, copy, scan, send and fax counts, one black toner entry and
 * EIO information. The constructor builds the paper-size table and registers the trap-table OIDs
 * before any query runs. Each Do*Queries override checks its own Queried flag, fills a new Pile,
 * and sets the flag only at the end. A call that throws partway therefore leaves the flag false,
 * so the next call repeats the whole query set.
 */
using System.Collections ;
using System.Collections.Concurrent;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using ErrorDefs = MPSBilling.Core.ErrorDefs;
using SnmpDefs = MPSBilling.Protocols.SnmpDefs;

namespace MPSBilling
{
    /// <summary>
    /// Device handler that overrides the page-count, toner and EIO query steps of HpTemplate. It
    /// relies on base members for SNMP access, the piles and the Queried flags.
    /// </summary>
    public class DeviceBucket_42 : HpTemplate
    {
        #region Private References

        /// <summary>
        /// Paper-size rows built once in the constructor and passed to queryAllPaperSizePageCounts
        /// on every page-count pass.
        /// </summary>
        readonly string[][] paperSizes;

        #endregion // Private References

        #region Constructors

        public DeviceBucket_42(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            string[] paperSizesCommon = new string[]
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
                ApplianceDefs.kATTR_8K_19, 
                ApplianceDefs.kATTR_16K_17, 
                ApplianceDefs.kATTR_JEXEC_18, 
                ApplianceDefs.kATTR_LETTER_R_258, 
                ApplianceDefs.kATTR_A4_R_282, 
                ApplianceDefs.kATTR_ISOB5_65, 
                ApplianceDefs.kATTR_UNKNOWN_32767,
            };

            // Combines the common size list with the base class's MonoPaperSizeOids into the
            // jagged table used for per-size counts.
            paperSizes = BuildPaperSizeArray(paperSizesCommon, MonoPaperSizeOids, 6);

            // Runs after the base constructor, so OidsListToQuery already exists when the
            // trap-table toner OIDs are appended to it.
            PopulateListWithSnmpTableGetOids();
        }

        #endregion // Constructors

        #region Protected Internal Methods
        protected internal override void DoPageCountQueries()
        {
            // Once the flag is true, later calls return without sending any queries.
            if (PageCountsQueried == false) // queries should be executed
            {
                // Starts a new pile so results from an earlier pass are never mixed with this one.
                PageCountsPile = new Pile();
                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // HG44
                // Workaround for HG44: during hard disk removal, all the requests below return generic noSuchObject (0) as if 
                // the requested OID (ends with .1.3.6.1.2.1.43) does not exist. Therefore, it is assumed that the appliance 
                // is experiencing a "Hard Disk Missing" condition.
                try
                {
                    // Disk and duplex results go into the single pageCounts record, while the
                    // calls after them add their own records straight to the pile.
                    queryDiskTotalPageCount(pageCounts);
                    queryMonoDimplexPageCounts(pageCounts);
                    // Passes false as the last argument to queryAllPaperSizePageCounts, with
                    // kATTR_ALL as the attribute for every size row.
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                    queryMopyScanCounts(PageCountsPile);
                    queryTotalCopyPrintedCount(PageCountsPile);
                    queryCopyJobScanCount(PageCountsPile);
                    queryDigitalSendCount(PageCountsPile);
                } catch(DeviceQueryUnsupportedOidException)
                {
                    // An unsupported-OID error from any of the seven queries above is reported as
                    // one fatal hard-disk-missing error. PageCountsQueried is then left false.
                    string errorCode = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_HARD_DISK_MISSING);
                    string errorText = ApplianceDefs.kLOCAL_ERROR_DEF_HARD_DISK_MISSING;
                    throw new DeviceQueryGeneralException(errorCode + " " + errorText);
                }

                // Outside the try block, so an unsupported-OID error from the fax query propagates
                // unchanged instead of being reported as a missing disk.
                queryInFaxCounts(PageCountsPile);

                // The combined total record is added after the per-category records that the other
                // queries placed in the pile.
                PageCountsPile.addElement(pageCounts);
                // Set only after every query has succeeded, so a thrown exception causes a full
                // retry on the next call.
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (TonerInfosQueried == false) // queries should be executed
            {
                TonerInfoPile = new Pile();
                TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                // Becomes true only if queryToner_Ink_Levels returns without throwing. Failures in
                // the later cartridge queries do not clear it.
                bool consumableLevelAvailable = false;

                try
                {
                    queryToner_Ink_Levels(blackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    // Date, model, serial and verification data are optional. A
                    // NoDataAddedException from any of them skips the remaining ones but keeps the
                    // level.
                    consumableLevelAvailable = true;

                    queryConsumStatManufactDate(blackToner, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    // Index "1" is appended to the supplies-description OID. It matches the "1"
                    // used for cartridge verification and the trap-table key below.
                    QueryConsumableModelNumber(blackToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    queryConsumStatCartSerialNum(blackToner, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(blackToner, "1");
                }
                catch (NoDataAddedException)
                {
                    /* do nothing */
                }

                // FIRMWARE_GROUPING_UPDATE: trap table queries - consumables levels
                // run in a "try-catch" block so that the other queries may proceed and complete
                try
                {
                    // Maps supply index to the list of toner records that queryTrapTable_Toner may
                    // update with the low (10) and out (11) alerts.
                    Hashtable consumeTrackedInfos = Hashtable.Synchronized(new Hashtable());
                    ArrayList blackTrackedInfos = ArrayList.Synchronized(new ArrayList(1));
                    blackTrackedInfos.Add(blackToner);
                    // Key "1" ties the black toner record to the first supply index.
                    consumeTrackedInfos["1"] = blackTrackedInfos;

                    queryTrapTable_Toner(consumeTrackedInfos, SnmpDefs.kALERT_TONER_LOW_10, SnmpDefs.kALERT_TONER_OUT_11);
                }
                catch (NoDataAddedException)
                {
                    /* do nothing */
                }

                // The toner is reported if its level was read, or if the trap-table pass set a
                // control-panel state. Otherwise it is left out of the pile.
                if (consumableLevelAvailable)
                {
                    TonerInfoPile.addElement(blackToner);
                }
                else if (blackToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    // Covers devices that report no level but did raise a low or out alert for
                    // this cartridge.
                    TonerInfoPile.addElement(blackToner);
                }

                // Set even when neither condition held, so an empty toner pile counts as a
                // completed pass.
                TonerInfosQueried = true;
            }
        }

        protected internal override void DoEioInfoQueries()
        {
            if (EioInfoQueried == false) // queries should be executed
            {
                EioInfoPile = new Pile();

                // queryEioInfo fills the new pile directly. The flag is set afterwards, so it
                // stays false if queryEioInfo throws.
                queryEioInfo(EioInfoPile);

                EioInfoQueried = true;
            }
        }

        #endregion // Protected Internal Methods

        #region Private Methods

        private void PopulateListWithSnmpTableGetOids()
        {
            // Adds the shared trap-table toner OID set to the list the base class queries.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }

        #endregion // Private Methods
    }
}
