using System;
using System.IO;
using System.Linq;
using System.Xml;
using MPSBilling.Core;
using PrinterStandIn;

namespace MPSBilling.Tests
{
    /// <summary>
    /// Runs the collector's own code path (Program.ReadDeviceList, then Program.Collect with an
    /// ApplianceHelper) on device-list lines, and reads the assets of the document it builds.
    /// </summary>
    internal static class Collector
    {
        public const string KApplianceSerial = "APPLIANCE-T";
        public const string KCustomerPin = "4321";
        public const string KTransactionId = "TX-T";

        /// <summary>
        /// Static initializers run in textual order, so KRoot is set before the two folders below
        /// that are built from it. If FindRoot throws, the first use of Collector fails with a
        /// TypeInitializationException.
        /// </summary>
        public static readonly string KRoot = FindRoot();
        public static readonly string KStandInFolder = Path.Combine(KRoot, "stubs", "PrinterStandIn");
        public static readonly string KTestFolder = Path.Combine(KRoot, "tests", "MPSBilling.Tests");

        public static XmlElement[] Run(TextWriter errors, params string[] deviceLines)
        {
            // GetTempFileName already creates an empty file. The finally block deletes it even
            // when Collect throws.
            string list = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(list, deviceLines);
                XmlDocument doc = Program.Collect(new ApplianceHelper(), KApplianceSerial, KCustomerPin, KTransactionId, Program.ReadDeviceList(list), errors);
                // Only direct Asset children of the root element are returned, in document order.
                return doc.DocumentElement.SelectNodes("Asset").Cast<XmlElement>().ToArray();
            }
            finally
            {
                File.Delete(list);
            }
        }

        public static string Text(XmlNode node, string xpath)
        {
            // A missing node gives null rather than an exception, so tests can use Assert.Null on
            // absent fields.
            return node.SelectSingleNode(xpath)?.InnerText;
        }

        public static string Identity(XmlNode asset)
        {
            // string.Join writes a missing element as an empty field, so an asset with only a
            // serial gives "S | | |".
            return string.Join(" | ", new[] { "SerialNumber", "ModelName", "ModelNumber", "FirmwareVersion" }.Select(e => Text(asset, e)));
        }

        /// <summary>
        /// The asset's usage entries of one kind (TonerInfos, Consumable, PageCounts), each as
        /// "attribute/attribute: Child=value, Child=value" (children with text only), sorted.
        /// </summary>
        public static string[] Usage(XmlNode asset, string kind)
        {
            // Attribute values are joined in document order, and child elements with empty text
            // are dropped. For example, <TonerInfos
            // TonerColor="Black"><TonerLevel>80</TonerLevel><X/></TonerInfos> becomes "Black:
            // TonerLevel=80".
            return asset.SelectNodes("Result/Usage/" + kind).Cast<XmlElement>()
                .Select(e => string.Join("/", e.Attributes.Cast<XmlAttribute>().Select(a => a.Value)) + ": "
                    + string.Join(", ", e.ChildNodes.OfType<XmlElement>().Where(c => c.InnerText.Length > 0).Select(c => c.Name + "=" + c.InnerText)))
                .OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        public static string[] Sorted(params string[] entries)
        {
            return entries.OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // The loop climbs from the test binary's folder to the first ancestor that has a stubs
            // folder. If it passes the filesystem root, dir becomes null and the throw below
            // fires.
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                dir = dir.Parent;
            }
            return dir?.FullName ?? throw new DirectoryNotFoundException("no stubs/ above " + AppContext.BaseDirectory);
        }
    }

    /// <summary>
    /// The stand-in printer of one test class, on the class's own loopback address.
    /// </summary>
    public abstract class StandInFixture : IDisposable
    {
        private readonly StandInPrinter _printer;

        /// <summary>
        /// Start binds both listeners synchronously, so a port already in use fails the fixture
        /// instead of individual tests.
        /// </summary>
        protected StandInFixture(string address, string walkFile)
        {
            Address = address;
            _printer = new StandInPrinter(address, walkFile, Path.Combine(Collector.KStandInFolder, "ws"));
            _printer.Start();
        }

        public string Address { get; }

        public void Dispose()
        {
            _printer.Dispose();
        }
    }
}
