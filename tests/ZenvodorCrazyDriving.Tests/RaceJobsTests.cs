using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using Zenvodor.CrazyDrivingBase.Domain;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>Ways into a race and through it, as a player goes (races run in real time: 30 frames a second).</summary>
    static class Race
    {
        public const string Gas = "tap 600 300 ";     // right half, above the nitro zone, held N frames
        public const string Nitro = "tap 600 60 ";
        public const string Brake = "tap 200 300 ";

        // Race menu, single player, the first stage's details dialog.
        public static string OpenStage1(App app)
        {
            app.Tap("\"Race\"", 40);
            app.Tap("\"Single player\"", 40);
            app.DismissHelp();
            return app.Run("tap 127 331\nwait 30");
        }

        // From the details dialog: play, vehicle selection, start, the race's help panel dismissed.
        public static string Start(App app)
        {
            app.Tap("controls/btn_play", 70);
            app.DismissHelp();
            app.Tap("\"Start\"", 40);
            return app.Run("tap 400 240\nwait 5");
        }

        // Taps the middle of the last screen line holding text: the one drawn on top, as a dialog's button is.
        public static string TapTop(App app, string text, int waitFrames)
        {
            float[] b = App.Box(app.Screen.Split('\n').Last(l => l.Contains(text) && l.Contains(" @ ")));
            return app.Run("tap " + (int)(b[0] + b[2] / 2) + " " + (int)(b[1] + b[3] / 2) + "\nwait " + waitFrames);
        }

        // The text of the label drawn right after the first line holding what (the title bar's gold and points boxes).
        public static string After(string screen, string what)
        {
            return screen.Split('\n').SkipWhile(l => !l.Contains(what)).Skip(1).First(l => l.StartsWith("label ")).Split('"')[1];
        }

        // The race HUD: score, time left ("m:ss"), speed and the nitro bar's width.
        public static int Score(string screen) { return int.Parse(After(screen, "game/game_score_icon").Replace(",", "")); }
        public static string TimeLeft(string screen) { return screen.Split('\n').Select(l => l.Split('"')).Last(p => p.Length > 1 && p[0] == "label " && Regex.IsMatch(p[1], @"^\d:\d\d$"))[1]; }
        public static int Speed(string screen) { return int.Parse(After(screen, "game/hudbar")); }
        public static float NitroLeft(string screen) { return App.Box(screen.Split('\n').First(l => l.StartsWith("sprite game/hudbar")))[2]; }

        // Holds gas, letting go now and then so the nose comes down, until the result dialog shows or maxSeconds pass.
        public static string DriveToResult(App app, int maxSeconds)
        {
            for (int s = 0; s < maxSeconds && !app.Has("\"Race result\""); s += 5)
                app.Run(Gas + "60\nwait 10\n" + Gas + "60\nwait 10");
            return app.Run("wait 90");     // the crown and prize boxes pop in
        }
    }

    public class SinglePlayerJobTests
    {
        [Fact]
        public void TheFirstStageWonPaysItsPrizeOnceAndOpensTheNextStage()
        {
            string data;
            using (var app = App.Start())
            {
                app.Tap("\"Race\"", 40);
                string tiles = app.Tap("\"Single player\"", 40);
                tiles = app.DismissHelp();
                Assert.Contains("sprite controls/square_item_bg01 @ 72,276", tiles);             // stages 1 and 2 open
                Assert.Contains("sprite controls/square_item_bg01 @ 216,276", tiles);
                Assert.Contains("sprite controls/square_item_lock_bg01 @ 361,276", tiles);       // stage 3 locked: no dialog
                Assert.DoesNotContain("controls/btn_play", app.Run("tap 416 331\nwait 30"));

                string details = app.Run("tap 127 331\nwait 30");
                Assert.Contains("label \"1 - Speed\"", details);
                Assert.Contains("label \"+250\"", details);
                Assert.Contains("label \"+10\"", details);
                app.Tap("controls/btn_play", 70);
                Assert.Contains("label \"Default\"", app.DismissHelp());                         // vehicle selection: the car's tunings
                app.Tap("\"Start\"", 40);
                app.Run("tap 400 240\nwait 5");

                string result = Race.DriveToResult(app, 165);
                Assert.Contains("sprite controls/icon_ok", result);
                Assert.Contains("label \"Time bonus: -", result);
                Assert.Contains("label \"+250\"", result);
                string stages = app.Tap("controls/btn_confirm", 60);
                Assert.Equal("250", Race.After(stages, "controls/coin_box"));
                Assert.Equal("10", Race.After(stages, "controls/points_box"));
                Assert.Contains("sprite controls/square_item_green_bg01 @ 72,276", stages);     // won: no second go, no second prize
                Assert.Contains("sprite controls/square_item_bg01 @ 361,276", stages);          // stage 3 open
                Assert.DoesNotContain("controls/btn_play", app.Run("tap 127 331\nwait 30"));
                data = app.DataDir;
            }
            using (var app = App.Start(data))
                Assert.Equal("250", Race.After(app.Tap("\"Race\"", 40), "controls/coin_box"));      // the prize was saved
        }
    }
}

namespace ZenvodorCrazyDriving.Tests
{
    [Collection("AppData")]     // the progress is saved through the game's own UserStats in this process
    public class SinglePlayerTrialTests
    {
        [Fact]
        public void TheTrialOpensChallengesUpToNumberThreeAndRefusesLaterOnesWithTheStorePage()
        {
            string data = Path.Combine(Path.GetTempPath(), "cdapp-" + Guid.NewGuid().ToString("N"));
            Android.App.Host.Configure(data, null);
            var stats = UserStats.Load();
            stats.CompletedSPChallenges.AddRange(new[] { 0, 1, 2 });      // the first three won: numbers 3 and 4 open
            stats.Save();
            using (var app = App.Start(data))
            {
                app.Tap("\"Race\"", 40);
                app.Tap("\"Single player\"", 40);
                app.DismissHelp();
                Assert.Contains("controls/btn_play", app.Tap("label \"4\"", 30));          // number 3: its details
                app.Tap("controls/btn_cancel", 30);
                string refused = app.Tap("label \"5\"", 30);                               // number 4: the trial's dialog
                Assert.Contains("label \"in the trial version.\"", refused);
                Assert.DoesNotContain("controls/btn_play", refused);
                app.Tap("controls/btn_confirm", 30);
                Assert.Contains("intent: android.intent.action.VIEW market://details?id=zenvodor.crazydrivinglite.monodroid", app.Output);
            }
        }
    }

    public class TuningJobTests
    {
        [Fact]
        public void ANamedConfigurationIsSavedTestDrivenAndDeleted()
        {
            string data, percent;
            using (var app = App.Start())
            {
                app.Tap("\"Garage\"", 70);
                app.DismissHelp();
                app.Tap("\"Tuning\"", 70);
                app.DismissHelp();
                app.Tap("\"New\"", 10);
                Assert.Contains("keyboard: Configuration name", app.Output);
                Assert.Contains("\"New\" controls/std_button_green @ 80,", app.Run("type \nwait 30"));     // an empty name is refused
                app.Tap("\"New\"", 10);
                Assert.Contains("label \"General\" @ 568,", app.Run("type Drift\nwait 30"));
                app.Tap("\"General\"", 30);
                app.Tap("controls/btn_zoom_in", 5);                                            // the first value's plus button
                string values = app.Run("tap 700 292\nwait 5");                                 // the second value's slider, near its right end
                Assert.Contains("label \"+0.2%\"", values);
                percent = values.Split('\n').First(l => l.StartsWith("label \"+") && !l.Contains("+0.2%")).Split('"')[1];
                app.Tap("controls/btn_confirm", 30);

                app.Tap("\"Test run\"", 40);
                Assert.Contains("label \"Tap to start\"", app.Screen);
                app.Run("tap 400 240\nwait 100\n" + Race.Gas + "600");                         // the test track's finish: back to tuning, no result
                Assert.Contains("label \"General\"", app.Run("wait 120"));
                Assert.Contains("label \"Drift\" @ 5", app.Tap("controls/std_button_back", 30));
                data = app.DataDir;
            }
            using (var app = App.Start(data))
            {
                app.Tap("\"Garage\"", 70);
                app.Tap("\"Tuning\"", 70);
                app.Tap("\"Drift\"", 30);
                Assert.Contains("label \"" + percent + "\"", app.Tap("\"General\"", 30));
                app.Tap("controls/btn_cancel", 30);
                app.Tap("controls/btn_delete", 20);
                Assert.Contains("label \"configuration?\"", app.Screen);
                Assert.DoesNotContain("\"Drift\"", Race.TapTop(app, "controls/btn_confirm", 30));
            }
        }
    }

    public class RaceJobTests
    {
        [Fact]
        public void PedalsTimerPickupsPauseAndTimeRunningOut()
        {
            using (var app = App.Start())
            {
                Race.OpenStage1(app);
                string race = Race.Start(app);
                Assert.Equal("2:50", Race.TimeLeft(race));
                race = app.Run("wait 120\n" + Race.Gas + "150");                                // the countdown, then gas
                Assert.True(Race.Speed(race) > 20, race);
                Assert.True(Race.Score(race) > 0);                                               // pickups and bonuses
                Assert.Contains("Top speed", race);
                race = app.Run(Race.Nitro + "45");
                Assert.True(Race.Speed(race) > 60, race);
                Assert.True(Race.NitroLeft(race) < 100);
                race = app.Run(Race.Brake + "45");
                Assert.True(Race.Speed(race) < 20, race);
                string left = Race.TimeLeft(race);
                Assert.NotEqual("2:50", left);

                Assert.Contains("label \"Game paused\"", app.Run("back\nwait 60"));
                Assert.Equal(left, Race.TimeLeft(app.Screen));                                  // the clock stops while paused
                Assert.DoesNotContain("Game paused", app.Tap("controls/btn_play", 40));
                Assert.NotEqual(left, Race.TimeLeft(app.Screen));
                app.Run("back\nwait 30");
                race = app.Tap("controls/btn_retry", 40);
                Assert.Equal("2:50", Race.TimeLeft(race));
                Assert.Equal(0, Race.Score(race));

                for (int i = 0; i < 6; i++) race = app.Run("wait 900");                           // the car stands: time runs out
                Assert.Contains("label \"Time expired!\"", race);
                Assert.Contains("controls/btn_retry", race);
                race = app.Tap("controls/btn_retry", 40);
                Assert.Equal("2:50", Race.TimeLeft(race));
                app.Run("back\nwait 30");
                string stages = app.Tap("controls/btn_cancel", 40);                              // exit: back to the stages
                Assert.Equal("0", Race.After(stages, "controls/coin_box"));
                Assert.Contains("sprite controls/square_item_bg01 @ 72,276", stages);
            }
        }
    }
}
