// The stand-in printer: reads the SNMP objects it answers with from a walk file in the form of
// net-snmp's `snmpwalk -On` output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;

using EapNetworkLib;

namespace PrinterStandIn
{
    /// <summary>
    /// Lines are `.1.3.6.1.2.1.1.5.0 = STRING: "name"`; types INTEGER, STRING, Hex-STRING,
    /// Counter32, Gauge32, Counter64, Timeticks, OID and IpAddress. '#' lines and blank lines are
    /// skipped; a line that does not start with an OID continues the value above it (net-snmp
    /// wraps long Hex-STRINGs and strings with line breaks). A later line for the same OID
    /// replaces the earlier one.
    /// </summary>
    internal static class WalkFile
    {
        private static readonly Regex kObjectLine = new Regex(@"^\s*(\.?\d+(?:\.\d+)+)\s*=\s*(.*)$");
        private static readonly Regex kTypedValue = new Regex(@"^([A-Za-z0-9-]+):\s?(.*)$", RegexOptions.Singleline);

        public static SortedList<ulong[], SnmpVarBind> Load(string path)
        {
            var objects = new SortedList<ulong[], SnmpVarBind>(OidComparer.Instance);
            var entries = new List<(int line, string oid, StringBuilder value)>();

            string[] lines = File.ReadAllLines(path);
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n];
                Match m = kObjectLine.Match(line);
                if (m.Success)
                    entries.Add((n + 1, m.Groups[1].Value, new StringBuilder(m.Groups[2].Value)));
                else if (line.TrimStart().StartsWith("#") || line.Trim().Length == 0)
                    continue;
                else if (entries.Count > 0)
                    entries[entries.Count - 1].value.Append('\n').Append(line);
                else
                    throw new FormatException(path + ":" + (n + 1) + ": not an object line");
            }

            foreach (var (line, oid, value) in entries)
            {
                SnmpVarBind vb;
                try
                {
                    vb = parseValue(oid.TrimStart('.'), value.ToString().Trim());
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    throw new FormatException(path + ":" + line + ": " + e.Message);
                }
                if (vb != null)
                    objects[SnmpBer.ParseOid(vb.Oid)] = vb;
            }
            return objects;
        }

        /// <summary>
        /// Null for the notes net-snmp writes in place of a value (end of the MIB view, no such
        /// object), which are not objects.
        /// </summary>
        private static SnmpVarBind parseValue(string oid, string text)
        {
            if (text.StartsWith("No more variables") || text.StartsWith("No Such "))
                return null;
            if (text == "\"\"")
                return new SnmpVarBind(oid, SnmpOidType.OctetString, Array.Empty<byte>());

            Match m = kTypedValue.Match(text);
            if (!m.Success)
                throw new FormatException("value '" + text + "' has no type");
            string value = m.Groups[2].Value.Trim();

            switch (m.Groups[1].Value)
            {
                case "INTEGER":
                    return new SnmpVarBind(oid, SnmpOidType.Integer, SnmpBer.EncodeInteger(BigInteger.Parse(integerText(value), CultureInfo.InvariantCulture)));
                case "STRING":
                    return new SnmpVarBind(oid, SnmpOidType.OctetString, Encoding.UTF8.GetBytes(stringText(value)));
                case "Hex-STRING":
                    return new SnmpVarBind(oid, SnmpOidType.OctetString, value
                        .Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(h => byte.Parse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToArray());
                case "Counter32":
                    return unsigned(oid, SnmpOidType.Counter32, value, uint.MaxValue);
                case "Gauge32":
                    return unsigned(oid, SnmpOidType.Gauge32, value, uint.MaxValue);
                case "Counter64":
                    return unsigned(oid, SnmpOidType.Counter64, value, ulong.MaxValue);
                case "Timeticks":
                    return unsigned(oid, SnmpOidType.TimeTicks, value.StartsWith("(") ? value.Substring(1, value.IndexOf(')') - 1) : value, uint.MaxValue);
                case "OID":
                    return new SnmpVarBind(oid, SnmpOidType.ObjectIdentifier, SnmpBer.EncodeOid(value));
                case "IpAddress":
                    return new SnmpVarBind(oid, SnmpOidType.IpAddress, value.Split('.').Select(p => byte.Parse(p, CultureInfo.InvariantCulture)).ToArray());
                default:
                    throw new FormatException("type '" + m.Groups[1].Value + "' is not handled");
            }
        }

        /// <summary>
        /// The number of `3`, `idle(3)` or `100 milli-seconds` (net-snmp's enum and unit forms).
        /// </summary>
        private static string integerText(string value)
        {
            Match m = Regex.Match(value, @"^-?\d+|\((-?\d+)\)$");
            if (!m.Success)
                throw new FormatException("'" + value + "' is not a number");
            return m.Groups[1].Success ? m.Groups[1].Value : m.Value;
        }

        private static SnmpVarBind unsigned(string oid, SnmpOidType type, string value, ulong max)
        {
            BigInteger number = BigInteger.Parse(integerText(value), CultureInfo.InvariantCulture);
            if (number < 0 || number > max)
                throw new FormatException(type + " value " + number + " out of range");
            return new SnmpVarBind(oid, type, SnmpBer.EncodeInteger(number));
        }

        /// <summary>
        /// A quoted string loses its quotes and net-snmp's backslash escapes; an unquoted one
        /// (a display-hint form) is taken as written.
        /// </summary>
        private static string stringText(string value)
        {
            if (value.Length < 2 || value[0] != '"' || value[value.Length - 1] != '"')
                return value;
            var text = new StringBuilder();
            for (int i = 1; i < value.Length - 1; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length - 1)
                    i++;
                text.Append(value[i]);
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// Numeric OID order, arc by arc; a prefix comes before the OIDs under it.
    /// </summary>
    internal sealed class OidComparer : IComparer<ulong[]>
    {
        public static readonly OidComparer Instance = new OidComparer();

        public int Compare(ulong[] x, ulong[] y)
        {
            int count = Math.Min(x.Length, y.Length);
            for (int i = 0; i < count; i++)
            {
                int c = x[i].CompareTo(y[i]);
                if (c != 0)
                    return c;
            }
            return x.Length.CompareTo(y.Length);
        }
    }
}
