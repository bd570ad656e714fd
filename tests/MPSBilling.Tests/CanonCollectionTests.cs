using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace MPSBilling.Tests
{
    /// <summary>
    /// Canon collection over SNMP against the stand-in printer with canon.walk.
    /// </summary>
    public class CanonCollectionTests : IClassFixture<CanonCollectionTests.Printer>
    {
        public sealed class Printer : StandInFixture
        {
            public Printer() : base("127.0.0.11", Path.Combine(Collector.KStandInFolder, "canon.walk"))
            {
            }
        }

        private readonly Printer _printer;

        public CanonCollectionTests(Printer printer)
        {
            _printer = printer;
        }

        /// <summary>
        /// Levels are level * 100 / max. Black is low from alert row .1.1 (1104, MFP 0x01020400),
        /// for 3003 from row .1.3 (prtAlertCode 2) and bit 0x20 of hrPrinterDetectedErrorState;
        /// cyan (3002) is out from row .1.2 and kept for that state though its level is 0; the
        /// waste toner is almost full from row .1.4.
        /// </summary>
        [Theory]
        [InlineData(3001)]
        [InlineData(3002)]
        [InlineData(3003)]
        public void EveryCanonBucketCollectsTheWalk(int bucket)
        {
            XmlElement asset = Collector.Run(TextWriter.Null, "SNMP," + _printer.Address + ",," + bucket + ",canon-" + bucket + ",public,2000").Single();
            // Buckets 3001 and 3003 are compared against the black rows alone.
            bool colour = bucket == 3002;

            Assert.Equal("CNQ7301842 | Canon iR C5035 | CNC5035 | 03.07", Collector.Identity(asset));
            // Non-colour buckets concatenate an empty array, leaving only the black line.
            Assert.Equal(Collector.Sorted(new[]
                {
                    "Black: TonerLevel=60, CartridgeModelNumber=Black Toner CT-41K, TonerControlPanelState=Low"
                }.Concat(!colour ? new string[0] : new[]
                {
                    "Cyan: TonerLevel=0, CartridgeModelNumber=Cyan Toner CT-41C, TonerControlPanelState=Out",
                    "Magenta: TonerLevel=45, CartridgeModelNumber=Magenta Toner CT-41M",
                    "Yellow: TonerLevel=80, CartridgeModelNumber=Yellow Toner CT-41Y"
                }).ToArray()), Collector.Usage(asset, "TonerInfos"));
            Assert.Equal(new[] { "CollectionUnit: MaintenanceKit=Low, MaintenanceKitControlPanelState=Low" }, Collector.Usage(asset, "Consumable"));
            // The sub-totals must add up: 20120 + 91535 = 111655 monochrome, 10230 + 30455 = 40685
            // colour, and 111655 + 40685 = 152340 overall.
            Assert.Equal(Collector.Sorted(new[]
                {
                    "Print/All/Total: TotalPageCount=152340, TotalDuplexCount=40112",
                    "Print/Monochrome/BlackLarge: TotalPageCount=20120",
                    "Print/Monochrome/BlackSmall: TotalPageCount=91535",
                    "Print/Monochrome/Total: TotalPageCount=111655",
                    "Copy/All/Total: TotalPageCount=50210",
                    "Scan/All/Total: TotalPageCount=12345",
                    "FaxRec/All/Total: TotalPageCount=2345"
                }.Concat(!colour ? new string[0] : new[]
                {
                    "Print/Color/ColorLarge: TotalPageCount=10230",
                    "Print/Color/ColorSmall: TotalPageCount=30455",
                    "Print/Color/Total: TotalPageCount=40685"
                }).ToArray()), Collector.Usage(asset, "PageCounts"));
        }
    }
}
