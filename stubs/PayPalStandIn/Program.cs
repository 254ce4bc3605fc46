// Stands in for PayPal's Adaptive Payments service: starts the stand-in server and keeps it
// running until the process is stopped (Ctrl+C or a signal).
using System;
using System.Threading;

namespace PayPalStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var settings = new StandInSettings();
            using (var server = new StandInServer(settings))
            {
                server.Start();
                Console.WriteLine("PayPal stand-in on {0}: Pay at {0}AdaptivePayments/Pay, approval and IPN validation at {0}cgi-bin/webscr", server.BaseUrl);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
