/*
 * Collects page-count and ink data from an inkjet device with no hard drive. Both query methods
 * run once; after that, their done flag makes later calls return without querying again. Ink
 * handling has two passes. The first pass reads each color's level, and its print head status when
 * the level read works. The second pass reads one out-of-supply alert and one low-supply alert and
 * decodes both per color. A color is published when its level was read, or when it carries a
 * control panel state element after the alert pass.
 */
using System.Collections;
using EapNetworkLib;
using MPSBilling.Core;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// An inkjet printer without a hard drive.
    /// </summary>
    public class DeviceBucket_11 : HpTemplate
    {
        public DeviceBucket_11(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Only one counter is gathered here: the engine total, stored as a print/all/total record.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Once the flag is set, further calls leave the existing pile untouched and send
            // nothing to the device.
            if (!PageCountsQueried)
            {
                // A fresh pile is made on each real run, so results from any earlier run are not
                // mixed in.
                PageCountsPile = new Pile();

                TrackedInfo pageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                // No exception is caught here, so a failing engine query leaves the pile empty and
                // the flag unset.
                QueryEnginePageCount(pageCount);
                PageCountsPile.addElement(pageCount);

                // The flag is set last, so it only marks runs that reached this point without
                // throwing.
                PageCountsQueried = true;
            }
        }


        /// <summary>
        /// Fills the toner pile with up to four ink records, always in black, cyan, magenta, yellow
        /// order. Records are created for all four colors first, so the alert pass below has
        /// something to write into even when a level query fails.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                //create TrackedInfo's 
                TrackedInfo blackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanToner = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaToner = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowToner = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                // These flags record whether each color's level query returned, which decides
                // later whether the record is published.
                bool blackInkIsSupported = false;
                bool cyanInkIsSupported = false;
                bool magentaInkIsSupported = false;
                bool yellowInkIsSupported = false;

                // Each color has its own try, so a color with no level data is skipped without
                // stopping the others.
                try
                {
                    queryToner_Ink_Levels(blackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    // The flag is set before the print head query, so a print head failure does
                    // not stop a color whose level was read from being published.
                    blackInkIsSupported = true;
                    queryPrintHeadStatus(blackToner, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                }

                try
                {
                    queryToner_Ink_Levels(cyanToner, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    cyanInkIsSupported = true;
                    queryPrintHeadStatus(cyanToner, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                }

                try
                {
                    queryToner_Ink_Levels(magentaToner, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    magentaInkIsSupported = true;
                    queryPrintHeadStatus(magentaToner, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                }

                try
                {
                    queryToner_Ink_Levels(yellowToner, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    yellowInkIsSupported = true;
                    queryPrintHeadStatus(yellowToner, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                }
                catch (NoDataAddedException)
                {
                }
                                
                // The alert decoder receives this map of single-element lists along with each
                // color's alert constant; keys "1" to "4" hold the black, cyan, magenta and yellow
                // records in that order.
                Hashtable tonersByAlertColor = Hashtable.Synchronized(new Hashtable());
                ArrayList bKList = ArrayList.Synchronized(new ArrayList(1));
                ArrayList cKList = ArrayList.Synchronized(new ArrayList(1));
                ArrayList mKList = ArrayList.Synchronized(new ArrayList(1));
                ArrayList yKList = ArrayList.Synchronized(new ArrayList(1));
                bKList.Add(blackToner);
                cKList.Add(cyanToner);
                mKList.Add(magentaToner);
                yKList.Add(yellowToner);
                tonersByAlertColor["1"] = bKList;
                tonersByAlertColor["2"] = cKList;
                tonersByAlertColor["3"] = mKList;
                tonersByAlertColor["4"] = yKList;

                // Both alert reads share one try, so an exception from the out-of-supply read also
                // skips the low-supply read.
                try
                {
                    //query for ink consumable out and low status
                    sbyte[] alertBinary = QueryBinaryObject(SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, "kOID_NOT_READY_AGENT_SUPPLY_OUT");
                    
                    // An empty reply means no alert data; indexing it would throw, so all decoding
                    // is skipped.
                    if (alertBinary.Length != 0)
                    {
                        // The same byte is tested four times, once with each color's mask, and the
                        // out state is applied to that color's record.
                        decodeConsumableBitsAndSetControlPanelState(tonersByAlertColor, SnmpDefs.kALERT_BLACK, alertBinary[SnmpDefs.kZERO],
                            SnmpDefs.kALERT_OUT, SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonersByAlertColor, SnmpDefs.kALERT_CYAN, alertBinary[SnmpDefs.kZERO],
                            SnmpDefs.kALERT_OUT, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonersByAlertColor, SnmpDefs.kALERT_MAGENTA, alertBinary[SnmpDefs.kZERO],
                            SnmpDefs.kALERT_OUT, SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonersByAlertColor, SnmpDefs.kALERT_YELLOW, alertBinary[SnmpDefs.kZERO],
                            SnmpDefs.kALERT_OUT, SnmpDefs.kYELLOW_MASK);
                    }

                    // The second read repeats the four decodes with the low state instead of the
                    // out state.
                    alertBinary = QueryBinaryObject(SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW, "kOID_STATUS_AGENT_SUPPLY_LOW");
                    
                    if (alertBinary.Length != 0)
                    {

                        decodeConsumableBitsAndSetControlPanelState(tonersByAlertColor, SnmpDefs.kALERT_BLACK, alertBinary[SnmpDefs.kZERO],
                            SnmpDefs.kALERT_LOW, SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonersByAlertColor, SnmpDefs.kALERT_CYAN, alertBinary[SnmpDefs.kZERO],
                            SnmpDefs.kALERT_LOW, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonersByAlertColor, SnmpDefs.kALERT_MAGENTA, alertBinary[SnmpDefs.kZERO],
                            SnmpDefs.kALERT_LOW, SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonersByAlertColor, SnmpDefs.kALERT_YELLOW, alertBinary[SnmpDefs.kZERO],
                            SnmpDefs.kALERT_LOW, SnmpDefs.kYELLOW_MASK);
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                }
                catch (DeviceQueryException)
                {
                }

                // A color is published when its level was read. Otherwise it is still published if
                // it holds a control panel state element, such as one the alert decoding may have
                // set. A color with neither is dropped.
                if (blackInkIsSupported)
                {
                    TonerInfoPile.addElement(blackToner);
                }
                else if (blackToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(blackToner);
                }

                if (cyanInkIsSupported)
                {
                    TonerInfoPile.addElement(cyanToner);
                }
                else if (cyanToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(cyanToner);
                }

                if (magentaInkIsSupported)
                {
                    TonerInfoPile.addElement(magentaToner);
                }
                else if (magentaToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(magentaToner);
                }

                if (yellowInkIsSupported)
                {
                    TonerInfoPile.addElement(yellowToner);
                }
                else if (yellowToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(yellowToner);
                }

                // Set only after both passes, so an exception outside the caught types leaves the
                // flag unset.
                TonerInfosQueried = true;

            }
        }

        /// <summary>
        /// A list of Standard OIDs used to query most of the tracked information about the devices.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,                SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,                SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_CYAN_TONER_LEVEL,                 SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,                 SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,              SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,              SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_YELLOW_TONER_LEVEL,               SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,               SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT,       SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW    
        };
    }
}
