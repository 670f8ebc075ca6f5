/*
 * Drives the shop screens of the running app through script commands and checks what they show
 * afterwards. The Shop helpers find a widget by filtering the screen dump to lines that carry a
 * box (" @ ") and lie in view. They then tap the middle of that box, or read the colour from the
 * colour wheel's line. Each helper reads app.Screen as the previous command left it, so every step
 * sees the result of the one before. StartWithGold, and the car dealer test by hand, buy 20000
 * gold, so later gold checks subtract prices from 20000.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>Steps the shop tests share.</summary>
    static class Shop
    {
        /// <summary>A new player starts with no gold: this one buys 20000 in the store, a purchase the test's own call marks paid
        /// (licensed: so is the app's licence).</summary>
        public static App StartWithGold(ServerFixture server, bool licensed = false)
        {
            var app = App.Start(null, server.Url, paid: "ctr_gld_010", licensed: licensed);
            // Shop.Tap rather than app.Tap: a missing button fails with the whole screen in the
            // message.
            Tap(app, "\"Car dealer\"");
            app.DismissHelp();
            ToStoreAndBuy(app);
            app.Tap("controls/btn_home", 40);
            // The app is handed back still running; the caller's using block disposes of it.
            return app;
        }

        /// <summary>From a title bar: the store, 20000 gold bought, back.</summary>
        public static void ToStoreAndBuy(App app)
        {
            // Goes through the title bar's coin box, so it needs a screen that has one
            // (StartWithGold calls it from the car dealer).
            app.Tap("controls/coin_box", 60);
            app.DismissHelp();
            app.Tap("iap/CTRGLD010", 60);
            app.Tap("controls/btn_confirm");
            app.Run("back\nwait 40");
        }

        /// <summary>The lines of the last screen holding text and lying on the screen (not slid off to the side).</summary>
        public static string[] OnScreen(App app, string text)
        {
            // App.Box parses every kept line, so lines without " @ " are dropped first. A left
            // edge at x 800 or more counts as off screen, which hides slid-out panels that still
            // appear in the dump.
            return app.Screen.Split('\n').Where(l => l.Contains(text) && l.Contains(" @ ") && App.Box(l)[0] < 800).ToArray();
        }

        /// <summary>Taps the middle of the first on-screen line holding text, held for hold frames.</summary>
        public static string Tap(App app, string text, int waitFrames = 40, int hold = 0)
        {
            // FirstOrDefault passes null on to TapLine, whose assert reports it.
            return TapLine(app, OnScreen(app, text).FirstOrDefault(), text, waitFrames, hold);
        }

        /// <summary>Taps the first line holding text that lies wholly inside the shops' lists (86 to 394 high).</summary>
        public static string TapInList(App app, string text)
        {
            // A line is kept only if its box spans y 86 to 394 in full. For example, a box at y
            // 370 with height 40 ends at 410 and is passed over for the next match.
            return TapLine(app, OnScreen(app, text).FirstOrDefault(l => App.Box(l)[1] >= 86 && App.Box(l)[1] + App.Box(l)[3] <= 394), text, 40, 0);
        }

        static string TapLine(App app, string line, string text, int waitFrames, int hold)
        {
            // Fails with the text searched for and the whole screen, which says more than a null
            // reference from App.Box would.
            Assert.True(line != null, "not on screen: " + text + "\n" + app.Screen);
            float[] b = App.Box(line);
            // Taps the box's centre, formatted with the invariant culture so a decimal comma never
            // splits a number in the script. For example, box 100,200,60,40 with hold 30 gives
            // "tap 130 220 30" then "wait 40"; a zero hold leaves the count off.
            return app.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}{2}\nwait {3}", b[0] + b[2] / 2, b[1] + b[3] / 2, hold > 0 ? " " + hold : "", waitFrames));
        }

        /// <summary>Taps just under the top of a line's box (the list's last row is cut by the list's bottom edge).</summary>
        public static string TapTop(App app, string text)
        {
            // First throws when nothing matches, without the screen dump that Tap gives.
            float[] b = App.Box(OnScreen(app, text).First());
            // Aims two units inside the edge at y + height, the box's top per the summary, so the
            // tap lands on the visible part of a clipped row. The wait here is fixed at 40 frames.
            return app.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}\nwait 40", b[0] + b[2] / 2, b[1] + b[3] - 2));
        }

        /// <summary>Touches the on-screen colour wheel at an angle (degrees) near its rim; returns the colour it then shows.</summary>
        public static string Pick(App app, double angle)
        {
            float[] b = App.Box(OnScreen(app, "CCControlColourPicker").First());
            // The radius is 45% of the wheel's width, inside the rim. For example, box
            // 300,100,200,200 at 180 degrees gives r 90 and "tap 310 200".
            double r = b[2] * 0.45, a = angle * Math.PI / 180;
            app.Run(string.Format(CultureInfo.InvariantCulture, "tap {0:0} {1:0}\nwait 5", b[0] + b[2] / 2 + r * Math.Cos(a), b[1] + b[3] / 2 + r * Math.Sin(a)));
            return Picker(app);
        }

        /// <summary>The colour the on-screen colour wheel shows.</summary>
        public static string Picker(App app)
        {
            // Takes the first quoted value on the wheel's line that begins with '#', such as
            // "#ffffff".
            return Regex.Match(OnScreen(app, "CCControlColourPicker").First(), "\"(#\\w+)\"").Groups[1].Value;
        }

        /// <summary>The lines holding text drawn on the car (left of the lists).</summary>
        public static string[] OnCar(App app, string text)
        {
            // The same filter as OnScreen, but with the left edge below x 480, where the car is
            // drawn.
            return app.Screen.Split('\n').Where(l => l.Contains(text) && l.Contains(" @ ") && App.Box(l)[0] < 480).ToArray();
        }

        public static void ToGarage(App app)
        {
            Tap(app, "\"Garage\"");
            app.DismissHelp();
        }
    }

    /// <summary>
    /// xunit builds one ServerFixture for the whole class and passes it to each test's constructor.
    /// </summary>
    public class CarDealerTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;
        public CarDealerTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void A_car_bought_for_gold_is_owned_and_selected_without_enough_gold_the_store_is_offered_and_the_trial_sells_none()
        {
            string data;
            // Paid and licensed: the gold purchase goes through and the full version sells cars.
            using (var app = App.Start(null, server.Url, paid: "ctr_gld_010", licensed: true))
            {
                // Read first, so the second start below loads this run's saved progress.
                data = app.DataDir;
                app.Tap("\"Car dealer\"", 40);
                Assert.Contains("label \"Jessica\"", app.DismissHelp());
                Assert.Contains("label \"Not enough gold.\"", app.Tap("controls/btn_buy"));
                // Here the store is reached from the not-enough-gold dialog, not the coin box, so
                // ToStoreAndBuy's first step does not fit and its remaining steps are written out.
                Assert.Contains("label \"20000 Gold\"", app.Tap("controls/btn_confirm", 40));      // the store
                app.DismissHelp();
                app.Tap("iap/CTRGLD010", 60);
                app.Tap("controls/btn_confirm");
                app.Run("back\nwait 40");

                string confirm = app.Tap("controls/btn_buy");
                Assert.Contains("label \"Buy Jessica\"", confirm);
                Assert.Contains("label \"for $750?\"", confirm);
                app.Run("drag 600 240 200 240\nwait 30");            // a flick while the dialog is open changes no car
                string dealer = app.Tap("controls/btn_confirm", 30);
                // Jessica costs 750, so 20000 - 750 = 19250 is left.
                Assert.Contains("label \"19250\"", dealer);            // the title bar's gold
                Assert.DoesNotContain("label \"Jessica\"", dealer);    // no longer for sale: the next car shows
                Assert.Contains("control CDControlButton \"1,000\" controls/btn_buy", dealer);
            }
            // Neither paid nor licensed is passed on this start.
            using (var app = App.Start(data, server.Url))      // a plain start: the trial, whatever the gold
            {
                Shop.ToGarage(app);
                Assert.Contains("label \"Jessica\"", app.Screen);
                app.Tap("controls/btn_home", 40);
                Shop.Tap(app, "\"Car dealer\"");
                // The trial refuses to sell. Confirming leaves the gold at 19250 and opens the
                // store page through a VIEW intent.
                Assert.Contains("label \"in the trial version.\"", app.Tap("controls/btn_buy"));
                Assert.Contains("label \"19250\"", app.Tap("controls/btn_confirm"));
                Assert.Contains("intent: android.intent.action.VIEW market://details?id=zenvodor.crazydrivinglite.monodroid", app.Output);
            }
        }
    }

    public class PaintShopTests
    {
        [Fact]
        public void Body_glass_and_rims_recoloured_are_kept_on_confirm_and_restored_on_cancel()
        {
            string data, body, glass, rims;
            using (var app = App.Start(null, null))
            {
                data = app.DataDir;
                Shop.ToGarage(app);
                Shop.Tap(app, "\"Customize\"");
                Shop.Tap(app, "\"Colors\"");
                app.DismissHelp();
                Shop.Tap(app, "\"Body\"");
                // Picks a new body colour and cancels; reopening Body must then show the colour
                // from before.
                string before = Shop.Picker(app);
                Assert.NotEqual(before, Shop.Pick(app, 180));
                Shop.Tap(app, "controls/btn_cancel");
                Shop.Tap(app, "\"Body\"");
                Assert.Equal(before, Shop.Picker(app));

                // Each part gets its own angle on the wheel; glass and rims are compared to check
                // that the picks differ.
                body = Shop.Pick(app, 180);
                Shop.Tap(app, "controls/btn_confirm");
                Shop.Tap(app, "\"Glass\"");
                glass = Shop.Pick(app, 270);
                Shop.Tap(app, "controls/btn_confirm");
                Shop.Tap(app, "\"Rims\"");
                rims = Shop.Pick(app, 0);
                Shop.Tap(app, "controls/btn_confirm");
                // Reopening Body after the other two confirms checks that they did not overwrite
                // it.
                Shop.Tap(app, "\"Body\"");
                Assert.Equal(body, Shop.Picker(app));
                Assert.NotEqual(glass, rims);
            }
            using (var app = App.Start(data, null))
            {
                Shop.ToGarage(app);
                Shop.Tap(app, "\"Customize\"");
                Shop.Tap(app, "\"Colors\"");
                // In the restarted app each part must show its saved colour; cancel closes each
                // picker without changing anything.
                foreach (var part in new[] { Tuple.Create("Body", body), Tuple.Create("Glass", glass), Tuple.Create("Rims", rims) })
                {
                    Shop.Tap(app, "\"" + part.Item1 + "\"");
                    Assert.Equal(part.Item2, Shop.Picker(app));
                    Shop.Tap(app, "controls/btn_cancel");
                }
            }
        }
    }

    public class DecalsShopTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;
        public DecalsShopTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void A_bought_vinyl_is_moved_rotated_zoomed_and_coloured_applied_at_most_ten_times_and_removed()
        {
            // Starting from 20000 gold, the vinyl's price is checked by subtraction: 20000 - 250 =
            // 19750.
            using (var app = Shop.StartWithGold(server))
            {
                Shop.ToGarage(app);
                Shop.Tap(app, "\"Customize\"");
                Shop.Tap(app, "\"Vinyls\"");
                app.DismissHelp();
                Assert.Contains("label \"for $250?\"", Shop.Tap(app, "controls/btn_buy_item", 30));
                Assert.Contains("label \"19750\"", Shop.Tap(app, "controls/btn_confirm"));     // the title bar's gold
                // Buying does not apply the vinyl: no vinyl sprite is on the car yet.
                Assert.Empty(Shop.OnCar(app, "sprite parts/dec-show-"));

                Shop.Tap(app, "\"Apply\"");
                float[] start = App.Box(Shop.OnCar(app, "sprite parts/dec-show-").Single());
                // Drags from the vinyl's centre by +40 in x and +20 in y; the check below asks for
                // at least half of each.
                app.Run(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}\nwait 10", start[0] + start[2] / 2, start[1] + start[3] / 2, start[0] + start[2] / 2 + 40, start[1] + start[3] / 2 + 20));
                float[] moved = App.Box(Shop.OnCar(app, "sprite parts/dec-show-").Single());
                Assert.True(moved[0] > start[0] + 20 && moved[1] > start[1] + 10, "moved: " + string.Join(",", moved));
                // hold 30 keeps the zoom button down for 30 frames; the width must then grow by
                // more than 20%.
                Shop.Tap(app, "controls/btn_zoom_in", 5, 30);
                float[] zoomed = App.Box(Shop.OnCar(app, "sprite parts/dec-show-").Single());
                Assert.True(zoomed[2] > moved[2] * 1.2f, "zoomed: " + zoomed[2]);
                Shop.Tap(app, "controls/btn_rotate_clock", 5, 30);
                float[] turned = App.Box(Shop.OnCar(app, "sprite parts/dec-show-").Single());
                Assert.True(turned[2] > zoomed[2] * 1.1f, "rotated: " + turned[2]);     // a turned square has a wider box

                // The first confirm ends placement and opens colour editing, with the wheel and
                // the opacity slider.
                Shop.Tap(app, "controls/btn_confirm");
                string colour = Shop.Pick(app, 180);
                Assert.NotEqual("#ffffff", colour);
                float[] slider = App.Box(Shop.OnScreen(app, "CCControlSlider").First());
                app.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}\nwait 5", slider[0] + slider[2] / 4, slider[1] + slider[3] - 2));
                // 25 + (255 - 25) / 4 = 82.5, so the shown value starts with "82".
                Assert.Contains("control CCControlSlider \"82", app.Screen);      // opacity about a quarter of 25..255
                // Changing the opacity leaves the picked colour unchanged.
                Assert.Equal(colour, Shop.Picker(app));
                Shop.Tap(app, "controls/btn_confirm");
                // Assert.Equal compares the arrays element by element, so the applied vinyl keeps
                // the exact position and size it had while editing.
                Assert.Equal(turned, App.Box(Shop.OnCar(app, "sprite parts/dec-show-").Single()));    // applied where and as large as edited
                Assert.Single(Shop.OnScreen(app, "\"Remove\""));

                // Each change shows the list from its top, applied vinyls first: scroll the owned one's row into view.
                float row = App.Box(Shop.OnScreen(app, "controls/list_item_bg01").First())[3];
                Func<int, string> apply = applied =>
                {
                    // For example, applied 6 with 60-unit rows drags from y 90 to 90 + 2 * 60 =
                    // 210.
                    if (applied > 4) app.Run(string.Format(CultureInfo.InvariantCulture, "drag 560 90 560 {0}\nwait 10", 90 + (applied - 4) * row));
                    return Shop.TapInList(app, "\"Apply\"");
                };
                // Starts at 1, the vinyl already applied; nine more make ten. The two confirms
                // close the placement and colour steps.
                for (int applied = 1; applied < 10; applied++)
                {
                    apply(applied);
                    Shop.Tap(app, "controls/btn_confirm", 30);
                    Shop.Tap(app, "controls/btn_confirm", 30);
                }
                Assert.Equal(10, Shop.OnCar(app, "sprite parts/dec-show-").Length);
                // An eleventh apply is refused with the limit message; its confirm leaves ten on
                // the car.
                Assert.Contains("label \"up to 10 vinyls.\"", apply(10));
                Shop.Tap(app, "controls/btn_confirm", 30);
                Assert.Equal(10, Shop.OnCar(app, "sprite parts/dec-show-").Length);

                // Remove in the list takes one applied vinyl off the car.
                Shop.TapInList(app, "\"Remove\"");
                Assert.Equal(9, Shop.OnCar(app, "sprite parts/dec-show-").Length);
            }
        }
    }

    public class PartsShopTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;
        public PartsShopTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void A_part_bought_is_applied_replaced_by_one_of_its_category_and_removed()
        {
            // Starting from 20000 gold, the expected gold is 19800 after the first part and 19300
            // after the second.
            using (var app = Shop.StartWithGold(server))
            {
                Shop.ToGarage(app);
                Shop.Tap(app, "\"Parts\"");
                app.DismissHelp();
                // TapTop is used because the Exhausts row is cut by the list's edge.
                Shop.TapTop(app, "label \"Exhausts\"");
                // Prices are per car level and a level 1 car needs no points: no part is locked at 0 points.
                Assert.Empty(Shop.OnScreen(app, "controls/list_item_bg_locked"));
                // The bought part is applied at once: its sprite exa01 is on the car.
                Assert.Contains("label \"for $200?\"", Shop.Tap(app, "control CDControlButton \"200\"", 30));
                string shop = Shop.Tap(app, "controls/btn_confirm");
                Assert.Contains("label \"19800\"", shop);
                Assert.Single(Shop.OnCar(app, "sprite parts/part-show-exa01"));

                // A dearer exhaust from the same category replaces the first on the car.
                Shop.TapTop(app, "label \"Exhausts\"");
                Shop.Tap(app, "control CDControlButton \"500\"", 30);
                Shop.Tap(app, "controls/btn_confirm");
                Assert.Single(Shop.OnCar(app, "sprite parts/part-show-exa02"));
                Assert.Empty(Shop.OnCar(app, "sprite parts/part-show-exa01"));

                Shop.TapTop(app, "label \"Exhausts\"");
                // Exactly one Apply: exa01 is still owned, though no longer on the car.
                Assert.Single(Shop.OnScreen(app, "\"Apply\""));            // the replaced one, still owned
                // Removing takes exa02 off, leaving no exhaust, and refunds nothing: gold stays at
                // 19800 - 500 = 19300.
                Shop.Tap(app, "\"Remove\"");
                Assert.Empty(Shop.OnCar(app, "sprite parts/part-show-exa"));
                Assert.Contains("label \"19300\"", app.Screen);
            }
        }
    }
}
