/*
 * Loads a tab-separated list of buckets into two maps, bucket number to vendor and model name to
 * bucket. Either key can then be looked up, giving the name "DeviceBucket_" plus the number and
 * two vendor flags. A model lookup resolves its bucket and then calls the bucket-number lookup. An
 * unknown key in either lookup throws UnsupportedDeviceException, whose message puts an
 * ErrorDefs.BuildErrorStr code before the reason.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MPSBilling.Core;
using MPSBilling.Printers.Common;

namespace MPSBilling
{
	/// <summary>
	/// The supported devices, read from the data file that ships beside the program: one line a
	/// bucket, with its number, its vendor and its model names separated by ';'. Model names match
	/// without regard to case.
	/// </summary>
	public sealed class DeviceSupportFile
	{
		public const string KFileName = "DeviceSupport.txt";
		private const string KVendorCanon = "Canon";
		private const string KVendorSharp = "Sharp";

		private static DeviceSupportFile _instance;

		private readonly Dictionary<int, string> _bucketVendors = new Dictionary<int, string>();
		private readonly Dictionary<string, int> _modelBuckets = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

		public static DeviceSupportFile Instance
		{
			get { return _instance ?? (_instance = new DeviceSupportFile(Path.Combine(AppContext.BaseDirectory, KFileName))); }
		}

		/// <summary>
		/// Example line "12\tV\tA;B" sets bucket 12's vendor to V and maps models A and B to 12.
		/// Blank lines and lines starting with '#' are skipped. A non-numeric first field makes
		/// int.Parse throw. A model listed again keeps the bucket of the last line read.
		/// </summary>
		public DeviceSupportFile(string path)
		{
			foreach (string line in File.ReadAllLines(path))
			{
				if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
				string[] fields = line.Split('\t');
				int bucket = int.Parse(fields[0]);
				_bucketVendors[bucket] = fields[1];
				foreach (string model in (fields.Length > 2 ? fields[2] : "").Split(';'))
				{
					if (model.Trim().Length > 0) _modelBuckets[model.Trim()] = bucket;
				}
			}
		}

		public string ConvertModelToBucketName(string modelName, out bool isCanon, out bool isSharp)
		{
			int bucket;
			if (modelName == null || !_modelBuckets.TryGetValue(modelName.Trim(), out bucket))
			{
				throw Unsupported("Unsupported model name (" + modelName + ")");
			}
			return ConvertBucketNumberToBucketName(bucket, out isCanon, out isSharp);
		}

		public string ConvertBucketNumberToBucketName(int bucketNumber, out bool isCanon, out bool isSharp)
		{
			string vendor;
			if (!_bucketVendors.TryGetValue(bucketNumber, out vendor))
			{
				throw Unsupported("Unsupported bucket number (" + bucketNumber + ")");
			}
			// These are exact, case-sensitive vendor matches, so any other vendor text leaves both
			// flags false.
			isCanon = vendor == KVendorCanon;
			isSharp = vendor == KVendorSharp;
			return "DeviceBucket_" + bucketNumber;
		}

		private static UnsupportedDeviceException Unsupported(string text)
		{
			return new UnsupportedDeviceException(ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION) + " " + text);
		}
	}
}
