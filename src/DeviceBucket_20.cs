/*
 * Collects page counts and black toner data over SNMP for one group of devices, using HpTemplate's
 * query helpers. The constructor builds the paper-size table and registers the toner trap-table
 * OIDs. DoPageCountQueries fills PageCountsPile with per-paper-size entries and then a print
 * total. DoTonerInfoQueries fills TonerInfoPile with at most one black entry, and each method
 * skips its work while its Queried flag is true.
 */
using System.Collections;
using EapNetworkLib;
using static MPSBilling.Printers.Common.ApplianceDefs;
using MPSBilling.Protocols;

namespace MPSBilling
{
    public class DeviceBucket_20 : HpTemplate
    {
        /// <summary>
        /// Jagged paper-size table built once in the constructor and handed to
        /// queryAllPaperSizePageCounts on every page-count query.
        /// </summary>
        private readonly string[][] paperSizes;

        public DeviceBucket_20(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            string[] paperSizeNames = { kATTR_LETTER_2, kATTR_LEGAL_3, kATTR_A4_26, kATTR_EXEC_1, 
            kATTR_COM10_81, kATTR_MONARCH_80, kATTR_INTC5_91, kATTR_INTDL_90, kATTR_JISB5_45, 
            kATTR_INTB5_100, kATTR_CUSTOM_101, kATTR_JPOSTD_72, kATTR_A5_25, kATTR_16K_17, 
            kATTR_JEXEC_18, kATTR_85X13_10, kATTR_ISOB5_65, kATTR_UNKNOWN_32767 };

                        
            // The name list goes to BuildPaperSizeArray together with MonoPaperSizeOids and 6, and
            // the result is kept for the object's lifetime.
            paperSizes = BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);
            
            // Registers the OIDs that queryTrapTable_Toner reads later in DoTonerInfoQueries.
            PopulateListWithSnmpTableGetOids();
        }

        protected internal override void DoPageCountQueries()
        {
            if (false == PageCountsQueried)
            {
                PageCountsPile = new Pile();
                TrackedInfo printTotal = CreatePageCounts(kATTR_PRINT, kATTR_ALL, kATTR_TOTAL);
                
                queryDiskTotalPageCount(printTotal);
                // bSyncWithTotal is false, and printTotal is added only after this call, so the
                // pile holds the size entries first and the total last.
                queryAllPaperSizePageCounts(PageCountsPile, kATTR_ALL, paperSizes, /* bSyncWithTotal */ false);

                PageCountsPile.addElement(printTotal);
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            // Used both as the suffix of the supplies descriptor OID and as the key in tonersBySupplyIndex,
            // so both refer to the same supply entry.
            string blackSupplyIndex = "1";

            if (false == TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                TrackedInfo tonerInfo = CreateTonerInfo(kATTR_BLACK);

                #region Moved Copy Queries to Bottom
                // This is set only after the level query returns. A NoDataAddedException from that
                // query skips the date, model, serial and verification queries and leaves this
                // false, while a throw from a later query keeps it true.
                bool retrievedTonerInfo = false;
                try
                {
                    queryToner_Ink_Levels(tonerInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    retrievedTonerInfo = true;
                    queryConsumStatManufactDate(tonerInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, MPSBilling.Printers.Common.ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    QueryConsumableModelNumber(tonerInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + blackSupplyIndex, MPSBilling.Printers.Common.ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    queryConsumStatCartSerialNum(tonerInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, MPSBilling.Printers.Common.ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    RetrieveCartridgeVerificationInfo(tonerInfo, blackSupplyIndex);
                }
                catch (NoDataAddedException) { }
                #endregion

                #region Moved Copy Queries to top - Part of query called first


                try
                {
                    // Supply index 1 maps to a one-item list holding tonerInfo, so alert data from
                    // the trap table lands on the same object filled above.
                    Hashtable tonersBySupplyIndex = Hashtable.Synchronized(new Hashtable());
                    ArrayList tonerInfoList = ArrayList.Synchronized(new ArrayList(1));
                    tonerInfoList.Add(tonerInfo);
                    tonersBySupplyIndex[blackSupplyIndex] = tonerInfoList;
                    queryTrapTable_Toner(tonersBySupplyIndex, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (NoDataAddedException) { }
                #endregion


                // The entry is kept if levels were read, or if a control panel state element is
                // present; with neither, TonerInfoPile stays empty.
                if (retrievedTonerInfo)
                {
                    TonerInfoPile.addElement(tonerInfo);
                }
                else if (tonerInfo.getElement(MPSBilling.Printers.Common.ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    //we may not have toner levels but we do have toner control panel status
                    TonerInfoPile.addElement(tonerInfo);
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary> 
        /// Populates the OID's to query list.  
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
