/*
 * Stands in for the older networking layer's text-protocol server: starts it on loopback at the
 * port given as the first argument (default 3333, the client's) and serves until Ctrl+C.
 */
using System;
using System.Threading;

namespace LegacyServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 3333;
            Server server = Server.Start(port);
            Console.WriteLine("Legacy server listening on 127.0.0.1:" + server.Port);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
        }
    }
}
