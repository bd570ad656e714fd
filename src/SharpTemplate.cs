/*
 * Reads page counters, consumable levels and a model number from a networked device over SNMP, as
 * an abstract base whose protected helpers derived templates call. Most counter OIDs are built at
 * run time: loadHrDeviceTable walks the host resources device table and fills HrDeviceMap with
 * description-to-index pairs, and getDynamicOid splices the index for a given description into the
 * vendor counter base. loadHrDeviceTable must therefore run on an instance before any query that
 * goes through getDynamicOid, or getDeviceIndex throws KeyNotFoundException. Results are wrapped
 * in TrackedInfo elements made by CreatePageCounts or CreateConsumable and attached to a caller's
 * Pile or to ConsumablesPile. Failure handling differs by method: some log and swallow every
 * exception, some turn query exceptions into NoDataAddedException, and the rest let them reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using EapNetworkLib;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
    /// <summary>
    /// Abstract device template whose only per-instance state is HrDeviceMap, so each device object
    /// keeps its own description-to-index table.
    /// </summary>
    public abstract class SharpTemplate : DeviceTemplate
    {
        #region template constants
        /// <summary>
        /// These three supply-table prefixes end in a dot because getWasteConsumable appends the
        /// unit index directly; for example, prefix + "3" yields "1.3.6.1.2.1.43.11.1.1.6.1.3".
        /// </summary>
        public static readonly string KOidSharpPrtMarkerSuppliesDescrip = "1.3.6.1.2.1.43.11.1.1.6.1.";
        public static readonly string KOidSharpPrtMarkerSuppliesLevel = "1.3.6.1.2.1.43.11.1.1.9.1.";
        public static readonly string KOidSharpPrtMarkerSuppliesMaxCapacity = "1.3.6.1.2.1.43.11.1.1.8.1.";

        /// <summary>
        /// These two have no trailing dot; loadHrDeviceTable appends "." plus a 1-based row number
        /// to each.
        /// </summary>
        public static readonly string KOidSharpHrDeviceDescr = "1.3.6.1.2.1.25.3.2.1.3";
        public static readonly string KOidSharpHrDeviceIndex = "1.3.6.1.2.1.25.3.2.1.1";

        // The actual page count OID = 1.3.6.1.4.1.2385.1.1.19.2.1.3.x.4.x
        public static readonly string KOidSharpPageCounterBase = "1.3.6.1.4.1.2385.1.1.19.2.1.3";
        /// <summary>
        /// Passed by every caller as the class arc of getDynamicOid, so it becomes the
        /// second-to-last arc of each dynamic counter OID.
        /// </summary>
        protected static readonly int KCounterTypeDocument = 4;
        #endregion
        
        #region private constants
        /// <summary>
        /// Upper bound on device table rows scanned; the scan stops earlier at the first row that
        /// fails.
        /// </summary>
        private const int KMaxDeviceTableSize = 25;
        /// <summary>
        /// These descriptions are used as HrDeviceMap keys and must equal the strings the device
        /// reports exactly, since the dictionary uses the default case-sensitive string comparer.
        /// </summary>
        private const string KDeviceDescrFax = "FACSIMILE EXPANSION KIT";
        private const string KDeviceDescrNetworkScanner = "NETWORK SCANNER";
        private const string KDeviceDescrCopier = "COPIER";
        private const string KDeviceDescrMultiFunctionalDevice = "MULTI-FUNCTIONAL DEVICE";
        
        #endregion

        #region data members
        /// <summary>
        /// Each row is a pair of model name then model number; GetModelNumber matches the name
        /// column case-insensitively.
        /// </summary>
        private readonly string[][] modelNameToNumberTable =
            {
                new [] { "HP Color MFP S951dn", "F1J60A" },
                new [] { "HP Color MFP S962dn", "F1J61A" },
                new [] { "HP Color MFP S970dn", "F1J62A" },
                new [] { "HP MFP S956dn", "F1J63A" }
            };
        
        #endregion
        #region Initialization and Serialization

        protected SharpTemplate(NetLibDeviceCredentials credentials, DeviceAddress address)
            : base(credentials, address)
        {
        }
        #endregion

        #region Query Page Counts
        /// <summary>
        /// Uses the same OID for both arguments of QueryIntegerObject, stores the returned string
        /// as the element value and tags it with the page count source attribute. No exception is
        /// caught here, so a failed query adds nothing and reaches the caller.
        /// </summary>
        protected void querySharpEnginePageCount(TrackedInfo pageCountsElement)
        {
            TrackedInfo eleTotalPageCount =
                 new TrackedInfo
                 {
                     Value =
                         QueryIntegerObject(
                             SnmpDefs.kOID_CANON_TOTAL1_COUNT,
                             SnmpDefs.kOID_CANON_TOTAL1_COUNT)
                 };
            eleTotalPageCount.setAttribute(
                ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
            pageCountsElement.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, eleTotalPageCount);
        }

        /// <summary>
        /// The duplex counter is optional: an unsupported OID leaves pageCountsElement unchanged,
        /// while any other query failure propagates.
        /// </summary>
        protected void querySharpDuplexPageCount(TrackedInfo pageCountsElement)
        {
            try
            {
                this.AddTextInfo(
                    pageCountsElement,
                    ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT,
                    QueryIntegerObject(
                        SnmpDefs.kOID_CANON_DUPLEX_COUNT,
                        SnmpDefs.kOID_CANON_DUPLEX_COUNT));
            }
            catch (DeviceQueryUnsupportedOidException)
            {
            }
            
        }

        /// <summary>
        /// Builds the large and then the small colour counter from the multi-functional device
        /// entry. If HrDeviceMap maps that description to 1, largeOid is the base plus ".1.4.8255".
        /// A missing entry throws KeyNotFoundException before anything is added, and a failure on
        /// the small counter leaves the large one already in root.
        /// </summary>
        protected void querySharpColorPageCounts(Pile root)
        {
            string largeOid = this.getDynamicOid(
                KDeviceDescrMultiFunctionalDevice,
                KCounterTypeDocument,
                8255);

            TrackedInfo colorCounts = this.CreatePageCounts(
                ApplianceDefs.kATTR_PRINT,
                ApplianceDefs.kATTR_COLOR,
                ApplianceDefs.kATTR_COLOR_LARGE);

            // querySharpPageCount writes the raw counter string as the total page count of
            // colorCounts before the element is attached.
            this.querySharpPageCount(colorCounts, largeOid);
            root.addElement(colorCounts);

            string smallOid = this.getDynamicOid(
                KDeviceDescrMultiFunctionalDevice,
                KCounterTypeDocument,
                12351);

            colorCounts = this.CreatePageCounts(
                ApplianceDefs.kATTR_PRINT,
                ApplianceDefs.kATTR_COLOR,
                ApplianceDefs.kATTR_COLOR_SMALL);

            this.querySharpPageCount(colorCounts, smallOid);
            root.addElement(colorCounts);
        }

        /// <summary>
        /// Same two-step pattern as the colour method, using the monochrome attributes and counter
        /// arcs 8253 and 12349.
        /// </summary>
        protected void querySharpBlackPageCounts(Pile root)
        {
            string largeOid = this.getDynamicOid(
                KDeviceDescrMultiFunctionalDevice,
                KCounterTypeDocument,
                8253);

            TrackedInfo blackCounts = this.CreatePageCounts(
                ApplianceDefs.kATTR_PRINT,
                ApplianceDefs.kATTR_MONOCHROME,
                ApplianceDefs.kATTR_BLACK_LARGE);

            this.querySharpPageCount(blackCounts, largeOid);
            root.addElement(blackCounts);

            string smallOid = this.getDynamicOid(
                KDeviceDescrMultiFunctionalDevice,
                KCounterTypeDocument,
                12349);

            blackCounts = this.CreatePageCounts(
                ApplianceDefs.kATTR_PRINT,
                ApplianceDefs.kATTR_MONOCHROME,
                ApplianceDefs.kATTR_BLACK_SMALL);

            this.querySharpPageCount(blackCounts, smallOid);

            root.addElement(blackCounts);
        }

        /// <summary>
        /// Reads the copier total and its monochrome part, adds the total, and adds a mono/colour
        /// split only when the two differ. The colour figure is derived as total minus mono.
        /// </summary>
        protected void querySharpCopyTotal(Pile root)
        {
            string totalOid = this.getDynamicOid(
                KDeviceDescrCopier,
                KCounterTypeDocument,
                60);

            TrackedInfo copyCounts = this.CreatePageCounts(
                ApplianceDefs.kATTR_COPY,
                ApplianceDefs.kATTR_ALL,
                ApplianceDefs.kATTR_TOTAL);

            // The counter comes back as a string; the parse below turns it into a number that the
            // later subtraction can use.
            string copyCountString = QueryCounter32Object(totalOid, totalOid);
            double copyCount;
            
            try
            {
                // A counter above int.MaxValue makes int.Parse throw OverflowException, which only
                // the FormatException catch would not handle, so it reaches the caller.
                copyCount = int.Parse(copyCountString, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                // A non-numeric reply becomes DeviceQueryGeneralException, and at this point
                // nothing has been added to root yet.
                throw new DeviceQueryGeneralException();
            }

            this.AddTextInfo(copyCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, copyCount + "").setAttribute(
                ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
            // The total is attached before the mono query runs, so a later failure still leaves
            // the total in root.
            root.addElement(copyCounts);

            string monoOid = this.getDynamicOid(
                KDeviceDescrCopier,
                KCounterTypeDocument,
                61);

            copyCountString = QueryCounter32Object(monoOid, monoOid);

            double copyCountMono;
            try
            {
                copyCountMono = double.Parse(copyCountString, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                throw new DeviceQueryGeneralException();
            }

            // Exact double comparison. For example, total 1500 and mono 1200 give a mono element
            // of 1200, tagged as an image count, and a colour element of 300 tagged as a page
            // count. Equal values mean all copies are mono, and no split is added.
            if (false == copyCount.Equals(copyCountMono))
            {
                copyCounts = this.CreatePageCounts(
                    ApplianceDefs.kATTR_COPY,
                    ApplianceDefs.kATTR_MONOCHROME,
                    ApplianceDefs.kATTR_TOTAL);

                this.AddTextInfo(copyCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, copyCountMono + "").
                    setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_IMAGECOUNT);

                root.addElement(copyCounts);

                copyCounts = this.CreatePageCounts(
                    ApplianceDefs.kATTR_COPY,
                    ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL);

                this.AddTextInfo(copyCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, (copyCount - copyCountMono) + "").
                    setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);

                this.PageCountsPile.addElement(copyCounts);
            }
        }

        protected void querySharpInFaxCounts(Pile root)
        {
            
        }
        #endregion

        #region Toner Consumable Methods.

        protected string getTonerColor(int mfpAlertCode)
        {
            
            return SnmpDefs.kALERT_INVALID;
        }

        /// <summary>
        /// Returns OUT when every bit of either mask is set in the alert code, and LOW otherwise;
        /// it never returns any other value. For example, code 0x06 with tonerOutMask 0x02 gives
        /// 0x06 &amp; 0x02 == 0x02, so OUT. A mask of 0 always matches, which forces OUT.
        /// </summary>
        protected string getTonerAlert(int mfpAlertCode, int tonerOutMask, int bufferOutMask)
        {
            string tonerAlert;

            if ((mfpAlertCode & tonerOutMask) == tonerOutMask || (mfpAlertCode & bufferOutMask) == bufferOutMask)
            {
                tonerAlert = SnmpDefs.kALERT_OUT;
            }
            else
            {
                tonerAlert = SnmpDefs.kALERT_LOW;
            }

            return tonerAlert;
        }

        protected bool isTonerWasteBottleAlert(int mfpAlertCode)
        {
            return false;
        }
        #endregion

        #region Summation Methods.

        /// <summary>
        /// The three jagged arrays are parallel: row i of comboArray, monoArray and colorArray
        /// describe the same paper size. Each row's columns are read with the K* index constants.
        /// monoArray and colorArray need at least comboArray.Length rows, or indexing throws
        /// IndexOutOfRangeException.
        /// </summary>
        protected void querySumMonoColorPaperSizeCounts(
            Pile root, string[][] comboArray, string[][] monoArray, string[][] colorArray)
        {
            //  PRINT,  PAPER_SIZE, mono, color, duplex
            for (int index = 0; index < comboArray.Length; index++)
            {
                // These flags decide whether the combined, mono and colour elements of this row
                // are attached at the end. A row with no recorded count adds nothing.
                bool pageCountsAdded = false;
                bool duplexPageCountsAdded = false;

                // All three elements are created up front and filled as queries succeed; unused
                // ones are simply dropped.
                TrackedInfo elePageCounts = this.CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_ALL,
                    comboArray[index][KPaperAttr]);

                TrackedInfo elePageCountsMono = this.CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_MONOCHROME,
                    monoArray[index][KPaperAttr]);

                TrackedInfo elePageCountsColor = this.CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_COLOR,
                    colorArray[index][KPaperAttr]);

                try
                {
                    // Get Total
                    var totalCount = this.queryTotalPaperSizeCount(
                        comboArray[index][KPaperTotalCharge], false);

                    // The total acts as a gate. queryTotalPaperSizeCount clamps negatives to 0,
                    // and the negated comparison also rejects NaN, so any row whose total is not
                    // positive is skipped.
                    if (!(0f < totalCount))
                    {
                        continue; //no print count for this page size and color
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                    continue; //no print count for this page size and color
                }

                try
                {
                    // The simplex part needs the mono count OID, the mono unit OID and the colour
                    // count OID. The mono unit is shared by all three elements, so the colour row
                    // needs no unit OID of its own.
                    if (null != monoArray[index][KPaperSimplexCount] &&
                        null != monoArray[index][KPaperSimplexUnit] &&
                        null != colorArray[index][KPaperSimplexCount])
                    {
                        // An unsupported unit OID jumps to the outer catch, which skips the duplex
                        // part too. Both flags are still false, so the row adds nothing.
                        string unit = this.QueryFloatObject(monoArray[index][KPaperSimplexUnit], false, "kPAPER_SIMPLEX_UNIT");
                        // The -1 values mark counts not yet read.
                        int monoCount = -1;
                        int totalSimplexCount = -1;

                        // queryPaperSizeCount has already written the count into elePageCountsMono
                        // by the time it returns, so the unit is added right after.
                        try
                        {
                            // Simplex Pages of Mono Paper Sizes
                            monoCount =
                                this.queryPaperSizeCount(
                                    elePageCountsMono,
                                    monoArray[index][KPaperSimplexCount],
                                    ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);

                            this.AddTextInfo(
                                elePageCountsMono, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, unit);

                            // A negative mono count is still written to the mono element but adds
                            // 0 to the combined simplex total.
                            if (monoCount >= 0)
                            {
                                totalSimplexCount = monoCount;
                            }
                            else
                            {
                                totalSimplexCount = 0;
                            }

                            pageCountsAdded = true;
                        }
                        catch (DeviceQueryUnsupportedOidException)
                        {
                            // An unsupported mono OID starts the total at 0, so the colour count
                            // alone can still fill the combined element.
                            totalSimplexCount = 0;
                        }

                        int colorCount = -1;

                        try
                        {
                            // Simplex Pages of Color Paper Sizes
                            colorCount =
                                this.queryPaperSizeCount(
                                    elePageCountsColor,
                                    colorArray[index][KPaperSimplexCount],
                                    ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);

                            this.AddTextInfo(
                                elePageCountsColor, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, unit);

                            // A negative colour count is left out of the combined total, in the
                            // same way as a negative mono count.
                            if (colorCount >= 0)
                            {
                                totalSimplexCount += colorCount;
                            }

                            pageCountsAdded = true;
                        }
                        catch (DeviceQueryUnsupportedOidException)
                        {
                        }

                        // Written only if at least one side answered. For example, mono 40 and
                        // colour 15 give a combined simplex count of 55.
                        if (pageCountsAdded)
                        {
                            this.AddTextInfo(elePageCounts, ApplianceDefs.kSIMPLEXCOUNT_ELEMENT,
                                             totalSimplexCount.ToString());
                            this.AddTextInfo(elePageCounts, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, unit);
                        }

                        // This inner try keeps a duplex failure from undoing the simplex results
                        // already recorded in this row.
                        try
                        {
                            if (null != monoArray[index][KPaperDuplexCount] &&
                                null != monoArray[index][KPaperDuplexUnit] &&
                                null != colorArray[index][KPaperDuplexCount])
                            {
                                // The duplex unit also comes from the mono row and is shared by
                                // all three elements.
                                string duplexUnit = this.QueryFloatObject(monoArray[index][KPaperDuplexUnit], false, "");

                                // In impression-based mode the unit is doubled while
                                // queryPaperSizeCount halves each count, so count times unit stays
                                // the same. For example, unit "1" becomes "2" and a raw count of
                                // 300 becomes 150. A non-numeric unit makes float.Parse throw
                                // FormatException, which none of these catches handle.
                                if (impressionBasedDuplexCountsAreEnabled())
                                {
                                    var unitCount = float.Parse(duplexUnit, CultureInfo.InvariantCulture);
                                    unitCount *= 2;
                                    duplexUnit = unitCount.ToString(CultureInfo.InvariantCulture);
                                }
                                
                                int totalDuplexCount = -1;
                                
                                try
                                {
                                    // Duplex Pages of Mono Paper Sizes
                                    monoCount =
                                        this.queryPaperSizeCount(
                                            elePageCountsMono,
                                            monoArray[index][KPaperDuplexCount],
                                            ApplianceDefs.kDUPLEXCOUNT_ELEMENT);

                                    this.AddTextInfo(
                                        elePageCountsMono, ApplianceDefs.kDUPLEXUNIT_ELEMENT, duplexUnit);

                                    // As with simplex, a negative mono duplex count is recorded on
                                    // the mono element but counted as 0 in the total.
                                    if (monoCount >= 0)
                                    {
                                        totalDuplexCount = monoCount;
                                    }
                                    else
                                    {
                                        totalDuplexCount = 0;
                                    }

                                    duplexPageCountsAdded = true;
                                }
                                catch (DeviceQueryUnsupportedOidException)
                                {
                                    // An unsupported mono duplex OID still lets the colour duplex
                                    // count fill the combined element.
                                    totalDuplexCount = 0;
                                }

                                try
                                {
                                    // Duplex Pages of Color Paper Sizes
                                    colorCount =
                                        this.queryPaperSizeCount(
                                            elePageCountsColor,
                                            colorArray[index][KPaperDuplexCount],
                                            ApplianceDefs.kDUPLEXCOUNT_ELEMENT);

                                    this.AddTextInfo(
                                        elePageCountsColor, ApplianceDefs.kDUPLEXUNIT_ELEMENT, duplexUnit);

                                    if (colorCount >= 0)
                                    {
                                        totalDuplexCount += colorCount;
                                    }

                                    duplexPageCountsAdded = true;
                                }
                                catch (DeviceQueryUnsupportedOidException)
                                {
                                }

                                // The combined duplex total is made of the halved values when
                                // impression-based mode is on, because queryPaperSizeCount returns
                                // the halved count.
                                if (duplexPageCountsAdded)
                                {
                                    this.AddTextInfo(
                                        elePageCounts, ApplianceDefs.kDUPLEXCOUNT_ELEMENT,
                                        totalDuplexCount.ToString(CultureInfo.InvariantCulture));

                                    this.AddTextInfo(
                                        elePageCounts, ApplianceDefs.kDUPLEXUNIT_ELEMENT, duplexUnit);
                                }
                            }
                        }
                        catch (DeviceQueryUnsupportedOidException)
                        {
                        }
                    }
                }
                catch (DeviceQueryUnsupportedOidException)
                {
                    //do not add totals
                }

                // All three elements are attached together, even if one side recorded no count and
                // its element holds only the shared attributes.
                if (pageCountsAdded || duplexPageCountsAdded)
                {
                    root.addElement(elePageCounts);
                    root.addElement(elePageCountsMono);
                    root.addElement(elePageCountsColor);
                }
            }     
        }

        /// <summary>
        /// Parses the queried integer, halves duplex counts in impression-based mode, writes the
        /// result into pageCounts under countType and returns that same value. Integer division
        /// drops the remainder, so 301 becomes 150. Parse failures propagate as FormatException.
        /// </summary>
        protected int queryPaperSizeCount(
            TrackedInfo pageCounts, string oidToQuery, string countType)
        {
            int pageCount = int.Parse(QueryIntegerObject(oidToQuery, false, oidToQuery), CultureInfo.InvariantCulture);

            // Only duplex counts are halved; simplex counts pass through unchanged. Each call
            // re-queries the impression-based flag from the device.
            if (countType.Equals(ApplianceDefs.kDUPLEXCOUNT_ELEMENT) && impressionBasedDuplexCountsAreEnabled())
            {
                pageCount /= 2;
            }
            
            this.AddTextInfo(pageCounts, countType, pageCount.ToString());
            return pageCount;
        }

        /// <summary>
        /// Returns the total as a float, with negative replies clamped to 0. The caller uses it
        /// only to decide whether a paper size row is worth querying.
        /// </summary>
        protected float queryTotalPaperSizeCount(
            string oidTotalCount, bool retryUnsupportedOid)
        {
            float totalCount =
                float.Parse(QueryFloatObject(
                    oidTotalCount,
                    retryUnsupportedOid,
                    oidTotalCount),
                    CultureInfo.InvariantCulture);

            if (0f > totalCount)
            {
                totalCount = 0;
            }

            return totalCount;
        }

        /// <summary>
        /// True only when the device replies with exactly "2". An unsupported OID yields false, and
        /// any other query exception reaches the caller.
        /// </summary>
        protected bool impressionBasedDuplexCountsAreEnabled()
        {
            bool impressionBased = false;
            try
            {
                // check for Impression Based count
                if (
                    QueryIntegerObject(
                        SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED, false,
                        SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED).
                        Equals("2"))
                {
                    impressionBased = true;
                }
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                // if unsupported simply return false.
            }

            return impressionBased;
        }
        #endregion

        #region EIO parse methods
        protected internal override void DoEioInfoQueries()
        {
        }
        #endregion

        #region Query-able Device Information Methods
        /// <summary>
        /// Stores the counter string as returned, without parsing, and tags it as a page count
        /// source. Query exceptions are not caught here; the fax, scan and digital send callers
        /// catch them.
        /// </summary>
        protected void querySharpPageCount(TrackedInfo newPageCountsElement, string oid)
        {
            string countString = QueryCounter32Object(oid, oid);
            
            this.AddTextInfo(
                newPageCountsElement, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, countString).
                setAttribute(
                     ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
        }
        #endregion

        #region Generic helper methods
        /// <summary>
        /// Maps a supply level and maximum capacity to a percentage or an alert. For example, level
        /// 30 with max 120 gives 30 * 100 / 120 = 25. Integer division truncates, so 59 of 60 gives
        /// 98. A result of exactly 100 is replaced by OK.
        /// </summary>
        protected internal override void queryToner_Ink_Levels(
            TrackedInfo tonerInfoElement, string levelOidToQuery, string maxOidToQuery)
        {
            try
            {
                int level = int.Parse(base.QueryIntegerObject(levelOidToQuery, levelOidToQuery));
                int inkPercent = level;
                string strLevel = "";
                
                // Negative levels skip the capacity query: -3 becomes LOW and every other negative
                // value becomes UNKNOWN.
                if (0 <= level)
                {
                    // calculate the percentage 
                    int maxCapacity = int.Parse(QueryIntegerObject(maxOidToQuery, maxOidToQuery));
                    
                    // A non-positive capacity cannot give a percentage, so the level becomes
                    // UNKNOWN. A percentage outside 0 to 100 also falls to UNKNOWN.
                    if (0 < maxCapacity)
                    {
                        inkPercent = level * 100 / maxCapacity;
                        if ((100 < inkPercent) || (0 > inkPercent))
                        {
                            strLevel = (-3 == inkPercent) ? 
                                SnmpDefs.kALERT_LOW : SnmpDefs.kALERT_UNKNOWN;
                        }
                        else
                        {
                            strLevel = inkPercent.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        strLevel = SnmpDefs.kALERT_UNKNOWN;
                    }
                }
                else
                {
                    strLevel = (-3 == inkPercent)
                                   ? SnmpDefs.kALERT_LOW
                                   : SnmpDefs.kALERT_UNKNOWN;
                }

                // inkPercent equals level on the negative path, so this override only fires when
                // level equals the capacity.
                if ((100 == inkPercent))
                {
                    strLevel = SnmpDefs.kALERT_OK;
                }

                base.AddTextInfo(tonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, strLevel);
            }
            catch(DeviceQueryUnsupportedOidException)
            {
                // Both query exception kinds become NoDataAddedException so callers handle a
                // single type; only the message tells them apart. A FormatException from int.Parse
                // is not converted.
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                throw new NoDataAddedException("Caught Query Exception");
            }
        }

        /// <summary>
        /// Maps the kit level: 100 or more is OUT, 0 to 99 is written as the number itself, -3 is
        /// LOW, -1 is FAILURE, and any other negative value is UNKNOWN. As in the toner method,
        /// query exceptions become NoDataAddedException.
        /// </summary>
        protected void queryMaintenanceKitsCheckForNeg2(
            TrackedInfo consumableElement, string levelOidToQuery, string maxOidToQuery, bool invertLogic)
        {
            try
            {
                int level = int.Parse(QueryIntegerObject(levelOidToQuery, levelOidToQuery));
                string levelStr;

                if (level >= 100)
                {
                    levelStr = SnmpDefs.kALERT_OUT;
                }
                else if (level >= 0) 
                {
                    levelStr = level.ToString(CultureInfo.InvariantCulture);
                }
                else if (-3 == level)
                {
                    levelStr = SnmpDefs.kALERT_LOW;
                }
                else if (-1 == level)
                {
                    levelStr = SnmpDefs.kALERT_FAILURE;
                }
                else 
                {
                    levelStr = SnmpDefs.kALERT_UNKNOWN;
                }

                AddTextInfo(
                    consumableElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, levelStr);
            }
            catch (DeviceQueryUnsupportedOidException)
            {
                throw new NoDataAddedException("Caught Unsupported OID Exception");
            }
            catch (DeviceQueryException)
            {
                throw new NoDataAddedException("Caught DeviceQueryException Exception");
            }
        }

        /// <summary>
        /// Appends unitIndex to the supply description and level prefixes, so "3" reads row 3 of
        /// each column. The container is added to ConsumablesPile only after every query and parse
        /// succeeds; any exception is logged with the description OID and swallowed.
        /// </summary>
        protected void getWasteConsumable(string unitIndex)
        {
            try
            {
                TrackedInfo container = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
                string modelNum = QueryAsciiStringObject(KOidSharpPrtMarkerSuppliesDescrip + unitIndex,
                                                            KOidSharpPrtMarkerSuppliesDescrip + unitIndex);
                int level = int.Parse(QueryIntegerObject(KOidSharpPrtMarkerSuppliesLevel + unitIndex,
                    KOidSharpPrtMarkerSuppliesLevel + unitIndex),
                    CultureInfo.InvariantCulture);
               
                string levelStr = "";
                // Only five exact values have a meaning here: 0 and -1 are OUT, -3 is LOW and 100
                // is OK. Any other value, 50 for example, becomes UNKNOWN.
                switch (level)
                {
                    case 0:
                        levelStr = SnmpDefs.kALERT_OUT;
                        break;
                    case -1:
                        levelStr = SnmpDefs.kALERT_OUT;
                        break;
                    case -3:
                        levelStr = SnmpDefs.kALERT_LOW;
                        break;
                    case 100:
                        levelStr = SnmpDefs.kALERT_OK;
                        break;
                    default:
                        levelStr = SnmpDefs.kALERT_UNKNOWN;
                        break;
                }

                AddTextInfo(container, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, modelNum);
                AddTextInfo(container, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, levelStr);
                ConsumablesPile.addElement(container);
            }
            catch (DeviceQueryUnsupportedOidException e)
            {
                Log.Log("Waste kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + unitIndex +
                "  " + e.Message);
            }
            catch (DeviceQueryException e)
            {
                Log.Log("Waste kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + unitIndex +
                "  " + e.Message);
            }
            catch (Exception e)
            {
                Log.Log("Waste kit not found. OID=" + KOidSharpPrtMarkerSuppliesDescrip + unitIndex +
                "  " + e.Message);
            }
        }
        
        /// <summary>
        /// Upper-cases both sides with the invariant culture and takes the first exact match. A
        /// name not in the table returns "Unknown".
        /// </summary>
        public override string GetModelNumber()
        {
            string modelNumber = "Unknown";
            string modelName = GetModelName().ToUpperInvariant();

            foreach (string[] pair in modelNameToNumberTable)
            {
                string tableModelName = pair[0].ToUpperInvariant();
                if (modelName.Equals(tableModelName))
                {
                    modelNumber = pair[1];
                    break;
                }
            }

            return modelNumber;
        }

        /// <summary>
        /// Queries description and index for rows 1 to KMaxDeviceTableSize and stops at the first
        /// row that fails. Only a contiguous run from row 1 is loaded. On a second call, row 1's
        /// description is already a key, so the scan ends at once and logs 0 entries while keeping
        /// the existing map.
        /// </summary>
        protected void loadHrDeviceTable()
        {
            // count of entries loaded in to HrDeviceTable.
            int countHrDeviceMapEntries = 0;

            for (int count = 0; KMaxDeviceTableSize > count; count++)
            {
                try
                {
                    // dynamically query descriptions and index in HrDeviceTable
                    string description =
                        QueryAsciiStringObject(KOidSharpHrDeviceDescr + "." + (count + 1),
                                               KOidSharpHrDeviceDescr + "." + (count + 1));
                    // The index column is read as a Counter32 string and parsed with the invariant
                    // culture. A non-numeric reply throws FormatException, which the general catch
                    // turns into the end of the scan.
                    int index =
                        int.Parse(
                            QueryCounter32Object(
                                (KOidSharpHrDeviceIndex + "." + (count + 1)),
                                (KOidSharpHrDeviceIndex + "." + (count + 1))),
                            CultureInfo.InvariantCulture);

                    // HrDeviceMap belongs to this device. Dictionary.Add throws on a description
                    // that is already present, and the general catch below then ends the scan.
                    HrDeviceMap.Add(description, index);

                    Log.Log("   " + description + " -> " + index);
                    // Counts only rows that reached the map, so the final log line shows how many
                    // descriptions getDynamicOid can resolve.
                    countHrDeviceMapEntries++;
                }
                catch (DeviceQueryGeneralException e)
                {
                    // All three catches log the message, when there is one, and stop the scan in
                    // the same way.
                    Log.Log("Encountered exception." +
                    (string.IsNullOrEmpty(e.Message)
                        ? ""
                        : "Message = " + e.Message));
                    break;
                }
                catch (DeviceQueryUnsupportedOidException e)
                {
                    Log.Log("Encountered exception." +
                    (string.IsNullOrEmpty(e.Message)
                         ? ""
                         : "Message = " + e.Message));
                    break;
                }
                catch (Exception e)
                {
                    Log.Log("Encountered exception." +
                    (string.IsNullOrEmpty(e.Message)
                         ? ""
                         : "Message = " + e.Message));
                    break;
                }
            }

            Log.Log("HrDeviceTable loaded with " + countHrDeviceMapEntries + " entries.");
        }
        
        /// <summary>
        /// Concatenates the base, the device index, the class arc and the type arc. With device
        /// index 1, class 4 and type 60 the result is "1.3.6.1.4.1.2385.1.1.19.2.1.3.1.4.60".
        /// </summary>
        protected string getDynamicOid(
            string deviceIndexDescr, int counterClassIndex, int counterTypeIndex)
        {
            return KOidSharpPageCounterBase + "." +
            getDeviceIndex(deviceIndexDescr) + "." +
                counterClassIndex + "." + counterTypeIndex;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException when the description was never
        /// loaded, which callers such as querySharpScanTotal catch to treat the device part as
        /// absent.
        /// </summary>
        protected int getDeviceIndex(string description)
        {
            return HrDeviceMap[description];
        }
        #endregion

        #region members
        /// <summary>
        /// Filled only by loadHrDeviceTable and read only by getDeviceIndex.
        /// </summary>
        private readonly Dictionary<string, int> HrDeviceMap = new Dictionary<string, int>();
        #endregion

        /// <summary>
        /// Any failure, including a missing network scanner entry or a failed counter query, is
        /// logged and swallowed, and no digital send element is added.
        /// </summary>
        protected void querySharpDigitalSendTotal(Pile root)
        {
            try
            {
                TrackedInfo eleDigSendAll;
                string OID = this.getDynamicOid(
                    KDeviceDescrNetworkScanner,
                    KCounterTypeDocument,
                    50);

                eleDigSendAll = this.CreatePageCounts(
                    ApplianceDefs.kATTR_DIGITAL_SEND,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                this.querySharpPageCount(eleDigSendAll, OID);
                root.addElement(eleDigSendAll);
            }
            catch (Exception e)
            {
                Log.Log("Encountered exception." +
                        (string.IsNullOrEmpty(e.Message)
                              ? ""
                              : "Message = " + e.Message));
            }
        }

        /// <summary>
        /// Receive and send are queried in separate try blocks, so a failure on one still lets the
        /// other be added. Both use the fax device entry, with arcs 61 and 51.
        /// </summary>
        protected void querySharpFaxTotal(Pile root)
        {
            TrackedInfo faxCounts;

            // fax receive counts
            try
            {
                string OID = this.getDynamicOid(
                    KDeviceDescrFax,
                    KCounterTypeDocument,
                    61);

                faxCounts = this.CreatePageCounts(
                    ApplianceDefs.kATTR_FAXREC,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                this.querySharpPageCount(faxCounts, OID);
                root.addElement(faxCounts);
            }
            catch (Exception e)
            {
                Log.Log("Encountered exception." +
                        (string.IsNullOrEmpty(e.Message)
                              ? ""
                              : "Message = " + e.Message));
            }

            // fax send counts
            try
            {
                string OID = this.getDynamicOid(
                    KDeviceDescrFax,
                    KCounterTypeDocument,
                    51);

                faxCounts = this.CreatePageCounts(
                    ApplianceDefs.kATTR_FAXSEND,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                this.querySharpPageCount(faxCounts, OID);
                root.addElement(faxCounts);
            }
            catch (Exception e)
            {
                Log.Log("Encountered exception." +
                        (string.IsNullOrEmpty(e.Message)
                              ? ""
                              : "Message = " + e.Message));
            }
        }
        /// <summary>
        /// Mono and colour scan counts are each guarded by a catch-all, while the combined total
        /// handles errors differently. Each part builds its own OID from the network scanner entry.
        /// </summary>
        protected void querySharpScanTotal(Pile root)
        {
            TrackedInfo scanCounts;
            // scan counts mono
            try
            {
                string OID = this.getDynamicOid(
                    KDeviceDescrNetworkScanner,
                    KCounterTypeDocument,
                    51);

                scanCounts = this.CreatePageCounts(
                    ApplianceDefs.kATTR_SCAN,
                    ApplianceDefs.kATTR_MONOCHROME,
                    ApplianceDefs.kATTR_TOTAL);

                this.querySharpPageCount(scanCounts, OID);
                root.addElement(scanCounts);
            }
            catch (Exception e)
            {
                Log.Log("Encountered exception." +
                        (string.IsNullOrEmpty(e.Message)
                              ? ""
                              : "Message = " + e.Message));
            }

            // scan counts color
            try
            {
                string OID = this.getDynamicOid(
                    KDeviceDescrNetworkScanner,
                    KCounterTypeDocument,
                    53);

                scanCounts = this.CreatePageCounts(
                    ApplianceDefs.kATTR_SCAN,
                    ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL);

                this.querySharpPageCount(scanCounts, OID);
                root.addElement(scanCounts);
            }
            catch (Exception e)
            {
                Log.Log("Encountered exception." +
                        (string.IsNullOrEmpty(e.Message)
                              ? ""
                              : "Message = " + e.Message));
            }

            // scan counts
            string scanCount = "";
            // Unlike the mono and colour scan queries above, only an unsupported OID or a device
            // without the network scanner is caught here. It ends the method without adding a
            // total, and any other failure propagates to the caller.
            try
            {
                string OID = this.getDynamicOid(
                    KDeviceDescrNetworkScanner,
                    KCounterTypeDocument,
                    501);

                // The reply is kept as a string and stored unparsed as the total page count below.
                scanCount = this.QueryIntegerObject(OID, OID);
            }
            catch (Exception e) when (e is DeviceQueryUnsupportedOidException || e is KeyNotFoundException)
            {
                Log.Log("Encountered exception." +
                        (string.IsNullOrEmpty(e.Message)
                              ? ""
                              : "Message = " + e.Message));
                return; // OID not supported
            }

            // Created only after the query succeeds, so an absent total leaves no empty element in
            // root.
            scanCounts = this.CreatePageCounts(
                ApplianceDefs.kATTR_SCAN,
                ApplianceDefs.kATTR_ALL,
                ApplianceDefs.kATTR_TOTAL);

            this.AddTextInfo(scanCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, scanCount);
            root.addElement(scanCounts);
        }
    }
}
