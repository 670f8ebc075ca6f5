/*
 * Builds a title bar with a row of square buttons from the top-left (back, home, optional help,
 * optional screenshot) and, at the top-right, a tappable gold box with a points box to its left.
 * Subclasses call CreateStdTitleBar, and must set isScreenshotEnabled first because the flag is
 * read only while building. The two labels are filled from CDContext.UserStats after building, on
 * OnEnter and after pending purchases are found. Before the bar exists, the refresh does nothing.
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
    public class BaseTitleBarLayer : BaseSceneLayer
    {
        #region Fields

        protected CCLabelBMFontFit goldLabel;
        protected CCLabelBMFontFit pointsLabel;

        /// <summary>
        /// Read only inside CreateStdTitleBar; when set, it adds a button whose tap calls
        /// TakeScreenshot.
        /// </summary>
        protected bool isScreenshotEnabled = false;

        #endregion
        
        #region Methodsolder

        public override void OnEnter()
        {
            base.OnEnter();

            this.UpdateTitlebarValues();
        }

        protected void CreateStdTitleBar(string title)
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
                                   
            #region Back Menu Button (btnBack)					

            // The side is 15% of the window height, and the first button's centre lies 1% of the
            // width and height in from the top-left corner. For example, 800x480 gives side 72, x
            // = 8 + 36 = 44 and y = 4.8 + 36 = 40.8, flipped to 480 - 40.8 = 439.2.
            float wh = winSize.Height / 100 * 15;
            float x = winSize.Width / 100 * 1 + wh / 2;
            float y = winSize.Height / 100 * 1 + wh / 2;

            y = winSize.Height - y;

            CDControlButton btnBack = this.CreateSquareSizeButton(UIHelper.CI("controls/std_button_back"), wh, x, y);
            btnBack.OnButtonTap += this.OnBackButtonTap;
            this.AddChild(btnBack);
            
            // Each later button sits one side plus a 1%-of-width gap further right (44 + 72 + 8 =
            // 124 in the example), so skipped optional buttons leave no holes.
            x = x + wh + winSize.Width / 100 * 1;

            #endregion

            #region Home Button (btnHome)

            CDControlButton btnHome = this.CreateSquareSizeButton(UIHelper.CI("controls/btn_home"), wh, x, y);
            btnHome.OnButtonTap += this.btnHome_OnButtonTap;
            this.AddChild(btnHome);

            #endregion

            #region Help Button [optional]

            if (HelpLady.HasMessage(this))
            {
                x = x + wh + winSize.Width / 100 * 1;

                CDControlButton btnHelp = this.CreateSquareSizeButton(UIHelper.CI("controls/btn_help"), wh, x, y);
                btnHelp.OnButtonTap += this.btnHelp_OnButtonTap;
                this.AddChild(btnHelp);
            }

            #endregion

            #region Screenshot Button [optional]

            if (this.isScreenshotEnabled)
            {
                x = x + wh + winSize.Width / 100 * 1;

                CDControlButton btnTakeScreenshot = this.CreateSquareSizeButton(UIHelper.CI("controls/btn_picture"), wh, x, y);
                btnTakeScreenshot.OnButtonTap += this.btnTakeScreenshot_OnButtonTap;
                this.AddChild(btnTakeScreenshot);
            }

            #endregion
            
            #region GOLD BOX (goldSprite)
            // The gold box is 28% of the width by 13% of the height, centred 1% in from the
            // top-right corner. At 800x480 that is 224 by 62.4, centred at (680, 444).
            float offsetX = winSize.Width / 100 * 1;
            float offsetY = winSize.Height / 100 * 1;

            float boxHeight = winSize.Height / 100 * 13;
            float boxWidth = winSize.Width / 100 * 28;
                        
            x = winSize.Width - offsetX - boxWidth / 2;
            y = winSize.Height - offsetY - boxHeight / 2;
                     
            CDControlButton btnGold = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/coin_box"), boxWidth, boxHeight, x, y, " ");
            btnGold.OnButtonTap += this.goldSpriteBtn_OnButtonTap;
            // The label fits into 57% by 62% of the box and is anchored at its bottom-right at 80%
            // of the width. Its bottom sits half its height below the 47% line, so it is centred
            // on that line.
            goldLabel = new CCLabelBMFontFit("0", "fonts/std-main-font-export.fnt", btnGold.ContentSize.Width / 100 * 57, btnGold.ContentSize.Height / 100 * 62);
            goldLabel.AnchorPoint = new CCPoint(1, 0);
            goldLabel.Position = new CCPoint(btnGold.ContentSize.Width / 100 * 80, btnGold.ContentSize.Height / 100 * 47 - btnGold.ContentSize.Height / 100 * 62 / 2);
            btnGold.AddChild(goldLabel);
            this.AddChild(btnGold);
                        
            #endregion

            #region POINTS BOX (pointsSprite)

            // Moves from the gold box centre to its left edge minus the gap, and up to its top
            // edge. The points sprite is anchored at its top-right, so it ends just left of the
            // gold box with the tops aligned.
            x = x - (btnGold.ContentSizeInPixels.Width / 2 + offsetX);
            y = y + btnGold.ContentSizeInPixels.Height / 2;
                        
            boxHeight = btnGold.ContentSizeInPixels.Height;
            boxWidth = winSize.Width / 100 * 25;

            CCSprite pointsSprite = new CCSprite(UIHelper.CI("controls/points_box"));
            // Takes the smaller scale factor, so the sprite keeps its aspect ratio and fits within
            // both the gold box height and 25% of the window width.
            pointsSprite.Scale = Math.Min(boxHeight / pointsSprite.ContentSize.Height, boxWidth / pointsSprite.ContentSize.Width);
            pointsSprite.AnchorPoint = new CCPoint(1, 1);
            pointsSprite.Position = new CCPoint(x, y);
            this.AddChild(pointsSprite);
            
            // Measured in the sprite's unscaled content size because the label is its child and
            // inherits its scale.
            boxHeight = pointsSprite.ContentSize.Height / 100 * 62;
            boxWidth = pointsSprite.ContentSize.Width / 100 * 65;

            pointsLabel = new CCLabelBMFontFit("0", "fonts/std-main-font-export.fnt", boxWidth, boxHeight);
            pointsLabel.AnchorPoint = new CCPoint(1, 0);
            pointsLabel.Position = new CCPoint(pointsSprite.ContentSize.Width / 100 * 94, pointsSprite.ContentSize.Height / 100 * 47 - boxHeight / 2);
            pointsSprite.AddChild(pointsLabel);

            #endregion

            // Update labels
            this.UpdateTitlebarValues();
        }

        void btnTakeScreenshot_OnButtonTap(object sender)
        {
            this.TakeScreenshot();
        }

        /// <summary>
        /// Screenshot
        /// </summary>
        protected virtual void TakeScreenshot()
        {
        }

        /// <summary>
        /// Event handler for help button.
        /// </summary>
        void btnHelp_OnButtonTap(object sender)
        {
            try
            {
                HelpLady.Show(this, true);
            }
            catch { }
        }

        /// <summary>
        /// Event handler for home button. Will pop back until main scene is on top.
        /// </summary>
        void btnHome_OnButtonTap(object sender)
        {
            try
            {
                // Ignored while fading or when no scene lies below. Otherwise it pops to stack
                // level 1 with the same 0.7 and zero-length fade arguments as NavigateBack.
                if (!IsInTransition && CCDirector.SharedDirector.CanPopScene)
                {
                    CCTransitionScene prevScene = new CCTransitionFade(0.00f, new CCScene());

                    CCDirector.SharedDirector.PopToSceneStackLevel(1, 0.7f, prevScene);
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Gold button handler.
        /// </summary>
        void goldSpriteBtn_OnButtonTap(object sender)
        {
            this.OpenIAP();
        }

        /// <summary>
        /// Updates labels displaying coins and points based on user status.
        /// </summary>
        public void UpdateTitlebarValues()
        {
            // The labels stay null until CreateStdTitleBar runs, so this is harmless on layers
            // without a bar. The "0" format writes each value as a whole number.
            if (this.goldLabel != null)
            {
                goldLabel.Text = CDContext.UserStats.CurrentGold.ToString("0");
            }

            if (this.pointsLabel != null)
            {
                pointsLabel.Text = CDContext.UserStats.CurrentPoints.ToString("0");
            }
        }

        /// <summary>
        /// Back button handler.
        /// </summary>
        public virtual void OnBackButtonTap(object sender)
        {
            // Virtual so screens can replace the back action. The default matches GoBack but sends
            // errors to CDHelper.HandleCommonError.
            try
            {
                if (!IsInTransition)
                {
                    NavigateBack();
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        #endregion
    }
}
