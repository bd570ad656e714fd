/*
 * Reads page counts and a single black toner record from the device, using a paper size table
 * built in the constructor. The constructor also adds the toner trap table OIDs to
 * OidsListToQuery. Page counts combine a total record with per-size counts. Toner data gathers the
 * level, cartridge details, trap-table alerts and cartridge authentication, each in its own try,
 * so one failure does not stop the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EapNetworkLib;
using log4net;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
  /*
    This device bucket applies to:
      - CVF - MFP_M345_M377_VDA
      - NNP - LASER_100_MFP137FNPL_VDA
      - SUZ - SAMSUNG_V3_LASER_MFP_21_V_CONS
  */
  public class DeviceBucket_38 : HpTemplate
  {
    #region Public members

    public DeviceBucket_38(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
        : base(credentials, deviceAddress)
    {
      // These names go with MonoPaperSizeOids and 6 to BuildPaperSizeArray, and the result is the
      // only value ever assigned to paperSizes.
      string[] paperSizeNames =
      {
        ApplianceDefs.kATTR_LETTER_2,
        ApplianceDefs.kATTR_LEGAL_3,
        ApplianceDefs.kATTR_A4_26,
        ApplianceDefs.kATTR_EXEC_1,
        ApplianceDefs.kATTR_COM10_81,
        ApplianceDefs.kATTR_MONARCH_80,
        ApplianceDefs.kATTR_INTC5_91,
        ApplianceDefs.kATTR_INTDL_90,
        ApplianceDefs.kATTR_JISB4_46,
        ApplianceDefs.kATTR_JISB5_45,
        ApplianceDefs.kATTR_INTB5_100,
        ApplianceDefs.kATTR_CUSTOM_101,
        ApplianceDefs.kATTR_JPOSTS_71,
        ApplianceDefs.kATTR_JPOSTD_72,
        ApplianceDefs.kATTR_A5_25,
        ApplianceDefs.kATTR_8K_19,
        ApplianceDefs.kATTR_16K_17,
        ApplianceDefs.kATTR_JEXEC_18,
        ApplianceDefs.kATTR_A6_24,
        ApplianceDefs.kATTR_JISB6_44,
        ApplianceDefs.kATTR_16K_195X270_34,
        ApplianceDefs.kATTR_16K_184X260_89,
        ApplianceDefs.kATTR_85X13_10,
        ApplianceDefs.kATTR_55X85_15,
        ApplianceDefs.kATTR_UNKNOWN_32767,
      };

      paperSizes = BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);

      PopulateListWithSnmpTableGetOids();
    }

    #endregion

    #region DeviceTemplate

    protected internal override void DoPageCountQueries()
    {
      if (!PageCountsQueried)
      {
        PageCountsPile = new Pile();
        TrackedInfo trackedinfo = CreatePageCounts(
            ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

        queryDiskTotalPageCount(trackedinfo);

        // The per-size count query is given the pile itself rather than the total record, and the
        // total record is added to the pile after it.
        queryAllPaperSizePageCounts(
            PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);

        queryMonoDimplexPageCounts(trackedinfo);

        PageCountsPile.addElement(trackedinfo);
        PageCountsQueried = true;
      }
    }

    protected internal override void DoTonerInfoQueries()
    {
      if (!TonerInfosQueried)
      {
        TonerInfoPile = new Pile();

        TrackedInfo black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

        bool isQueryToner_InkLevels_Success = false;

        try
        {
          queryToner_Ink_Levels(black,
              SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);

          // Set right after the levels are read, so the later cartridge detail queries can fail
          // without removing black from the pile.
          isQueryToner_InkLevels_Success = true;

          queryConsumStatManufactDate(black,
              SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
              ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
              "kOID_BLACK_CART_MANUFACTURE_DATE");

          QueryConsumableModelNumber(black, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
              ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
              "kOID_PRTMARKERSUPPLIESDESCRIP1");

          queryConsumStatCartSerialNum(black,
              SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
              ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
              "kOID_BLACK_CART_SERIAL_NUMBER");

          RetrieveCartridgeVerificationInfo(black, "1");
        }
        catch (NoDataAddedException)
        {
        }

        try
        {
          // The trap table query takes a table keyed by supply index, here only "1" mapping to a
          // one-item list holding the black record, along with the toner low and toner out alert
          // codes.
          Hashtable tonerTable = Hashtable.Synchronized(new Hashtable());
          ArrayList toners = ArrayList.Synchronized(new ArrayList(1));
          toners.Add(black);
          tonerTable["1"] = toners;

          queryTrapTable_Toner(tonerTable,
              SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
        }
        catch (NoDataAddedException)
        {
        }

        try
        {
          // This try catches every exception, so any failure while reading or checking the state
          // bytes is ignored and the method goes on.
          sbyte[] colorantState = QueryBinaryObject(
              SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");

          authenticateCartridge(black, colorantState, colorantState.Length,
              SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
        }
        catch (System.Exception)
        {
        }

        bool isSuccessBlack = false;

        // Black still counts when the level read failed, as long as it carries a
        // control-panel-state element, so a cartridge that reports state but no level is still
        // listed.
        TrackedInfo controlPanelState = black.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);

        if (isQueryToner_InkLevels_Success)
        {
          isSuccessBlack = true;
        }
        else
        {
          if (controlPanelState != null)
          {
            isSuccessBlack = true;
          }
        }

        if (isSuccessBlack)
        {
          TonerInfoPile.addElement(black);
        }

        TonerInfosQueried = true;
      }
    }

    private void PopulateListWithSnmpTableGetOids()
    {
      // Called from the constructor, so the trap table OIDs are in the list before any query
      // method on the instance runs.
      OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
    }

    /// <summary>
    /// Assigned only in the constructor and read by queryAllPaperSizePageCounts on each page count
    /// query.
    /// </summary>
    private readonly string[][] paperSizes;

    #endregion
  }
}
