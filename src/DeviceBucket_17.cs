/*
 * Collects billing data from a four-color (black, cyan, magenta, yellow) device model: total,
 * per-paper-size and color page counts, four toner records, one drum record and EIO information.
 * Each Do*Queries override fills its own inherited Pile and then sets a matching flag, so later
 * calls return without querying again. The paper-size table is built once in the constructor and
 * reused by the page-count query. Query helpers signal a missing value with NoDataAddedException,
 * which is caught per supply so one failing cartridge does not stop the others.
 */
using EapNetworkLib;

using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling {
  /// <summary>
  /// Summary description for DeviceBucket_17.
  /// Color MFP
  /// </summary>
  public class DeviceBucket_17: HpTemplate {

    /// <summary>
    /// Paper-size table produced by BuildPaperSizeArray from the size list below; built once per
    /// instance and passed unchanged to queryAllPaperSizePageCounts.
    /// </summary>
    private readonly string[][] paperSizes;

    public DeviceBucket_17(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
    {
      string[] PaperSizeStrings = new string[] {
        ApplianceDefs.kATTR_LETTER_2,
        ApplianceDefs.kATTR_LEGAL_3,
        ApplianceDefs.kATTR_A4_26,
        ApplianceDefs.kATTR_EXEC_1,
        ApplianceDefs.kATTR_COM10_81,
        ApplianceDefs.kATTR_MONARCH_80,
        ApplianceDefs.kATTR_INTC5_91,
        ApplianceDefs.kATTR_INTDL_90,
        ApplianceDefs.kATTR_JISB5_45,
        ApplianceDefs.kATTR_INTB5_100,
        ApplianceDefs.kATTR_CUSTOM_101,
        ApplianceDefs.kATTR_JPOSTS_71,
        ApplianceDefs.kATTR_JPOSTD_72,
        ApplianceDefs.kATTR_A5_25,
        ApplianceDefs.kATTR_16K_17,
        ApplianceDefs.kATTR_JEXEC_18,
        ApplianceDefs.kATTR_ISOB5_65,
        ApplianceDefs.kATTR_UNKNOWN_32767
      };
      // Combines the size list above with the inherited MonoPaperSizeOids; to report another size,
      // add its constant to PaperSizeStrings before this call.
      paperSizes = BuildPaperSizeArray(PaperSizeStrings, MonoPaperSizeOids, 6);
    }

    protected internal override void DoPageCountQueries()
    {
      // Runs only on the first call per instance, and a fresh Pile replaces any earlier one. The
      // flag is set only after every query returns, so an exception leaves it false and the next
      // call rebuilds the pile from empty.
      if (!PageCountsQueried)
      {
				this.PageCountsPile = new Pile();

        // ------------ Total page count ---------------
        TrackedInfo pageCounts = base.CreatePageCounts(
          ApplianceDefs.kATTR_PRINT,
          ApplianceDefs.kATTR_ALL,
          ApplianceDefs.kATTR_TOTAL);
        base.queryDiskTotalPageCount(pageCounts);
        // Resulting pile order: this total record, then whatever queryAllPaperSizePageCounts adds
        // to the pile it receives, then the color record.
        PageCountsPile.addElement(pageCounts);    


        // ------------ Page counts by paper size ---------------
        queryAllPaperSizePageCounts(
          PageCountsPile,
          ApplianceDefs.kATTR_ALL, 
          paperSizes,
          false);
       
        //------------ color vs mono ---------------
        pageCounts = base.CreatePageCounts(
          ApplianceDefs.kATTR_PRINT,
          ApplianceDefs.kATTR_COLOR,
          ApplianceDefs.kATTR_TOTAL);
        // A separate color/total record, filled by queryColorPageCount and appended last.
        base.queryColorPageCount(pageCounts);
        PageCountsPile.addElement(pageCounts);

        PageCountsQueried = true;
      }
    }

    protected internal override void DoTonerInfoQueries()
    {
      if (!TonerInfosQueried)
      {
				this.TonerInfoPile = new Pile();

        // ------------------------  Black Toner  -------------------------
        TrackedInfo blackTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
        // All four records are created up front. Each is filled in its own try block and added to
        // the pile only after every color has been attempted, which keeps the order black, cyan,
        // magenta, yellow.
        TrackedInfo cyanTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
        TrackedInfo magentaTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
        TrackedInfo yellowTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

        bool blackSucceeded = false;
        // Only NoDataAddedException is swallowed; any other exception leaves the method, skips the
        // remaining colors and leaves TonerInfosQueried false.
        try
        {
          queryToner_Ink_Levels(
            blackTonerInfo,
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
          // Success is decided by the level query alone. If a later date, model or serial query
          // throws, the flag stays true and the record is still reported with whatever it already
          // holds.
          blackSucceeded = true;
          queryConsumStatManufactDate(
            blackTonerInfo,
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
            "kOID_BLACK_CART_MANUFACTURE_DATE");
          // The suffix 1 to 4 selects the supply-description entry for each color; the drum uses
          // 5.
          QueryConsumableModelNumber(
            blackTonerInfo,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
            "kOID_PRTMARKERSUPPLIESDESCRIP1");
          queryConsumStatCartSerialNum(
            blackTonerInfo,
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
            "kOID_BLACK_CART_SERIAL_NUMBER");
        }
        catch (NoDataAddedException) {}
        
        bool cyanSucceeded = false;
        try
        {
          queryToner_Ink_Levels(
            cyanTonerInfo,
            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
          cyanSucceeded = true;
          queryConsumStatManufactDate(
            cyanTonerInfo,
            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
            "kOID_CYAN_CART_MANUFACTURE_DATE");
          QueryConsumableModelNumber(
            cyanTonerInfo,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
            "kOID_PRTMARKERSUPPLIESDESCRIP2");
          queryConsumStatCartSerialNum(
            cyanTonerInfo,
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
            "kOID_CYAN_CART_SERIAL_NUMBER");
        }
        catch (NoDataAddedException) {}

        bool magentaSucceeded = false;
        try
        {
          queryToner_Ink_Levels(
            magentaTonerInfo,
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
          magentaSucceeded = true;
          queryConsumStatManufactDate(
            magentaTonerInfo,
            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
            "kOID_MAGENTA_CART_MANUFACTURE_DATE");
          QueryConsumableModelNumber(
            magentaTonerInfo,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
            "kOID_PRTMARKERSUPPLIESDESCRIP3");
          queryConsumStatCartSerialNum(
            magentaTonerInfo,
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
            "kOID_MAGENTA_CART_SERIAL_NUMBER");
        }
        catch (NoDataAddedException) {}

        bool yellowSucceeded = false;
        try
        {
          queryToner_Ink_Levels(
            yellowTonerInfo,
            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
          yellowSucceeded = true;
          queryConsumStatManufactDate(
            yellowTonerInfo,
            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
            "kOID_YELLOW_CART_MANUFACTURE_DATE");
          QueryConsumableModelNumber(
            yellowTonerInfo,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
            "kOID_PRTMARKERSUPPLIESDESCRIP4");
          queryConsumStatCartSerialNum(
            yellowTonerInfo,
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
            "kOID_YELLOW_CART_SERIAL_NUMBER");
        }
        catch (NoDataAddedException) {}

        // A color whose level query threw is left out entirely, so the pile can hold zero to four
        // records.
        if (blackSucceeded)
          this.TonerInfoPile.addElement(blackTonerInfo);
        if (cyanSucceeded)
          this.TonerInfoPile.addElement(cyanTonerInfo);
        if (magentaSucceeded)
          this.TonerInfoPile.addElement(magentaTonerInfo);
        if (yellowSucceeded)
          this.TonerInfoPile.addElement(yellowTonerInfo);

        this.TonerInfosQueried = true;
      }
    }

    //========================================================================
    protected internal override void DoConsumableQueries()
    {
      if (!ConsumablesQueried)
      {
				this.ConsumablesPile = new Pile();
        // ----------------------------  Drum ------------------------
        TrackedInfo consumableDrumInfo = CreateConsumable(ApplianceDefs.kATTR_DRUM);
        // Unlike the toners, the drum is added inside the try, so it is reported only when both
        // the model-number query and the level query return without throwing.
        try
        {
          QueryConsumableModelNumber(
            consumableDrumInfo,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
            ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
            "kOID_PRTMARKERSUPPLIESDESCRIP5");
          queryMaintenanceKitsCheckForNeg2(
            consumableDrumInfo,
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            "kOID_PRTMARKERSUPPLIESLEVEL5",
            "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
          this.ConsumablesPile.addElement(consumableDrumInfo);
        }
        catch (NoDataAddedException) {}
        
        this.ConsumablesQueried = true;
      }
    }
    
    //========================================================================
    protected internal override void DoEioInfoQueries()
    {
      if (!EioInfoQueried) 
      {
				this.EioInfoPile = new Pile();
        // queryEioInfo fills the pile passed in. The flag is set afterwards, so a call that throws
        // is retried on the next call.
        base.queryEioInfo(EioInfoPile);
        this.EioInfoQueried = true;
      }
    }


  }
}
