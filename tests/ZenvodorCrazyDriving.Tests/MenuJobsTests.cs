/*
 * Runs the app end to end through App: each test starts a process, taps and waits by screen text,
 * and asserts on the printed screen and output. Most tests then restart on the same data folder to
 * check what was kept. Screens reads switch states, taps switches by row and counts or finds
 * printed lines. MainMenuTests cover the review prompt, the outside links and the settings.
 * GarageTests buy a car against a server fixture and browse the garage, and HelpLadyTests follow
 * when the help lady appears.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenvodorCrazyDriving.Tests
{
    static class Screens
    {
        // The on/off titles of the screen's switches, top to bottom.
        public static string[] Switches(string screen)
        {
            // Takes the text between the first pair of double quotes on each CCControlSwitch line.
            return screen.Split('\n').Where(l => l.StartsWith("control CCControlSwitch")).Select(l => l.Split('"')[1]).ToArray();
        }

        /// <summary>
        /// Taps the centre of the switch at the given 0-based row, cut to whole pixels, then waits
        /// 10 frames. ElementAt throws if row is past the last switch.
        /// </summary>
        public static string TapSwitch(App app, int row)
        {
            string line = app.Screen.Split('\n').Where(l => l.StartsWith("control CCControlSwitch")).ElementAt(row);
            float[] b = App.Box(line);
            return app.Run("tap " + (int)(b[0] + b[2] / 2) + " " + (int)(b[1] + b[3] / 2) + "\nwait 10");
        }

        /// <summary>
        /// The text is escaped so it counts literal, non-overlapping matches; for example, two
        /// store intents in the output give 2.
        /// </summary>
        public static int Count(string text, string what) { return Regex.Matches(text, Regex.Escape(what)).Count; }

        // The last printed line that starts with prefix.
        public static string Last(string output, string prefix) { return output.Split('\n').Select(l => l.Trim()).LastOrDefault(l => l.StartsWith(prefix)); }
    }

    public class MainMenuTests
    {
        /// <summary>
        /// The start of the line printed each time the app opens a store page, counted to see how
        /// often that happened.
        /// </summary>
        const string Store = "intent: android.intent.action.VIEW market://details?id=";

        [Fact]
        public void TheReviewPromptIsAskedOnceAndRateAndFacebookOpenTheirPages()
        {
            string data;
            // With toMainMenu false the test meets the review prompt itself instead of Start
            // answering no.
            using (var app = App.Start(toMainMenu: false))
            {
                app.Run("wait 90");
                Assert.Contains("controls/btn_cancel", app.DismissHelp());
                app.Tap("controls/btn_confirm");                 // yes: the store's rating page
                Assert.Equal(1, Screens.Count(app.Output, Store));
                // The rate button opens the store a second time, and the Facebook button prints
                // its own intent.
                app.Tap("controls/btn_rate");
                app.Tap("controls/btn_facebook");
                Assert.Equal(2, Screens.Count(app.Output, Store));
                Assert.Contains("intent: android.intent.action.VIEW https://www.facebook.com/", app.Output);
                data = app.DataDir;
            }
            // Second run on the same data folder: neither the prompt nor the help lady returns
            // after the 90-frame wait.
            using (var app = App.Start(data, toMainMenu: false))
            {
                string menu = app.Run("wait 90");
                Assert.DoesNotContain("controls/btn_cancel", menu);
                Assert.DoesNotContain("controls/help_lady", menu);
            }
        }

        [Fact]
        public void SettingsAreSavedAndTakeEffect()
        {
            string data;
            using (var app = App.Start())
            {
                // Six switches, only the fifth off by default. The taps below leave each one
                // flipped for the restart.
                Assert.Equal(new[] { "on", "on", "on", "on", "off", "on" }, Screens.Switches(app.Tap("controls/btn_settings")));
                // Row 0 is music: off stops it, on restarts the title music, and the third tap
                // leaves it off.
                Screens.TapSwitch(app, 0);
                Assert.Equal("audio: music stopped", Screens.Last(app.Output, "audio: music"));
                Screens.TapSwitch(app, 0);
                Assert.Equal("audio: music sounds/music/music_title", Screens.Last(app.Output, "audio: music"));
                Screens.TapSwitch(app, 0);
                // Flips rows 1 to 5, so the fifth turns on and the others turn off.
                for (int row = 1; row < 6; row++) Screens.TapSwitch(app, row);
                app.Run("push Results are in\nwait 5");
                Assert.DoesNotContain("notification", app.Output);          // notifications off: the push channel is closed
                data = app.DataDir;
            }
            using (var app = App.Start(data))
            {
                // The restart reads the flipped states back from the data folder.
                Assert.Equal(new[] { "off", "off", "off", "off", "on", "off" }, Screens.Switches(app.Tap("controls/btn_settings")));
                Assert.DoesNotContain("audio: music", app.Output);          // music off
                Assert.DoesNotContain("audio: effect", app.Output);         // sound effects off: the buttons stay silent
                // Row 3 turns notifications back on, so the next push prints a numbered
                // notification and shows its text on screen.
                Screens.TapSwitch(app, 3);
                app.Run("push Results are in\nwait 5");
                Assert.Contains("notification 1: ", app.Output);
                Assert.Contains("label \"Results are in\"", app.Screen);
            }
        }
    }

    public class GarageTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;

        public GarageTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void SwipeStatsAndPictureOfOwnedCarsAndTheChoiceIsKept()
        {
            string data;
            using (var app = Shop.StartWithGold(server, licensed: true))
            {
                app.Tap("Car dealer", 40);
                app.Tap("controls/btn_buy");                      // the dealer's first car, for 750 gold
                app.Tap("controls/btn_confirm", 40);
                app.Tap("controls/btn_home", 40);
                string garage = app.Tap("Garage", 40);
                // The first visit to the garage shows its help lady.
                Assert.Contains("controls/help_lady", garage);
                garage = app.DismissHelp();
                Assert.Contains("label \"Jessica\"", garage);    // the car just bought
                Assert.Contains("label \"Lynn\"", app.Run("drag 300 240 100 240 4\nwait 30"));      // one swipe of four moves, one car on

                string stats = app.Tap("Stats", 40);
                Assert.Contains("label \"Top speed\"", stats);
                Assert.Contains("control CCControlSlider \"15\"", stats);
                // back returns from the stats screen to the garage before the picture button is
                // tapped.
                app.Run("back\nwait 30");

                Assert.Contains("label \"Picture saved.\"", app.Tap("controls/btn_picture"));
                // Exactly one file lands in the data folder's Pictures folder, so one tap saved
                // one picture.
                Assert.Single(Directory.GetFiles(app.File("Pictures", "")));
                data = app.DataDir;
            }
            // Restart on the same data: the garage opens on Lynn, the car last swiped to, so the
            // choice was kept.
            using (var app = App.Start(data))
                Assert.Contains("label \"Lynn\"", app.Tap("Garage", 40));
        }
    }

    public class HelpLadyTests
    {
        [Fact]
        public void TheHelpLadyShowsOncePerScreenAndAgainFromTheHelpButton()
        {
            string data;
            using (var app = App.Start())
            {
                // The first garage visit shows her; once she is dismissed and the screen is left,
                // returning shows nothing.
                Assert.Contains("controls/help_lady", app.Tap("Garage", 40));
                Assert.DoesNotContain("controls/help_lady", app.DismissHelp());
                app.Run("back\nwait 40");
                Assert.DoesNotContain("controls/help_lady", app.Tap("Garage", 40));
                // The help button brings her back on demand.
                Assert.Contains("controls/help_lady", app.Tap("controls/btn_help"));
                app.DismissHelp();
                data = app.DataDir;
            }
            // With the data kept, a long wait shows her neither on the main menu nor in the
            // garage.
            using (var app = App.Start(data, toMainMenu: false))
            {
                Assert.DoesNotContain("controls/help_lady", app.Run("wait 130"));
                Assert.DoesNotContain("controls/help_lady", app.Tap("Garage", 40));
            }
        }
    }
}
