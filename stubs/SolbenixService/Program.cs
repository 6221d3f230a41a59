// Plain stand-in for the SOLBENIX web service (not the real service): console entry.
// Usage: SolbenixService <port> <asset-folder>   (port 0 picks a free one; serves 127.0.0.1 only, until Ctrl+C or SIGTERM)
using System;
using System.Threading;

namespace SolbenixService
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out int port)) {
                Console.Error.WriteLine("usage: SolbenixService <port> <asset-folder>");
                return 2;
            }
            using var server = SolbenixServer.Start(port, args[1]);
            Console.WriteLine("authorize: " + server.AuthorizeUrl);
            Console.WriteLine("bootstrap: " + server.BootstrapUrl);
            Console.WriteLine("assets:    " + server.AssetServer);
            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
            stopped.Wait();
            return 0;
        }
    }
}
