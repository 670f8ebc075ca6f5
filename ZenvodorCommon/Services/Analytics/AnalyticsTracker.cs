/*
 * Passes a screen name straight to the Android analytics tracker as a viewed page.
 */
namespace Zenvodor.Common.Services.Analytics
{
    public static class AnalyticsTracker
    {
        public static void TrackView(string viewName)
        {
            Android.Analytics.Tracker.TrackView(viewName);
        }
    }
}
