using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace MPSBilling.Tests
{
    /// <summary>
    /// Sharp collection over SNMP against the stand-in printer with sharp.walk.
    /// </summary>
    public class SharpCollectionTests : IClassFixture<SharpCollectionTests.Printer>
    {
        /// <summary>
        /// xUnit creates this once before the first test of the class and hands it to the
        /// constructor; the base class is given the address and the walk file to answer from.
        /// </summary>
        public sealed class Printer : StandInFixture
        {
            public Printer() : base("127.0.0.12", Path.Combine(Collector.KStandInFolder, "sharp.walk"))
            {
            }
        }

        private readonly Printer _printer;

        public SharpCollectionTests(Printer printer)
        {
            _printer = printer;
        }

        /// <summary>
        /// The model number comes from the model-name table; counters from the hrDeviceTable rows.
        /// Toner levels: 30 of 120 is 25, 100 % is OK, -3 is Low; supplies read raw (-3 Low, -1
        /// Failure). 4002 reads the walk's supply rows 1, 2 and 4 as its toner, waste and
        /// developer. Each paper size sums mono and colour; duplex counts are impressions, halved
        /// with the unit doubled; a size whose total is 0 (LEGAL_3) is left out.
        /// </summary>
        [Theory]
        [InlineData(4001)]
        [InlineData(4002)]
        public void EverySharpBucketCollectsTheWalk(int bucket)
        {
            // The job line is comma-separated: protocol, address, an empty field, the bucket, the
            // asset id, public and 2000; Single fails the test unless Run yields exactly one
            // asset.
            XmlElement asset = Collector.Run(TextWriter.Null, "SNMP," + _printer.Address + ",," + bucket + ",sharp-" + bucket + ",public,2000").Single();
            // Only 4001 counts as colour; 4002 expects the one-toner supply layout and no
            // Print/Color total rows.
            bool colour = bucket == 4001;

            // The identity is the same for both buckets, so only supplies and colour page rows
            // depend on the bucket.
            Assert.Equal("SHR5406612 | HP Color MFP S951dn | F1J60A | S2.11", Collector.Identity(asset));
            // For 4002 the single Black entry expects the values that 4001 reports under Cyan (45
            // and the ST-60C model).
            Assert.Equal(Collector.Sorted(colour
                ? new[]
                {
                    "Black: TonerLevel=25, CartridgeModelNumber=Black Toner ST-60K",
                    "Cyan: TonerLevel=45, CartridgeModelNumber=Cyan Toner ST-60C",
                    "Magenta: TonerLevel=OK, CartridgeModelNumber=Magenta Toner ST-60M",
                    "Yellow: TonerLevel=Low, CartridgeModelNumber=Yellow Toner ST-60Y"
                }
                : new[] { "Black: TonerLevel=45, CartridgeModelNumber=Cyan Toner ST-60C" }), Collector.Usage(asset, "TonerInfos"));
            // For 4002 BlackDeveloper expects 30, the raw level that 4001 turns into TonerLevel=25
            // (30 of 120), because supplies are read raw; CollectionUnit expects Magenta toner's
            // OK.
            Assert.Equal(Collector.Sorted(colour
                ? new[]
                {
                    "BlackDrum: ConsumableModelNumber=Black Drum SD-60K, MaintenanceKit=Low",
                    "CyanDrum: ConsumableModelNumber=Cyan Drum SD-60C, MaintenanceKit=80",
                    "MagentaDrum: ConsumableModelNumber=Magenta Drum SD-60M, MaintenanceKit=75",
                    "YellowDrum: ConsumableModelNumber=Yellow Drum SD-60Y, MaintenanceKit=70",
                    "BlackDeveloper: ConsumableModelNumber=Black Developer SV-60K, MaintenanceKit=60",
                    "CyanDeveloper: ConsumableModelNumber=Cyan Developer SV-60C, MaintenanceKit=90",
                    "MagentaDeveloper: ConsumableModelNumber=Magenta Developer SV-60M, MaintenanceKit=85",
                    "YellowDeveloper: ConsumableModelNumber=Yellow Developer SV-60Y, MaintenanceKit=Failure",
                    "CollectionUnit: ConsumableModelNumber=Waste Toner Box SW-60, MaintenanceKit=Low"
                }
                : new[]
                {
                    "BlackDeveloper: ConsumableModelNumber=Black Toner ST-60K, MaintenanceKit=30",
                    "CollectionUnit: ConsumableModelNumber=Magenta Toner ST-60M, MaintenanceKit=OK"
                }), Collector.Usage(asset, "Consumable"));
            // The totals add up: 50110 = 10110 + 40000, 34100 = 4100 + 30000, and 84210 = 50110 +
            // 34100. LETTER_2 All is 3000 = 2000 + 1000 simplex and 800 = 600 + 200 duplex, and
            // Copy is 3000 = 1800 + 1200. For 4002 Print/All/Total stays 84210 and the per-size
            // Print/Color rows remain; only the three colour total rows are dropped.
            Assert.Equal(Collector.Sorted(new[]
                {
                    "Print/All/Total: TotalPageCount=84210, TotalDuplexCount=12004",
                    "Print/Monochrome/Total: TotalPageCount=50110",
                    "Print/Monochrome/BlackLarge: TotalPageCount=10110",
                    "Print/Monochrome/BlackSmall: TotalPageCount=40000",
                    "Copy/All/Total: TotalPageCount=3000",
                    "Copy/Monochrome/Total: TotalPageCount=1800",
                    "Copy/Color/Total: TotalPageCount=1200",
                    "DigitalSend/All/Total: TotalPageCount=420",
                    "FaxRec/All/Total: TotalPageCount=250",
                    "FaxSend/All/Total: TotalPageCount=130",
                    "Scan/Monochrome/Total: TotalPageCount=700",
                    "Scan/Color/Total: TotalPageCount=300",
                    "Scan/All/Total: TotalPageCount=1000",
                    "Print/All/LETTER_2: SimplexCount=3000, SimplexUnit=1, DuplexCount=800, DuplexUnit=2",
                    "Print/Monochrome/LETTER_2: SimplexCount=2000, SimplexUnit=1, DuplexCount=600, DuplexUnit=2",
                    "Print/Color/LETTER_2: SimplexCount=1000, SimplexUnit=1, DuplexCount=200, DuplexUnit=2",
                    "Print/All/A4_26: SimplexCount=800, SimplexUnit=1, DuplexCount=150, DuplexUnit=2",
                    "Print/Monochrome/A4_26: SimplexCount=500, SimplexUnit=1, DuplexCount=100, DuplexUnit=2",
                    "Print/Color/A4_26: SimplexCount=300, SimplexUnit=1, DuplexCount=50, DuplexUnit=2"
                }.Concat(!colour ? new string[0] : new[]
                {
                    "Print/Color/Total: TotalPageCount=34100",
                    "Print/Color/ColorLarge: TotalPageCount=4100",
                    "Print/Color/ColorSmall: TotalPageCount=30000"
                }).ToArray()), Collector.Usage(asset, "PageCounts"));
        }

        /// <summary>
        /// Each device reads its own hrDeviceTable: a second device in the same run whose rows
        /// 2-5 have indexes 12-15 (its counters moved with them) gives the same counts.
        /// </summary>
        [Fact]
        public void EachDeviceUsesItsOwnDeviceTableIndexes()
        {
            // GetTempFileName creates an empty file, which the edited walk then overwrites.
            string walk = Path.GetTempFileName();
            // The pattern matches hrDeviceIndex value lines and the counter OIDs under the 2385
            // prefix, where the index is a single digit 2 to 5. The \b stops it at a lone digit,
            // so 25 is left alone. The replacement writes a 1 in front, so "INTEGER: 3" becomes
            // "INTEGER: 13". ${1} is braced so that "$11" is not read as group 11.
            File.WriteAllText(walk, Regex.Replace(File.ReadAllText(Path.Combine(Collector.KStandInFolder, "sharp.walk")),
                @"^(\.1\.3\.6\.1\.2\.1\.25\.3\.2\.1\.1\.\d+ = INTEGER: |\.1\.3\.6\.1\.4\.1\.2385\.1\.1\.19\.2\.1\.3\.)([2-5])\b", "${1}1$2", RegexOptions.Multiline));
            // The second printer reuses the shared ws folder and is stopped by the using block;
            // Start must run before Collector.Run queries it.
            using (var printer = new PrinterStandIn.StandInPrinter("127.0.0.18", walk, Path.Combine(Collector.KStandInFolder, "ws")))
            {
                printer.Start();
                // Both jobs go in one Run, so an index read for the first device would leak into
                // the second if the tables were not kept per device; assets[1] is taken as the
                // second job's result.
                XmlElement[] assets = Collector.Run(TextWriter.Null, "SNMP," + _printer.Address + ",,4001,sharp-a,public,2000", "SNMP,127.0.0.18,,4001,sharp-b,public,2000");

                // Checking for an AssetError first makes a failed collection show up as that, not
                // as a count mismatch.
                Assert.Null(assets[1].SelectSingleNode("Result/AssetError"));
                Assert.Equal(Collector.Usage(assets[0], "PageCounts"), Collector.Usage(assets[1], "PageCounts"));
            }
            File.Delete(walk);
        }

        /// <summary>
        /// A device without the network scanner (its hrDeviceTable row names another unit) gives
        /// every count but those of the scanner (scan and digital send).
        /// </summary>
        [Fact]
        public void DeviceWithoutTheScannerGivesTheOtherCounts()
        {
            string walk = Path.GetTempFileName();
            // The quotes are part of the search text, so only the quoted unit name in the walk
            // changes.
            File.WriteAllText(walk, File.ReadAllText(Path.Combine(Collector.KStandInFolder, "sharp.walk")).Replace("\"NETWORK SCANNER\"", "\"OTHER UNIT\""));
            using (var printer = new PrinterStandIn.StandInPrinter("127.0.0.18", walk, Path.Combine(Collector.KStandInFolder, "ws")))
            {
                printer.Start();
                XmlElement[] assets = Collector.Run(TextWriter.Null, "SNMP," + _printer.Address + ",,4001,sharp-a,public,2000", "SNMP,127.0.0.18,,4001,no-scanner,public,2000");

                Assert.Null(assets[1].SelectSingleNode("Result/AssetError"));
                // The first asset's counts, minus every Scan/ and DigitalSend/ row, must match the
                // second asset's counts exactly and in the same order.
                Assert.Equal(Collector.Usage(assets[0], "PageCounts").Where(entry => !entry.StartsWith("Scan/") && !entry.StartsWith("DigitalSend/")), Collector.Usage(assets[1], "PageCounts"));
            }
            File.Delete(walk);
        }
    }
}
