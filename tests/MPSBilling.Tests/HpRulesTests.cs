using System;
using System.IO;
using System.Linq;
using System.Xml;
using EapNetworkLib;
using MPSBilling;
using MPSBilling.Core;
using PrinterStandIn;
using Xunit;

namespace MPSBilling.Tests
{
    /// <summary>
    /// The rules and branches of the HP helpers that a plain bucket run does not reach. Each case
    /// runs the collector (Program.Collect) for one device class, chosen by bucket number, against
    /// the stand-in printer holding a small walk of walks/, and compares the asset's result: one
    /// line for each element of its Usage (or its AssetError), as Name[attribute values]{children}
    /// or Name=value.
    /// </summary>
    public class HpRulesTests
    {
        private const string kADDRESS = "127.0.0.30";

        /// <summary>
        /// Alert codes and status bits or bytes set Low and Out states, and Out is never turned
        /// back into Low: the alert table (26), the control-panel alerts of the toners and kits
        /// (5), the agent-supply out and low bits (31) and the cartridge state bytes with their
        /// authentication (62). The same walks hold the level markers of queryToner_Ink_Levels
        /// (62), queryInkLevel (31) and queryMaintenanceKitsCheckForNeg2 (26): -3 low, -2 unknown,
        /// -1 unknown for toner, left out for ink and kits, no maximum unknown.
        /// </summary>
        [Theory]
        [InlineData(26, "trap-table.walk",
            "TonerInfos[Black]{TonerLevel=50 TonerControlPanelState=Out}",
            "TonerInfos[Cyan]{TonerControlPanelState=Low}",
            "TonerInfos[Yellow]{TonerLevel=Low TonerControlPanelState=Out}",
            "Consumable[BlackDrum]{ConsumableModelNumber=Drum K MaintenanceKit=Low}",
            "Consumable[CyanDrum]{ConsumableModelNumber=Drum C MaintenanceKit=Unknown}",
            "Consumable[MagentaDrum]{ConsumableModelNumber=Drum M MaintenanceKit=Unknown}",
            "Consumable[Transfer]{ConsumableModelNumber=Transfer MaintenanceKit=50}",
            "PageCounts[Print/Monochrome/Total]{TotalPageCount[PageCount]=700}",
            "PageCounts[Print/Color/Total]{TotalPageCount[PageCount]=300}",
            "PageCounts[Print/All/Total]{TotalPageCount[PageCount]=1000}")]
        [InlineData(5, "control-panel.walk",
            "TonerInfos[Black]{TonerControlPanelState=Out}",
            "TonerInfos[Magenta]{TonerControlPanelState=Low}",
            "Consumable[BlackDrum]{MaintenanceKit=Low MaintenanceKitControlPanelState=Low}",
            "Consumable[CyanDrum]{MaintenanceKit=OK}",
            "Consumable[MagentaDrum]{MaintenanceKit=OK}",
            "Consumable[YellowDrum]{MaintenanceKit=OK}",
            "Consumable[Transfer]{MaintenanceKit=OK}",
            "Consumable[Fuser]{MaintenanceKit=Out MaintenanceKitControlPanelState=Out}",
            "PageCounts[Print/All/Total]{TotalPageCount[PageCount]=500 TotalDuplexCount=100 TotalSimplexCount=300}",
            "PageCounts[Print/Color/Total]{TotalPageCount[PageCount]=200}")]
        [InlineData(31, "agent-bits.walk",
            "TonerInfos[Black]{TonerLevel=Low PrintHeadStatus=3 TonerControlPanelState=Out}",
            "TonerInfos[Cyan]{TonerLevel=Unknown TonerControlPanelState=Low}",
            "TonerInfos[Magenta]{TonerControlPanelState=Out}",
            "TonerInfos[Yellow]{TonerLevel=40}",
            "PageCounts[Print/All/Total]{TotalPageCount[PageCount]=1234}")]
        [InlineData(62, "cartridge-state.walk",
            "TonerInfos[Black]{TonerLevel=Low TonerControlPanelState=Low CartridgeAuthentication=OK}",
            "TonerInfos[Cyan]{TonerLevel=Unknown TonerControlPanelState=Out CartridgeAuthentication=OK}",
            "TonerInfos[Magenta]{TonerLevel=Unknown CartridgeAuthentication=Failure}",
            "TonerInfos[Yellow]{TonerLevel=25 CartridgeAuthentication=Failure}",
            "PageCounts[Print/All/Total]{TotalPageCount[PageCount]=800}",
            "PageCounts[Print/Color/Total]{TotalPageCount[PageCount]=200}")]
        public void AlertsAndStatusBitsSetLowAndOutStates(int bucket, string walk, params string[] expected)
        {
            Assert.Equal(expected, Collect(bucket, walk));
        }

        /// <summary>
        /// The level markers of the single-state helpers: -3 is low for a tri-state toner (23)
        /// and OK for a bi-state one, where 0 is out and -2 leaves the toner out (33); -2 leaves
        /// out a toner of the percentage-only family (27).
        /// </summary>
        [Theory]
        [InlineData(23, "tri-state.walk",
            "TonerInfos[Black]{TonerLevel=Low}",
            "PageCounts[Print/All/Total]{TotalPageCount[PageCount]=321}")]
        [InlineData(33, "bi-state.walk",
            "TonerInfos[Black]{TonerLevel=OK}",
            "TonerInfos[Cyan]{TonerLevel=Out}",
            "TonerInfos[Yellow]{TonerLevel=OK}",
            "PageCounts[Print/All/Total]{TotalPageCount[PageCount]=900}",
            "PageCounts[Print/Color/Total]{TotalPageCount[PageCount]=300}",
            "PageCounts[Print/Monochrome/Total]{TotalPageCount[PageCount]=600}",
            "PageCounts[Copy/All/Total]{TotalPageCount=40}")]
        [InlineData(27, "hawks.walk",
            "PageCounts[DigitalSend/All/Total]{TotalPageCount=12}")]
        public void NegativeLevelMarkers(int bucket, string walk, params string[] expected)
        {
            Assert.Equal(expected, Collect(bucket, walk));
        }

        /// <summary>
        /// Unsupported objects: a disk family whose disk counters are missing reports the
        /// hard-disk-missing error (12, 42), where a family that asks DiskTotalPageCountSupported
        /// falls back to the engine and duplex counts (19, with its bi-state low alert); with the
        /// disk, a paper size charged but without counters, or never charged, is skipped, and an
        /// EIO slot without a type holds no card while a card without a model name or
        /// manufacturer information leaves those out (12).
        /// </summary>
        [Theory]
        [InlineData(12, "no-disk.walk", "AssetError{ErrorCode=4.2.2.6 ErrorDef=Hard disk missing}")]
        [InlineData(42, "no-disk.walk", "AssetError{ErrorCode=4.2.2.6 ErrorDef=Hard disk missing}")]
        [InlineData(19, "no-disk.walk",
            "TonerInfos[Black]{TonerLevel=Low TonerControlPanelState=Low}",
            "PageCounts[Print/All/Total]{TotalPageCount[PageCount]=1000 TotalDuplexCount=300 TotalSimplexCount=400}")]
        [InlineData(12, "disk-eio.walk",
            "PageCounts[Print/All/LETTER_2]{SimplexCount=8 SimplexUnit=2 DuplexCount=1}",
            "PageCounts[Scan/All/Total]{TotalPageCount=11}",
            "PageCounts[Copy/All/Total]{TotalPageCount=12}",
            "PageCounts[Scan/All/ToCopy]{TotalPageCount=13}",
            "PageCounts[DigitalSend/All/Total]{TotalPageCount=14}",
            "PageCounts[FaxRec/All/Total]{TotalPageCount=15}",
            "PageCounts[Print/All/Total]{TotalPageCount[PageCount]=5000 TotalDimplexCount=250}",
            "EioInfo{EioSlot=1 EioType=5 EioModelName=JetCard EioManufInfo=ACME}",
            "EioInfo{EioSlot=2 EioType=3}")]
        public void UnsupportedObjectsFallBack(int bucket, string walk, params string[] expected)
        {
            Assert.Equal(expected, Collect(bucket, walk));
        }

        /// <summary>
        /// The levels of supply slots 6 and 7 count as the pen wipe and the collection unit only
        /// where the slot's description names that part (66: a stapler in 6, a collector in 7).
        /// </summary>
        [Fact]
        public void SlotLevelsCountOnlyForThePartTheSlotHolds()
        {
            string walk = Path.Combine(Path.GetTempPath(), "hp-stapler-collector.walk");
            File.WriteAllText(walk, File.ReadAllText(Path.Combine(Collector.KStandInFolder, "hp.walk"))
                + File.ReadAllText(Path.Combine(WalksFolder("stapler-collector.walk"), "stapler-collector.walk")));
            Assert.Equal(new[] { "Consumable[CollectionUnit]{MaintenanceKit=70}" }, Collect(66, walk).Where(line => line.StartsWith("Consumable")));
            File.Delete(walk);
        }

        /// <summary>
        /// Colour lookups that find no colour leave the slot or head out instead of aborting the
        /// toner query: a tri-colour supply, a head of colour 0, and low and out flags on slots
        /// whose colour was never read (67, 72, 76, 78).
        /// </summary>
        [Theory]
        [InlineData(67, "TonerInfos[Black]{TonerLevel=50 PrintHeadStatus=1 TonerControlPanelState=Low}",
            "PageCounts[Print/All/Total]{TotalPageCount[ImageCount]=0}")]
        [InlineData(72, "TonerInfos[Black]{TonerLevel=50 PrintHeadStatus=1 TonerControlPanelState=Low}",
            "PageCounts[Print/All/Total]{TotalPageCount[PageCount]=700}")]
        [InlineData(76, "TonerInfos[Black]{TonerLevel=50 TonerControlPanelState=Low}",
            "PageCounts[Print/All/Total]{TotalPageCount[PageCount]=700}")]
        [InlineData(78, "TonerInfos[Black]{TonerLevel=50 PrintHeadStatus=1 TonerControlPanelState=Low}",
            "PageCounts[Print/All/Total]")]
        public void ColourLookupsThatFindNoColourLeaveTheSlotOut(int bucket, params string[] expected)
        {
            Assert.Equal(expected, Collect(bucket, "no-colour.walk"));
        }

        /// <summary>
        /// Collects one device of the bucket from the stand-in printer holding the walk, and
        /// returns the lines of its result.
        /// </summary>
        private static string[] Collect(int bucket, string walk)
        {
            string walks = WalksFolder(walk);
            using (var printer = new StandInPrinter(kADDRESS, Path.Combine(walks, walk), walks))
            {
                printer.Start();
                var device = new UsageDeviceAccess
                {
                    Address = new DeviceAddress(kADDRESS),
                    ModelName = "",
                    BucketId = bucket,
                    DeviceGuid = "asset-" + bucket,
                    Credentials = new NetLibDeviceCredentials { SnmpReadCommunityName = "public" },
                    SnmpTimeout = 2000
                };
                var errors = new StringWriter();
                XmlDocument doc = Program.Collect(new ApplianceHelper(), "APPLIANCE-1", "1234", "TX-1",
                    new[] { Tuple.Create("SNMP", device) }, errors);
                Assert.Equal("", errors.ToString());

                XmlElement asset = Assert.Single(doc.GetElementsByTagName("Asset").OfType<XmlElement>());
                XmlElement result = Assert.Single(asset.ChildNodes.OfType<XmlElement>(), e => e.LocalName == "Result");
                return result.ChildNodes.OfType<XmlElement>()
                    .SelectMany(e => e.LocalName == "Usage" ? e.ChildNodes.OfType<XmlElement>() : new[] { e })
                    .Select(Render).Where(line => line != null).ToArray();
            }
        }

        /// <summary>
        /// Name[attribute values]{children} or Name=value; null for an empty element.
        /// </summary>
        private static string Render(XmlElement element)
        {
            string line = element.LocalName;
            if (element.Attributes.Count > 0)
            {
                line += "[" + string.Join("/", element.Attributes.OfType<XmlAttribute>().Select(a => a.Value)) + "]";
            }
            string[] children = element.ChildNodes.OfType<XmlElement>().Select(Render).Where(c => c != null).ToArray();
            if (children.Length > 0)
            {
                return line + "{" + string.Join(" ", children) + "}";
            }
            if (element.InnerText.Length > 0)
            {
                return line + "=" + element.InnerText;
            }
            return element.Attributes.Count > 0 ? line : null;
        }

        private static string WalksFolder(string walk)
        {
            for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
            {
                if (File.Exists(Path.Combine(dir, "walks", walk)))
                {
                    return Path.Combine(dir, "walks");
                }
            }
            throw new FileNotFoundException("walks/" + walk + " not found above " + AppContext.BaseDirectory);
        }
    }
}
