/*
 * Defines the severity and major-area codes and joins them with minor and local parts into one
 * dotted error string.
 */
using System.Text;

namespace MPSBilling.Core
{
    public class ErrorDefs
    {
        public const string KErrorDelimiter = "."; 
        public const string KErrorWildcard = "*";

        public const string KMajorErrorXsp = "1";
        public const string KMajorErrorApp = "2";
        public const string KMajorErrorFd = "3";
        public const string KMajorErrorMpp = "4";
        public const string KMajorErrorOutlaw = "5";
        public const string KMajorErrorConsumable = "6";
        public const string KMajorErrorBreakfix = "7";
        public const string KMajorErrorDcws = "8";

        /// <summary>
        /// Matches the four parts that BuildErrorStr joins.
        /// </summary>
        public const int KNumErrorElements = 4;

        public const string KSeverityInfo = "1";
        public const string KSeverityWarn = "2";
        public const string KSeverityError = "3";
        public const string KSeverityFatal = "4";
        public const string KSeverityConsumableLow = "5";
        public const string KSeverityConsumableOut = "6";

        /// <summary>
        /// Joins the four parts in order with the delimiter. For example, severity "4" and major
        /// "2" give "4.2.&lt;minor&gt;.&lt;local&gt;"; a null part adds nothing, but its delimiter
        /// stays.
        /// </summary>
        public static string BuildErrorStr(string severity, string major, string minor, string local)
        {
            var sb = new StringBuilder();
            sb.Append(severity).Append(KErrorDelimiter);
            sb.Append(major).Append(KErrorDelimiter);
            sb.Append(minor).Append(KErrorDelimiter);
            sb.Append(local);
            return sb.ToString();
        }
    }
}
