/*
 * Drives the running app through its screen text to check tournaments, the ad banner, the ladder,
 * a data transfer, paid purchases and push logins from start to finish. The MoreJobs extensions
 * wrap the taps and screen reads that recur across tests. Each test class gets one ServerFixture
 * instance that all of its tests share, so request counts add up across those tests. Count
 * assertions therefore either filter on parameters unique to one test or compare against a count
 * taken just before the step. Tap and Run return the screen text afterwards, which the tests
 * search for label, sprite and control lines.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>
    /// Extension steps over App and the server so the tests read as a sequence of screens; the
    /// navigation helpers return the screen reached, ready for assertions.
    /// </summary>
    static class MoreJobs
    {
        /// <summary>From the main menu into the race menu (which logs in).</summary>
        public static string RaceMenu(this App app)
        {
            app.Tap("\"Race\"", 60);
            // Returns the race menu after help is dismissed; callers pull the logged-in player's
            // name out of this text.
            return app.DismissHelp();
        }

        /// <summary>From the race menu into the open tournaments list; returns the list.</summary>
        public static string OpenTournaments(this App app)
        {
            app.Tap("\"Tournaments\"", 30);
            // Both taps are needed: the first opens the tournaments screen, the second picks its
            // open list.
            app.Tap("\"Open\"", 60);
            return app.DismissHelp();
        }

        /// <summary>The gold shown in the title bar: the label after the gold box.</summary>
        public static string Gold(this App app)
        {
            var lines = app.Screen.Split('\n').ToList();
            // Returns the line after the first coin_box line, such as "label \"9800\" …" after
            // "sprite controls/coin_box …", which is why callers use StartsWith. If no line has
            // coin_box, FindIndex gives -1 and the first screen line is returned.
            return lines[lines.FindIndex(l => l.Contains("controls/coin_box")) + 1];
        }

        /// <summary>The requests the server received for a page, whose parameters hold the given text.</summary>
        public static int Count(this GameServer.StandInServer server, string page, string param = "")
        {
            // The space after the page name makes the page match exactly, so one page name that
            // begins another does not count as well. With the default empty param, Contains is
            // always true and every request to the page counts.
            return server.Received().Count(r => r.StartsWith(page + " ") && r.Contains(param));
        }
    }

    public class TournamentJobTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture fixture;
        public TournamentJobTests(ServerFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void AnOpenTournamentIsJoinedRacedAndSubmittedAndItsHistoryShowsTheWinnersCar()
        {
            using (var app = App.Start(server: fixture.Url))
            {
                // Group 1 is empty when no Player label is found, and the history check below then
                // searches for an empty label.
                string name = Regex.Match(app.RaceMenu(), "label \"(Player\\d+)\"").Groups[1].Value;
                string list = app.OpenTournaments();
                Assert.Contains("control CDControlButton \"Free\"", list);      // the seed's free tournament, listed first
                Assert.Contains("label \"+300\"", list);
                app.Tap("\"Free\"", 30);
                // The first confirm shows the join message; the second moves on to the race setup.
                Assert.Contains("You joined the tournament!", app.Tap("controls/btn_confirm", 40));
                app.Tap("controls/btn_confirm", 60);
                app.DismissHelp();
                app.Tap("\"Start\"", 90);
                app.Run("tap 400 240\nwait 100\ntap 600 100 300");          // start, then nitro
                Assert.Contains("Final time", Race.DriveToResult(app, 170));    // gas to the finish
                Assert.Contains("Result sent!", app.Tap("controls/btn_confirm", 40));
                // Exactly one submit with these parameters, so confirming the result sends it
                // once.
                Assert.Equal(1, fixture.Server.Count("tournaments_submit_result.php", "&a=3&b="));

                app.Tap("controls/btn_confirm", 60);
                app.Tap("\"History\"", 60);
                string history = app.DismissHelp();
                Assert.Contains("sprite prize1", history);
                Assert.Contains("label \"" + name + "\"", history);
                Assert.Matches("label \"\\d+:\\d\\d\\.\\d{3}\"", history);           // the winner's time
                // The detail dialog opens from the invisible slider over the winner's row, not
                // from a visible button.
                string detail = app.Tap("controls/value_slider_invisible", 60);
                Assert.Contains("sprite controls/device_android", detail);
                Assert.Contains("sprite body_front", detail);                 // the winner's car
            }
        }

        [Fact]
        public void JoinsRefusedForTheCarsOrForAnotherTournamentPayNothingAndLeaveTheListInUse()
        {
            using (var app = Shop.StartWithGold(fixture, licensed: true))
            {
                app.Tap("\"Car dealer\"", 40);
                foreach (string car in new[] { "Shannon", "Madeline" })      // a level-1 jeep and a level-2 mini
                {
                    // Swipes the dealer list up to six times until the car's name shows; if it
                    // never does, the car on screen is bought instead.
                    for (int i = 0; i < 6 && !app.Has("label \"" + car + "\""); i++)
                        app.Run("drag 600 240 200 240\nwait 30");
                    app.Tap("controls/btn_buy");
                    app.Tap("controls/btn_confirm", 30);
                }
                app.Tap("controls/btn_home", 40);
                app.RaceMenu();
                app.OpenTournaments();
                // 9800 is the gold left after both purchases; every later check expects this same
                // value, so a refused join must cost nothing.
                Assert.StartsWith("label \"9800\"", app.Gold());
                // Taken now, because earlier tests in this class may already have sent joins.
                int joins = fixture.Server.Count("tournaments_join.php");
                Assert.Contains("You have no car of the class", app.Tap("control CDControlButton \"150\"", 30));     // the seed's jeep level-2 tournament
                Assert.StartsWith("label \"9800\"", app.Gold());
                // No join request was sent, so the class check happens before any server call.
                Assert.Equal(joins, fixture.Server.Count("tournaments_join.php"));

                // The same player on a second device joins the free tournament, and one swipe there moves one of its three cars on.
                using (var other = App.Start(app.DataDir, fixture.Url))
                {
                    // This uses the same data directory as the first device, so it is the same
                    // player.
                    other.RaceMenu();
                    other.OpenTournaments();
                    other.Tap("\"Free\"", 30);
                    other.Tap("controls/btn_confirm", 40);
                    other.Tap("controls/btn_confirm", 60);
                    // Takes a one-word label whose position ends in 354. An empty match fails the
                    // next assertion.
                    string car = Regex.Match(other.DismissHelp(), "label \"(\\w+)\" @ \\d+,354 ").Groups[1].Value;
                    Assert.NotEmpty(car);
                    // After the swipe, that car's label must be off the screen.
                    Assert.DoesNotContain("label \"" + car + "\"", other.Run("drag 600 300 200 300 3\nwait 30"));
                }
                app.Run("drag 400 100 400 400\nwait 30");
                // This join is refused because the same player is already in the free tournament,
                // joined from the second device.
                app.Tap("control CDControlButton \"200\"", 30);
                string refused = app.Tap("controls/btn_confirm", 60);
                Assert.Contains("another tournament.", refused);
                Assert.Contains("control CDControlButton \"200\"", refused);      // the list is back, not the loading panel
                Assert.StartsWith("label \"9800\"", app.Gold());
            }
        }
    }

    public class AdsJobTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture fixture;
        public AdsJobTests(ServerFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void TheBannerShowsInMenusAndHidesDuringARace()
        {
            using (var app = App.Start(server: fixture.Url))
            {
                Assert.Contains("ads: banner crazydriving-banner shown", app.Output);
                app.RaceMenu();
                app.Tap("\"Single player\"", 60);
                app.DismissHelp();
                app.Tap("label \"1\"", 40);
                app.Tap("controls/btn_play", 60);
                app.DismissHelp();
                app.Tap("\"Start\"", 60);
                Assert.Contains("analytics: view GameScene", app.Output);
                // Output accumulates, so comparing the last positions tells which banner event
                // came most recently. A missing "hidden" gives -1 and fails.
                Assert.True(app.Output.LastIndexOf("banner crazydriving-banner hidden") > app.Output.LastIndexOf("banner crazydriving-banner shown"));
                app.Run("tap 400 240\nwait 60\nback\nwait 20");
                app.Tap("controls/btn_cancel", 60);                          // pause dialog: exit
                // Leaving the race through the pause dialog must show the banner again after its
                // last hiding.
                Assert.True(app.Output.LastIndexOf("banner crazydriving-banner shown") > app.Output.LastIndexOf("banner crazydriving-banner hidden"));
            }
        }
    }

    public class MoreJobsTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture fixture;
        public MoreJobsTests(ServerFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void TheLadderListsThePlayersAndShowsARivalsDetails()
        {
            string rival;
            using (var other = App.Start(server: fixture.Url, device: "ladder-rival"))
                rival = Regex.Match(other.RaceMenu(), "label \"(Player\\d+)\"").Groups[1].Value;
            using (var app = App.Start(server: fixture.Url, device: "ladder-me"))
            {
                app.RaceMenu();
                app.Tap("\"Rankings\"", 60);
                string ladder = app.DismissHelp();
                Assert.Contains("label \"Points\"", ladder);
                // First throws if the rival's row is missing, which fails the test.
                string row = ladder.Split('\n').First(l => l.Contains("label \"" + rival + "\""));
                float y = App.Box(row)[1];
                // The button belongs to the rival's row only when its top edge equals the row's
                // exactly.
                string button = ladder.Split('\n').First(l => l.Contains("controls/btn_player") && App.Box(l)[1] == y);
                float[] b = App.Box(button);
                // Taps the button's centre: a box [700, 200, 60, 40] gives "tap 730 220".
                string detail = app.Run("tap " + (b[0] + b[2] / 2) + " " + (b[1] + b[3] / 2) + "\nwait 60");
                Assert.Contains("sprite controls/device_android", detail);
                // One label is the ladder row and one is the opened dialog; a third would mean
                // something else shows the name.
                Assert.Equal(2, detail.Split('\n').Count(l => l.Contains("label \"" + rival + "\"")));    // its row and the dialog
                Assert.Equal(1, fixture.Server.Count("player_details.php", "&a=" + rival));
            }
        }

        [Fact]
        public void ADataTransferSavesTheStatsInAPicturePostsThemAndBlocksOnlinePlay()
        {
            using (var app = App.Start(server: fixture.Url, device: "transfer-device"))    // the seed's DTT device: both copies, blocked
            {
                string menu = app.RaceMenu();
                Assert.Contains("control CDControlButton \"Challenges\" controls/std_button_disabled", menu);
                Assert.Contains("label \"Please update the app\\nto keep playing online.\"", menu);
                byte[] picture = File.ReadAllBytes(app.File("Pictures", "tuningcars_transfer_item.jpg"));
                // The file must begin with the two-byte start marker that every JPEG file begins
                // with.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, picture.Take(2));
                // One post whose body holds a DataTransferItem, so the stats were sent once.
                Assert.Equal(1, fixture.Server.Count("player_store_data_transfer.php", "<DataTransferItem"));

                app.Tap("controls/btn_confirm", 20);
                Assert.Contains("intent: android.intent.action.VIEW market://details?id=00000000-0000-0000-0000-000000000000", app.Output);
            }
        }

        [Fact]
        public void OnlyAPaidPurchaseCreditsItsGoldOnceAndRemovingAdsLasts()
        {
            string data;
            using (var app = App.Start(server: fixture.Url, device: "buyer"))
            {
                data = app.DataDir;
                app.RaceMenu();
                app.Tap("controls/coin_box", 60);
                Assert.Contains("label \"$2.99\"", app.DismissHelp());
                Assert.Contains("billing: product ctr_gld_004 \"20000 Gold (Racing Game)\" $2.99", app.Output);

                app.Tap("label \"20000 Gold\"", 40);
                Assert.Contains("billing: purchase ctr_gld_004 cancelled", app.Output);
                // With no paid mark, the purchase ends cancelled and the gold stays 0.
                Assert.Contains("label \"0\"", app.Gold());
            }
            // Same data and device, with the next purchase of each listed product marked paid.
            // Only one gold purchase can succeed, so the second tap below must leave the gold
            // unchanged.
            using (var app = App.Start(data, fixture.Url, "buyer", paid: "ctr_gld_004,ctr_ads_001"))
            {
                app.RaceMenu();
                app.Tap("controls/coin_box", 60);
                Assert.Contains("Purchase complete.", app.Tap("label \"20000 Gold\"", 40));
                Assert.Contains("label \"20000\"", app.Gold());
                // The receipt submit carries the product, its title, its price and a receipt
                // string beginning with the product id.
                Assert.Equal(1, fixture.Server.Count("iap_submit_receipt.php", "&a=ctr_gld_004&b=20000 Gold (Racing Game)&c=$2.99&d=receipt-ctr_gld_004-"));
                app.Tap("controls/btn_confirm", 20);
                app.Tap("label \"20000 Gold\"", 40);                          // paid once only
                Assert.Contains("label \"20000\"", app.Gold());

                // Drags the list down to bring the Remove Ads row into view.
                app.Run("drag 400 100 400 400\nwait 30");
                app.Tap("label \"Remove Ads\"", 40);
                Assert.Contains("ads: banner crazydriving-banner removed", app.Output);
            }
            using (var again = App.Start(data, fixture.Url, "buyer"))
            {
                again.RaceMenu();
                // A fresh start without paid marks still shows no banner event at all, so the ad
                // removal was kept in the data directory, as was the gold.
                Assert.DoesNotContain("ads: banner", again.Output);
                Assert.Contains("label \"20000\"", again.Gold());
            }
        }

        [Fact]
        public void APushShowsANotificationAndAToastAndAsksForANewLogin()
        {
            using (var app = App.Start(server: fixture.Url, device: "push-device"))
            {
                app.RaceMenu();
                Assert.Equal(1, fixture.Server.Count("player_login.php", "&a=1&b=reg-421687530955-push-device&"));
                // Snapshot taken after the first login, so later checks count only logins caused
                // by this test.
                int logins = fixture.Server.Count("player_login.php");
                app.Tap("\"Rankings\"", 60);
                app.DismissHelp();
                app.Run("back\nwait 60");
                Assert.Equal(logins, fixture.Server.Count("player_login.php"));     // no push, no new login

                // Injecting a push shows its text on screen at once.
                Assert.Contains("label \"Your results are in\"", app.Run("push Your results are in\nwait 10"));
                Assert.Matches("notification 1: .*: Your results are in", app.Output);
                app.Tap("\"Rankings\"", 60);
                app.Run("back\nwait 60");
                // After the push, the next visit to the race menu logs in exactly once more.
                Assert.Equal(logins + 1, fixture.Server.Count("player_login.php"));
            }
        }
    }
}
