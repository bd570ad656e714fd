using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace MPSBilling.Tests
{
    /// <summary>
    /// The Canon alert-table rules, through DeviceBucket_3002 against a test-owned walk
    /// (CanonAlertRules.walk) on its own address.
    /// </summary>
    public class CanonAlertRulesTests : IClassFixture<CanonAlertRulesTests.Printer>
    {
        public sealed class Printer : StandInFixture
        {
            public Printer() : base("127.0.0.16", Path.Combine(Collector.KTestFolder, "CanonAlertRules.walk"))
            {
            }
        }

        private readonly Printer _printer;

        public CanonAlertRulesTests(Printer printer)
        {
            _printer = printer;
        }

        /// <summary>
        /// Colour masks: magenta (0x01020200) is not taken for cyan, black buffer-out (0x03020400)
        /// is out, yellow out (0x01020101) is neither cyan nor magenta. Waste toner full
        /// (0x03080000) is out, not almost full. A colour with no level is kept for its state
        /// alone, and the yellow row, the table's last and the walk's last, is read before the
        /// walk ends.
        /// </summary>
        [Fact]
        public void AlertMasksGiveEachColourAndTheWasteTonerTheirStateToTheWalksEnd()
        {
            XmlElement asset = Collector.Run(TextWriter.Null, "SNMP," + _printer.Address + ",,3002,rules,public,2000").Single();

            Assert.Null(asset.SelectSingleNode("Result/AssetError"));
            Assert.Equal(Collector.Sorted(
                    "Black: TonerControlPanelState=Out",
                    "Magenta: TonerControlPanelState=Low",
                    "Yellow: TonerControlPanelState=Out"),
                Collector.Usage(asset, "TonerInfos"));
            Assert.Equal(new[] { "CollectionUnit: MaintenanceKit=Out, MaintenanceKitControlPanelState=Out" }, Collector.Usage(asset, "Consumable"));
        }

        /// <summary>
        /// A row whose MFP alert code can't be read (the walk keeps only row 1's) ends the toner
        /// walks of 3002 and 3003 and the waste-toner walk, with what the rows before it gave.
        /// </summary>
        [Fact]
        public void AFailingAlertRowEndsEachWalk()
        {
            string walk = Path.GetTempFileName();
            File.WriteAllLines(walk, File.ReadAllLines(Path.Combine(Collector.KTestFolder, "CanonAlertRules.walk"))
                .Where(line => !line.StartsWith(".1.3.6.1.4.1.1602.50.2.1.1.5.1.") || line.StartsWith(".1.3.6.1.4.1.1602.50.2.1.1.5.1.1 ")));
            using (var printer = new PrinterStandIn.StandInPrinter("127.0.0.17", walk, Path.Combine(Collector.KStandInFolder, "ws")))
            {
                printer.Start();
                var run = System.Threading.Tasks.Task.Run(() => Collector.Run(TextWriter.Null, "SNMP,127.0.0.17,,3002,cut-3002,public,2000", "SNMP,127.0.0.17,,3003,cut-3003,public,2000"));
                Assert.True(run.Wait(60000), "the alert walk did not end");

                Assert.Equal(new[] { "Magenta: TonerControlPanelState=Low" }, Collector.Usage(run.Result[0], "TonerInfos"));
                Assert.Empty(Collector.Usage(run.Result[1], "TonerInfos"));
                Assert.All(run.Result, asset => Assert.Equal(new[] { "CollectionUnit: MaintenanceKit=OK" }, Collector.Usage(asset, "Consumable")));
            }
            File.Delete(walk);
        }
    }
}
