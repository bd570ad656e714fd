/*
 * Collects billing data from a mono model: a disk total page count, then either per-paper-size and
 * scan counts or a duplex count, depending on PaperSizeCountSupported, plus one black toner record
 * taken from bi-state trap-table alerts. The constructor builds the paper-size table and registers
 * the bi-state toner OIDs. Each override runs once per instance behind its inherited flag.
 */
using System.Collections.Generic;

using EapNetworkLib;

using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling {
  /// <summary>
  /// Summary description for DeviceBucket_2.
  /// Mono Laser MFP
  /// </summary>
  public class DeviceBucket_2: HpTemplate {

    private readonly string[][] paperSizes;

    public DeviceBucket_2(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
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
        ApplianceDefs.kATTR_UNKNOWN_32767
      };
      paperSizes = BuildPaperSizeArray(PaperSizeStrings, MonoPaperSizeOids, 6);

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
        // Unlike the other buckets, the disk total is queried before the branch, whatever the
        // device supports.
        base.queryDiskTotalPageCount(pageCounts);

        // ------------ Page counts by paper size ---------------
        if (PaperSizeCountSupported)
        {
            queryAllPaperSizePageCounts(
                PageCountsPile,
                ApplianceDefs.kATTR_ALL,
                paperSizes,
                false);

            // queryMopyScanCounts also receives the pile, so anything it adds precedes the total
            // record appended below.
            queryMopyScanCounts(PageCountsPile);
        }
        else
        {
            // When per-size counts are unsupported, only the duplex count is added to the total
            // record.
            queryDuplexPageCount(pageCounts);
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
          // This alert query is the record's only source; the record is reported only if the call
          // returns without throwing.
          queryTrapTable_BiStateToner(
            monoTonerInfo,
            SnmpDefs.kALERT_SEVERITY_5,
            SnmpDefs.kALERT_TONER_GROUP_11,
            SnmpDefs.kALERT_TONER_LOW_12);
          tonerSucceeded = true;
        }
        catch (NoDataAddedException) { }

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
