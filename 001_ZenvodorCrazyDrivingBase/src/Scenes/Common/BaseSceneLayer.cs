/*
 * Supplies the behaviour shared by game screens: fade navigation through
 * CCDirector.SharedDirector, background assembly, background music, ads, help and toast messages,
 * and opening the purchase screen. The lifecycle overrides keep IsInTransition true while the
 * layer fades in or out, and GoBack and OpenIAP ignore taps while it is set. When the enter
 * transition finishes, the layer applies its ad setting, starts LayerMusicFile unless that track
 * is already playing, and shows its help message, in that order. Engine and service calls are
 * wrapped so that exceptions are either ignored or passed to CDHelper.HandleCommonError.
 */
using Cocos2D;
using CocosDenshion;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.IAP;
using Zenvodor.Common.Cocos2d.Controls;
using System;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Services.Game;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    public class BaseSceneLayer : BaseLayer
    {
        #region Enums

        /// <summary>
        /// The main image at -1 is drawn behind children added at the default 0. The top and bottom
        /// strips share 0, so among themselves they keep the order they were added in.
        /// </summary>
        public enum ZOrders
        {
            BgMain = -1,
            BgTop = 0,
            BgBottom = 0,
        }

        /// <summary>
        /// True from OnEnter until the enter transition finishes, and again from the start of the
        /// exit transition until OnExit. It is false while the layer is fully shown.
        /// </summary>
        bool isInTransition;

        public bool IsInTransition
        {
            get { return this.isInTransition; }
            set { this.isInTransition = value; }
        }

        /// <summary>
        /// Read when the enter transition finishes; set it before then to keep ads off for this
        /// layer.
        /// </summary>
        bool isAdsControllerDisabled;
        public bool IsAdsControllerDisabled
        {
            get { return this.isAdsControllerDisabled; }
            set { this.isAdsControllerDisabled = value; }
        }

        /// <summary>
        /// MusicPlay compares this with CDContext.MusicFilePlaying; set it before the enter
        /// transition finishes to change the track.
        /// </summary>
        string layerMusicFile;
        public string LayerMusicFile
        {
            get { return this.layerMusicFile; }
            set { this.layerMusicFile = value; }
        }

        #endregion

        #region Constructor

        public BaseSceneLayer()
        {
            this.LayerMusicFile = "sounds/music/music_title";
        }

        #endregion

        #region Navigation Methods

        protected void NavigateBack()
        {
            // On the root scene there is nothing to pop, so the call does nothing.
            if (CCDirector.SharedDirector.CanPopScene)
            {
                CCTransitionScene prevScene = new CCTransitionFade(0.00f, new CCScene());

                CCDirector.SharedDirector.PopScene(0.7f, prevScene);
            }
        }

        protected void NavigateTo(CCScene scene, bool keepCurrentScene)
        {
            // Both branches use a 0.7 second fade. Pushing keeps the current scene on the
            // director's stack so that NavigateBack can return to it, while replacing discards it.
            CCTransitionScene nextScene = new CCTransitionFade(0.7f, scene);

            if (keepCurrentScene)
            {
                CCDirector.SharedDirector.PushScene(nextScene);
            }
            else
            {
                CCDirector.SharedDirector.ReplaceScene(nextScene);
            }
        }

        #endregion

        #region Control Creating Methods

        protected void CreateBackgroundStd(bool center)
        {
            CreateBackground(center ? "backgrounds/bg_std_main_center" : "backgrounds/bg_std_main_left", "backgrounds/bg_std_top", "backgrounds/bg_std_bottom");
        }

        protected void CreateBackground(string fileName)
        {
            CreateBackground(fileName, null, null);
        }

        protected void CreateBackground(string fileName, string topFileName, string bottomFileName)
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            
            Background background = new Background(fileName);
            this.AddChild(background, (int)ZOrders.BgMain);

            // A null name skips its strip, which is how the one-argument overload gets a
            // background without strips.
            if (topFileName != null)
            {
                CCSprite bgTop = new CCSprite(topFileName);
                bgTop.AnchorPoint = new CCPoint(0, 1);
                // The strip is scaled uniformly to fill the window width, so its height follows
                // its aspect ratio; for example, a 400-wide sprite in an 800-wide window gets
                // scale 2. It is anchored at its top-left corner and placed at the window's
                // top-left corner.
                bgTop.Scale = winSize.Width/ bgTop.ContentSize.Width;
                bgTop.Position = new CCPoint(0, winSize.Height);
                this.AddChild(bgTop, (int)ZOrders.BgTop);
            }

            if (bottomFileName != null)
            {
                CCSprite bgBottom = new CCSprite(bottomFileName);
                bgBottom.AnchorPoint = new CCPoint(0, 0);
                bgBottom.Scale = winSize.Width / bgBottom.ContentSize.Width;
                bgBottom.Position = new CCPoint(0, 0);
                this.AddChild(bgBottom, (int)ZOrders.BgBottom);
            }
        }

        protected void ClearGestures()
        {
            try
            {
                // Reads and discards every queued gesture so that touches made before this call
                // are not handled afterwards. A failure while reading stops the draining silently.
                while (TouchPanel.IsGestureAvailable)
                {
                    TouchPanel.ReadGesture();
                }
            }
            catch { }
        }

        #endregion

        #region Android Backbutton Handler

        public override void OnEnter()
        {
            this.IsInTransition = true;

            base.OnEnter();
        }

        protected void ClearTexturesCache()
        {
            try
            {
                CCTextureCache.SharedTextureCache.RemoveUnusedTextures();
            }
            catch { }
        }

        public override void OnEnterTransitionDidFinish()
        {
            this.IsInTransition = false;

            base.OnEnterTransitionDidFinish();

            // Ads follow IsAdsControllerDisabled. The call has an effect only when the game is a
            // GameMainBase and the layer's parent is a CCScene.
            if (this.IsAdsControllerDisabled == false)
            {
                SetAdsEnabled(true);
            }
            else
            {
                SetAdsEnabled(false);
            }
            
            // Play the layer music unless it is already playing.
            this.MusicPlay();

            // Show Help Lady Control
            ShowHelpMessage();
        }

        public override void OnExitTransitionDidStart()
        {
            this.IsInTransition = true;
            
            base.OnExitTransitionDidStart();
        }

        public override void OnExit()
        {
            this.IsInTransition = false;

            base.OnExit();
        }

        public void GoBack(object sender)
        {
            // Ignored during a transition, so a second tap cannot pop another scene while the
            // first pop is still fading.
            if (!IsInTransition)
            {
                NavigateBack();
            }
        }

        #endregion

        #region Ads Methods

        /// <summary>
        /// Removes or shows the ad controller based on parameter.
        /// Will do nothing if game is not of correct type or the layer is not placed in a scene.
        /// </summary>
        /// <param name="enabled"></param>
        protected void SetAdsEnabled(bool enabled)
        {
            // The game receives the parent scene rather than this layer.
            try
            {
                if (CCApplication.SharedApplication.Game is GameMainBase && this.Parent != null && this.Parent is CCScene)
                {
                    (CCApplication.SharedApplication.Game as GameMainBase).SetAdsEnabled((CCScene)this.Parent, enabled);
                }
            }
            catch { }
        }

        protected void RemoveAds(bool disableAds)
        {
            try
            {
                if (CCApplication.SharedApplication.Game is GameMainBase && this.Parent != null && this.Parent is CCScene)
                {
                    (CCApplication.SharedApplication.Game as GameMainBase).RemoveAds((CCScene)this.Parent, disableAds);
                }
            }
            catch { }
        }

        #endregion

        #region Help Message

        protected void ShowHelpMessage()
        {
            try
            {
                // Passes false here, while the help button passes true; HelpLady decides what the
                // flag changes.
                HelpLady.Show(this, false);
            }
            catch { }
        }

        #endregion

        #region Toast Message

        public void ShowToastMessage(string message)
        {
            try
            {
                // The toast is added as a child of this layer before the sound plays, so if adding
                // throws, no sound plays.
                this.AddChild(new ToastMessage(message));

                UIHelper.PlayEffect("sounds/sfx/sfx_toast");
            }
            catch { }
        }

        #endregion

        #region Music Control

        public void MusicPlay()
        {
            try
            {
                if (CDContext.Settings.IsMusicOn && MediaPlayer.GameHasControl)
                {
                    // Restarts only when nothing is playing or a different track is recorded. For
                    // example, moving between two layers that keep the default LayerMusicFile
                    // leaves the track running, while a layer with another file starts its own
                    // track, looping.
                    if (!CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying() || CDContext.MusicFilePlaying != LayerMusicFile)
                    {
                        CCSimpleAudioEngine.SharedEngine.PlayBackgroundMusic(LayerMusicFile, true);
                        CDContext.MusicFilePlaying = LayerMusicFile;
                    }
                }
            }
            catch { }
        }

        public void MusicStop()
        {
            try
            {
                // Unlike the other music methods, this ignores the music setting. MusicFilePlaying
                // is left unchanged, but MusicPlay still restarts afterwards because nothing is
                // playing.
                if (CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying())
                {
                    CCSimpleAudioEngine.SharedEngine.StopBackgroundMusic();
                }
            }
            catch { }
        }

        public void MusicPause()
        {
            try
            {
                if (CDContext.Settings.IsMusicOn && MediaPlayer.GameHasControl && CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying())
                {
                    CCSimpleAudioEngine.SharedEngine.PauseBackgroundMusic();
                }
            }
            catch { }
        }

        public void MusicResume()
        {
            try
            {
                if (CDContext.Settings.IsMusicOn && MediaPlayer.GameHasControl && CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying() == false)
                {
                    // A paused track continues where it stopped; otherwise nothing is loaded, and
                    // MusicPlay starts LayerMusicFile.
                    if (CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPaused())
                    {
                        CCSimpleAudioEngine.SharedEngine.ResumeBackgroundMusic();
                    }
                    else
                    {
                        MusicPlay();
                    }
                }
            }
            catch { }
        }

        public void MusicRewind()
        {
            try
            {  
                if (CDContext.Settings.IsMusicOn && MediaPlayer.GameHasControl)
                {
                    // Rewinds a playing or paused track; when neither applies, it falls back to
                    // MusicPlay.
                    if (CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying() || CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPaused())
                    {
                        CCSimpleAudioEngine.SharedEngine.RewindBackgroundMusic();
                    }
                    else
                    {
                        MusicPlay();
                    }
                }
            }
            catch { }
        }

        #endregion

        #region IAP

        public void OpenIAP()
        {
            try
            {
                // Pushes rather than replaces, so leaving the purchase screen returns to this
                // layer.
                if (!IsInTransition)
                {
                    IAPScene iapScene = new IAPScene();
                    this.NavigateTo(iapScene, true);
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        public void CheckForPendingProductsDelayed()
        {
            // Runs CheckForPendingProducts once, 4 seconds later, through this node's scheduler.
            this.ScheduleOnce(CheckForPendingProducts, 4);
        }

        private void CheckForPendingProducts(float dt)
        {
            try
            {
                // A true result refreshes the gold and points labels, but only on layers that
                // carry a title bar.
                if (IAPHelper.CheckForPendingProducts())
                {
                    if (this is BaseTitleBarLayer)
                    {
                        (this as BaseTitleBarLayer).UpdateTitlebarValues();
                    }
                }
            }
            catch { }
        }

        #endregion

        #region Facebook

        public void OpenFacebook()
        {
            try
            {
                // Opens a fixed page through PhoneHelper; failures go to the common error handler.
                PhoneHelper.OpenUrL("https://www.facebook.com/examplepage");
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }
        #endregion      
    }
}
