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
    }
}
