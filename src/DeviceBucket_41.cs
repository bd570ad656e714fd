/*
 * A monochrome variant of the same template: it reads one black toner at supply index 1 and one
 * maintenance kit at supply index 2. Page counts go into a single combined print total plus
 * paper-size counts taken from one table built from the mono paper-size OIDs. As in the colour
 * model, each Do*Queries method runs once behind its flag, builds a new Pile, and sets the flag
 * after its queries return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MPSBilling.Printers.Common;
using EapNetworkLib;
using MPSBilling.Protocols;
using Tuple = System.Tuple<EapNetworkLib.SnmpGetOperationType, string>;

namespace MPSBilling
{
    /// <summary>
    /// Implementation of HpTemplate that targets a IXVEVO device
    /// </summary>
    public class DeviceBucket_41 : HpTemplate
    {
        /// <summary>
        /// Built once in the constructor from the mono paper-size OIDs. DoPageCountQueries files
        /// these counts under kATTR_ALL.
        /// </summary>
        private readonly string[][] paperSizes;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="credentials">Credentials information</param>               
        /// <param name="deviceAddress">DeviceAddress information</param>
        public DeviceBucket_41(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            :
            base(credentials, deviceAddress)
        {
            var newSupportedPaperSizes = new[] { ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_85X13_10, ApplianceDefs.kATTR_11X17_11, ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_JEXEC_18, ApplianceDefs.kATTR_8K_19, ApplianceDefs.kATTR_A5_25, ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_A3_27, ApplianceDefs.kATTR_ISORA3_39, ApplianceDefs.kATTR_JISB5_45, ApplianceDefs.kATTR_JISB4_46, ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_MONARCH_80, ApplianceDefs.kATTR_COM10_81, ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTB5_100, ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_TABLOID_EXTRA_120, ApplianceDefs.kATTR_LETTER_R_258, ApplianceDefs.kATTR_A4_R_282, ApplianceDefs.kATTR_UNKNOWN_32767 };

            // Only the mono OIDs are used, with 6 as the last argument, because this device gets
            // no combined or colour table.
            paperSizes = BuildPaperSizeArray(newSupportedPaperSizes, MonoPaperSizeOids,
                6);


            PopulateListWithSnmpTableGetOids();
        }

        /// <summary>
        /// Builds the single all-print total, then adds paper-size, copy, scan, digital-send and
        /// fax counts to the pile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();


                //////////////////////////////////////////////////////////////////
                // create a totals pagecount for ALL printing
                TrackedInfo allPageCounts;
                allPageCounts = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                // disk billing pagecount
                queryDiskTotalPageCount(allPageCounts);

                // The return value is ignored here. The record is passed straight in, and no
                // combined dimplex step follows.
                queryMonoDimplexPageCounts(allPageCounts);

                // grab paper size pagecounts into the ALL bucket.
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);


                // add Mopy, Scan, Total, CopyPrintedAndImpressions, CopyPrintJobCount,
                // CopyPrintJobImpressions, CopyJobScanCount, CopyJobScanImpressions,
                // DigitalCopyCount, DigitalCopyImpressions, In Fax Counts

                queryMopyScanCounts(PageCountsPile);

                queryTotalCopyPrintedCount(PageCountsPile);

                queryCopyJobScanCount(PageCountsPile);

                queryDigitalSendCount(PageCountsPile);

                queryInFaxCounts(PageCountsPile);

                // allPageCounts is added after the other counts, so it sits last in the pile, unlike the
                // colour model, which adds its totals first.
                PageCountsPile.addElement(allPageCounts);

                // Set only after every query above returns, so an uncaught exception leaves the
                // pile to be rebuilt on the next call.
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                TrackedInfo blackToner = this.CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                // Set only once the level query has returned. If that query throws, the flag stays
                // false and the rest of the block is skipped.
                bool blackMatchForTonerLevelsTrap = false;
                try
                {
                    queryToner_Ink_Levels(
                        blackToner,
                        SnmpDefs.kOID_BLACK_TONER_LEVEL,
                        SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    blackMatchForTonerLevelsTrap = true;

                    this.queryConsumStatManufactDate(
                        blackToner,
                        SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_BLACK_CART_MANUFACTURE_DATE");

                    this.QueryConsumableModelNumber(
                        blackToner,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP1");

                    this.queryConsumStatCartSerialNum(
                        blackToner,
                        SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_BLACK_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(blackToner, "1");

                }
                catch (NoDataAddedException) { }

               
                // do toner trap queries for low use and out use
                try
                {
                    // Key "1" must match the index appended to black's description OID and passed
                    // to RetrieveCartridgeVerificationInfo.
                    Hashtable crtgMarkerTable = Hashtable.Synchronized(new Hashtable());
                    ArrayList blackArray = ArrayList.Synchronized(new ArrayList(1));

                    blackArray.Add(blackToner);

                    crtgMarkerTable["1"] = blackArray;   

                    this.queryTrapTable_Toner(
                        crtgMarkerTable,
                        SnmpDefs.kALERT_TONER_LOW_12,
                        SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (NoDataAddedException) { }


                // Black is added if its level was read, or otherwise if the trap query set its
                // control-panel state element. With neither, the toner pile stays empty.
                if (blackMatchForTonerLevelsTrap)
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
        /// Reads the one maintenance kit at supply index 2, because index 1 belongs to the black
        /// toner.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                // do maintenance kit query
                TrackedInfo trackedInfo = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);

                try
                {
                    this.QueryConsumableModelNumber(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP2");

                    queryMaintenanceKitsCheckForNeg2(
                        trackedInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2",
                        "kOID_PRTMARKERSUPPLIESLEVEL2",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");

                    // Added only if both the model-number query and the level query return without
                    // NoDataAddedException.
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (NoDataAddedException) { }


                ConsumablesQueried = true;
            }
        }


        #region Convienice Methods

        /// <summary>
        /// Called from the constructor so the trap-table toner OIDs are in OidsListToQuery before
        /// DoTonerInfoQueries runs.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            // Snmptable entries.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }

        #endregion

    }
}
