// Game server stand-in: `dotnet run --project stubs/GameServer -- --port N` starts it on http://127.0.0.1:N/ until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8080;
            int i = Array.IndexOf(args, "--port");
            if (i >= 0 && i + 1 < args.Length)
                port = int.Parse(args[i + 1]);

            var server = new StandInServer();
            server.Start(port);
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
        }
    }
}
