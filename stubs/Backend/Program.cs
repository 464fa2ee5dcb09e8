// Stands in for the app's backend: runs the stand-in server alone until Ctrl+C.
using System;
using System.Threading;

namespace Backend
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            using var server = new BackendServer();
            Console.WriteLine("Backend stand-in on " + server.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:8090/"));
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
        }
    }
}
