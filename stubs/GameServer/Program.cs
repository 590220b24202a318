// Stand-in for the game's backend (the XSF server the client calls, plus its log, analytics, GDPR and cross-promo hosts): a plain HTTP program on 127.0.0.1.
using System;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// dotnet run --project stubs/GameServer -- --port 5080 --data DIR --files DIR
    /// Runs until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string dataDir = "server-data";
            string filesDir = "server-files";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": dataDir = args[i + 1]; break;
                    case "--files": filesDir = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: GameServer --port N --data DIR --files DIR");
                        return 2;
                }
            }

            var server = new Server();
            server.Start(port, dataDir, filesDir);
            Console.WriteLine("GameServer listening on {0}", server.BaseUrl);

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
