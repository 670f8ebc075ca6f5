using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameServer;
using Xunit;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>
    /// The app run through the host example as a player uses it: host commands in, screens and printed lines out.
    /// Each app is its own process, so the game's static state starts fresh; the data folder carries what is saved.
    /// </summary>
    public sealed class App : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        readonly List<List<string>> screens = new List<List<string>>();
        List<string> current;

        public string DataDir { get; private set; }

        App(string dataDir, string server, string device, string paid, bool licensed)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "cdapp-" + Guid.NewGuid().ToString("N"));
            // The host example, or with paid or licensed this test assembly's launcher, which marks those products' next purchase
            // or the app's licence paid first.
            string host = Path.Combine(AppContext.BaseDirectory, paid != null || licensed ? "ZenvodorCrazyDriving.Tests.dll" : "AndroidHost.dll");
            var psi = new ProcessStartInfo("dotnet", "\"" + host + "\" --data \"" + DataDir + "\"" + (device != null ? " --device " + device : "")
                + (paid != null ? " --paid " + paid : "") + (licensed ? " --licensed" : ""))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            };
            // Without a game server the app still talks only to this machine (a port where nothing listens).
            psi.Environment["CD_SERVER_ADDRESS"] = server ?? "http://127.0.0.1:1/";
            process = Process.Start(psi);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) Line(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>Starts the app; with toMainMenu, waits for the main menu and dismisses its help lady and review prompt.
        /// paid: store products (comma-separated) whose next purchase the billing stand-in answers paid; licensed: the app's licence
        /// is paid, not a trial (both a test's own call).</summary>
        public static App Start(string dataDir = null, string server = null, string device = null, bool toMainMenu = true, string paid = null, bool licensed = false)
        {
            var app = new App(dataDir, server, device, paid, licensed);
            if (toMainMenu)
                app.Until(s =>      // at rest, however long the loading takes; the review prompt (first run only) answered no
                {
                    if (s.Contains("controls/help_lady")) app.Run("tap 400 240\nwait 20");
                    else if (s.Contains("controls/btn_cancel")) app.Run("tap 331 158\nwait 20");
                    else return s.Contains("\"Car dealer\" controls/std_button_red @ 512,");
                    return false;
                });
            return app;
        }

        /// <summary>Lets frames pass until the screen is done (at most tries x 10 frames); returns that screen.</summary>
        public string Until(Func<string, bool> done, int tries = 60)
        {
            for (int i = 0; i < tries; i++)
            {
                string screen = Run("wait 10");
                if (done(screen)) return screen;
            }
            throw new TimeoutException(Screen);
        }

        void Line(string line)
        {
            lock (output)
            {
                output.AppendLine(line);
                if (line == "--- screen ---") current = new List<string>();
                else if (line == "--- end ---" && current != null) { screens.Add(current); current = null; Monitor.PulseAll(output); }
                else if (current != null) current.Add(line);
            }
        }

        /// <summary>Everything the app printed so far (intents, notifications, ads, purchases, errors).</summary>
        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>Runs host commands (one a line), then returns the screen after them.</summary>
        public string Run(string commands)
        {
            lock (output)
            {
                int count = screens.Count;
                process.StandardInput.Write(commands + "\nscreen\n");
                process.StandardInput.Flush();
                while (screens.Count == count)
                    if (!Monitor.Wait(output, 180000)) throw new TimeoutException("no screen after: " + commands + "\n" + output);
                return Screen;
            }
        }

        /// <summary>Sends host commands without waiting for them (for the last ones before the app exits).</summary>
        public void Send(string commands)
        {
            process.StandardInput.Write(commands + "\n");
            process.StandardInput.Flush();
        }

        /// <summary>The last screen printed, one line per sprite, label or control.</summary>
        public string Screen { get { lock (output) return screens.Count == 0 ? "" : string.Join("\n", screens[screens.Count - 1]); } }

        public bool Has(string text) { return Screen.Contains(text); }

        /// <summary>Taps the middle of the first line of the last screen that holds text (a label, a button title or an image).</summary>
        public string Tap(string text, int waitFrames = 20)
        {
            string line = Screen.Split('\n').FirstOrDefault(l => l.Contains(text) && l.Contains(" @ "));
            Assert.True(line != null, "not on screen: " + text + "\n" + Screen);
            float[] box = Box(line);
            return Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}\nwait {2}", box[0] + box[2] / 2, box[1] + box[3] / 2, waitFrames));
        }

        /// <summary>The help lady of a screen, dismissed if she is showing.</summary>
        public string DismissHelp()
        {
            return Has("controls/help_lady") ? Run("tap 400 240\nwait 20") : Screen;
        }

        /// <summary>x, y, width, height of a screen line's box.</summary>
        public static float[] Box(string line)
        {
            string[] p = line.Substring(line.LastIndexOf(" @ ") + 3).Split(',', 'x', ' ');
            return p.Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        public string File(string folder, string name) { return Path.Combine(DataDir, folder, name); }

        /// <summary>Quits (or lets the app finish), returning everything it printed.</summary>
        public string Quit()
        {
            try { process.StandardInput.Write("quit\n"); process.StandardInput.Close(); } catch (IOException) { }
            if (!process.WaitForExit(60000)) process.Kill(true);
            process.WaitForExit();
            return Output;
        }

        public void Dispose()
        {
            if (!process.HasExited) Quit();
            process.Dispose();
        }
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
