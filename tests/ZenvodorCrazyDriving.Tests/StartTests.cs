using Xunit;

namespace ZenvodorCrazyDriving.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartsOnTheMainMenuAndBackAskedTwiceExits()
        {
            var run = AppRun.Start("wait 10\nscreen\n" + AppRun.ToMainMenu + "screen\nback\nwait 20\nscreen\nback\nwait 30");

            Assert.Contains("sprite backgrounds/bg_loading", run.Screen(0));
            string menu = run.Screen(1);
            Assert.Contains("control CDControlButton \"Race\"", menu);
            Assert.Contains("control CDControlButton \"Garage\"", menu);
            Assert.Contains("control CDControlButton \"Car dealer\"", menu);
            Assert.Contains("label \"Do you want to quit?\"", run.Screen(2));
            Assert.Contains("exited", run.Output);
        }
    }
}
