// Starts the game's server stand-in: dotnet run --project stubs/Server -- <port> [latest game version] [update preview image URL]
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using var server = new GameServer(args.Length > 1 ? args[1] : "0", args.Length > 2 ? args[2] : "");
            server.Start(port);
            Console.WriteLine($"Server stand-in listening on {server.Url}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
        }
    }
}
