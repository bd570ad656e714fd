/*
 * Collects billing data from a single-toner device model: page counts chosen by whether the device
 * supports a disk total, one black toner record enriched with trap-table alerts, one combined
 * maintenance-kit record and EIO information. The constructor builds the paper-size table and adds
 * the trap-table toner OIDs to OidsListToQuery. Each Do*Queries override runs once per instance,
 * guarded by its inherited flag, and writes a new Pile. NoDataAddedException is caught per step,
 * so a missing value drops only that step's data.
 */
using System.Collections;
using System.Collections.Generic;

using EapNetworkLib;

using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling {
  /// <summary>
  /// Summary description for DeviceBucket_18.
  /// </summary>
  public class DeviceBucket_18: HpTemplate {

    private readonly string[][] paperSizes;

    public DeviceBucket_18(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
    {
      string[] PaperSizeStrings = new string[] {
        ApplianceDefs.kATTR_LETTER_2,
        ApplianceDefs.kATTR_LEGAL_3,
        ApplianceDefs.kATTR_A4_26,
        ApplianceDefs.kATTR_EXEC_1,
        ApplianceDefs.kATTR_11X17_11,
        ApplianceDefs.kATTR_A3_27,
        ApplianceDefs.kATTR_COM10_81,
        ApplianceDefs.kATTR_MONARCH_80,
        ApplianceDefs.kATTR_INTC5_91,
        ApplianceDefs.kATTR_INTDL_90,
        ApplianceDefs.kATTR_JISB4_46,
        ApplianceDefs.kATTR_JISB5_45,
        ApplianceDefs.kATTR_INTB5_100,
        ApplianceDefs.kATTR_CUSTOM_101,
        ApplianceDefs.kATTR_JPOSTD_72,
        ApplianceDefs.kATTR_A5_25,
        ApplianceDefs.kATTR_8K_19,
        ApplianceDefs.kATTR_16K_17,
        ApplianceDefs.kATTR_JEXEC_18,
        ApplianceDefs.kATTR_LETTER_R_258,
        ApplianceDefs.kATTR_A4_R_282,
        ApplianceDefs.kATTR_85X13_10,
        ApplianceDefs.kATTR_55X85_15,
        ApplianceDefs.kATTR_TABLOID_EXTRA_120,
        ApplianceDefs.kATTR_ISORA3_39,
        ApplianceDefs.kATTR_ISOB5_65,
        ApplianceDefs.kATTR_UNKNOWN_32767
      };
      paperSizes = BuildPaperSizeArray(PaperSizeStrings, MonoPaperSizeOids, 6);  

      // Registers the RetrieveOids.QueryTrapTableToner set, the one that queryTrapTable_Toner in
      // DoTonerInfoQueries is named after.
      PopulateListWithSnmpTableGetOids();
    }

    protected internal override void DoPageCountQueries()
    {
      if (!PageCountsQueried)
      {
				this.PageCountsPile = new Pile();

        // ------------ Total page count ---------------
        TrackedInfo pageCounts = base.CreatePageCounts(
          ApplianceDefs.kATTR_PRINT,
          ApplianceDefs.kATTR_ALL,
          ApplianceDefs.kATTR_TOTAL);
        
        // ------------ Page counts by paper size ---------------
        if (DiskTotalPageCountSupported)    
        {
            // Disk branch: total, per-paper-size entries and mono duplex counts. The per-size
            // entries reach the pile before the total record, which is appended after the branch.
            base.queryDiskTotalPageCount(pageCounts);

            queryAllPaperSizePageCounts(
                PageCountsPile,
                ApplianceDefs.kATTR_ALL,
                paperSizes,
                false);

            base.queryMonoDimplexPageCounts(pageCounts);
        }
        else  // No disk present.
        {
            // Used for devices with a "number of pages processed workflow" counter, which includes both main and engine pages
            base.QueryEnginePageCount(pageCounts);
            // Without a disk, no per-size entries are produced; the same total record gets the
            // engine and duplex counts instead.
            base.queryDuplexPageCount(pageCounts);
        }

        PageCountsPile.addElement(pageCounts);
        PageCountsQueried = true;
      }
    }

    protected internal override void DoTonerInfoQueries()
    {
      if (!TonerInfosQueried)
      {
				this.TonerInfoPile = new Pile();
        bool tonerSucceeded = false;
        
        //  ------------------------   Toner  -------------------------
        TrackedInfo monoTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
        try
        {
          queryToner_Ink_Levels(
            monoTonerInfo,
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
          // The record counts as found once the level query returns; the date, model, serial and
          // verification steps may fail without undoing that.
          tonerSucceeded = true;
          
          queryConsumStatManufactDate(
            monoTonerInfo,
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
            "kOID_BLACK_CART_MANUFACTURE_DATE");
          QueryConsumableModelNumber(
            monoTonerInfo,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
            "kOID_PRTMARKERSUPPLIESDESCRIP1");
          queryConsumStatCartSerialNum(
            monoTonerInfo,
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
            "kOID_BLACK_CART_SERIAL_NUMBER");
          // Passes the supply index as a string, matching the "1" suffix used for the description
          // OID above.
          RetrieveCartridgeVerificationInfo(
              monoTonerInfo,
              "1");
        }
        catch (NoDataAddedException) {}

        // Runs even when the first block failed, so alert data can still reach the record.
        try
        {
          Hashtable supplyIndexHashtable = Hashtable.Synchronized(new Hashtable());
		  ArrayList trackedInfoList = ArrayList.Synchronized(new System.Collections.ArrayList(1));
		  trackedInfoList.Add(monoTonerInfo);
		  // Maps supply index "1" to a one-item list holding the black record; these synchronized
		  // wrappers are what queryTrapTable_Toner receives.
		  supplyIndexHashtable["1"] = trackedInfoList;

          queryTrapTable_Toner(supplyIndexHashtable,
            SnmpDefs.kALERT_TONER_LOW_12,
            SnmpDefs.kALERT_TONER_OUT_13);
        }
        catch (NoDataAddedException) { }
        
        // A record is kept if its level was read, or otherwise if any step left a control-panel
        // state element on it; with neither, it is dropped.
        if (tonerSucceeded)
        {
          this.TonerInfoPile.addElement(monoTonerInfo);
        }
		else if(monoTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
			this.TonerInfoPile.addElement(monoTonerInfo);

        this.TonerInfosQueried = true;
      }
    }

    protected internal override void DoConsumableQueries()
    {
      if (!ConsumablesQueried)
      {
				this.ConsumablesPile = new Pile();
        //  ------------------------- Maintenance Kits -------------------------
        TrackedInfo consumableComboInfo = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);
        // Index 2 addresses the maintenance-kit supply entry here; the record is added only if
        // both queries return without throwing.
        try
        {
          QueryConsumableModelNumber(
            consumableComboInfo,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
            ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT,
            "kOID_PRTMARKERSUPPLIESDESCRIP2");
          queryMaintenanceKitsCheckForNeg2(
            consumableComboInfo,
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2",
            "kOID_PRTMARKERSUPPLIESLEVEL2", 
            "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");
          this.ConsumablesPile.addElement(consumableComboInfo);
        }
        catch (NoDataAddedException) {}
        
        this.ConsumablesQueried = true;
      }
    }
    
    protected internal override void DoEioInfoQueries()
    {
      if (!EioInfoQueried) 
      {
				this.EioInfoPile = new Pile();
        base.queryEioInfo(EioInfoPile);
        this.EioInfoQueried = true;
      }
    }    
    
    private void PopulateListWithSnmpTableGetOids()
    {
      OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
    }
  }
}
