// Stand-in for the ad SDK: a banner and an interstitial that print what they do instead of showing ads.
using System;

namespace Android.Ads
{
	public class Banner
	{
		private readonly string adUnitId;

		public Banner(Android.Content.Context context, string adUnitId) { this.adUnitId = adUnitId; }

		public bool IsVisible { get; private set; }

		public void Show() { IsVisible = true; Console.WriteLine("ads: banner " + adUnitId + " shown"); }
		public void Hide() { IsVisible = false; Console.WriteLine("ads: banner " + adUnitId + " hidden"); }
		public void Remove() { IsVisible = false; Console.WriteLine("ads: banner " + adUnitId + " removed"); }
	}

	public class Interstitial
	{
		private readonly string adUnitId;

		public Interstitial(Android.Content.Context context, string adUnitId) { this.adUnitId = adUnitId; }

		public void Show() { Console.WriteLine("ads: interstitial " + adUnitId + " shown"); }
	}
}
