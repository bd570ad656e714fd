/*
 * Reads the total page count and four ink supplies for one printer group through the HpTemplate
 * query helpers. DoPageCountQueries stores one total built from the engine count and a duplex
 * count from the usage-monitoring OID. DoTonerInfoQueries creates a record per ink, tries each
 * level and print-head status, and adds only the records whose level was read. Unlike
 * DeviceBucket_60, it decodes no supply alerts, and each Do method runs once, guarded by its
 * Queried flag.
 */
using System;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using EapNetworkLib;
using System.Linq;

namespace MPSBilling
{
    public class DeviceBucket_61 : HpTemplate
    {
        private static string[] bucketLevelOidsToQuery = new[]
        {
              SnmpDefs.kOID_BLACK_INK_LEVEL
            , SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS
            , SnmpDefs.kOID_CYAN_INK_LEVEL
            , SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS
            , SnmpDefs.kOID_MAGENTA_INK_LEVEL
            , SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS
            , SnmpDefs.kOID_YELLOW_INK_LEVEL
            , SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS
            , SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA
        };

        /// <summary>
        /// Adds nothing to OidsListToQuery and builds no paper-size table.
        /// </summary>
        public DeviceBucket_61(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : 
            base(credentials, deviceAddress)
        {
            // Do not try to grab the background information.
            // The bucket 61 uses different OIDs.
        }
        
        protected override internal void DoPageCountQueries()
        {
            if (!this.PageCountsQueried)
            {
                // A new Pile on each run; a thrown query leaves PageCountsQueried false, so the
                // next call rebuilds it.
                this.PageCountsPile = new Pile();

                TrackedInfo pageCount =
                    this.CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                          ApplianceDefs.kATTR_ALL,
                                          ApplianceDefs.kATTR_TOTAL);

                // Both counts go onto the one pageCount record, so the pile ends with a single
                // total entry.
                this.QueryEnginePageCount(pageCount);
                this.queryBIJDuplexCount(pageCount, SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA);
                this.PageCountsPile.addElement(pageCount);
                this.PageCountsQueried = true;
            }
        }

        protected override internal void DoTonerInfoQueries()
        {
            if (!this.TonerInfosQueried)
            {
                this.TonerInfoPile = new Pile();

                TrackedInfo blackInkConsumable = this.CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanInkConsumable = this.CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaInkConsumable = this.CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowInkConsumable = this.CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // True only once queryInkLevel has returned. A NoDataAddedException from the
                // print-head status query still leaves it true, so the record is kept.
                bool isBlackInkPresent = false;

                try
                {
                    this.queryInkLevel(blackInkConsumable, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
                    isBlackInkPresent = true;
                    this.queryPrintHeadStatus(blackInkConsumable, 
                                              SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
                                              ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, 
                                              "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                    // The printer did not complain about the inability to query the OID.
                    // It simply didn't return the expected data.
                }

                bool isCyanInkPresent = false;

                try
                {
                    // Cyan, magenta and yellow follow the black pattern, each with its own level
                    // and print-head OIDs.
                    this.queryInkLevel(cyanInkConsumable, SnmpDefs.kOID_CYAN_INK_LEVEL, "kOID_CYAN_INK_LEVEL");
                    isCyanInkPresent = true;
                    this.queryPrintHeadStatus(cyanInkConsumable,
                                              SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
                                              ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                                              "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                    // The printer did not complain about the inability to query the OID.
                    // It simply didn't return the expected data.
                }

                bool isMagentaInkPresent = false;

                try
                {
                    this.queryInkLevel(magentaInkConsumable, SnmpDefs.kOID_MAGENTA_INK_LEVEL, "kOID_MAGENTA_INK_LEVEL");
                    isMagentaInkPresent = true;
                    this.queryPrintHeadStatus(magentaInkConsumable,
                                              SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
                                              ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                                              "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                    // The printer did not complain about the inability to query the OID.
                    // It simply didn't return the expected data.
                }

                bool isYellowInkPresent = false;

                try
                {
                    this.queryInkLevel(yellowInkConsumable, SnmpDefs.kOID_YELLOW_INK_LEVEL, "kOID_YELLOW_INK_LEVEL");
                    isYellowInkPresent = true;
                    this.queryPrintHeadStatus(yellowInkConsumable,
                                              SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
                                              ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                                              "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                    // The printer did not complain about the inability to query the OID.
                    // It simply didn't return the expected data.
                }

                // Only inks whose level was read are kept, so a device lacking some inks yields
                // fewer records, still in black, cyan, magenta, yellow order. Exceptions other
                // than NoDataAddedException escape before this point and leave TonerInfosQueried
                // false.
                if (isBlackInkPresent)
                {
                    this.TonerInfoPile.addElement(blackInkConsumable);
                }

                if (isCyanInkPresent)
                {
                    this.TonerInfoPile.addElement(cyanInkConsumable);
                }

                if (isMagentaInkPresent)
                {
                    this.TonerInfoPile.addElement(magentaInkConsumable);
                }

                if (isYellowInkPresent)
                {
                    this.TonerInfoPile.addElement(yellowInkConsumable);
                }

                // Set only after all kept records are added, so the ink queries run at most once
                // per successful call.
                this.TonerInfosQueried = true;
            }
        }
        
        private void PopulateListWithSnmpGetOids()
        {
            // add levels to query
            this.OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));

            // Always add page counts
            this.OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }
    }
}
