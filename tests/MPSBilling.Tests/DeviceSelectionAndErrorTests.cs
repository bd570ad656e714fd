using System.IO;
using System.Linq;
using System.Xml;
using MPSBilling.Core;
using MPSBilling.Printers.Common;
using Xunit;

namespace MPSBilling.Tests
{
    /// <summary>
    /// Which device class a device-list line picks, and the error entries and EventLogRequest
    /// document of devices that can't be collected. Nothing listens on 127.0.0.15.
    /// </summary>
    public class DeviceSelectionAndErrorTests : IClassFixture<DeviceSelectionAndErrorTests.Printer>
    {
        public sealed class Printer : StandInFixture
        {
            public Printer() : base("127.0.0.14", Path.Combine(Collector.KStandInFolder, "canon.walk"))
            {
            }
        }

        private const string KNobody = "127.0.0.15";

        private readonly Printer _printer;

        public DeviceSelectionAndErrorTests(Printer printer)
        {
            _printer = printer;
        }

        /// <summary>
        /// A colour model name picks the four-colour 3002, bucket number 3001 the mono class.
        /// </summary>
        [Fact]
        public void ModelNameOrBucketNumberPicksTheDeviceClass()
        {
            // The third field is the model name and the fourth the bucket number. The first line
            // relies on the name alone (bucket 0), and the second on the number alone.
            XmlElement[] assets = Collector.Run(TextWriter.Null,
                "SNMP," + _printer.Address + ",Canon IR advC5150,0,by-name,public,2000",
                "SNMP," + _printer.Address + ",,3001,by-number,public,2000");

            // The second line gives no model name, so its ModelName comes from the walk.
            Assert.Equal(new[] { "Canon IR advC5150", "Canon iR C5035" }, assets.Select(a => Collector.Text(a, "ModelName")));
            // The colour class reports four toners, while the mono class of bucket 3001 reports
            // one.
            Assert.Equal(new[] { 4, 1 }, assets.Select(a => a.SelectNodes("Result/Usage/TonerInfos").Count));
        }

        [Fact]
        public void UnknownModelGetsAnAssetErrorAndTheRunGoesOn()
        {
            XmlElement[] assets = Collector.Run(TextWriter.Null,
                "SNMP," + _printer.Address + ",Unknown Model 9,0,unknown,public,2000",
                "SNMP," + _printer.Address + ",,3001,next,public,2000");

            // The unknown model still yields an Asset, with no serial and a fatal error code. The
            // next line is then collected normally.
            Assert.Equal(2, assets.Length);
            Assert.Null(assets[0].SelectSingleNode("SerialNumber"));
            Assert.Equal(ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION),
                Collector.Text(assets[0], "Result/AssetError/ErrorCode"));
            Assert.Contains("Unknown Model 9", Collector.Text(assets[0], "Result/AssetError/ErrorDef"));
            Assert.Equal("CNQ7301842", Collector.Text(assets[1], "SerialNumber"));
            Assert.Null(assets[1].SelectSingleNode("Result/AssetError"));
        }

        /// <summary>
        /// The SNMP timeout, and a device without the serial number object, are reported as the
        /// asset's coded error, not thrown.
        /// </summary>
        [Fact]
        public void UnreachableDeviceOrMissingSerialGetsACodedErrorEntry()
        {
            var errors = new StringWriter();
            // The unreachable SNMP device gets error severity, not fatal. Nothing is written to
            // the error writer.
            XmlElement asset = Collector.Run(errors, "SNMP," + KNobody + ",,3001,gone,public,200").Single();
            string code = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);

            Assert.Equal(code, Collector.Text(asset, "Result/AssetError/ErrorCode"));
            Assert.Contains(KNobody, Collector.Text(asset, "Result/AssetError/ErrorDef"));
            Assert.Equal("", errors.ToString());

            string walk = Path.GetTempFileName();
            // The trailing space in the prefix drops only this OID's line and not longer OIDs that
            // start with it, such as ....17.10.
            File.WriteAllLines(walk, File.ReadAllLines(Path.Combine(Collector.KStandInFolder, "canon.walk")).Where(line => !line.StartsWith(".1.3.6.1.2.1.43.5.1.1.17.1 ")));
            using (var printer = new PrinterStandIn.StandInPrinter("127.0.0.22", walk, Path.Combine(Collector.KStandInFolder, "ws")))
            {
                printer.Start();
                asset = Collector.Run(errors, "SNMP,127.0.0.22,,3001,no-serial,public,2000").Single();
            }
            File.Delete(walk);
            Assert.Equal(code, Collector.Text(asset, "Result/AssetError/ErrorCode"));
        }

        /// <summary>
        /// A WS device whose collection throws is left out of the document and reported as an
        /// EventLogRequest document on the error writer, its elements in the order of its DTD.
        /// </summary>
        [Fact]
        public void UnreachableWsDeviceIsReportedAsAnEventLogRequest()
        {
            var errors = new StringWriter();
            // A WS device that cannot be reached contributes no Asset at all.
            Assert.Empty(Collector.Run(errors, "WS," + KNobody + ",,0,ws-gone,public,200"));

            var eventLog = new XmlDocument();
            // The error output carries a DOCTYPE, and XmlReader's default setting prohibits DTDs
            // and would throw on it. Parse lets it load.
            using (XmlReader reader = XmlReader.Create(new StringReader(errors.ToString()), new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse }))
            {
                eventLog.Load(reader);
            }
            Assert.Equal(new[] { "EventLogRequest", "Appliance", "SerialNumber", "CustomerPin", "ApplianceEvent", "ApplianceSerialNumber", "ErrorCode", "ErrorDescription" },
                eventLog.SelectNodes("//*").Cast<XmlNode>().Select(n => n.Name));
            Assert.Equal(Collector.KApplianceSerial, Collector.Text(eventLog, "/EventLogRequest/ApplianceEvent/ApplianceSerialNumber"));
            Assert.Equal(Collector.KCustomerPin, Collector.Text(eventLog, "/EventLogRequest/CustomerPin"));
            // The WS failure uses the usage-collection minor code, whereas the SNMP failures above
            // use the device-query one.
            Assert.Equal(ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_USAGECOLL, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION),
                Collector.Text(eventLog, "/EventLogRequest/ApplianceEvent/ErrorCode"));
            Assert.Contains(KNobody, Collector.Text(eventLog, "/EventLogRequest/ApplianceEvent/ErrorDescription"));
        }
    }
}
