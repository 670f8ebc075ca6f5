using System;
using Android.Ads;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Services.Game.Notifications;
using Zenvodor.CrazyDrivingBase;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Online;

namespace Zenvodor.CrazyDrivingLite.MonoDroid
{
	/// <summary>
	/// Launcher activity: starts the game in landscape and owns the ads. The banner is shown while
	/// ads are enabled and removed for good once the remove-ads product is bought.
	/// </summary>
	[Activity(Label = "Crazy Driving", MainLauncher = true, Icon = "@drawable/icon",
		ScreenOrientation = ScreenOrientation.Landscape, LaunchMode = LaunchMode.SingleTask,
		ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
	public class MainActivity : AndroidGameActivity
	{
		private const string BANNER_UNIT_ID = "crazydriving-banner";
		private const string INTERSTITIAL_UNIT_ID = "crazydriving-interstitial";
		private const string REMOVE_ADS_PRODUCT_ID = "ctr_ads_001";

		private Banner banner;
		private bool adsDisabled;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Opened from a push notification: the next race menu visit logs in again for the news.
			if (Intent != null && Intent.GetStringExtra("navfrom") == "push")
			{
				MPContext.IsLoginRequested = true;
			}

			NotificationsContext.SenderIds = GcmBroadcastReceiver.SENDER_IDS;
			GameMainBase.IAPHandler = new IAPHandler();

			var game = new GameMain();
			SetContentView((View)game.Services.GetService(typeof(View)));
			game.Run();
		}

		public void InitAds()
		{
			try
			{
				if (adsDisabled || CDContext.IsProductPurchased(REMOVE_ADS_PRODUCT_ID))
					return;

				if (banner == null)
					banner = new Banner(this, BANNER_UNIT_ID);
				if (!banner.IsVisible)
					banner.Show();
			}
			catch (Exception ex)
			{
				Log.Error("GAME", ex.ToString());
			}
		}

		/// <summary>
		/// Hides the banner; with disableAds the banner is removed and no ad is shown again.
		/// </summary>
		public void RemoveAds(bool disableAds)
		{
			if (disableAds)
			{
				adsDisabled = true;
				if (banner != null)
					banner.Remove();
				banner = null;
			}
			else if (banner != null && banner.IsVisible)
			{
				banner.Hide();
			}
		}

		public void ShowInterstitial()
		{
			if (!adsDisabled && !CDContext.IsProductPurchased(REMOVE_ADS_PRODUCT_ID))
				new Interstitial(this, INTERSTITIAL_UNIT_ID).Show();
		}
	}
}
