// The stand-in printer: starts it on the given address and runs until Ctrl+C (or SIGTERM).
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace PrinterStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: PrinterStandIn <address> <walk file> <ws folder>");
                return 2;
            }

            using (var stopped = new ManualResetEventSlim())
            {
                Action<PosixSignalContext> stop = context =>
                {
                    context.Cancel = true;
                    stopped.Set();
                };
                using (PosixSignalRegistration.Create(PosixSignal.SIGINT, stop))
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop))
                using (var printer = new StandInPrinter(args[0], args[1], args[2]))
                {
                    printer.Start();
                    Console.WriteLine("Stand-in printer on " + args[0] + ": SNMP udp/161, HTTPS tcp/7627. Ctrl+C stops it.");
                    stopped.Wait();
                }
            }
            return 0;
        }
    }
}
