/*
 * Collects print page counts and four-color toner details from a device, building on HpTemplate.
 * DoPageCountQueries fills PageCountsPile with one all-pages element that holds the engine and
 * duplex counts, and a separate color-pages element. DoTonerInfoQueries builds one element per
 * color, using marker 1 for black through 4 for yellow. It fills each with level, model and
 * serial, then decodes a binary current-state value per color. It keeps an element only when it
 * has a level or a control panel state. Both methods set a flag so later calls reuse their piles,
 * and the static OID array lists the same toner OIDs these queries read.
 */
using System;
using System.Linq;
using log4net;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
  /// <summary>
  /// Declares no instance fields; the piles and query flags it fills are inherited from HpTemplate.
  /// </summary>
  public class DeviceBucket_57 : HpTemplate
  {
    /// <summary>
    /// Hands both arguments to the HpTemplate constructor and does nothing else.
    /// </summary>
    public DeviceBucket_57(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) :
      base(credentials, deviceAddress)
    {

     }                            


    
    /// <summary>
    /// Runs once per instance: after the flag is set, a second call returns at once and leaves
    /// PageCountsPile as the first call built it.
    /// </summary>
    protected internal override void DoPageCountQueries()
    {
      if(PageCountsQueried == false)
      {
        // Starts an empty pile before any element is added, replacing any earlier pile reference.
        PageCountsPile = new Pile();
        
        // Both the engine count and the duplex count below are written into this same
        // print/all/total element before it is added to the pile.
        TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                   ApplianceDefs.kATTR_ALL,
                                   ApplianceDefs.kATTR_TOTAL);
        QueryEnginePageCount(pageCounts);
        queryDuplexPageCount(pageCounts);
        PageCountsPile.addElement(pageCounts);
        
        // Color pages get their own print/color/total element, so if no query throws the pile
        // holds two elements in this order: all pages, then color pages.
        TrackedInfo ColorPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                   ApplianceDefs.kATTR_COLOR,
                                   ApplianceDefs.kATTR_TOTAL);
        queryColorPageCount(ColorPageCounts);
        PageCountsPile.addElement(ColorPageCounts);

        // Set only after both elements are added; if a query throws, the flag stays false and the
        // next call rebuilds the pile from scratch.
        PageCountsQueried = true;
      }
    }

    /// <summary>
		/// Query for Toner Info parameters for all colors of toner cartridges (marker 1, 2, 3, 4)
		/// </summary>
    protected internal override void DoTonerInfoQueries()
    {
       // Same run-once guard as the page counts, using TonerInfosQueried.
       if(!TonerInfosQueried)
       {
         TonerInfoPile = new Pile();

		#region Queries

		// All four elements are created up front so the state block and the add step below can
		// still use them when a color's level query fails.
		TrackedInfo blackTonerInfoElement = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
		TrackedInfo cyanTonerInfoElement = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
		TrackedInfo magentaTonerInfoElement = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
		TrackedInfo yellowTonerInfoElement = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

		//Black Toner
		bool blackLevel = false;
		// In each color's try, a NoDataAddedException from any call skips the calls after it: a
		// failed level skips model and serial, and a failed model skips serial. The level flag is
		// set right after the level call, so a later failure does not clear it.
		try
		{
			//Level
			queryToner_Ink_Levels(blackTonerInfoElement, 
				SnmpDefs.kOID_BLACK_TONER_LEVEL,
				SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
			blackLevel = true;	

			//Model Number
      QueryConsumableModelNumber(blackTonerInfoElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", 
        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");

			//Serial Number
      queryConsumStatCartSerialNum(blackTonerInfoElement, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
		}
		catch(NoDataAddedException){}

		//Cyan Toner
		bool cyanLevel = false;
		// Cyan repeats the black pattern with index 2 appended to the supplies description OID.
		try
		{
			//Level
			queryToner_Ink_Levels(cyanTonerInfoElement, 
				SnmpDefs.kOID_CYAN_TONER_LEVEL,
				SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
			cyanLevel = true;	

      //Model Number
      QueryConsumableModelNumber(cyanTonerInfoElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");

			//Serial Number
      queryConsumStatCartSerialNum(cyanTonerInfoElement, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
		}
		catch(NoDataAddedException){}

		//Magenta Toner
		bool magentaLevel = false;
		// Magenta uses index 3, in the same order of level, model and serial.
		try
		{
			//Level
			queryToner_Ink_Levels(magentaTonerInfoElement, 
				SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
				SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
			magentaLevel = true;	

      //Model Number
      QueryConsumableModelNumber(magentaTonerInfoElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");

			//Serial Number
      queryConsumStatCartSerialNum(magentaTonerInfoElement, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
		}
		catch(NoDataAddedException){}

		//Yellow Toner
		bool yellowLevel = false;
		// Yellow uses index 4, in the same order of level, model and serial.
		try
		{
			//Level
			queryToner_Ink_Levels(yellowTonerInfoElement, 
				SnmpDefs.kOID_YELLOW_TONER_LEVEL,
				SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
			yellowLevel = true;	

      //Model Number
      QueryConsumableModelNumber(yellowTonerInfoElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");

			//Serial Number
      queryConsumStatCartSerialNum(yellowTonerInfoElement, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
		}
		catch(NoDataAddedException){}
			
		//CartridgeState for Low, Out, PastOut
		try
		{
      // All four state values are read before any is decoded, so if any read throws, the catch
      // below skips decoding for every color, not just the failing one.
      SByte[] consumableCurrentStateBlack = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
      SByte[] consumableCurrentStateCyan = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
      SByte[] consumableCurrentStateMagenta = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
      SByte[] consumableCurrentStateYellow = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");
      //The values are grouped and ORd together since the printer has multiple statuses based on the SUPPLY_STATUS_RECORDS setting
      SByte[][] supplyStatusRecordsValues = new SByte[][] { new SByte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, new SByte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }, new SByte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK } };
      // Row i here pairs with row i of the masks above: low maps to the low alert, and both out
      // and past-out map to the out alert, each written as the control panel state element.
      string[][] controlPanelStates = new string[][] { new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }, new string[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };
      
      // Status is decoded into the element only when authenticateCartridge accepts the returned
      // bytes with these arguments. If a decode throws, the colors after it are skipped by the
      // catch.
      if(authenticateCartridge(blackTonerInfoElement, consumableCurrentStateBlack, consumableCurrentStateBlack.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
      {
        //parse the status values returned and ADD them to the element
        decodeByteResults_AddTextInfoElement(blackTonerInfoElement, consumableCurrentStateBlack, supplyStatusRecordsValues, controlPanelStates);
      }
            if (authenticateCartridge(cyanTonerInfoElement, consumableCurrentStateCyan, consumableCurrentStateCyan.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
            {
              //parse the status values returned and ADD them to the element
              decodeByteResults_AddTextInfoElement(cyanTonerInfoElement, consumableCurrentStateCyan, supplyStatusRecordsValues, controlPanelStates);
            }
    		if(authenticateCartridge(magentaTonerInfoElement, consumableCurrentStateMagenta, consumableCurrentStateMagenta.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
    		{
				//parse the status values returned and ADD them to the element
				decodeByteResults_AddTextInfoElement(magentaTonerInfoElement, consumableCurrentStateMagenta, supplyStatusRecordsValues, controlPanelStates);
    		}
    		if(authenticateCartridge(yellowTonerInfoElement, consumableCurrentStateYellow, consumableCurrentStateYellow.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
    		{
				//parse the status values returned and ADD them to the element
				decodeByteResults_AddTextInfoElement(yellowTonerInfoElement, consumableCurrentStateYellow, supplyStatusRecordsValues, controlPanelStates);
    		}
		}
		catch(Exception){}
     
		//Add the element if Level info is available
		if(blackLevel == true)
		{
			// An element is kept if its level query returned, or else if state decoding gave it a
			// control panel state. For example, if cyan's level throws but its state decodes as
			// out, cyan is still added; a color with neither is dropped.
			TonerInfoPile.addElement(blackTonerInfoElement);
		}
		else if(blackTonerInfoElement.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
		{   //else if Toner Control Panel State is available
			TonerInfoPile.addElement(blackTonerInfoElement);
		}

		if(cyanLevel == true)
		{
			TonerInfoPile.addElement(cyanTonerInfoElement);
		}
		else if (cyanTonerInfoElement.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
		{   //else if Toner Control Panel State is available
			TonerInfoPile.addElement(cyanTonerInfoElement);
		}

		if(magentaLevel == true)
		{
			TonerInfoPile.addElement(magentaTonerInfoElement);
		}
		else if (magentaTonerInfoElement.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
		{   //else if Toner Control Panel State is available
			TonerInfoPile.addElement(magentaTonerInfoElement);
		}

		if(yellowLevel == true)
		{
			TonerInfoPile.addElement(yellowTonerInfoElement);
		}
		else if (yellowTonerInfoElement.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
		{   //else if Toner Control Panel State is available
			TonerInfoPile.addElement(yellowTonerInfoElement);
		}

		#endregion

        // Set even when every color was dropped, so later calls will not query again.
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
                                                    SnmpDefs.kOID_CYAN_TONER_LEVEL,
                                                    SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
                                                    SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                                                       SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                                                    SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                                                    SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
                                                    SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                                                       SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                                                    SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                                                    SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
                                                    SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                                                       SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                                                    SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
                                                    SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
                                                    SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
                                                    SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0"
                                                    };  

    /// <summary>
    /// Fills OidsListToQuery in a fixed order: the bucket's own toner OIDs as plain Get operations,
    /// then the RetrieveOids lists for engine, duplex and color page counts.
    /// </summary>
    private void PopulateListWithSnmpGetOids()
    {
      // Each OID string is paired with SnmpGetOperationType.Get. The array follows the toner query
      // order: per color level, max level, description and serial, then the four current-state
      // OIDs.
      OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.Get, x)));
      OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
      OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
      OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
    }
  }
}
