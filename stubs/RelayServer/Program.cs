/*
 * Stands in for the relay server: starts it on loopback at the port given as the first argument
 * (default 1300, the launcher's) and serves until the process is stopped.
 */
using System;
using System.Threading;

namespace RelayServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1300;
            Server server = Server.Start(port);
            Console.WriteLine("Relay server listening on 127.0.0.1:" + server.Port);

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
