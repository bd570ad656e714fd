// Part of the stand-in for the outside network library EapNetworkLib: the library's log,
// handed on to log4net.
using log4net;

namespace EapNetworkLib.EapLog
{
    public static class EapMPSBillingLog
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(EapMPSBillingLog));

        public static void Debug(string message)
        {
            Logger.Debug(message);
        }

        public static void DebugFormat(string format, params object[] args)
        {
            Logger.DebugFormat(format, args);
        }

        public static void Error(string message)
        {
            Logger.Error(message);
        }

        public static void Warn(string message)
        {
            Logger.Warn(message);
        }
    }
}
