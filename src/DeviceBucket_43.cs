/*
 * Collects page counts and four-color ink status over SNMP for an inkjet-style device built on
 * HpTemplate. Page counts come from the engine count plus a duplex count read from the
 * usage-monitoring data. For each ink, the code reads the level and then the print-head status.
 * Two bit-field objects are then decoded into per-color out and low control-panel states. A color
 * is reported when its level was read or when one of those alerts set its state. Each query method
 * runs once, until its Queried flag is set.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using SnmpDefs = MPSBilling.Protocols.SnmpDefs;

namespace MPSBilling
{
    /// <summary>
    /// Device handler overriding only the page-count and toner steps of HpTemplate. Any other query
    /// steps are left to the base class.
    /// </summary>
    public class DeviceBucket_43 : HpTemplate
    {
        #region Constructors

        public DeviceBucket_43(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {

        }

        #endregion // Constructors

        #region Protected Internal Methods
        protected internal override void DoPageCountQueries()
        {
            // Once PageCountsQueried is true, repeat calls return without sending queries.
            if (PageCountsQueried == false) // queries should be executed
            {
                PageCountsPile = new Pile();
                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // Both queries write into the one pageCounts record, which is the only entry this
                // device places in the page-count pile.
                QueryEnginePageCount(pageCounts);
                // The duplex count is taken from the usage-monitoring data OID and not from a
                // dedicated counter.
                queryBIJDuplexCount(pageCounts, SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA);

                // The flag is set only after both queries return. If either throws, the flag stays
                // false and the next call retries.
                PageCountsPile.addElement(pageCounts);
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (TonerInfosQueried == false) // queries should be executed
            {
                TonerInfoPile = new Pile();
                TrackedInfo black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                // Each flag becomes true only when its queryInkLevel call returns. A later
                // print-head failure does not clear it.
                bool blackAvailable = false;
                bool cyanAvailable = false;
                bool magentaAvailable = false;
                bool yellowAvailable = false;

                // Each color has its own try block, so a missing OID for one ink does not stop the
                // other three. Within a block, a level failure skips the print-head query.
                try
                {
                    queryInkLevel(black, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
                    blackAvailable = true;
                    queryPrintHeadStatus(black, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                    /* do nothing */
                }

                // Same pattern for cyan: the level decides availability, and the print-head status
                // is best effort.
                try
                {
                    queryInkLevel(cyan, SnmpDefs.kOID_CYAN_INK_LEVEL, "kOID_CYAN_INK_LEVEL");
                    cyanAvailable = true;
                    queryPrintHeadStatus(cyan, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                    /* do nothing */
                }

                try
                {
                    queryInkLevel(magenta, SnmpDefs.kOID_MAGENTA_INK_LEVEL, "kOID_MAGENTA_INK_LEVEL");
                    magentaAvailable = true;
                    queryPrintHeadStatus(magenta, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                    /* do nothing */
                }

                try
                {
                    queryInkLevel(yellow, SnmpDefs.kOID_YELLOW_INK_LEVEL, "kOID_YELLOW_INK_LEVEL");
                    yellowAvailable = true;
                    queryPrintHeadStatus(yellow, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                    /* do nothing */
                }

                // FIRMWARE_GROUPING_UPDATE: trap table queries - consumables levels
                // run in a "try-catch" block so that the other queries may proceed and complete
                Hashtable consumeTrackedInfos = Hashtable.Synchronized(new Hashtable());
                // Each color gets its own one-element list keyed by supply index "1" to "4".
                // decodeConsumableBitsAndSetControlPanelState finds the record to update through
                // this index.
                ArrayList BlackTonerTrackedInfos = ArrayList.Synchronized(new ArrayList(1));
                ArrayList CyanTonerTrackedInfos = ArrayList.Synchronized(new ArrayList(1));
                ArrayList MagentaTonerTrackedInfos = ArrayList.Synchronized(new ArrayList(1));
                ArrayList YellowTonerTrackedInfos = ArrayList.Synchronized(new ArrayList(1));
                BlackTonerTrackedInfos.Add(black);
                CyanTonerTrackedInfos.Add(cyan);
                MagentaTonerTrackedInfos.Add(magenta);
                YellowTonerTrackedInfos.Add(yellow);
                // The keys must match the color order below: 1 black, 2 cyan, 3 magenta, 4 yellow.
                consumeTrackedInfos["1"] = BlackTonerTrackedInfos;
                consumeTrackedInfos["2"] = CyanTonerTrackedInfos;
                consumeTrackedInfos["3"] = MagentaTonerTrackedInfos;
                consumeTrackedInfos["4"] = YellowTonerTrackedInfos;

                try
                {
                    // The not-ready bit field is decoded with kALERT_OUT, once for each color's
                    // mask.
                    sbyte[] BinaryObjectValue = QueryBinaryObject(SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, "kOID_NOT_READY_AGENT_SUPPLY_OUT");
                    // An empty reply has no byte to read, so decoding is skipped. Only the byte at
                    // index kZERO is examined.
                    if (BinaryObjectValue.Length != 0)
                    {
                        // The same first byte is tested four times with a different color mask
                        // each time, setting the out state for any color whose bit is set.
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_BLACK,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_CYAN,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_MAGENTA,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_YELLOW,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kYELLOW_MASK);
                    }

                    // The second read reuses the variable for the low-supply bit field, decoded
                    // with kALERT_LOW.
                    BinaryObjectValue = QueryBinaryObject(SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW, "kOID_STATUS_AGENT_SUPPLY_LOW");
                    if (BinaryObjectValue.Length != 0)
                    {
                        // Runs after the out decoding, so for a color flagged in both fields this
                        // is the later of the two calls to make.
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_BLACK,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_CYAN,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_MAGENTA,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_YELLOW,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kYELLOW_MASK);
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                    /* do nothing */
                }
                catch(DeviceQueryException)
                {
                    /* do nothing */
                }

                // A color is added to the pile if its level was read or its control-panel state
                // was set by the bit decoding above. Otherwise it is left out.
                if (blackAvailable)
                {
                    TonerInfoPile.addElement(black);
                }
                else if (black.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(black);
                }
                // Colors are added in the fixed order black, cyan, magenta, yellow, and a missing
                // color leaves no gap.
                if (cyanAvailable)
                {
                    TonerInfoPile.addElement(cyan);
                }
                else if (cyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(cyan);
                }
                if (magentaAvailable)
                {
                    TonerInfoPile.addElement(magenta);
                }
                else if (magenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(magenta);
                }
                if (yellowAvailable)
                {
                    TonerInfoPile.addElement(yellow);
                }
                else if (yellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(yellow);
                }

                // Set even if no color was added, so an empty pile still counts as a finished
                // pass.
                TonerInfosQueried = true;
            }
        }
        #endregion // Protected Internal Methods

        #region Private References

        private static string[] bucketLevelOidsToQuery = new[]
        {
            SnmpDefs.kOID_BLACK_INK_LEVEL,
            SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_CYAN_INK_LEVEL,
            SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_MAGENTA_INK_LEVEL,
            SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_YELLOW_INK_LEVEL,
            SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT,
            SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW,
            SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA
        };
        #endregion // Private References

        #region Private Methods

        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.GetValue, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }
        #endregion // Private Methods

    }
}
