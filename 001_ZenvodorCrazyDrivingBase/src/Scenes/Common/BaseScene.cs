/*
 * Base scene that holds one main layer as its first child and tracks a view under the concrete
 * type's name on entry. It can place a randomly chosen promotional button, found by a fixed tag,
 * on that layer and remove it again. A tap on the button opens the marketplace for the mapped app.
 * Ad placement, tracking and tap handling swallow all exceptions.
 */
using System;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Services.Game;
using Zenvodor.Common.Services.Analytics;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    public class BaseScene : CCScene
    {
        /// <summary>
        /// The tag lets AddCustomAd skip a layer that already has the button and lets
        /// RemoveCustomAd find it.
        /// </summary>
        private const int CUSTOM_AD_TAG = 9988;

        public BaseScene()
            : base()
        {
        }

        public BaseScene(CCLayer layer) :
            base()
        {
            AddChild(layer);
        }

        public virtual bool BackButtonPressed()
        {
            return false;
        }

        /// <summary>
        /// The main layer is taken to be the first child, as the layer constructor adds it.
        /// </summary>
        public CCNode GetMainLayer()
        {
            if (ChildrenCount > 0)
                return Children[0];
            return null;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            try
            {
                AnalyticsTracker.TrackView(this.GetType().Name);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Nothing is added unless the main layer is a BaseSceneLayer with ads enabled and no
        /// button yet. An empty supported-ads list makes the index lookup throw, which is
        /// swallowed, so no button appears.
        /// </summary>
        public void AddCustomAd()
        {
            try
            {
                var layer = GetMainLayer();
                if (layer != null && layer is BaseSceneLayer && !(layer as BaseSceneLayer).IsAdsControllerDisabled && layer.GetChildByTag(CUSTOM_AD_TAG) == null)
                {
                    int[] supportedAds = ZenvodorHelper.GetSupportedAds();
                    int adId = supportedAds[new Random().Next(supportedAds.Length)];

                    CCSize winSize = CCDirector.SharedDirector.WinSize;
                    // This is an aspect ratio of 6:1. On a 480 px tall screen the
                    // button is 67.2 px high and 403.2 px wide, centred at the bottom.
                    float aspectRatio = 6;
                    float height = winSize.Height / 100 * 14;
                    float menuWidth = height * aspectRatio;
                    float menuX = winSize.Width / 2;
                    float menuY = height / 2;

                    var adButton = UIHelper.CreateFixedSizeButton("ads_img" + adId, menuWidth, height, menuX, menuY);
                    // The ad id travels in UserData so the shared tap handler knows which app to
                    // open.
                    adButton.UserData = adId;
                    adButton.OnButtonTap += adButton_OnButtonTap;

                    adButton.Tag = CUSTOM_AD_TAG;
                    layer.RemoveChildByTag(CUSTOM_AD_TAG);
                    // Z-order 99 draws the button above children added at lower orders.
                    layer.AddChild(adButton, 99);
                }
            }
            catch (Exception)
            {
            }
        }

        private void adButton_OnButtonTap(object sender)
        {
            try
            {
                int adId = (int)(sender as CCNode).UserData;
                string appId = ZenvodorHelper.GetAppId(adId);
                // Ads with no mapped app id do nothing on tap.
                if (appId != null)
                {
                    PhoneHelper.OpenMarketplace(appId);
                }
            }
            catch
            {
            }
        }

        public void RemoveCustomAd()
        {
            try
            {
                var layer = GetMainLayer();
                if (layer != null)
                {
                    layer.RemoveChildByTag(CUSTOM_AD_TAG);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only BaseSceneLayer main layers get the call; any other layer is left alone.
        /// </summary>
        public void CheckForPendingProductsDelayed()
        {
            var layer = GetMainLayer();
            if (layer != null && layer is BaseSceneLayer)
            {
                (layer as BaseSceneLayer).CheckForPendingProductsDelayed();
            }
        }
    }
}
