/*
 * Builds the in-race heads-up display layer and a top-of-screen progress slider, and refreshes
 * both from the shared game context and a vehicle panel. Init lays everything out as fractions of
 * the window size: the score and an optional elapsed-time or target row at top left, the remaining
 * time at top right, and a bottom-center holder with health icons, a nos bar and a speed readout.
 * Update needs Init to have run first, because it uses the labels, sprites and list that Init
 * creates. Two time accumulators in Update throttle the refreshes, while the score label changes
 * on any frame the score changes. GameProgressBar sets its slider from the vehicle body's X
 * position about every half second.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Scenes.Vehicles;
using System;
using System.Collections.Generic;

namespace Zenvodor.CrazyDrivingBase.Scenes.Game.Items
{
    public class GameHUD : CCLayer
    {
        /// <summary>
        /// Number of health sprites built in Init and walked in Update, so a recover count above 5
        /// still shows only 5 icons.
        /// </summary>
        private const int MAX_HEALTH_ICONS = 5;
        /// <summary>
        /// Update refreshes once the accumulated dt exceeds these periods, so at about 0.0167 s per
        /// frame the speed, health and nos refresh roughly every 13th frame.
        /// </summary>
        private const float HUD_UPDATE_RATE_SEC = 0.2f;
        private const float TIMERS_UPDATE_RATE_SEC = 0.1f;

        public delegate void PauseTappedDelegate();
        public event PauseTappedDelegate PauseTapped;

        private float hudElapsedTime;
        private float timersElapsedTime;

        private CCLabelBMFont scoreLbl;
        private CCLabelBMFont elapsTimeLbl;
        private CCLabelBMFont remainTimeLbl;
        private CCLabelBMFont speedLbl;
        private CCLabelBMFont speedTextLbl;
        private CCControlButton pauseButton;
        private List<CCSprite> healthSprites;
        private CCSprite nosBarSprite;
        /// <summary>
        /// Unscaled texture width of the nos bar, taken before any cropping; Update multiplies it
        /// by the nos fraction.
        /// </summary>
        private float maxNosBarWidth;

        /// <summary>
        /// Last score written to scoreLbl, so the label text is rebuilt only when the score
        /// actually changes.
        /// </summary>
        private float displayedScore;

        public GameHUD()
            : base()
        {
        }
        public override bool Init()
        {
            base.Init();

            this.displayedScore = 0;

            CCSize winSize = CCDirector.SharedDirector.WinSize;

            float leftPadding = winSize.Width / 100f * 1f;
            // This value is 1% of the height and is used as the top margin. It
            // is reused further down as the bottom padding inside the HUD holder.
            float verticalPadding = winSize.Height / 100f * 1f;

            float posX = leftPadding;
            float posY = winSize.Height - verticalPadding;
            // For a 480-high window: verticalPadding 4.8, posY 475.2, topSectionH 48, iconSize
            // 28.8, iconPosY 475.2 - 19.2/3 = 468.8.
            float topSectionH = winSize.Height / 100f * 10f;
            float iconSize = (topSectionH / 100f) * 60f;
            float iconPosY = posY - ((topSectionH - iconSize) / 3f);
            var yellowText = new CCColor3B(255, 255, 40);

            var iconScore = new CCSprite(UIHelper.CI("game/game_score_icon"));
            iconScore.Color = new CCColor3B(255, 255, 40);
            iconScore.AnchorPoint = new CCPoint(0, 1);
            iconScore.Position = new CCPoint(posX, iconPosY);
            // Scales the icon so its height equals iconSize, whatever the texture's size.
            iconScore.Scale = iconSize / iconScore.ContentSize.Height;
            this.AddChild(iconScore);
            // Moves right by the icon plus a quarter-icon gap, e.g. 28.8 + 7.2 = 36.
            posX += iconSize + iconSize / 4f;

            scoreLbl = new CCLabelBMFont("0", "fonts/std-main-font-export.fnt");
            scoreLbl.Color = yellowText;
            scoreLbl.AnchorPoint = new CCPoint(0, 0);
            // The label's bottom sits 90% of the way down the top section, e.g. 475.2 - 43.2 =
            // 432.
            scoreLbl.Position = new CCPoint(posX, posY - topSectionH * 0.9f);
            // The scale is measured from the "0" text, so the height stays the same as the digits
            // change; the later top labels reuse this scale.
            scoreLbl.Scale = topSectionH / scoreLbl.ContentSize.Height;
            this.AddChild(scoreLbl);

            //ELAPSED TIME / TARGET ON TOP OF SCORE
            if (ChallengeHelper.IsElapsedTimerShown(CDGameContext.CurrentChallenge))
            {
                // The elapsed-time check comes first, so at most one second row is shown; it sits
                // 80% of the score label's pixel height lower.
                posY -= scoreLbl.ContentSizeInPixels.Height / 100f * 80f;
                iconPosY = posY - ((topSectionH - iconSize) / 3f);
                posX = leftPadding;

                var iconTime = new CCSprite(UIHelper.CI("game/game_timer_icon"));
                iconTime.Color = yellowText;
                iconTime.AnchorPoint = new CCPoint(0, 1);
                iconTime.Position = new CCPoint(posX, iconPosY);
                iconTime.Scale = iconSize / iconTime.ContentSize.Height;
                this.AddChild(iconTime);
                posX += iconSize + iconSize / 4f;

                // elapsTimeLbl stays null when this row isn't shown, and Update checks for that
                // before refreshing it.
                elapsTimeLbl = new CCLabelBMFont(GetElapsedTimeText(), "fonts/std-main-font-export.fnt")
                {
                    Color = yellowText,
                    AnchorPoint = new CCPoint(0, 0),
                    Position = new CCPoint(posX, posY - topSectionH * 0.9f),
                    Scale = scoreLbl.Scale,
                };
                this.AddChild(elapsTimeLbl);
            }
            else if (ChallengeHelper.IsTargetShown(CDGameContext.CurrentChallenge))
            {
                posY -= scoreLbl.ContentSizeInPixels.Height / 100f * 80f;
                iconPosY = posY - ((topSectionH - iconSize) / 3f);
                posX = leftPadding;

                var iconTarget = new CCSprite(UIHelper.CI("game/game_target_icon"));
                iconTarget.Color = new CCColor3B(87, 255, 11);
                iconTarget.AnchorPoint = new CCPoint(0, 1);
                iconTarget.Position = new CCPoint(posX, iconPosY);
                iconTarget.Scale = iconSize / iconTarget.ContentSize.Height;
                this.AddChild(iconTarget);
                posX += iconSize + iconSize / 4f;

                // Kept only as a local, so the target text is set once here and Update never
                // refreshes it.
                var targetLbl = new CCLabelBMFont(GetTargetText(), "fonts/std-main-font-export.fnt")
                {
                    Color = new CCColor3B(87, 255, 11),
                    AnchorPoint = new CCPoint(0, 0),
                    Position = new CCPoint(posX, posY - topSectionH * 0.9f),
                    Scale = scoreLbl.Scale,
                };
                this.AddChild(targetLbl);
            }

            //TIME REMAINING TO FINISH
            posX = winSize.Width - leftPadding;
            posY = winSize.Height - verticalPadding;
            // Anchored at its top-right corner, raised by 15% of the top section and drawn 1.2
            // times larger than the score.
            remainTimeLbl = new CCLabelBMFont(GetRemainingTimeText(), "fonts/std-main-font-export.fnt")
            {
                Color = CCColor3B.White,
                AnchorPoint = new CCPoint(1, 1),
                Position = new CCPoint(posX, posY + topSectionH * 0.15f),
                Scale = scoreLbl.Scale * 1.2f,
            };
            this.AddChild(remainTimeLbl);

            //GAME HUD
            //---------
            posY = 0;
            posX = winSize.Width / 2.0f;
            // For an 800x480 window: hudWidth 320, hudHeight 76.8, innerPadding 32,
            // verticalPadding 5.376.
            float hudWidth = (winSize.Width / 100f) * 40f;
            float hudHeight = (winSize.Height / 100f) * 16f;

            float innerPadding = (hudWidth / 100f) * 10f;
            // Reuses verticalPadding as the inside bottom margin of the holder, since the top
            // margin is no longer needed.
            verticalPadding = (hudHeight / 100f) * 7f;

            CCSprite hud = new CCSprite(UIHelper.CI("game/hudholder"));
            // X and Y are scaled separately, so the image is stretched to fill the exact box.
            hud.ScaleX = hudWidth / hud.ContentSize.Width;
            hud.ScaleY = hudHeight / hud.ContentSize.Height;
            hud.AnchorPoint = new CCPoint(0.5f, 0);
            hud.Position = new CCPoint(posX, posY);
            this.AddChild(hud);

            //health
            healthSprites = new List<CCSprite>();
            // Starts at the holder's left edge plus innerPadding, e.g. 400 - 160 + 32 = 272.
            posX = hud.Position.X - hudWidth / 2.0f + innerPadding;
            posY = verticalPadding + (hudHeight / 100f) * 2f;

            float iconSpriteW = (hudHeight / 100f) * 26f;
            float betweenSpacing = iconSpriteW / 100f * 5f;
            // List order matters: Update shows the first CurrentRecovers icons by index.
            for (int i = 0; i < MAX_HEALTH_ICONS; i++)
            {
                var hudHealth = new CCSprite(UIHelper.CI("game/hudhealth"));
                hudHealth.Scale = iconSpriteW / hudHealth.ContentSize.Height;
                hudHealth.AnchorPoint = new CCPoint(0, 0);
                hudHealth.Position = new CCPoint(posX, posY);
                this.AddChild(hudHealth);
                healthSprites.Add(hudHealth);

                posX += iconSpriteW + betweenSpacing;
            }

            //nos
            float nosIconSize = (hudHeight / 100f) * 30f;
            float nosIconPadding = (nosIconSize / 100f) * 20f;
            // Fills the right half of the holder after the nos icon and its gap, e.g. 160 - 32 -
            // 23.04 - 4.608 = 100.352.
            float pbarW = hudWidth / 2.0f - innerPadding - nosIconSize - nosIconPadding;

            // The nos group starts at the holder's center, so it takes the right half while the
            // health icons take the left.
            posX = hud.Position.X;
            posY = verticalPadding;
            CCSprite nosSprite = new CCSprite(UIHelper.CI("game/hudnos"));
            nosSprite.Scale = nosIconSize / nosSprite.ContentSize.Height;
            nosSprite.AnchorPoint = new CCPoint(0, 0);
            nosSprite.Position = new CCPoint(posX, posY);
            this.AddChild(nosSprite);

            posX += nosIconSize + nosIconPadding;
            nosBarSprite = new CCSprite(UIHelper.CI("game/hudbar"));
            nosBarSprite.ScaleX = pbarW / nosBarSprite.ContentSize.Width;
            nosBarSprite.AnchorPoint = new CCPoint(0, 0);
            nosBarSprite.Position = new CCPoint(posX, posY);
            // Stored unscaled because ScaleX still applies to whatever texture rect width Update
            // sets.
            this.maxNosBarWidth = nosBarSprite.ContentSize.Width;
            this.AddChild(nosBarSprite);

            //speed
            float speedLabelH = (hudHeight / 100f) * 43f;
            // Created with "000" so the centering below is measured on three digits.
            speedLbl = new CCLabelBMFont("000", "fonts/lightblue-36.fnt");
            speedTextLbl = new CCLabelBMFont(CDContext.Settings.IsSpeedMPH ? "mph" : "km/h", "fonts/lightblue-36.fnt");

            posY = nosBarSprite.Position.Y + nosIconSize;

            // speedLbl is right-anchored, so this spans center - (wS + wT)/2 to center + (wS +
            // wT)/2, centering the number and unit together on their unscaled widths.
            posX = hud.Position.X + ((speedLbl.ContentSize.Width - speedTextLbl.ContentSize.Width) / 2f);
            speedLbl.Color = new CCColor3B(110, 205, 224);
            speedLbl.AnchorPoint = new CCPoint(1, 0);
            speedLbl.Position = new CCPoint(posX, posY);
            speedLbl.Scale = (speedLabelH / speedLbl.ContentSize.Height);
            this.AddChild(speedLbl);

            //speed text
            posX += speedLbl.ContentSizeInPixels.Width / 100f * 5f;
            posY += speedLbl.ContentSizeInPixels.Height / 100f * 12f;

            speedTextLbl.Color = speedLbl.Color;
            speedTextLbl.AnchorPoint = new CCPoint(0, 0);
            speedTextLbl.Position = new CCPoint(posX, posY);
            speedTextLbl.Scale = speedLbl.Scale;
            this.AddChild(speedTextLbl);

            return true;
        }
        /// <summary>
        /// Raises PauseTapped only when it has subscribers; without the null check, invoking an
        /// empty event would throw.
        /// </summary>
        private void pauseButton_OnButtonTap(object sender)
        {
            if (PauseTapped != null)
                PauseTapped();
        }
        private string GetTargetText()
        {
            // The cast throws if the current challenge is not a SinglePlayerChallenge.
            SinglePlayerChallenge challenge = (SinglePlayerChallenge)CDGameContext.CurrentChallenge;
            // The "s-sp" race type shows its success time as the target; any other type shows the
            // success score.
            if (challenge.RaceType == "s-sp")
            {
                return CDHelper.FormatTimespan(challenge.SuccessTimeElapsed, 0);
            }
            else
            {
                return CDHelper.FormatValue(challenge.SuccessScore);
            }
        }
        private string GetRemainingTimeText()
        {
            TimeSpan remainingTime = CDGameContext.Score.TimeRemaining;

            // Rounds up to the next whole second: 4300 ms gives remainder 300, plus 700, shown as
            // 5 s; exact seconds are left alone.
            if (remainingTime.TotalMilliseconds % 1000 != 0)
                remainingTime = remainingTime.Add(new TimeSpan(0, 0, 0, 0, (int)(1000 - (remainingTime.TotalMilliseconds % 1000))));

            return CDHelper.FormatTimespan(remainingTime, 0);
        }
        private string GetElapsedTimeText()
        {
            return CDHelper.FormatTimespan(CDGameContext.Score.TimeElapsed, 0);
        }
        public void Reset()
        {
            // If Reset runs before Init, remainTimeLbl is null and the exception is swallowed.
            try
            {
                // Undoes the red that Update sets in the final ten seconds.
                this.remainTimeLbl.Color = CCColor3B.White;
            }
            catch { }
        }
        public void Update(float dt, VehicleGamePanel vehicle)
        {
            hudElapsedTime += dt;
            if (hudElapsedTime > HUD_UPDATE_RATE_SEC)
            {
                //updating speed label
                speedLbl.Text = vehicle.DisplaySpeed.ToString("#000");

                //updating health icons
                for (int i = 0; i < MAX_HEALTH_ICONS; i++)
                {
                    // Visibility is set only when it changes. With 3 recovers, icons 0-2 are shown
                    // and 3-4 are hidden.
                    if (vehicle.Stats.CurrentRecovers > i && !healthSprites[i].Visible)
                        healthSprites[i].Visible = true;
                    else if (vehicle.Stats.CurrentRecovers <= i && healthSprites[i].Visible)
                        healthSprites[i].Visible = false;
                }

                //updating nos bar
                float barWidth = this.maxNosBarWidth * (vehicle.Stats.CurrentNos / vehicle.Stats.CurrentMaxNos);
                // Because the anchor is at the left, cropping the texture rect shortens the bar
                // from the right.
                nosBarSprite.SetTextureRect(new CCRect(0, 0, barWidth, nosBarSprite.ContentSize.Height));

                // Set back to zero rather than reduced by the period, so any time past the
                // threshold is dropped.
                hudElapsedTime = 0;
            }


            timersElapsedTime += dt;
            if (timersElapsedTime > TIMERS_UPDATE_RATE_SEC)
            {
                //updating remain time
                remainTimeLbl.Text = GetRemainingTimeText();
                // Nothing here sets the color back to white, so the label stays red until Reset.
                if (CDGameContext.Score.TimeRemaining.TotalSeconds < 10)
                    remainTimeLbl.Color = CCColor3B.Red;

                //updating elapsed time
                if (elapsTimeLbl != null)
                {
                    elapsTimeLbl.Text = GetElapsedTimeText();
                }

                timersElapsedTime = 0;
            }

            //updating score
            if (displayedScore != CDGameContext.Score.CurrentScore)
            {
                scoreLbl.Text = CDHelper.FormatValue(CDGameContext.Score.CurrentScore);
                this.displayedScore = CDGameContext.Score.CurrentScore;
            }

        }
    }

    public class GameProgressBar : CCNode
    {
        private const float UPDATE_TIME_SEC = 0.5f;

        private float lastUpdateTimeSec;
        private CCControlSlider prgBar;

        public GameProgressBar(float minValue, float maxValue)
            : base()
        {
            CreateContents(minValue, maxValue);
        }
        private void CreateContents(float minValue, float maxValue)
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float barWidth = winSize.Width / 100f * 50f;

            prgBar = new CCControlSlider(UIHelper.CI("game/gameprg_slider_track"), UIHelper.CI("game/gameprg_slider_prg"), UIHelper.CI("game/gameprg_slider_thumb"));
            prgBar.Scale = barWidth / prgBar.ContentSize.Width;
            // Disabled so the player can't drag it; the thumb's opacity is then set to full.
            prgBar.Enabled = false;
            prgBar.ThumbSprite.Opacity = 255;
            prgBar.MaximumValue = maxValue;
            prgBar.MinimumValue = minValue;
            prgBar.Value = 0;

            float prgBarH = prgBar.ContentSizeInPixels.Height;
            // The node takes the slider's pixel size, so the parent can lay it out by that box.
            this.ContentSize = prgBar.ContentSizeInPixels;

            var finishFlagSprite = new CCSprite(UIHelper.CI("game/gameprg_slider_flag"));
            finishFlagSprite.Scale = prgBarH / finishFlagSprite.ContentSize.Height;
            finishFlagSprite.AnchorPoint = new CCPoint(0, 1);
            finishFlagSprite.Position = new CCPoint(barWidth / 2f - finishFlagSprite.ContentSizeInPixels.Width, prgBarH / 2);
            this.AddChild(prgBar);
            this.AddChild(finishFlagSprite);

            //Positioning at top center
            float posX = winSize.Width / 2f;
            // Top margin of 1% of the height plus half the bar's height, so the bar's top edge
            // sits at that margin.
            float posY = winSize.Height - ((winSize.Height / 100f) * 1f) - (prgBarH / 2f);
            this.Position = new CCPoint(posX, posY);
        }
        public void UpdateProgress(VehicleGamePanel vehicle, float dt)
        {
            // A zero counter makes the first call update at once; after an update the counter
            // restarts at zero and must build up past 0.5 s before the next one.
            if (lastUpdateTimeSec == 0 || lastUpdateTimeSec > UPDATE_TIME_SEC)
            {
                // The slider's value is the vehicle body's raw X position, on the same scale as
                // the min and max passed to the constructor.
                prgBar.Value = vehicle.Vehicle.Body.Position.X;
                lastUpdateTimeSec = 0;
            }
            lastUpdateTimeSec += dt;
        }
    }
}
