/*
 * Reads the total page count and the state of four ink supplies for one printer group through the
 * HpTemplate query helpers. DoPageCountQueries stores a single total built from the engine count
 * and a duplex count read from the usage-monitoring OID. DoTonerInfoQueries creates one record per
 * ink and tries each ink's level and print-head status. It then decodes supply-out and supply-low
 * bitmasks into control-panel states on those same records. It keeps a record when its level was
 * read or when an alert state was set on it, and each Do method runs once, guarded by its Queried
 * flag.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;
using EapNetworkLib;
using log4net;
using System.Linq;

namespace MPSBilling
{
    public class DeviceBucket_60 : HpTemplate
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
            , SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT
            , SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW
            , SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA
        };

        /// <summary>
        /// Unlike DeviceBucket_6, this constructor adds nothing to OidsListToQuery and builds no
        /// paper-size table.
        /// </summary>
        public DeviceBucket_60(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : 
            base(credentials, deviceAddress)
        {
            // Do not try to grab the background information.
            // The bucket 60 uses different OIDs.
        }
        
        protected override internal void DoPageCountQueries()
        {
            if (!this.PageCountsQueried)
            {
                // A new Pile on each run; a thrown query leaves PageCountsQueried false, so the
                // next call rebuilds the pile from scratch.
                this.PageCountsPile = new Pile();

                TrackedInfo pageCount =
                    this.CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                          ApplianceDefs.kATTR_ALL,
                                          ApplianceDefs.kATTR_TOTAL);

                // Both counts land on the same pageCount record, so the pile holds one combined
                // total and no color or per-paper-size entries, unlike DeviceBucket_6.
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

                // All four records are created up front, even for inks the device may lack,
                // because the alert decoding below can mark any of them.
                TrackedInfo blackInkConsumable = this.CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanInkConsumable = this.CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaInkConsumable = this.CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowInkConsumable = this.CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // Set only once queryInkLevel returns. A NoDataAddedException from queryInkLevel
                // leaves the flag false, while one from queryPrintHeadStatus leaves it true
                // because the level was already read. Other exceptions are not caught here; they
                // leave the method with TonerInfosQueried still false.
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
                    // Same pattern as black: the flag records whether the cyan level was read,
                    // whatever the print-head status query then does.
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
                    // Magenta follows the same rule, with its own level and print-head OIDs.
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
                    // Yellow follows the same rule, with its own level and print-head OIDs.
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

                // Synchronized wrappers around the colorant table and its lists; each list holds
                // exactly one record.
                Hashtable colorantInformation = Hashtable.Synchronized(new Hashtable());
                ArrayList blackList = ArrayList.Synchronized(new ArrayList(1));
                ArrayList cyanList = ArrayList.Synchronized(new ArrayList(1));
                ArrayList magentaList = ArrayList.Synchronized(new ArrayList(1));
                ArrayList yellowList = ArrayList.Synchronized(new ArrayList(1));

                blackList.Add(blackInkConsumable);
                cyanList.Add(cyanInkConsumable);
                magentaList.Add(magentaInkConsumable);
                yellowList.Add(yellowInkConsumable);

                // Keys "1" to "4" hold the black, cyan, magenta and yellow lists in that order.
                // Every decode call below receives this table, so alert states land on the same
                // TrackedInfo objects that are tested and added at the end.
                colorantInformation["1"] = blackList;
                colorantInformation["2"] = cyanList;
                colorantInformation["3"] = magentaList;
                colorantInformation["4"] = yellowList;

                // One try covers both bitmask queries. If the supply-out query throws, the
                // supply-low query is skipped too, and the records keep whatever state they
                // already had.
                try
                {
                    // Determine supply exhausted
                    sbyte[] supplyOutList = this.QueryBinaryObject(SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, "kOID_NOT_READY_AGENT_SUPPLY_OUT");

                    // sizeof(int) is 4, so a reply shorter than four bytes is ignored and no out
                    // alert is decoded. Otherwise only the byte at index kTHREE is read, once per
                    // color, each time with that color's alert constant and mask and the out alert
                    // kind.
                    if (sizeof(int) <= supplyOutList.Length)
                    {
                        this.decodeConsumableBitsAndSetControlPanelState(colorantInformation,
                                                                         SnmpDefs.kALERT_BLACK,
                                                                         supplyOutList[SnmpDefs.kTHREE],
                                                                         SnmpDefs.kALERT_OUT,
                                                                         SnmpDefs.kBLACK_MASK);

                        this.decodeConsumableBitsAndSetControlPanelState(colorantInformation,
                                                                         SnmpDefs.kALERT_CYAN,
                                                                         supplyOutList[SnmpDefs.kTHREE],
                                                                         SnmpDefs.kALERT_OUT,
                                                                         SnmpDefs.kCYAN_MASK);

                        this.decodeConsumableBitsAndSetControlPanelState(colorantInformation,
                                                                         SnmpDefs.kALERT_MAGENTA,
                                                                         supplyOutList[SnmpDefs.kTHREE],
                                                                         SnmpDefs.kALERT_OUT,
                                                                         SnmpDefs.kMAGENTA_MASK);

                        this.decodeConsumableBitsAndSetControlPanelState(colorantInformation,
                                                                         SnmpDefs.kALERT_YELLOW,
                                                                         supplyOutList[SnmpDefs.kTHREE],
                                                                         SnmpDefs.kALERT_OUT,
                                                                         SnmpDefs.kYELLOW_MASK);
                    }

                    // Determine low supply
                    sbyte[] supplyLowList = this.QueryBinaryObject(SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW, "kOID_STATUS_AGENT_SUPPLY_LOW");

                    // Same four-byte guard and the same single byte, now decoded with the low
                    // alert kind. This runs after the out decoding and on the same records.
                    if (sizeof(int) <= supplyLowList.Length)
                    {
                        this.decodeConsumableBitsAndSetControlPanelState(colorantInformation,
                                                                         SnmpDefs.kALERT_BLACK,
                                                                         supplyLowList[SnmpDefs.kTHREE],
                                                                         SnmpDefs.kALERT_LOW,
                                                                         SnmpDefs.kBLACK_MASK);

                        this.decodeConsumableBitsAndSetControlPanelState(colorantInformation,
                                                                         SnmpDefs.kALERT_CYAN,
                                                                         supplyLowList[SnmpDefs.kTHREE],
                                                                         SnmpDefs.kALERT_LOW,
                                                                         SnmpDefs.kCYAN_MASK);

                        this.decodeConsumableBitsAndSetControlPanelState(colorantInformation,
                                                                         SnmpDefs.kALERT_MAGENTA,
                                                                         supplyLowList[SnmpDefs.kTHREE],
                                                                         SnmpDefs.kALERT_LOW,
                                                                         SnmpDefs.kMAGENTA_MASK);

                        this.decodeConsumableBitsAndSetControlPanelState(colorantInformation,
                                                                         SnmpDefs.kALERT_YELLOW,
                                                                         supplyLowList[SnmpDefs.kTHREE],
                                                                         SnmpDefs.kALERT_LOW,
                                                                         SnmpDefs.kYELLOW_MASK);
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                    // If the device does not support this OID, we simply move on.
                }
                catch (DeviceQueryException)
                {
                    // If the device fails to provide us the needed data, we simply move on.
                }

                // Decoding has run for all four records before these checks. A record whose level
                // could not be read is still kept when an alert set its control-panel state
                // element; a record with neither is dropped.
                if (isBlackInkPresent)
                {
                    this.TonerInfoPile.addElement(blackInkConsumable);
                }
                else
                {
                    // If black ink is not present, then maybe the printer is reporting
                    // consumable warnings for a scanner head even though the printer does
                    // not support black ink.
                    // Hence, we track the warning also.
                    if (blackInkConsumable.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        this.TonerInfoPile.addElement(blackInkConsumable);
                    }
                }

                // Same rule for cyan, and likewise for magenta and yellow below; records enter
                // TonerInfoPile in black, cyan, magenta, yellow order.
                if (isCyanInkPresent)
                {
                    this.TonerInfoPile.addElement(cyanInkConsumable);
                }
                else
                {
                    // If cyan ink is not present, then maybe the printer is reporting
                    // consumable warnings for a scanner head even though the printer does
                    // not support cyan ink.
                    // Hence, we track the warning also.
                    if (cyanInkConsumable.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        this.TonerInfoPile.addElement(cyanInkConsumable);
                    }
                }

                if (isMagentaInkPresent)
                {
                    this.TonerInfoPile.addElement(magentaInkConsumable);
                }
                else
                {
                    // If magenta ink is not present, then maybe the printer is reporting
                    // consumable warnings for a scanner head even though the printer does
                    // not support magenta ink.
                    // Hence, we track the warning also.
                    if (magentaInkConsumable.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        this.TonerInfoPile.addElement(magentaInkConsumable);
                    }
                }

                if (isYellowInkPresent)
                {
                    this.TonerInfoPile.addElement(yellowInkConsumable);
                }
                else
                {
                    // If yellow ink is not present, then maybe the printer is reporting
                    // consumable warnings for a scanner head even though the printer does
                    // not support yellow ink.
                    // Hence, we track the warning also.
                    if (yellowInkConsumable.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        this.TonerInfoPile.addElement(yellowInkConsumable);
                    }
                }

                // Set only after the pile is complete, so a thrown query leaves it false and the
                // next call rebuilds the pile.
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
