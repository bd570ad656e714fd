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
            XmlElement asset = Collector.Run(TextWriter.Null, "WS," + _printer.Address + ",,0,ws-1,public,2000").Single();
            string ws = Path.Combine(Collector.KStandInFolder, "ws");

            Assert.Equal("SIP4A21007 | StandIn Mono 4200dn | SIM4200DN | 2.4.1.0117", Collector.Identity(asset));
            Assert.Equal("SIP4A21007", Collector.Text(asset, "ReportedSerialNumber"));
            Assert.Equal("20240517", Collector.Text(asset, "FirmwareDateCode"));
            Assert.Equal("WS", ((XmlElement)asset.SelectSingleNode("CollectProtocol")).GetAttribute("CollectProtocolType"));
            XmlNode usage = asset.SelectSingleNode("Result/WsUsage");
            Assert.Equal(new[] { "WsDeviceIdentificationData", "WsDeviceInformationData", "WsDeviceUsageData", "WsDeviceSuppliesData" },
                usage.ChildNodes.Cast<XmlNode>().Select(n => n.Name));
            Assert.Equal(new[] { "DeviceIdentification", "DeviceInformation", "DeviceUsageService", "Supplies" }
                    .Select(f => File.ReadAllText(Path.Combine(ws, f + ".xml"))),
                usage.ChildNodes.Cast<XmlNode>().Select(n => ((XmlCDataSection)n.FirstChild).Value));
        }
    }
}
