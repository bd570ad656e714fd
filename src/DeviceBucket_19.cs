/*
 * Collects billing data from a single-toner model that reports toner only through alerts: page
 * counts chosen by disk support, and one black toner record read from the trap table. The
 * constructor builds the paper-size table and adds the bi-state toner OIDs to OidsListToQuery.
 * Both overrides run once per instance, guarded by their inherited flags, and each writes a new
 * Pile before querying.
 */
using System.Collections.Generic;

using EapNetworkLib;

using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling {
  /// <summary>
  /// Summary description for DeviceBucket_19.
  /// </summary>
  public class DeviceBucket_19: HpTemplate {

    private readonly string[][] paperSizes;

    public DeviceBucket_19(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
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
        ApplianceDefs.kATTR_JPOSTS_71,
        ApplianceDefs.kATTR_JPOSTD_72,
        ApplianceDefs.kATTR_A5_25,
        ApplianceDefs.kATTR_8K_19,
        ApplianceDefs.kATTR_16K_17,
        ApplianceDefs.kATTR_JEXEC_18,
        ApplianceDefs.kATTR_LETTER_R_258,
        ApplianceDefs.kATTR_A4_R_282,
        ApplianceDefs.kATTR_A6_24,
        ApplianceDefs.kATTR_JISB6_44,
        ApplianceDefs.kATTR_85X13_10,
        ApplianceDefs.kATTR_55X85_15,
        ApplianceDefs.kATTR_TABLOID_EXTRA_120,
        ApplianceDefs.kATTR_ISORA3_39,
        ApplianceDefs.kATTR_8K_270X390_33,
        ApplianceDefs.kATTR_16K_195X270_34,
        ApplianceDefs.kATTR_8K_260X368_35,
        ApplianceDefs.kATTR_16K_184X260_89,
        ApplianceDefs.kATTR_ISOB5_65,
        ApplianceDefs.kATTR_UNKNOWN_32767
      };
      paperSizes = BuildPaperSizeArray(PaperSizeStrings, MonoPaperSizeOids, 6);  

      // Adds the RetrieveOids.QueryTrapTableBiStateToner set, the one that
      // queryTrapTable_BiStateToner in DoTonerInfoQueries is named after.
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
            // Disk branch: total count plus per-paper-size entries, which land in the pile before
            // the total record appended after the if.
            base.queryDiskTotalPageCount(pageCounts);

            queryAllPaperSizePageCounts(
                PageCountsPile,
                ApplianceDefs.kATTR_ALL,
                paperSizes,
                false);
        }
        else  // No disk present.
        {
            // Used for devices with a "number of pages processed workflow" counter, which includes both main and engine pages
            base.QueryEnginePageCount(pageCounts);
            // The no-disk branch fills the same record with engine and duplex counts and produces
            // no per-size entries.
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
        bool tonerSucceeded = false;

        this.TonerInfoPile = new Pile();

        //  ------------------------   Toner  -------------------------
        TrackedInfo monoTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
        try
        {
          // The record is filled only by this trap-table call, given the severity, toner-group and
          // toner-low alert codes; no level or cartridge OIDs are read.
          queryTrapTable_BiStateToner(
            monoTonerInfo,
            SnmpDefs.kALERT_SEVERITY_5,
            SnmpDefs.kALERT_TONER_GROUP_11,
            SnmpDefs.kALERT_TONER_LOW_12);
          tonerSucceeded = true;
        }
        catch (NoDataAddedException) { }

        // If the call threw NoDataAddedException, the pile stays empty. Any other exception leaves
        // TonerInfosQueried false, so the next call retries from a new pile.
        if (tonerSucceeded)
          this.TonerInfoPile.addElement(monoTonerInfo);

        this.TonerInfosQueried = true;
      }
    }

    private void PopulateListWithSnmpTableGetOids()
    {
      OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableBiStateToner);
    }
  }
}
