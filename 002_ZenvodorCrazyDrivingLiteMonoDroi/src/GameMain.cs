/*
 * Forwards the game's ad requests to the Android activity. Each override casts Game.Activity to
 * MainActivity and calls the matching method there. Java exceptions from these calls are logged
 * under the "GAME" tag instead of being thrown back into the game. Turning ads off reuses
 * RemoveAds.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase;
using Microsoft.Xna.Framework.Content;
using Android.Util;
using Android.Content;
using Android.App;
using Microsoft.Xna.Framework.Input.Touch;

using Zenvodor.Common.Services.Game.Notifications;

namespace Zenvodor.CrazyDrivingLite.MonoDroid
{
    /// <summary>
    /// Main class
    /// </summary>
    public class GameMain : GameMainBase
    {
        #region Initialize

        /// <summary>
        /// Game initialize
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }
        #endregion

        public override void SetAdsEnabled(CCScene scene, bool enabled)
        {
            try
            {
                // Disabling goes through RemoveAds with disableAds false, while enabling asks the
                // activity to initialize ads.
                if (!enabled)
                    RemoveAds(scene, false);
                else
                    ((MainActivity)Game.Activity).InitAds();
            }
            catch (Java.Lang.Exception ex)
            {
                // Only Java.Lang.Exception is caught here, so .NET exceptions still propagate to
                // the caller, such as an invalid cast when the activity is not a MainActivity.
                Log.Error("GAME", ex, "Error set ads enabled.");
            }
        }

        public override void RemoveAds(CCScene scene, bool disableAds)
        {
            try
            {
                ((MainActivity)Game.Activity).RemoveAds(disableAds);
            }
            catch (Java.Lang.Exception ex)
            {
                Log.Error("GAME", ex, "Error removing ads.");
            }
        }

        public override void ShowInterstitial()
        {
            try
            {
                ((MainActivity)Game.Activity).ShowInterstitial();
            }
            catch (Java.Lang.Exception ex)
            {
                Log.Error("GAME", ex, "Error showing interstitials ads.");
            }
        }
    }
}
