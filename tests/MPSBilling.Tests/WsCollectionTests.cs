using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace MPSBilling.Tests
{
    /// <summary>
    /// Collection over the HTTPS web services against the stand-in printer's ws folder.
    /// </summary>
    public class WsCollectionTests : IClassFixture<WsCollectionTests.Printer>
    {
        public sealed class Printer : StandInFixture
        {
            public Printer() : base("127.0.0.13", Path.Combine(Collector.KStandInFolder, "canon.walk"))
            {
            }
        }

        private readonly Printer _printer;

        public WsCollectionTests(Printer printer)
        {
            _printer = printer;
        }

        /// <summary>
        /// Identity from DeviceIdentification and FIMService, and the four answers kept whole.
        /// </summary>
        [Fact]
        public void WsDeviceHoldsItsIdentityAndTheFourAnswers()
        {
            // Bucket 0 is passed as the fourth field; the asset id ws-1 is the fifth.
            XmlElement asset = Collector.Run(TextWriter.Null, "WS," + _printer.Address + ",,0,ws-1,public,2000").Single();
            string ws = Path.Combine(Collector.KStandInFolder, "ws");

            Assert.Equal("SIP4A21007 | StandIn Mono 4200dn | SIM4200DN | 2.4.1.0117", Collector.Identity(asset));
            Assert.Equal("SIP4A21007", Collector.Text(asset, "ReportedSerialNumber"));
            Assert.Equal("20240517", Collector.Text(asset, "FirmwareDateCode"));
            // The protocol type is read from an attribute on CollectProtocol.
            Assert.Equal("WS", ((XmlElement)asset.SelectSingleNode("CollectProtocol")).GetAttribute("CollectProtocolType"));
            XmlNode usage = asset.SelectSingleNode("Result/WsUsage");
            // The child order is fixed: identification, information, usage, then supplies.
            Assert.Equal(new[] { "WsDeviceIdentificationData", "WsDeviceInformationData", "WsDeviceUsageData", "WsDeviceSuppliesData" },
                usage.ChildNodes.Cast<XmlNode>().Select(n => n.Name));
            // Each child's first node must be a CDATA section, or the cast throws, and its text
            // must equal the matching ws file exactly.
            Assert.Equal(new[] { "DeviceIdentification", "DeviceInformation", "DeviceUsageService", "Supplies" }
                    .Select(f => File.ReadAllText(Path.Combine(ws, f + ".xml"))),
                usage.ChildNodes.Cast<XmlNode>().Select(n => ((XmlCDataSection)n.FirstChild).Value));
        }

        /// <summary>
        /// An identification answer with an internal DTD is parsed, and when the firmware answer
        /// then fails to parse the asset keeps the serial and asset id beside its coded error.
        /// </summary>
        [Fact]
        public void IdentityReadBeforeAFailedFirmwareAnswerIsKept()
        {
            string ws = Directory.CreateTempSubdirectory().FullName;
            string identification = File.ReadAllText(Path.Combine(Collector.KStandInFolder, "ws", "DeviceIdentification.xml"));
            // The DOCTYPE is placed right after the "?>" of the XML declaration and declares the
            // root element with content ANY.
            File.WriteAllText(Path.Combine(ws, "DeviceIdentification.xml"),
                identification.Replace("?>", "?><!DOCTYPE sc:DeviceIdentification [<!ELEMENT sc:DeviceIdentification ANY>]>"));
            // This answer is plain text, so parsing it as XML fails after the identification was
            // already read.
            File.WriteAllText(Path.Combine(ws, "FIMService.xml"), "firmware: unavailable");
            using (var printer = new PrinterStandIn.StandInPrinter("127.0.0.19", Path.Combine(Collector.KStandInFolder, "canon.walk"), ws))
            {
                printer.Start();
                XmlElement asset = Collector.Run(TextWriter.Null, "WS,127.0.0.19,,0,ws-2,public,2000").Single();

                // The firmware slot at the end of the identity is empty because that answer
                // failed.
                Assert.Equal("SIP4A21007 | StandIn Mono 4200dn | SIM4200DN | ", Collector.Identity(asset));
                Assert.Equal("ws-2", Collector.Text(asset, "AssetId"));
                // The error code is compared as a string.
                Assert.Equal("3.2.2.7", Collector.Text(asset, "Result/AssetError/ErrorCode"));
            }
            // The temp ws folder is removed with its files.
            Directory.Delete(ws, true);
        }
    }
}
