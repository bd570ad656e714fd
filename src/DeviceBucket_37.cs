/*
 * Collects one all/total print record from the engine and duplex page count queries, and a black
 * toner record from its current and maximum level values. Each query method fills its pile and
 * then sets a flag, so later calls skip the queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using log4net;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
  /*
    This device bucket applies to:
     - JCW - DESIGNJET_T795600PS_VDA
  */
  public class DeviceBucket_37 : HpTemplate
  {
    #region Public members

    public DeviceBucket_37(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
        : base(credentials, deviceAddress)
    {
    }

    #endregion

    #region DeviceTemplate

    private static readonly string[] bucketLevelOidsToQuery =
      {SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL};

    /// <summary>
    /// Engine and duplex counts accumulate into the same total record before it is added to the
    /// pile. An exception from either leaves the method with the flag unset.
    /// </summary>
    protected internal override void DoPageCountQueries()
    {
      if (!PageCountsQueried)
      {
        PageCountsPile = new Pile();
        TrackedInfo trackedinfo = CreatePageCounts(
            ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

        QueryEnginePageCount(trackedinfo);

        queryDuplexPageCount(trackedinfo);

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

          isQueryToner_InkLevels_Success = true;
        }
        catch (NoDataAddedException)
        {
        }

        // Black is added only when both level values were read without NoDataAddedException. The
        // flag is set either way, so a failed read leaves an empty pile.
        if (isQueryToner_InkLevels_Success)
        {
          TonerInfoPile.addElement(black);
        }

        TonerInfosQueried = true;
      }
    }

    private void PopulateListWithSnmpGetOids()
    {
      OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
      OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
      OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
    }

    #endregion
  }
}
