using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace MPSBilling.Tests
{
    /// <summary>
    /// HP collection over SNMP against the stand-in printer with hp.walk: every HP bucket's page
    /// counts and toner, compared with hp-expected.txt (one line per bucket, see its header).
    /// </summary>
    public class HpCollectionTests : IClassFixture<HpCollectionTests.Printer>
    {
        public sealed class Printer : StandInFixture
        {
            public Printer() : base("127.0.0.20", Path.Combine(Collector.KStandInFolder, "hp.walk"))
            {
            }
        }

        /// <summary>
        /// Each pair is an element name and the short tag used in the summary. For example, a
        /// TotalPageCount of 1234 becomes "T1234".
        /// </summary>
        private static readonly string[][] kCountElements =
        {
            new[] { "TotalPageCount", "T" }, new[] { "TotalDuplexCount", "TD" }, new[] { "TotalSimplexCount", "TS" },
            new[] { "TotalDimplexCount", "TM" }, new[] { "SimplexCount", "S" }, new[] { "DuplexCount", "D" }
        };

        /// <summary>
        /// Blank lines and "#" lines are skipped, and each line is keyed by the text before its
        /// first space, which is the bucket number. A line without a space, or a repeated bucket,
        /// makes this initializer throw, failing every test in the class.
        /// </summary>
        private static readonly Dictionary<string, string> kExpected = File.ReadAllLines(Path.Combine(Collector.KTestFolder, "hp-expected.txt"))
            .Where(line => line.Length > 0 && !line.StartsWith("#"))
            .ToDictionary(line => line.Substring(0, line.IndexOf(' ')), line => line);

        private readonly Printer _printer;

        public HpCollectionTests(Printer printer)
        {
            _printer = printer;
        }

        public static IEnumerable<object[]> Buckets()
        {
            return Enumerable.Range(1, 80).Select(bucket => new object[] { bucket });
        }

        /// <summary>
        /// Identity from the walk (the list names no model), no asset error, and the usage summary
        /// of hp-expected.txt.
        /// </summary>
        [Theory]
        [MemberData(nameof(Buckets))]
        public void EveryHpBucketCollectsTheWalk(int bucket)
        {
            XmlElement asset = Collector.Run(TextWriter.Null, "SNMP," + _printer.Address + ",," + bucket + ",hp-" + bucket + ",public,2000").Single();

            // The identity is the same for every bucket, because the device line names no model
            // and all values come from the walk.
            Assert.Equal("CNB7K12345 | HP Color LaserJet MFP Stand-In | CD646A | 2.1.0.4", Collector.Identity(asset));
            Assert.Null(asset.SelectSingleNode("Result/AssetError"));
            // The whole expected line is compared, bucket prefix included, so one wrong count
            // fails only that bucket's case.
            Assert.Equal(kExpected[bucket.ToString()], Summary(bucket, asset));
        }

        private static string Summary(int bucket, XmlNode asset)
        {
            // Each PageCounts entry becomes "HardCopyOutputType/MarkingType/MediaType" followed by
            // the tags of the count elements that are present, in kCountElements order. For
            // example, Print/Color/Plain with TotalPageCount 10 and DuplexCount 2 gives
            // "Print/Color/Plain T10 D2".
            IEnumerable<string> pageCounts = asset.SelectNodes("Result/Usage/PageCounts").Cast<XmlElement>()
                .Select(e => string.Join(" ", new[] { e.GetAttribute("HardCopyOutputType") + "/" + e.GetAttribute("MarkingType") + "/" + e.GetAttribute("MediaType") }
                    .Concat(kCountElements.Where(c => e[c[0]] != null).Select(c => c[1] + e[c[0]].InnerText))));
            // Each toner becomes "color=level/state". A missing child becomes an empty field,
            // because string concatenation treats null as empty.
            IEnumerable<string> toners = asset.SelectNodes("Result/Usage/TonerInfos").Cast<XmlElement>()
                .Select(e => e.GetAttribute("TonerColor") + "=" + Collector.Text(e, "TonerLevel") + "/" + Collector.Text(e, "TonerControlPanelState"));
            // Both groups are sorted ordinally, so the result, such as "7 | a; b | c; d", does not
            // depend on the element order the collector wrote.
            return bucket + " | " + string.Join("; ", pageCounts.OrderBy(s => s, StringComparer.Ordinal)) + " | " + string.Join("; ", toners.OrderBy(s => s, StringComparer.Ordinal));
        }
    }
}
