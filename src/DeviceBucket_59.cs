using System;
using System.Collections;
using System.Threading;
using log4net;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;


namespace MPSBilling
{
  /// <summary>
  /// Mono model with per-paper-size counts, level retries after wake-up, and a trap-table fallback
  /// for toner state.
  /// </summary>
  public class DeviceBucket_59: HpTemplate
  {
    private readonly string[][] paperSizes;
    public DeviceBucket_59(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) :
      base(credentials, deviceAddress)
    {
      // add paper size attributes
      string[] paperSizesList = new string[]{
		ApplianceDefs.kATTR_LETTER_2,               //  2     8.5x11  
		ApplianceDefs.kATTR_LEGAL_3,                //  3     8.5x14  
		ApplianceDefs.kATTR_A4_26,                  //  26    210x297  
		ApplianceDefs.kATTR_EXEC_1,                 //  1     7.25x10.5  
		ApplianceDefs.kATTR_11X17_11,               //  11    11x17  
		ApplianceDefs.kATTR_A3_27,                  //  27    297x420  
		ApplianceDefs.kATTR_COM10_81,               //  81    4.125x9.5  
		ApplianceDefs.kATTR_MONARCH_80,             //  80    3.87x7.5  
		ApplianceDefs.kATTR_INTC5_91,               //  91    162x229  
		ApplianceDefs.kATTR_INTDL_90,               //  90    120x237  
		ApplianceDefs.kATTR_JISB4_46,               //  46    257x364  
		ApplianceDefs.kATTR_JISB5_45,               //  45    182x257  
		ApplianceDefs.kATTR_INTB5_100,              //  100   176x250  
		ApplianceDefs.kATTR_CUSTOM_101,             //  101   (Unsupported)  
		ApplianceDefs.kATTR_JPOSTS_71,              //  71    100x148  
		ApplianceDefs.kATTR_JPOSTD_72,              //  72    148x200  
		ApplianceDefs.kATTR_A5_25,                  //  25    148x210  
		ApplianceDefs.kATTR_8K_19,                  //  19    270x390  
		ApplianceDefs.kATTR_16K_17,                 //  17    195x270  
		ApplianceDefs.kATTR_JEXEC_18,               //  18    216x330    (Japanese Double Postcard)  
		ApplianceDefs.kATTR_LETTER_R_258,           //  258   (Letter rotated)  
		ApplianceDefs.kATTR_A4_R_282,               //  282   (A4  rotated)  
		ApplianceDefs.kATTR_A6_24,                  //  24    104x148  
		ApplianceDefs.kATTR_JISB6_44,               //  44    128x182  
		ApplianceDefs.kATTR_85X13_10,               //  10    8.5x13  
		ApplianceDefs.kATTR_55X85_15,               //  15    5.5x8.5  
		ApplianceDefs.kATTR_TABLOID_EXTRA_120,      //  120   (Unsupported)  
		ApplianceDefs.kATTR_ISORA3_39,              //  39    305x429  
		ApplianceDefs.kATTR_8K_270X390_33,          //  33    270x390  
		ApplianceDefs.kATTR_16K_195X270_34,         //  34    195x270  
		ApplianceDefs.kATTR_8K_260X368_35,          //  35    260x368  
		ApplianceDefs.kATTR_16K_184X260_89,         //  89    184x260  
		ApplianceDefs.kATTR_ISOB5_65,               //  65    176x250  
		ApplianceDefs.kATTR_UNKNOWN_32767,          //  (not listed in Solutions Enablement Kit)
      };
      // Pairs each paper size with MonoPaperSizeOids; the order of paperSizesList decides which
      // OID each size gets.
      paperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizesList, MonoPaperSizeOids, 6);
      // Registers the trap-table OIDs at build time, so they are part of the query list before any
      // query runs.
      PopulateListWithSnmpTableGetOids();
    }

    protected internal override void DoPageCountQueries()
    {
      if (PageCountsQueried == false)
      {
        PageCountsPile = new Pile();

		    TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
									ApplianceDefs.kATTR_ALL,
									ApplianceDefs.kATTR_TOTAL);
        
        // The total comes from the disk page counter; duplex is added to the same element after
        // the paper sizes are read.
        queryDiskTotalPageCount(pageCounts);
        queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
		    queryMonoDimplexPageCounts(pageCounts);
        PageCountsPile.addElement(pageCounts);
        
        PageCountsQueried = true;
      }
    }

    /// <summary>
    /// Runs once per instance; the first call always blocks for at least 15 seconds before any
    /// toner query.
    /// </summary>
    protected internal override void DoTonerInfoQueries()
    {
      if (!TonerInfosQueried)
      {
        // the printer might report 100% right after exiting power safe mode, so give it time for the
        // printer to calibrate before querying the toner levels.
        System.Threading.Thread.Sleep(15000); //15 seconds

        TonerInfoPile = new Pile();

        #region Queries

        //Black Toner
        TrackedInfo blackTonerInfoElement = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

        bool blackLevel = false;
        try
        {
          // Up to three level reads in all. A reading of exactly "100" sleeps and retries; any
          // other value sets i to 2 and ends the loop.
          int i = 0;
          //Level
          do
          {
            queryToner_Ink_Levels(blackTonerInfoElement, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL); 
            if (isTonerLevel_100Percent(blackTonerInfoElement))
            {
              //might have gotten inaccurate reading. sleep a while and retry query.
              try
              {
                // One tick is 100 ns, so 10000 ticks is 1 ms; sleeps are (i*10+2)/2 seconds: i=0
                // gives 1 s, i=1 gives 6 s, i=2 gives 11 s. If the third read is still 100 it is
                // kept.
                Thread.Sleep(new TimeSpan(10000L * (1000 * (i * 10 + 2) / 2))); //sleep
                //^ 1000*((x*10)+2)/2
              }
              catch (System.Threading.ThreadInterruptedException) { }
            }
            else
            {
              i = 2;
            }
          } while (i++ < 2);
          blackLevel = true;

          //Manufacture Date
          queryConsumStatManufactDate(blackTonerInfoElement, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");

          //Model Number
          QueryConsumableModelNumber(blackTonerInfoElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", 
            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");

          //Serial Number
          queryConsumStatCartSerialNum(blackTonerInfoElement, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");

          // Cartridge verification uses marker "1" and is skipped if any earlier step in this try
          // throws.
          RetrieveCartridgeVerificationInfo(blackTonerInfoElement, "1");
        }
        catch (NoDataAddedException) { }

        try
        {
          // The trap-table query matches marker numbers to elements through this map, keyed "1"
          // for black.
          System.Collections.Hashtable consumableMarkerHash = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
          System.Collections.ArrayList matchingElements = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(1));
          //Add the black toner element to this array list. This will help in query the trap OIDs for toner/control panel messages(out, low, ok),  
          //so that if level info is unavailable, then min/max column type info can be overwritten with the control panel state
          matchingElements.Add(blackTonerInfoElement);
          consumableMarkerHash["1"] = matchingElements;
          queryTrapTable_Toner(consumableMarkerHash, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);

          // The level is read after the trap query so the fallbacks below can see any
          // control-panel state it set.
          string StrTonerLevelValue = getTonerLevelValue(blackTonerInfoElement);
          // A LOW or OUT state fills an empty toner level; with no state and no level, OK is
          // written and the element counts as having a level.
          if (IsControlPanelStateElementSet(blackTonerInfoElement))
          {
            if (StrTonerLevelValue == null)
            {
              string StrControlPanelStateValue = getControlPanelStateValue(blackTonerInfoElement);

              //assuming kTONERLEVEL_ELEMENT empty... put controlpannelstate value in kTONERLEVEL_ELEMENT
              AddTextInfo(blackTonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, StrControlPanelStateValue);
            }
          }
          else if (StrTonerLevelValue == null)
          {
            //if kTONERCONTROLPANELSTATE_ELEMENT and kTONERLEVEL_ELEMENT both unavailable...
            //assuming kTONERLEVEL_ELEMENT is empty... so put OK in kTONERLEVEL_ELEMENT
            AddTextInfo(blackTonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, SnmpDefs.kALERT_OK);
            blackLevel = true;
          }

        }
        catch (NoDataAddedException) { }

        //Add the element if Level info is available
        if (blackLevel == true)
        {
          TonerInfoPile.addElement(blackTonerInfoElement);
        }
        else if (blackTonerInfoElement.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
        {   //else if Toner Control Panel State is available
          TonerInfoPile.addElement(blackTonerInfoElement);
        }

        #endregion

        TonerInfosQueried = true;
      }
    }


    private string getControlPanelStateValue(TrackedInfo blackTonerInfoElement)
    {
      TrackedInfo controlPanelState = blackTonerInfoElement.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
      if(controlPanelState != null)
      {
        return controlPanelState._value;
      }
      else
      {
        return null;
      }
    }

    private string getTonerLevelValue(TrackedInfo blackTonerInfoElement)
    {
      TrackedInfo tonerLevel = blackTonerInfoElement.getElement(ApplianceDefs.kTONERLEVEL_ELEMENT);
      if(tonerLevel != null)
      {
        return tonerLevel._value;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// True only for a control-panel state equal to OUT or LOW, ignoring case; other states do not
    /// count.
    /// </summary>
    private bool IsControlPanelStateElementSet(TrackedInfo blackTonerInfoElement)
    {
      string StrControlPanelStateValue = getControlPanelStateValue(blackTonerInfoElement);
      if (StrControlPanelStateValue != null)
      {
        if (StrControlPanelStateValue.ToUpperInvariant().Equals(SnmpDefs.kALERT_OUT.ToUpperInvariant())
          || StrControlPanelStateValue.ToUpperInvariant().Equals(SnmpDefs.kALERT_LOW.ToUpperInvariant()))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Compares the stored level to the string "100" exactly; "100.0" or a value with spaces does
    /// not match.
    /// </summary>
    private bool isTonerLevel_100Percent(TrackedInfo blackTonerInfoElement)
    {
      string StrTonerLevelValue = getTonerLevelValue(blackTonerInfoElement);
      if(StrTonerLevelValue != null)
      {
        //Display old consumable value only if it is a 100% reading
        if(StrTonerLevelValue.ToUpperInvariant().Equals("100".ToUpperInvariant()))
        {
          return true;
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Queries the EIO slots 1 and 4 once per instance.
    /// </summary>
    protected internal override void DoEioInfoQueries()
    {
      if (!EioInfoQueried)
      {
        EioInfoPile = new Pile();

        queryEioInfo(EioInfoPile, SnmpDefs.kEIO_SLOT_NUMBER_1);
        queryEioInfo(EioInfoPile, SnmpDefs.kEIO_SLOT_NUMBER_4);

        EioInfoQueried = true;
      }
    }

    ///// <summary>
    ///// The following section lists all of the oids (GETs and Table GETs) needed to retrieve information
    ///// </summary>
    
    private void PopulateListWithSnmpTableGetOids()
    {
      OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
    }
       
  }
}
