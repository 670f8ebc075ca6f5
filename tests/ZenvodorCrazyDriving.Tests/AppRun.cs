using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameServer;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>
    /// Runs the app through the host example as a player uses it: a script of host commands in, what it printed out.
    /// Each run is its own process, so the game's static state starts fresh; the data folder carries what is saved.
    /// </summary>
    public sealed class AppRun
    {
        // Start, then the help lady of the main menu and the review prompt ("no"), dismissed.
        public const string ToMainMenu = "wait 90\ntap 400 240\nwait 20\ntap 331 158\nwait 20\n";

        public string DataDir { get; private set; }
        public string Output { get; private set; }

        public static AppRun Start(string script, string dataDir = null, string server = null, string device = null)
        {
            var run = new AppRun { DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "cdapp-" + Guid.NewGuid().ToString("N")) };
            string host = Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll");
            var psi = new ProcessStartInfo("dotnet", "\"" + host + "\" --data \"" + run.DataDir + "\"" + (device != null ? " --device " + device : ""))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            };
            if (server != null) psi.Environment["CD_SERVER_ADDRESS"] = server;
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEndAsync();
                p.StandardInput.Write(script + "\nquit\n");
                p.StandardInput.Close();
                if (!p.WaitForExit(300000)) { p.Kill(true); throw new TimeoutException(script); }
                run.Output = output.Result + err.Result;
            }
            return run;
        }

        /// <summary>The frames that `screen` printed, in order.</summary>
        public List<List<string>> Screens
        {
            get
            {
                var screens = new List<List<string>>();
                List<string> current = null;
                foreach (string line in Output.Split('\n').Select(l => l.TrimEnd('\r')))
                {
                    if (line == "--- screen ---") current = new List<string>();
                    else if (line == "--- end ---" && current != null) { screens.Add(current); current = null; }
                    else if (current != null) current.Add(line);
                }
                return screens;
            }
        }

        public string Screen(int index) { return string.Join("\n", Screens[index < 0 ? Screens.Count + index : index]); }

        public string File(string folder, string name) { return Path.Combine(DataDir, folder, name); }
    }

    /// <summary>The game server stand-in on a free port of this machine, for the online jobs.</summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly StandInServer Server = new StandInServer();

        public ServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server.Start(port);
        }

        public string Url { get { return Server.Url; } }

        public void Dispose() { Server.Stop(); }
    }
}
