using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EapNetworkLib;
using MPSBilling.Core;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
	/// <summary>
	/// The collector: reads a device list, collects each device's usage over SNMP or WS into one
	/// usage-collection document and prints it. A device whose collection throws is reported as an
	/// appliance error on standard error, and the run goes on with the next device.
	/// </summary>
	public static class Program
	{
		public const string KUsage = "usage: MPSBilling <appliance serial number> <customer PIN> <transaction ID> <device list file>";
		public const string KProtocolWs = "WS";

		public static int Main(string[] args)
		{
			if (args.Length != 4)
			{
				Console.Error.WriteLine(KUsage);
				return 2;
			}
			var helper = new ApplianceHelper();
			XmlDocument doc = Collect(helper, args[0], args[1], args[2], ReadDeviceList(args[3]), Console.Error);
			doc.Save(Console.Out);
			Console.Out.WriteLine();
			return 0;
		}

		public static XmlDocument Collect(ApplianceHelper helper, string applianceSerialNumber, string customerPin, string transactionId, IEnumerable<Tuple<string, UsageDeviceAccess>> devices, TextWriter errors)
		{
			XmlDocument doc = helper.CreateUsageCollectionHeaderAndResultDocument(applianceSerialNumber, customerPin, transactionId);
			foreach (Tuple<string, UsageDeviceAccess> entry in devices)
			{
				UsageDeviceAccess device = entry.Item2;
				XmlElement assetElement = doc.CreateElement(ApplianceDefs.kASSET_ELEMENT);
				IUsageProtocol protocol = entry.Item1 == KProtocolWs
					? (IUsageProtocol)new WsBucket(helper, device)
					: new SnmpBucket(helper, device);
				try
				{
					protocol.GetUsage(doc, assetElement);
					doc.DocumentElement.AppendChild(assetElement);
				}
				catch (Exception e)
				{
					string errorCode = ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_USAGECOLL, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION);
					XmlDocument eventLog = helper.PostApplianceError(errorCode, "Usage collection failed for " + device.Address + ": " + e.Message, applianceSerialNumber, customerPin);
					errors.WriteLine(eventLog.OuterXml);
				}
			}
			helper.InsureResultElementForUsageCollectionIsWellFormed(doc.DocumentElement, doc);
			return doc;
		}

		/// <summary>
		/// One device a line, fields separated by commas: protocol (SNMP or WS), address, model name,
		/// bucket number or 0, device GUID, SNMP read community, SNMP timeout in milliseconds. Blank
		/// lines and lines starting with '#' are skipped.
		/// </summary>
		public static List<Tuple<string, UsageDeviceAccess>> ReadDeviceList(string path)
		{
			var devices = new List<Tuple<string, UsageDeviceAccess>>();
			foreach (string line in File.ReadAllLines(path))
			{
				if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
				string[] fields = line.Split(',');
				devices.Add(Tuple.Create(fields[0].Trim().ToUpperInvariant(), new UsageDeviceAccess
				{
					Address = new DeviceAddress(fields[1].Trim()),
					ModelName = fields[2].Trim(),
					BucketId = int.Parse(fields[3]),
					DeviceGuid = fields[4].Trim(),
					Credentials = new NetLibDeviceCredentials { SnmpReadCommunityName = fields[5].Trim() },
					SnmpTimeout = int.Parse(fields[6])
				}));
			}
			return devices;
		}
	}
}
