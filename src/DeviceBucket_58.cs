/*
 * Collects page counts and black-only toner details from a device, building on HpTemplate.
 * DoPageCountQueries adds one all-pages element with engine and duplex counts, then hands the pile
 * itself to the scanner, copier, copy-scan, fax and folder-scan queries. DoTonerInfoQueries fills
 * one black element with level, model, serial, manufacture date and decoded cartridge state. It
 * keeps that element only if it has a level or a control panel state. Flags make both methods run
 * once, and the static OID array mirrors the black toner OIDs they read.
 */
using System;
using System.Linq;
using log4net;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;


namespace MPSBilling
{
  public class DeviceBucket_58: HpTemplate
  {

    public DeviceBucket_58(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) :
      base(credentials, deviceAddress)
    {

    }

    /// <summary>
    /// Runs once per instance; the flag is set only if no query throws, so a failed run is retried
    /// on the next call.
    /// </summary>
    protected internal override void DoPageCountQueries()
    {
      if (PageCountsQueried == false)
      {
        PageCountsPile = new Pile();

        TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                   ApplianceDefs.kATTR_ALL,
                                   ApplianceDefs.kATTR_TOTAL);

        // The engine and duplex counts share the one print/all/total element added just below.
        QueryEnginePageCount(pageCounts);
        queryDuplexPageCount(pageCounts);
        PageCountsPile.addElement(pageCounts);

        // These queries take the pile rather than an element, so whatever they add goes straight
        // into PageCountsPile after the all-pages element.
        queryScannerCounts(PageCountsPile);
        queryCopierCount(PageCountsPile);
        queryCopyScanCounts(PageCountsPile);
        queryInFaxCounts(PageCountsPile);
        queryOutFaxCounts(PageCountsPile);
        queryToFolderScanCounts(PageCountsPile);

        PageCountsQueried = true;
      }
    }

    protected internal override void DoTonerInfoQueries()
    {
      if (!TonerInfosQueried)
      {
        TonerInfoPile = new Pile();

        #region Queries

        //Black Toner
        TrackedInfo blackTonerInfoElement = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

        bool blackLevel = false;
        // Model sits in the same try as the level, so a failed level skips it. blackLevel becomes
        // true only when the level call returns.
        try
        {
          //Level
          queryToner_Ink_Levels(blackTonerInfoElement, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
          blackLevel = true;

          //Model Number
          QueryConsumableModelNumber(blackTonerInfoElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", 
            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
        }
        catch (NoDataAddedException) { }

        //Serial Number
        try
        {
          // Serial and manufacture date each have their own try, so each still runs after the
          // level or the other query fails.
          queryConsumStatCartSerialNum(blackTonerInfoElement, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
        }
        catch (NoDataAddedException) { }

        //Manufacture Date
        try
        {
          queryConsumStatManufactDate(blackTonerInfoElement, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
        }
        catch (NoDataAddedException) { }

        //CartridgeState for Low, Out, PastOut
        try
      {
        // Only marker 1 is read. Any exception from the read, the table setup or the decode is
        // caught below, and the add step still runs.
        SByte[] consumableCurrentStateBlack = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
        //The values are grouped and ORd together since the printer has multiple statuses based on the SUPPLY_STATUS_RECORDS setting
        SByte[][] supplyStatusRecordsValues = new SByte[][] { new SByte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, new SByte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }, new SByte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK } };
        // Past-out is reported with the same out alert as out, matching row by row with the mask
        // table above.
        string[][] controlPanelStates = new string[][] { new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }, new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };
             
            // The decoded state is added only when authenticateCartridge accepts the returned
            // bytes with these arguments.
            if(authenticateCartridge(blackTonerInfoElement, consumableCurrentStateBlack, consumableCurrentStateBlack.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
            {
              //parse the status values returned and ADD them to the element
              decodeByteResults_AddTextInfoElement(blackTonerInfoElement, consumableCurrentStateBlack, supplyStatusRecordsValues, controlPanelStates);
            }
        }
        catch (Exception) { }

        //Add the element if Level info is available
        if (blackLevel == true)
        {
          // The element is kept on a successful level, or else only if state decoding set a
          // control panel state; otherwise TonerInfoPile stays empty.
          TonerInfoPile.addElement(blackTonerInfoElement);
        }
        else if (blackTonerInfoElement.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
        {   //else if Toner Control Panel State is available
          TonerInfoPile.addElement(blackTonerInfoElement);
        }

        #endregion

        // Set even when the element was dropped, so later calls will not query again.
        TonerInfosQueried = true;
      }
    }

    


    ///// <summary>
    ///// The following section lists all of the oids (GETs and Table GETs) needed to retrieve information
    ///// </summary>
    static string[] bucketLevelOidsToQuery = new string[] {SnmpDefs.kOID_BLACK_TONER_LEVEL,
                                                    SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
                                                    SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                                                       SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                                                    SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                                                    SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0"
                                                    };  

    /// <summary>
    /// Fills OidsListToQuery with the black toner OIDs as Get operations, then the RetrieveOids
    /// lists for engine, duplex, scanner, copier, copy-scan, in-fax, out-fax and folder-scan
    /// counts, in the same order as the page count calls above.
    /// </summary>
    private void PopulateListWithSnmpGetOids()
    {
      OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));
      OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
      OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
      OidsListToQuery.AddRange(RetrieveOids.QueryScannerCountsOids);
      OidsListToQuery.AddRange(RetrieveOids.QueryCopierCountOids);
      OidsListToQuery.AddRange(RetrieveOids.QueryCopyScanCountsOids);
      OidsListToQuery.AddRange(RetrieveOids.QueryInFaxCountsOids);
      OidsListToQuery.AddRange(RetrieveOids.QueryOutFaxCountsOids);
      OidsListToQuery.AddRange(RetrieveOids.QueryToFolderScanCountsOids);
    }
       
  }
}
