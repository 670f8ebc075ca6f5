using System;
using Android.Content;
using Microsoft.Xna.Framework;

namespace Zenvodor.Common.Services.Game
{
    /// <summary>
    /// Store and web pages opened through the current activity, and a memory note for logs.
    /// </summary>
    public static class PhoneHelper
    {
        /// <summary>
        /// The store page of an app; null means this app.
        /// </summary>
        public static void OpenMarketplace(string appId = null)
        {
            OpenUrL("market://details?id=" + (appId ?? Microsoft.Xna.Framework.Game.Activity.PackageName));
        }

        /// <summary>
        /// Ratings are given on the app's store page.
        /// </summary>
        public static void OpenRate()
        {
            OpenMarketplace();
        }

        public static void OpenUrL(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            Microsoft.Xna.Framework.Game.Activity.StartActivity(intent);
        }

        public static string GetMemoryReportForEvent()
        {
            return " Memory: " + (GC.GetTotalMemory(false) / 1024) + " KB managed.";
        }
    }
}
