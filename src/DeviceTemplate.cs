using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using EapNetworkLib;
using MPSBilling.Core;
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling
{
	/// <summary>
	/// Base of every device class. It reads the device's objects over SNMP through SnmpQuery, builds
	/// the TrackedInfo entries the protocols read back, and keeps the four piles, each filled once by
	/// the device class's Do*Queries.
	/// </summary>
	public abstract class DeviceTemplate : IDevice
	{
		public static readonly ApplianceLogger Log = new ApplianceLogger(typeof(DeviceTemplate));

		/// <summary>
		/// Columns of a paper-size row: the size name, then its OIDs. The width-2 combined rows hold
		/// the total charge only; the width-6 rows the total charge, then the simplex and duplex
		/// counts and units.
		/// </summary>
		public const int KPaperAttr = 0;
		public const int KPaperTotalCharge = 1;
		public const int KPaperSimplexCount = 2;
		public const int KPaperSimplexUnit = 3;
		public const int KPaperDuplexCount = 4;
		public const int KPaperDuplexUnit = 5;

		/// <summary>
		/// Number of paper-size counter rows of each table; the device classes pair their size names
		/// with the rows by position.
		/// </summary>
		private const int KPaperSizeRows = 40;

		public static readonly string[][] CombinedTotalPaperSizeOids = PaperSizeOidRows(SnmpDefs.kOID_PREFIX_PAPER_SIZE_COMBINED, 1);
		public static readonly string[][] MonoPaperSizeOids = PaperSizeOidRows(SnmpDefs.kOID_PREFIX_PAPER_SIZE_MONO, 5);
		public static readonly string[][] ColorPaperSizeOids = PaperSizeOidRows(SnmpDefs.kOID_PREFIX_PAPER_SIZE_COLOR, 5);

		/// <summary>
		/// The OIDs the device class registers to be asked for together before its queries run.
		/// </summary>
		protected internal List<Tuple<SnmpGetOperationType, string>> OidsListToQuery = new List<Tuple<SnmpGetOperationType, string>>();

		private readonly NetLibDeviceCredentials _credentials;
		private readonly SnmpSetting _snmpSetting = new SnmpSetting();
		private SnmpClient _snmpMgr;
		private readonly Dictionary<string, SnmpResult> _knownAnswers = new Dictionary<string, SnmpResult>();

		protected DeviceTemplate(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
		{
			_credentials = credentials ?? new NetLibDeviceCredentials();
			Address = deviceAddress;
			_snmpSetting.DeviceCredentials.SnmpReadCommunityName = _credentials.SnmpReadCommunityName;
		}

		protected internal DeviceAddress Address { get; private set; }

		public Pile TonerInfoPile { get; protected internal set; } = new Pile();
		public Pile ConsumablesPile { get; protected internal set; } = new Pile();
		public Pile PageCountsPile { get; protected internal set; } = new Pile();
		public Pile EioInfoPile { get; protected internal set; } = new Pile();

		protected internal bool TonerInfosQueried { get; set; }
		protected internal bool ConsumablesQueried { get; set; }
		protected internal bool PageCountsQueried { get; set; }
		protected internal bool EioInfoQueried { get; set; }

		public Pile TonerInfos { get { RunQueries(DoTonerInfoQueries); return TonerInfoPile; } }
		public Pile Consumables { get { RunQueries(DoConsumableQueries); return ConsumablesPile; } }
		public Pile PageCounts { get { RunQueries(DoPageCountQueries); return PageCountsPile; } }
		public Pile EioInfo { get { RunQueries(DoEioInfoQueries); return EioInfoPile; } }

		protected internal abstract void DoPageCountQueries();

		/// <summary>
		/// A family without toner, consumables or add-on cards leaves that pile as it is.
		/// </summary>
		protected internal virtual void DoTonerInfoQueries()
		{
		}

		protected internal virtual void DoConsumableQueries()
		{
		}

		protected internal virtual void DoEioInfoQueries()
		{
		}

		/// <summary>
		/// A query failure that escapes the device class reaches the protocol as a
		/// UsageCollectionException, with its error code in front.
		/// </summary>
		private static void RunQueries(Action queries)
		{
			try
			{
				queries();
			}
			catch (Exception e) when (e is DeviceQueryGeneralException || e is DeviceQueryUnsupportedOidException)
			{
				throw new UsageCollectionException(e.Message);
			}
			catch (Exception e) when (e is DeviceQueryException || e is NoDataAddedException)
			{
				throw new UsageCollectionException(ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityError, ErrorDefs.KMajorErrorApp, ApplianceDefs.kMINOR_ERROR_DEVQUERY, ApplianceDefs.kLOCAL_ERROR_UNKNOWN_EXCEPTION) + " " + e.Message);
			}
		}

		public void SetTimeoutMillis(int timeoutMillis)
		{
			_snmpSetting.Timeout.TimeoutMillis = timeoutMillis;
		}

		#region identity
		public string GetSerialNumber()
		{
			return QueryAsciiStringObject(SnmpDefs.kOID_PRT_GENERAL_SERIAL_NUMBER, "kOID_PRT_GENERAL_SERIAL_NUMBER");
		}

		public string GetModelName()
		{
			return QueryOptionalString(SnmpDefs.kOID_HR_DEVICE_DESCR, "kOID_HR_DEVICE_DESCR");
		}

		public virtual string GetModelNumber()
		{
			return QueryOptionalString(SnmpDefs.kOID_ENT_PHYSICAL_MODEL_NAME, "kOID_ENT_PHYSICAL_MODEL_NAME");
		}

		public string GetFwVersion()
		{
			return QueryOptionalString(SnmpDefs.kOID_ENT_PHYSICAL_FIRMWARE_REV, "kOID_ENT_PHYSICAL_FIRMWARE_REV");
		}

		public string GetFwDateCode()
		{
			return QueryOptionalString(SnmpDefs.kOID_FIRMWARE_DATE_CODE, "kOID_FIRMWARE_DATE_CODE");
		}

		/// <summary>
		/// A device without the object reports it as empty, which leaves its element out.
		/// </summary>
		private string QueryOptionalString(string oid, string name)
		{
			try
			{
				return QueryAsciiStringObject(oid, name);
			}
			catch (DeviceQueryUnsupportedOidException)
			{
				return string.Empty;
			}
		}
		#endregion

		#region SNMP queries
		/// <summary>
		/// Asks the device for the registered OIDs, a few to a request, and keeps the answers for the
		/// queries that follow. A request that fails leaves its OIDs to be asked one by one later.
		/// </summary>
		public void QueryCompositeSnmpOidsValues()
		{
			foreach (var operation in OidsListToQuery.GroupBy(x => x.Item1 == SnmpGetOperationType.GetNext))
			{
				string[] oids = operation.Select(x => x.Item2).Distinct().ToArray();
				for (int start = 0; start < oids.Length; start += 16)
				{
					string[] chunk = oids.Skip(start).Take(16).ToArray();
					try
					{
						IList<SnmpResult> results = operation.Key ? SnmpMgr.GetNext(chunk) : SnmpMgr.Get(chunk);
						for (int i = 0; i < chunk.Length; i++)
						{
							_knownAnswers[SnmpQuery.AnswerKey(operation.Key ? SnmpGetOperationType.GetNext : SnmpGetOperationType.Get, chunk[i])] = results[i];
						}
					}
					catch (SnmpException e)
					{
						Log.Log("composite query failed at " + Address + ": " + e.Message);
					}
				}
			}
		}

		public void DestroySnmpMgr()
		{
			_snmpMgr = null;
			_knownAnswers.Clear();
		}

		private SnmpClient SnmpMgr
		{
			get { return _snmpMgr ?? (_snmpMgr = new SnmpClient(Address, _snmpSetting)); }
		}

		private IQuery NewQuery(string oid, bool useKnownAnswers)
		{
			var setting = new SnmpSetting { Oid = oid, Version = _snmpSetting.Version };
			setting.Timeout.TimeoutMillis = _snmpSetting.Timeout.TimeoutMillis;
			return new SnmpQuery(0, 0, setting, _credentials, Address, SnmpMgr, useKnownAnswers ? _knownAnswers : null);
		}

		/// <summary>
		/// With retryUnsupportedOid, an unsupported answer is asked of the device once more.
		/// </summary>
		private T Query<T>(string oid, bool retryUnsupportedOid, string name, Func<IQuery, T> read)
		{
			try
			{
				return read(NewQuery(oid, true));
			}
			catch (DeviceQueryUnsupportedOidException) when (retryUnsupportedOid)
			{
				Log.Log("retrying unsupported " + name + " oid=" + oid);
				return read(NewQuery(oid, false));
			}
		}

		protected internal string QueryIntegerObject(string oid, string name)
		{
			return QueryIntegerObject(oid, false, name);
		}

		protected internal string QueryIntegerObject(string oid, bool retryUnsupportedOid, string name)
		{
			return Query(oid, retryUnsupportedOid, name, q => q.Read());
		}

		protected internal string QueryCounter32Object(string oid, string name)
		{
			return Query(oid, false, name, q => q.Read());
		}

		protected internal string QueryFloatObject(string oid, bool retryUnsupportedOid, string name)
		{
			return Query(oid, retryUnsupportedOid, name, q => q.Read());
		}

		protected internal string QueryStringObject(string oid, string name)
		{
			return Query(oid, false, name, q => q.Read());
		}

		/// <summary>
		/// The octets as ASCII text, without the NUL padding some devices add.
		/// </summary>
		protected internal string QueryAsciiStringObject(string oid, string name)
		{
			sbyte[] bytes = QueryBinaryObject(oid, name);
			return Encoding.ASCII.GetString((byte[])(Array)bytes).TrimEnd('\0');
		}

		protected internal sbyte[] QueryBinaryObject(string oid, string name)
		{
			return Query(oid, false, name, q => q.ReadBytes());
		}

		protected internal sbyte[] QueryGetNexBinaryObject(string oid, string name)
		{
			return Query(oid, false, name, q => q.ReadGetNextBytes());
		}

		protected internal string QueryTableRowObject(string oid, string name)
		{
			return Query(oid, false, name, q => q.ReadNext());
		}

		/// <summary>
		/// The value of the row after columnOid + index.
		/// </summary>
		protected internal string GetNextValue(string columnOid, string index)
		{
			string row = QueryTableRowObject(columnOid + index, columnOid + index);
			int colon = row.IndexOf(':');
			return row.Substring(colon + 1, row.Length - colon - 2);
		}
		#endregion

		#region entries
		protected internal TrackedInfo CreatePageCounts(string hardCopyOutputType, string markingType, string mediaType)
		{
			var pageCounts = new TrackedInfo();
			pageCounts.setAttribute(ApplianceDefs.kHARDCOPYOUTPUTTYPE_ATTRIBUTE, hardCopyOutputType);
			pageCounts.setAttribute(ApplianceDefs.kMARKINGTYPE_ATTRIBUTE, markingType);
			pageCounts.setAttribute(ApplianceDefs.kMEDIATYPE_ATTRIBUTE, mediaType);
			return pageCounts;
		}

		protected internal TrackedInfo CreateTonerInfo(string tonerColor)
		{
			var tonerInfo = new TrackedInfo();
			tonerInfo.setAttribute(ApplianceDefs.kTONERCOLOR_ATTRIBUTE, tonerColor);
			return tonerInfo;
		}

		protected internal TrackedInfo CreateConsumable(string maintenanceKitType)
		{
			var consumable = new TrackedInfo();
			consumable.setAttribute(ApplianceDefs.kMAINTENANCE_KIT_TYPE_ATTRIBUTE, maintenanceKitType);
			return consumable;
		}

		/// <summary>
		/// Sets a child entry holding value under elementName, replacing any earlier one, and
		/// returns it.
		/// </summary>
		protected internal TrackedInfo AddTextInfo(TrackedInfo parent, string elementName, string value)
		{
			var element = new TrackedInfo { Value = value };
			parent.setElement(elementName, element);
			return element;
		}

		protected internal void QueryConsumableModelNumber(TrackedInfo info, string oid, string elementName, string name)
		{
			try
			{
				AddTextInfo(info, elementName, QueryAsciiStringObject(oid, name));
			}
			catch (DeviceQueryException e)
			{
				throw new NoDataAddedException("Caught query exception for " + name + ": " + e.Message);
			}
		}

		/// <summary>
		/// Sets the level as a percentage of the maximum capacity. A negative level is a marker:
		/// -3 means some remains (low); any other marker, or no maximum, is unknown.
		/// </summary>
		protected internal virtual void queryToner_Ink_Levels(TrackedInfo tonerInfoElement, string levelOidToQuery, string maxOidToQuery)
		{
			try
			{
				int level = int.Parse(QueryIntegerObject(levelOidToQuery, levelOidToQuery), CultureInfo.InvariantCulture);
				string levelStr = level == -3 ? SnmpDefs.kALERT_LOW : SnmpDefs.kALERT_UNKNOWN;
				if (level >= 0)
				{
					int maxCapacity = int.Parse(QueryIntegerObject(maxOidToQuery, maxOidToQuery), CultureInfo.InvariantCulture);
					if (maxCapacity > 0)
					{
						levelStr = (level * 100 / maxCapacity).ToString(CultureInfo.InvariantCulture);
					}
				}
				AddTextInfo(tonerInfoElement, ApplianceDefs.kTONERLEVEL_ELEMENT, levelStr);
			}
			catch (DeviceQueryException e)
			{
				throw new NoDataAddedException("Caught query exception for " + levelOidToQuery + ": " + e.Message);
			}
		}

		/// <summary>
		/// Pairs each name with the OID row at the same position: row i is {names[i], oid, oid, ...}
		/// of width entries.
		/// </summary>
		public static string[][] BuildPaperSizeArray(string[] names, string[][] oidRows, int width)
		{
			var rows = new string[names.Length][];
			for (int i = 0; i < names.Length; i++)
			{
				rows[i] = new string[width];
				rows[i][KPaperAttr] = names[i];
				Array.Copy(oidRows[i], 0, rows[i], 1, width - 1);
			}
			return rows;
		}

		/// <summary>
		/// Row i of a paper-size table: columns 1..columns of counter i + 1 under prefix.
		/// </summary>
		protected static string[][] PaperSizeOidRows(string prefix, int columns)
		{
			var rows = new string[KPaperSizeRows][];
			for (int i = 0; i < KPaperSizeRows; i++)
			{
				rows[i] = new string[columns];
				for (int column = 0; column < columns; column++)
				{
					rows[i][column] = prefix + (column + 1) + "." + (i + 1);
				}
			}
			return rows;
		}
		#endregion
	}
}
