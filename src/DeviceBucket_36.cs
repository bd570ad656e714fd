/*
 * Reads page counts and per-colour ink, cartridge and print head data from the device through the
 * template's query helpers, and keeps each result set behind a queried flag. Page counts come from
 * a single letter-equivalent counter that goes into one total record. Toner queries first read the
 * firmware version and compare it with four stored version parts; the result picks one of two
 * print head consumption helpers, or skips consumption when the version cannot be read or parsed.
 * Each colour is queried in its own try block, so a failure stops only that colour. A colour
 * reaches the toner pile once its ink level has been read.
 */
using System;
using System.Text;
using EapNetworkLib;
using log4net;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
  /*
    This device bucket applies to:
      - JCL - DESKJET_4250N_VDA_V2
      - HP1 - OFFICEJET_PRO_K8600_VDA
      - CVW - DESKJET_D4200_SERIES
  */
  public class DeviceBucket_36 : HpTemplate
  {
    #region Public members

    public DeviceBucket_36(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
        : base(credentials, deviceAddress)
    {
    }

    #endregion

    #region DeviceTemplate

    /// <summary>
    /// Builds a single all/total print record whose only counter is the letter-size equivalence
    /// count; once the flag is set, later calls return without querying again.
    /// </summary>
    protected internal override void DoPageCountQueries()
    {
      if (!PageCountsQueried)
      {
        PageCountsPile = new Pile();
        TrackedInfo trackedinfo = CreatePageCounts(
            ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
        
        // No catch surrounds this query, so an exception leaves the method before the record is
        // added and before the flag is set, and the next call starts over with a fresh pile.
        queryLetterSizeEquivalenceCount(trackedinfo,
            SnmpDefs.kOID_LETTER_SIMPLEX_COUNT, "kOID_LETTER_SIMPLEX_COUNT");

        PageCountsPile.addElement(trackedinfo);
        PageCountsQueried = true;
      }
    }

    /// <summary>
    /// Queries the four colours and adds them to the pile in black, cyan, magenta, yellow order.
    /// The firmware check runs first because every print head consumption branch below depends on
    /// its two flags.
    /// </summary>
    protected internal override void DoTonerInfoQueries()
    {
      if (!TonerInfosQueried)
      {
        // Adjust PH consumption calculation: New formula must be used to support new FW version
        bool isNewVersion = false;
        bool isFwVersionAvailabe = true;
        string fw_version = "";
        // Any exception while reading the version leaves fw_version empty and marks it
        // unavailable. The empty string then makes IsNewFirmwareVersion throw at its first dot
        // search, and the next catch absorbs that.
        try
        {
          fw_version = GetFwVersion();
        }
        catch (System.Exception)
        {
          isFwVersionAvailabe = false;
        }
        // Only NoDataAddedException is caught here. It leaves isNewVersion false and turns off the
        // consumption queries, so an unparseable version such as "12" (no dot) yields no
        // consumption values at all rather than the older formula.
        try
        {
          isNewVersion = IsNewFirmwareVersion(fw_version);
        }
        catch (NoDataAddedException)
        {
          isFwVersionAvailabe = false;
        }

        TonerInfoPile = new Pile();

        TrackedInfo black = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
        TrackedInfo cyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
        TrackedInfo magenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
        TrackedInfo yellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

        // Each colour's success flag is set right after its ink level query. A later failure in
        // the same block (part number, serial, print head) still keeps the colour in the pile,
        // with whatever was filled in before the throw.
        bool isSuccessBlack = false;

        // Black uses supply 3 and print head agents 5 and 6. The first agent is written into the
        // primary print head elements and the second into the 2ND elements; the other colours
        // follow the same shape with their own supply and agent numbers.
        try
        {
          queryInkLevel(black,
              SnmpDefs.kOID_AGENT_SUPPLY3_LEVEL, "kOID_AGENT_SUPPLY3_LEVEL");

          isSuccessBlack = true;

          queryPartNumber(black,
              SnmpDefs.kOID_AGENT_SUPPLY3_PART_NUMBER,
              ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY3_PART_NUMBER");

          queryConsumStatCartSerialNum(black,
              SnmpDefs.kOID_AGENT_SUPPLY3_SERIAL_NUMBER,
              ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY3_SERIAL_NUMBER");

          queryPrintHeadStatus(black,
              SnmpDefs.kOID_PH_AGENT5_TEST_STATUS,
              ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT5_TEST_STATUS");

          // Only black has cleaner checks. When the cleaner status query returns true, the print
          // head status just stored by the previous query is overwritten with the replace-cleaner
          // value, so this step must stay after queryPrintHeadStatus. If that query added no
          // element, the null check skips the overwrite.
          if (queryPrintHeadCleanerStatus(SnmpDefs.kOID_CLEANER_USER_REPORTED_STATUS_BLACK_1,
              SnmpDefs.kTHREE, "kOID_CLEANER_USER_REPORTED_STATUS_BLACK_1"))
          {
            TrackedInfo status = black.getElement(ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT);
            if (status != null)
            {
              status.Value = SnmpDefs.kREPLACE_PH_CLEANER;
            }
          }

          // Adjust PH consumption calculation: New formula must be used to support new FW version
          if (isNewVersion)
          {
            // Three cases apply: newer firmware uses queryPrintHeadConsumption, a readable but not
            // newer version uses the _NoDivision variant, and an unavailable or unparseable
            // version skips the consumption element entirely.
            queryPrintHeadConsumption(black,
                    SnmpDefs.kOID_PH_AGENT5_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT5_TOTAL_USAGE_COUNT");
          }
          else if (isFwVersionAvailabe)
          {
            queryPrintHeadConsumption_NoDivision(black,
                    SnmpDefs.kOID_PH_AGENT5_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT5_TOTAL_USAGE_COUNT");
          }

          queryPrintHeadStatus(black,
              SnmpDefs.kOID_PH_AGENT6_TEST_STATUS,
              ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT6_TEST_STATUS");

          // This cleaner check targets the 2ND status element filled by the agent 6 status query
          // just above.
          if (queryPrintHeadCleanerStatus(SnmpDefs.kOID_CLEANER_USER_REPORTED_STATUS_BLACK_2,
              SnmpDefs.kTHREE, "kOID_CLEANER_USER_REPORTED_STATUS_BLACK_2"))
          {
            TrackedInfo status2 = black.getElement(
                ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT);
            if (status2 != null)
            {
              status2.Value = SnmpDefs.kREPLACE_PH_CLEANER;
            }
          }

          // Adjust PH consumption calculation: New formula must be used to support new FW version
          if (isNewVersion)
          {
            queryPrintHeadConsumption(black,
                    SnmpDefs.kOID_PH_AGENT6_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT6_TOTAL_USAGE_COUNT");
          }
          else if (isFwVersionAvailabe)
          {
            queryPrintHeadConsumption_NoDivision(black,
                    SnmpDefs.kOID_PH_AGENT6_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT6_TOTAL_USAGE_COUNT");
          }
        }
        catch (NoDataAddedException)
        {
        }

        bool isSuccessCyan = false;

        try
        {
          // Cyan uses supply 4 and print head agents 7 and 8, with no cleaner checks.
          queryInkLevel(cyan,
              SnmpDefs.kOID_AGENT_SUPPLY4_LEVEL, "kOID_AGENT_SUPPLY4_LEVEL");

          isSuccessCyan = true;

          queryPartNumber(cyan,
              SnmpDefs.kOID_AGENT_SUPPLY4_PART_NUMBER,
              ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY4_PART_NUMBER");

          queryConsumStatCartSerialNum(cyan,
              SnmpDefs.kOID_AGENT_SUPPLY4_SERIAL_NUMBER,
              ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY4_SERIAL_NUMBER");

          queryPrintHeadStatus(cyan,
              SnmpDefs.kOID_PH_AGENT7_TEST_STATUS,
              ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT7_TEST_STATUS");

          // Adjust PH consumption calculation: New formula must be used to support new FW version
          if (isNewVersion)
          {
            queryPrintHeadConsumption(cyan,
                    SnmpDefs.kOID_PH_AGENT7_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT7_TOTAL_USAGE_COUNT");
          }
          else if (isFwVersionAvailabe)
          {
            queryPrintHeadConsumption_NoDivision(cyan,
                    SnmpDefs.kOID_PH_AGENT7_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kPRINT_HEAD_CONSUMPTION_ELEMENT");
          }

          queryPrintHeadStatus(cyan,
              SnmpDefs.kOID_PH_AGENT8_TEST_STATUS,
              ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT8_TEST_STATUS");

          // Adjust PH consumption calculation: New formula must be used to support new FW version
          if (isNewVersion)
          {
            queryPrintHeadConsumption(cyan,
                    SnmpDefs.kOID_PH_AGENT8_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT8_TOTAL_USAGE_COUNT");
          }
          else if (isFwVersionAvailabe)
          {
            queryPrintHeadConsumption_NoDivision(cyan,
                    SnmpDefs.kOID_PH_AGENT8_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT");
          }
        }
        catch (NoDataAddedException)
        {
        }

        bool isSuccessMagenta = false;

        try
        {
          // Magenta uses supply 2 and print head agents 3 and 4.
          queryInkLevel(magenta,
              SnmpDefs.kOID_AGENT_SUPPLY2_LEVEL, "kOID_AGENT_SUPPLY2_LEVEL");

          isSuccessMagenta = true;

          queryPartNumber(magenta,
              SnmpDefs.kOID_AGENT_SUPPLY2_PART_NUMBER,
              ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY2_PART_NUMBER");

          queryConsumStatCartSerialNum(magenta,
              SnmpDefs.kOID_AGENT_SUPPLY2_SERIAL_NUMBER,
              ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY2_SERIAL_NUMBER");

          queryPrintHeadStatus(magenta,
              SnmpDefs.kOID_PH_AGENT3_TEST_STATUS,
              ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT3_TEST_STATUS");

          // Adjust PH consumption calculation: New formula must be used to support new FW version
          if (isNewVersion)
          {
            queryPrintHeadConsumption(magenta,
                    SnmpDefs.kOID_PH_AGENT3_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT3_TOTAL_USAGE_COUNT");
          }
          else if (isFwVersionAvailabe)
          {
            queryPrintHeadConsumption_NoDivision(magenta,
                    SnmpDefs.kOID_PH_AGENT3_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kOID_PH_AGENT3_TOTAL_USAGE_COUNT");
          }

          queryPrintHeadStatus(magenta,
              SnmpDefs.kOID_PH_AGENT4_TEST_STATUS,
              ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT4_TEST_STATUS");

          // Adjust PH consumption calculation: New formula must be used to support new FW version
          if (isNewVersion)
          {
            queryPrintHeadConsumption(magenta,
                    SnmpDefs.kOID_PH_AGENT4_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT4_TOTAL_USAGE_COUNT");
          }
          else if (isFwVersionAvailabe)
          {
            queryPrintHeadConsumption_NoDivision(magenta,
                    SnmpDefs.kOID_PH_AGENT4_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kOID_PH_AGENT4_TOTAL_USAGE_COUNT");
          }
        }
        catch (NoDataAddedException)
        {
        }

        bool isSuccessYellow = false;

        try
        {
          // Yellow uses supply 1 and print head agents 1 and 2.
          queryInkLevel(yellow,
              SnmpDefs.kOID_AGENT_SUPPLY1_LEVEL, "kOID_AGENT_SUPPLY1_LEVEL");

          isSuccessYellow = true;

          queryPartNumber(yellow,
              SnmpDefs.kOID_AGENT_SUPPLY1_PART_NUMBER,
              ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY1_PART_NUMBER");

          queryConsumStatCartSerialNum(yellow,
              SnmpDefs.kOID_AGENT_SUPPLY1_SERIAL_NUMBER,
              ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_AGENT_SUPPLY1_SERIAL_NUMBER");

          queryPrintHeadStatus(yellow,
              SnmpDefs.kOID_PH_AGENT1_TEST_STATUS,
              ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_PH_AGENT1_TEST_STATUS");

          // Adjust PH consumption calculation: New formula must be used to support new FW version
          if (isNewVersion)
          {
            queryPrintHeadConsumption(yellow,
                    SnmpDefs.kOID_PH_AGENT1_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kPRINT_HEAD_CONSUMPTION_ELEMENT");
          }
          else if (isFwVersionAvailabe)
          {
            queryPrintHeadConsumption_NoDivision(yellow,
                    SnmpDefs.kOID_PH_AGENT1_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_ELEMENT, "kPRINT_HEAD_CONSUMPTION_ELEMENT");
          }

          queryPrintHeadStatus(yellow,
              SnmpDefs.kOID_PH_AGENT2_TEST_STATUS,
              ApplianceDefs.kPRINT_HEAD_STATUS_2ND_ELEMENT, "kOID_PH_AGENT2_TEST_STATUS");

          // Adjust PH consumption calculation: New formula must be used to support new FW version
          if (isNewVersion)
          {
            queryPrintHeadConsumption(yellow,
                    SnmpDefs.kOID_PH_AGENT2_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT");
          }
          else if (isFwVersionAvailabe)
          {
            queryPrintHeadConsumption_NoDivision(yellow,
                    SnmpDefs.kOID_PH_AGENT2_TOTAL_USAGE_COUNT,
                    ApplianceDefs.kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT, "kPRINT_HEAD_CONSUMPTION_2ND_ELEMENT");
          }
        }
        catch (NoDataAddedException)
        {
        }

        // Colours are added only after all four blocks have run, so the pile order is fixed
        // whichever queries failed. A colour whose ink level query threw is left out.
        if (isSuccessBlack)
        {
          TonerInfoPile.addElement(black);
        }

        if (isSuccessCyan)
        {
          TonerInfoPile.addElement(cyan);
        }

        if (isSuccessMagenta)
        {
          TonerInfoPile.addElement(magenta);
        }

        if (isSuccessYellow)
        {
          TonerInfoPile.addElement(yellow);
        }

        // The flag is set even when every colour failed, so later calls do not query again and the
        // pile stays empty.
        TonerInfosQueried = true;
      }
    }

    #endregion DeviceTemplate

    // Adjust PH consumption calculation: New formula must be used to support new FW version
    private static bool IsNewFirmwareVersion(string firmwareVersion)
    {

      // Splits the version on dots into parts and compares them in turn with kDJ4000_FW_VERSION_B,
      // _M, _F and _E. A part above its constant returns true, a part below returns false, and an
      // equal part moves on to the next, so a version equal in all compared parts returns true.
      int intValue;

      int firmwareVersionLength = firmwareVersion.Length;
      int startindex = 0;
      int nextindex = firmwareVersion.IndexOf('.');

      // A version with no dot at all, including the empty string, is rejected with
      // NoDataAddedException.
      if (-1 != nextindex)
      {
        StringBuilder sb = new StringBuilder(firmwareVersion.Substring(startindex, nextindex));
        // Non-numeric text parses to -1 through GetIntegerValue; for example, "x.1.2.3" compares
        // -1 against the B constant.
        intValue = GetIntegerValue(sb.ToString());

        //Check for the B value.
        if (SnmpDefs.kDJ4000_FW_VERSION_B < intValue)
        {
          return true;
        }
        else if (SnmpDefs.kDJ4000_FW_VERSION_B > intValue)
        {
          return false;
        }
      }
      else
      {
        throw new NoDataAddedException("Upgrade FW - version number is not supported format");
      }

      startindex += (nextindex + 1);

      //Check whether "." is present after the B value.
      if (startindex < firmwareVersionLength)
      {
        StringBuilder sb = new StringBuilder(firmwareVersion.Substring(startindex, firmwareVersionLength - startindex));

        nextindex = sb.ToString().IndexOf('.');

        //Check for the M value.
        if (-1 != nextindex)
        {
          StringBuilder sb2 = new StringBuilder(sb.ToString().Substring(0, nextindex));
          intValue = GetIntegerValue(sb2.ToString());

          if (SnmpDefs.kDJ4000_FW_VERSION_M < intValue)
          {
            return true;
          }
          else if (SnmpDefs.kDJ4000_FW_VERSION_M > intValue)
          {
            return false;
          }
        }
      }
      else
      {
        // Reached when the string ends right after the first dot, as in "12.".
        throw new NoDataAddedException("Upgrade FW - version number is not supported format");
      }

      startindex += (nextindex + 1);

      //Check whether "." is present after the M value.
      if (startindex < firmwareVersionLength)
      {
        StringBuilder sb = new StringBuilder(firmwareVersion.Substring(startindex, firmwareVersionLength - startindex));

        nextindex = sb.ToString().IndexOf('.');

        //Check for the F value.
        if (-1 != nextindex)
        {
          StringBuilder sb2 = new StringBuilder(sb.ToString().Substring(0, nextindex));
          intValue = GetIntegerValue(sb2.ToString());

          if (SnmpDefs.kDJ4000_FW_VERSION_F < intValue)
          {
            return true;
          }
          else if (SnmpDefs.kDJ4000_FW_VERSION_F > intValue)
          {
            return false;
          }
        }
      }
      else
      {
        throw new NoDataAddedException("Upgrade FW - version number is not supported format");
      }

      startindex += (nextindex + 1);

      //Check for the fourth (E) value.
      if (startindex < firmwareVersionLength)
      {
        StringBuilder sb = new StringBuilder(firmwareVersion.Substring(startindex, firmwareVersionLength - startindex));

        nextindex = sb.ToString().IndexOf('.');

        //Check whether "." is present after the F value.
        if (-1 != nextindex)
        {
          StringBuilder sb2 = new StringBuilder(sb.ToString().Substring(0, nextindex));
          intValue = GetIntegerValue(sb2.ToString());

          if (SnmpDefs.kDJ4000_FW_VERSION_E < intValue)
          {
            return true;
          }
          else if (SnmpDefs.kDJ4000_FW_VERSION_E > intValue)
          {
            return false;
          }
        }
        else
        {
          intValue = GetIntegerValue(sb.ToString());

          if (SnmpDefs.kDJ4000_FW_VERSION_E < intValue)
          {
            return true;
          }
          else if (SnmpDefs.kDJ4000_FW_VERSION_E > intValue)
          {
            return false;
          }
        }
      }
      else
      {
        throw new NoDataAddedException("Upgrade FW - version number is not supported format");
      }

      // Every compared part equalled its constant, so a version exactly at the threshold counts as
      // new.
      return true;
    }

    /// <summary>
    /// Parses a version part as a 32-bit integer and returns -1 for text that TryParse rejects,
    /// such as empty, non-numeric or out-of-range input.
    /// </summary>
    private static Int32 GetIntegerValue(string str)
    {
      Int32 num;

      if (!Int32.TryParse(str, out num))
      {
        num = -1;
      } 

      return num;
    }

  }
}
