/*
 * Starts the app without skipping to the main menu, checks that the loading screen shows on the
 * first frame, reaches the menu, and checks that two back presses quit.
 */
using Xunit;

namespace ZenvodorCrazyDriving.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartsOnTheMainMenuAndBackAskedTwiceExits()
        {
            using (var app = App.Start(toMainMenu: false))
            {
                Assert.Contains("sprite backgrounds/bg_loading", app.Run("wait 1"));
                app.Run("wait 90");
                app.DismissHelp();
                string menu = app.Tap("controls/btn_cancel");
                Assert.Contains("control CDControlButton \"Race\"", menu);
                Assert.Contains("control CDControlButton \"Garage\"", menu);
                Assert.Contains("control CDControlButton \"Car dealer\"", menu);

                // The first back asks before quitting; the second answers it, and the process then
                // reports that it exited.
                Assert.Contains("label \"Do you want to quit?\"", app.Run("back\nwait 20"));
                app.Send("back\nwait 30");
                Assert.Contains("exited", app.Quit());
            }
        }
    }
}
