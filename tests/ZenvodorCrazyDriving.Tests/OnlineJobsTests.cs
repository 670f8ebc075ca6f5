using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>Job 11: the race menu's login, the player panel, the server's news and a rename on the keyboard.</summary>
    public class RaceMenuLoginTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;

        public RaceMenuLoginTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void FirstLoginRegistersShowsTheNewsAndARenameIsKept()
        {
            string data;
            using (var app = App.Start(server: server.Url))
            {
                app.Tap("\"Race\"", 60);
                string menu = OnlineChallengeTests.Until(app, "btn_player");
                Assert.Matches("label \"Player\\d+\"", menu);
                Assert.Contains("Welcome to the online races", menu);     // seed.txt's info message
                app.Tap("controls/btn_player", 10);
                app.Run("type Zed Racer");
                OnlineChallengeTests.Until(app, "label \"Zed Racer\"");
                data = app.DataDir;
            }
            using (var app = App.Start(data, server.Url))
            {
                app.Tap("\"Race\"", 60);                      // the stored player logs in again: no new registration
                string menu = OnlineChallengeTests.Until(app, "btn_player");
                Assert.Contains("label \"Zed Racer\"", menu);
                Assert.Contains("Welcome to the online races", menu);
            }
        }
    }

    /// <summary>
    /// Jobs 12-14 in one flow, with job 11's prize at login and issue 8's open-challenge list: two players win the
    /// first single-player stage for gold; A creates a paid challenge, a third player who can't afford it is refused,
    /// B joins and pays; both race; B's result closes it, B's next login brings the prize; B's history shows A's car.
    /// </summary>
    public class OnlineChallengeTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;

        public OnlineChallengeTests(ServerFixture server) { this.server = server; }

        // Runs frames until text shows (server replies come in real time), requires it, and lets it settle.
        internal static string Until(App app, string text)
        {
            if (!app.Has(text)) app.Until(s => s.Contains(text), 40);
            return app.Run("wait 20");
        }

        static string Race(App app) { return Tests.Race.DriveToResult(app, 170); }

        static void WinFirstStage(App app)
        {
            app.Tap("\"Race\"", 60);
            Until(app, "btn_player");
            app.Tap("\"Single player\"", 40);
            app.DismissHelp();
            app.Tap("label \"1\"", 30);
            app.Tap("controls/btn_play", 60);
            app.DismissHelp();
            app.Tap("\"Start\"", 60);
            app.Run("tap 400 240\nwait 5");
            Assert.Contains("label \"+250\"", Race(app));
            app.Tap("controls/btn_confirm", 60);
            app.Tap("controls/std_button_back", 30);     // the race menu's login uploads the prize
            Until(app, "btn_player");
        }

        [Fact]
        public void PaidChallengeCreatedJoinedRacedClosedAndShownInHistory()
        {
            using (App a = App.Start(server: server.Url, device: "dev-a"), b = App.Start(server: server.Url, device: "dev-b"), c = App.Start(server: server.Url, device: "dev-c"))
            {
                Parallel.Invoke(() => WinFirstStage(a), () => WinFirstStage(b));
                string nameA = Regex.Match(a.Screen, "label \"(Player\\d+)\"").Groups[1].Value;

                // 12: a speed challenge on the first stage for 100 gold
                a.Tap("\"Challenges\"", 40);
                a.Tap("\"New\"", 40);
                a.DismissHelp();
                a.Tap("label \"Speed\"", 40);
                a.Tap("stages/day-forest", 40);
                a.Tap("controls/btn_buy", 10);
                string created = Until(a, "Challenge created!");
                Assert.Contains("label \"150\"", created);
                a.Tap("controls/btn_confirm", 60);

                // 13: the open list refuses a player without gold and lets B join and pay
                c.Tap("\"Race\"", 60);
                Until(c, "btn_player");
                c.Tap("\"Challenges\"", 40);
                c.Tap("\"Open\"", 60);
                Until(c, "btn_buy");
                c.DismissHelp();
                Assert.Contains("Not enough gold or points", c.Tap("controls/btn_buy", 10));
                b.Tap("\"Challenges\"", 40);
                b.Tap("\"Open\"", 60);
                Until(b, "btn_buy");
                b.DismissHelp();
                Assert.Contains("Prize +180", b.Screen);
                b.Tap("controls/btn_buy", 20);
                b.Tap("controls/btn_confirm", 10);
                string accepted = Until(b, "Challenge accepted!");
                Assert.Contains("label \"150\"", accepted);
                b.Tap("controls/btn_confirm", 60);

                // both race at once; A eases off for ten seconds and sends first
                Parallel.Invoke(() =>
                {
                    a.Tap("\"Start\"", 60);
                    a.Run("tap 400 240\nwait 5\ntap 600 300 300\nwait 300");
                    Race(a);
                    a.Tap("controls/btn_confirm", 10);
                    Until(a, "Waiting for your opponent");
                }, () =>
                {
                    b.Tap("\"Start\"", 60);
                    b.Run("tap 400 240\nwait 5");
                    Race(b);
                });
                b.Tap("controls/btn_confirm", 10);
                Until(b, "Challenge closed!");

                // 11: B's next login brings the prize (CAM record) with a toast
                b.Tap("controls/btn_confirm", 30);
                string menu = Until(b, "Your account changed");
                Assert.Contains("label \"330\"", menu);

                // 14: B's history, the winner's trophy, and A's detail with A's car and points uploaded at login
                b.Tap("\"History\"", 60);
                Until(b, "vs_text");
                Assert.Contains("controls/icon_win", b.DismissHelp());
                b.Tap("controls/list_item_bg01", 10);
                string detail = Until(b, "sprite body_front");
                Assert.Contains("label \"" + nameA + "\"", detail);
                Assert.Matches("controls/points_icon @ [^\n]*\nlabel \"10\"", detail);
            }
        }
    }
}
