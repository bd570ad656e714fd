/*
 * Writes debug log lines tagged with the simple name of the type given at construction.
 */
using System;

namespace MPSBilling.Core
{
    public class ApplianceLogger
    {
        public const string DateFormatTimeMinAmPm = "M/d/yy hh:mm tt";

        /// <summary>
        /// Keeps the text after the last dot, so MPSBilling.Core.DocumentHelper gives
        /// DocumentHelper; with no dot, LastIndexOf gives -1 and the whole name is kept.
        /// </summary>
        public ApplianceLogger(Type classType)
        {
            var fullName = classType.FullName;
            var idx = fullName.LastIndexOf('.') + 1;
            className = fullName.Substring(idx, fullName.Length - idx);
        }

        private readonly string className;

        public void Log(string message)
        {
            EapNetworkLib.EapLog.EapMPSBillingLog.Debug("src=" + className + " message=" + message);
        }

        public void Log(Exception throwable)
        {
            this.Log(throwable.ToString());
        }
    }
}
