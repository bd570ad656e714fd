/*
 * Collects page counts and four-color ink status over SNMP for an inkjet-style device built on
 * HpTemplate. One call supplies the page count, and the toner step reads each ink's level,
 * print-head status and cartridge verification data. Supply index "1" to "4" links each color's
 * verification query to its entry in the alert map. Two bit-field objects are decoded into
 * per-color out and low control-panel states. A color is reported when its level was read or when
 * an alert set its state. Each query method runs once, until its Queried flag is set.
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
    /// Device handler overriding only the page-count and toner steps of HpTemplate.
    /// </summary>
    public class DeviceBucket_44 : HpTemplate
    {
        #region Constructors

        public DeviceBucket_44(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {

        }

        #endregion // Constructors


        #region Protected Internal Methods
        protected internal override void DoPageCountQueries()
        {
            // Guarded by PageCountsQueried, so only the first successful call sends queries.
            if (PageCountsQueried == false) // queries should be executed
            {
                PageCountsPile = new Pile();
                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // A single query fills the only page-count record, with no duplex or per-size
                // breakdown.
                queryDeskJetPageCount(pageCounts);
                PageCountsPile.addElement(pageCounts);
                // Not reached if queryDeskJetPageCount throws, so the next call retries with a new
                // pile.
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
                // Each flag turns true only after the level query succeeds. A later failure in the
                // same block does not clear it.
                bool blackAvailable = false;
                bool cyanAvailable = false;
                bool magentaAvailable = false;
                bool yellowAvailable = false;

                // Order within each block matters: if the level query throws NoDataAddedException,
                // the print-head and verification queries for that color are skipped.
                try
                {
                    queryInkLevel(black, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
                    blackAvailable = true;
                    queryPrintHeadStatus(black, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                    // Index "1" matches the key under which black is stored in
                    // consumeTrackedInfos.
                    RetrieveCartridgeVerificationInfo(black, "1");
                }
                catch (NoDataAddedException)
                {
                    /* do nothing */
                }

                // Cyan uses index "2" for both its verification query and its alert-map key.
                try
                {
                    queryInkLevel(cyan, SnmpDefs.kOID_CYAN_INK_LEVEL, "kOID_CYAN_INK_LEVEL");
                    cyanAvailable = true;
                    queryPrintHeadStatus(cyan, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                    RetrieveCartridgeVerificationInfo(cyan, "2");
                }
                catch (NoDataAddedException)
                {
                    /* do nothing */
                }

                // Magenta uses index "3".
                try
                {
                    queryInkLevel(magenta, SnmpDefs.kOID_MAGENTA_INK_LEVEL, "kOID_MAGENTA_INK_LEVEL");
                    magentaAvailable = true;
                    queryPrintHeadStatus(magenta, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                    RetrieveCartridgeVerificationInfo(magenta, "3");
                }
                catch (NoDataAddedException)
                {
                    /* do nothing */
                }

                // Yellow uses index "4".
                try
                {
                    queryInkLevel(yellow, SnmpDefs.kOID_YELLOW_INK_LEVEL, "kOID_YELLOW_INK_LEVEL");
                    yellowAvailable = true;
                    queryPrintHeadStatus(yellow, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                    RetrieveCartridgeVerificationInfo(yellow, "4");
                }
                catch (NoDataAddedException)
                {
                    /* do nothing */
                }

                // FIRMWARE_GROUPING_UPDATE: trap table queries - consumables levels
                // run in a "try-catch" block so that the other queries may proceed and complete
                Hashtable consumeTrackedInfos = Hashtable.Synchronized(new Hashtable());
                // One-element synchronized lists per color, keyed by supply index.
                // decodeConsumableBitsAndSetControlPanelState looks up the record to mark through
                // these keys.
                ArrayList BlackTonerTrackedInfos = ArrayList.Synchronized(new ArrayList(1));
                ArrayList CyanTonerTrackedInfos = ArrayList.Synchronized(new ArrayList(1));
                ArrayList MagentaTonerTrackedInfos = ArrayList.Synchronized(new ArrayList(1));
                ArrayList YellowTonerTrackedInfos = ArrayList.Synchronized(new ArrayList(1));
                BlackTonerTrackedInfos.Add(black);
                CyanTonerTrackedInfos.Add(cyan);
                MagentaTonerTrackedInfos.Add(magenta);
                YellowTonerTrackedInfos.Add(yellow);
                // The keys must stay aligned with the indices passed to
                // RetrieveCartridgeVerificationInfo above.
                consumeTrackedInfos["1"] = BlackTonerTrackedInfos;
                consumeTrackedInfos["2"] = CyanTonerTrackedInfos;
                consumeTrackedInfos["3"] = MagentaTonerTrackedInfos;
                consumeTrackedInfos["4"] = YellowTonerTrackedInfos;

                try
                {
                    // The not-ready bit field is decoded with kALERT_OUT for each color mask.
                    sbyte[] BinaryObjectValue = QueryBinaryObject(SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, "kOID_NOT_READY_AGENT_SUPPLY_OUT");
                    // The length check avoids indexing an empty reply. Only the first byte (kZERO)
                    // carries the color bits read here.
                    if (BinaryObjectValue.Length != 0)
                    {
                        // All four calls test the same byte against a different mask, marking the
                        // out state for each color whose bit is set.
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_BLACK,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_CYAN,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_MAGENTA,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(consumeTrackedInfos, SnmpDefs.kALERT_YELLOW,
                            BinaryObjectValue[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kYELLOW_MASK);
                    }

                    // The variable is reused for the low-supply field, decoded with kALERT_LOW
                    // after the out pass.
                    BinaryObjectValue = QueryBinaryObject(SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW, "kOID_STATUS_AGENT_SUPPLY_LOW");
                    if (BinaryObjectValue.Length != 0)
                    {
                        // Low decoding follows out decoding in the same block. If the first query
                        // throws, neither field is decoded.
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
                catch (DeviceQueryException)
                {
                    /* do nothing */
                }

                // A color is kept if its level was read or if the bit decoding set its
                // control-panel state. Otherwise it is dropped.
                if (blackAvailable)
                {
                    TonerInfoPile.addElement(black);
                }
                else if (black.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(black);
                }
                // Colors are added in the order black, cyan, magenta, yellow. Any color left out
                // shifts the later ones up.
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

                // Set even when the pile ends up empty, so the pass is not repeated.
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
        };
        #endregion // Private References

        #region Private Methods

        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.GetValue, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
        }
        #endregion // Private Methods

    }
}
