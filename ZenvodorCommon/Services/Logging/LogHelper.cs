using System;
using Android.Util;

namespace Zenvodor.Common.Services.Logging
{
    /// <summary>
    /// Events and errors written to the phone's log under the app's tag.
    /// </summary>
    public static class LogHelper
    {
        private const string TAG = "Zenvodor";

        public static void LogEvent(string eventName, string details)
        {
            Log.Info(TAG, eventName + ": " + details);
        }

        public static void LogException(Exception exception)
        {
            Log.Error(TAG, exception.ToString());
        }
    }
}
