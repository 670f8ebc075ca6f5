/*
 * Shows a one-time help overlay: a character slides up from the bottom of the screen, a speech
 * bubble with the screen's help text appears, and a tap slides her back down and removes the node.
 * The static Show methods look the text up by a code, usually the parent node's type name, through
 * GetMessage. They record each shown code in CDContext.HelpMsgs, so an unforced call skips a code
 * already shown. The instance builds its layout in CreateContent, opens with CreateOpeningEffect,
 * and closes through Close and then DoClose, with isAnimating and isClosing guarding the touch
 * handling.
 */
namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    using System;
    using Cocos2D;
    using Microsoft.Xna.Framework.Input.Touch;
    using Zenvodor.CrazyDrivingBase.Common;
    using Zenvodor.CrazyDrivingBase.Res.Strings;
    using Zenvodor.CrazyDrivingBase.Scenes.Controls;
    using Zenvodor.CrazyDrivingBase.Scenes.CarDealer;
    using Zenvodor.CrazyDrivingBase.Scenes.DecalsShop;
    using Zenvodor.CrazyDrivingBase.Scenes.Garage;
    using Zenvodor.CrazyDrivingBase.Scenes.LadderPlayers;
    using Zenvodor.CrazyDrivingBase.Scenes.Main;
    using Zenvodor.CrazyDrivingBase.Scenes.PaintShop;
    using Zenvodor.CrazyDrivingBase.Scenes.PartsShop;
    using Zenvodor.CrazyDrivingBase.Scenes.RaceCreateOnChallenge;
    using Zenvodor.CrazyDrivingBase.Scenes.RaceListOnHistoryChallenges;
    using Zenvodor.CrazyDrivingBase.Scenes.RaceListOnHistoryTournaments;
    using Zenvodor.CrazyDrivingBase.Scenes.RaceListOnOpenChallenges;
    using Zenvodor.CrazyDrivingBase.Scenes.RaceListOnOpenTournaments;
    using Zenvodor.CrazyDrivingBase.Scenes.RaceSingle;
    using Zenvodor.CrazyDrivingBase.Scenes.Tuning;
    using Zenvodor.CrazyDrivingBase.Scenes.VehicleSelection;
    using Zenvodor.Common.Cocos2d.Controls;

    /// <summary>
    /// Full-screen node over a translucent background that swallows touches until it is dismissed.
    /// </summary>
    public class HelpLady : CCNode
    {
        /// <summary>
        /// Durations of the slide-up and slide-down moves of ladyPanel.
        /// </summary>
        public const float APPEAR_TIME_SEC = 0.35F;
        public const float DISAPPEAR_TIME_SEC = 0.25F;

        /// <summary>
        /// Holds the character sprite and the bubble, so one move action slides them together.
        /// </summary>
        private CCNode ladyPanel;
        private bool isRightAligned;
        /// <summary>
        /// True while either slide runs; TouchEnded ignores taps until it is false.
        /// </summary>
        private bool isAnimating;
        /// <summary>
        /// Set once by Close so repeated taps or calls start only one closing sequence.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// Distance the panel travels: it rests at y = -ladyHeight (off screen) when hidden and at
        /// y = 0 when shown.
        /// </summary>
        private float ladyHeight;
        private string message;

        /// <summary>
        /// Kept hidden until the slide-up finishes and hidden again as soon as closing starts.
        /// </summary>
        private CCNode bubblePanel;

        /// <summary>
        /// Uses the parent's type name as the message code, so a layer whose type is listed in
        /// GetMessage gets its own text. The message is left-aligned and is not a fixed text.
        /// </summary>
        public static void Show(CCNode parent, bool forceShow)
        {
            string msgCode = parent.GetType().Name;

            Show(parent, msgCode, false, false, forceShow);
        }

        /// <summary>
        /// True only when GetMessage has a non-empty text for the parent's type name, whether or
        /// not it has already been shown.
        /// </summary>
        public static bool HasMessage(CCNode parent)
        {
            string msgCode = parent.GetType().Name;
            string message = GetMessage(msgCode);

            return !string.IsNullOrEmpty(message);
        }

        /// <summary>
        /// With isFixedMessage, msgCode is itself the text to display; there is no lookup and no
        /// tracking. Otherwise the text comes from GetMessage, and nothing is shown when it is null
        /// or empty.
        /// </summary>
        public static void Show(CCNode parent, string msgCode, bool isRightAligned, bool isFixedMessage, bool forceShow)
        {
            if (isFixedMessage)
            {
                HelpLady helpLady = new HelpLady(msgCode, isRightAligned);
                parent.AddChild(helpLady);
            }
            else
            {
                string message = GetMessage(msgCode);

                if (!string.IsNullOrEmpty(message))
                {
                    // Skips codes already recorded, unless forceShow is set.
                    if (forceShow ||
                        !CDContext.HelpMsgs.DisplayedMessagesCodes.Contains(msgCode))
                    {
                        HelpLady helpLady = new HelpLady(message, isRightAligned);
                        parent.AddChild(helpLady);

                        // Track use
                        if (!forceShow)
                        {
                            // Only unforced shows are recorded and saved, so a forced show leaves
                            // the once-only state unchanged.
                            CDContext.HelpMsgs.DisplayedMessagesCodes.Add(msgCode);
                            CDContext.HelpMsgs.Save();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a message code to its localized help string by comparing it with layer type names.
        /// Unknown codes return null, which Show and HasMessage treat as "no help".
        /// </summary>
        public static string GetMessage(string msgCode)
        {
            // This main-screen code is the type name with "200" appended, so Show(parent,
            // forceShow), which passes the bare type name, never reaches it.
            if (msgCode == typeof(MainLayer).Name + "200")
            {
                return CDRes.help_main_version_200;
            }
            else if (msgCode == typeof(RaceListOnHistoryChallengesLayer).Name)
            {
                return CDRes.help_race_history;
            }            
            else if (msgCode == typeof(CarDealerLayer).Name)
            {
                return CDRes.help_car_dealer;
            }
            else if (msgCode == typeof(DecalsShopLayer).Name)
            {
                return CDRes.help_decals_shop;
            }            
            else if (msgCode == typeof(GarageLayer).Name)
            {
                return CDRes.help_garage;
            }
            else if (msgCode == typeof(LadderPlayersLayer).Name)
            {
                return CDRes.help_ladder_players;
            }
            else if (msgCode == typeof(PaintShopLayer).Name)
            {
                return CDRes.help_paint_shop;
            }
            else if (msgCode == typeof(PartsShopLayer).Name)
            {
                return CDRes.help_parts_shop;
            }
            else if (msgCode == typeof(RaceCreateOnChallengeLayer).Name)
            {
                return CDRes.help_race_ch_create;
            }            
            else if (msgCode == typeof(RaceListOnOpenChallengesLayer).Name)
            {
                return CDRes.help_race_ch_open;
            }            
            else if (msgCode == typeof(RaceSingleLayer).Name)
            {
                return CDRes.help_race_single;
            }
            else if (msgCode == typeof(TuningLayer).Name)
            {
                return CDRes.help_tuning;
            }
            else if (msgCode == typeof(VehicleSelectionLayer).Name)
            {
                return CDRes.help_vehicle_selection;
            }
            else if (msgCode == typeof(RaceListOnOpenTournamentsLayer).Name)
            {
                return CDRes.help_race_tour_open;
            }
            else if (msgCode == typeof(RaceListOnHistoryTournamentsLayer).Name)
            {
                return CDRes.help_race_tour_history;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the complete overlay at once, and the slide-up animation starts from
        /// CreateContent.
        /// </summary>
        public HelpLady(string message, bool isRightAligned)
        {
            this.isRightAligned = isRightAligned;
            // The text is run through CDHelper.FormatForPanel once here, and CreateContent reads
            // the stored result.
            this.message = CDHelper.FormatForPanel(message);

            this.TouchEnabled = true;
            // Added before CreateContent, so the background is drawn beneath the panel.
            this.AddChild(new Background("backgrounds/bg_opacity"));            

            this.CreateContent();
        }

        /// <summary>
        /// Claims every touch so that TouchEnded is called for it.
        /// </summary>
        public override bool TouchBegan(CCTouch touch)
        {
            return true;
        }

        public override void TouchEnded(CCTouch touch)
        {
            // Taps during either slide do nothing. Once closing has begun isAnimating stays true,
            // so later taps are ignored too.
            if (!isAnimating)
            {
                Close();
                // Discards gestures that XNA has already queued, so the dismissing tap is not read
                // afterwards as a gesture by the screen underneath.
                ClearGestures();
            }
        }

        /// <summary>
        /// Reads queued gestures until none remain. Any exception from the touch panel is
        /// swallowed.
        /// </summary>
        private void ClearGestures()
        {
            try
            {
                while (TouchPanel.IsGestureAvailable)
                {
                    TouchPanel.ReadGesture();
                }
            }
            catch
            {
            }
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher dispatcher = CCDirector.SharedDirector.TouchDispatcher;
            // Registers as a targeted, swallowing delegate with priority int.MinValue + 1. In
            // Cocos2D, lower values are served first, so this overlay gets touches ahead of almost
            // every other delegate and blocks them.
            dispatcher.AddTargetedDelegate((ICCTargetedTouchDelegate)this, int.MinValue + 1, true);
        }

        /// <summary>
        /// Sizes every part as a percentage of the window. Example with a 800x480 window:
        /// ladyHeight 288, bubble 480x249.6, text box 432x174.7.
        /// </summary>
        public void CreateContent()
        {
            var winSize = CCDirector.SharedDirector.WinSize;

            this.ContentSize = winSize;

            this.AnchorPoint = new CCPoint(0, 0);
            this.Position = new CCPoint(0, 0);

            // 60% of the window height. The panel starts one ladyHeight below the screen edge and
            // is slid up to y = 0 by CreateOpeningEffect.
            ladyHeight = winSize.Height / 100 * 60;

            this.ladyPanel = new CCNode();
            this.ladyPanel.ContentSize = winSize;

            // Right alignment anchors the panel's right edge at the window's right edge. The
            // bubble position is mirrored in the same way below.
            if (isRightAligned)
            {
                this.ladyPanel.Position = new CCPoint(winSize.Width, -ladyHeight);
                this.ladyPanel.AnchorPoint = new CCPoint(1, 0);
            }
            else
            {
                this.ladyPanel.Position = new CCPoint(0, -ladyHeight);
                this.ladyPanel.AnchorPoint = new CCPoint(0, 0);
            }
            
            this.AddChild(this.ladyPanel);

            var spriteLady = new CCSprite(UIHelper.CI("controls/help_lady"));
            // Scales the sprite uniformly so its height equals ladyHeight.
            spriteLady.Scale = ladyHeight / spriteLady.ContentSize.Height;
            spriteLady.AnchorPoint = new CCPoint(0, 0);
            spriteLady.Position = new CCPoint(0, 0);

            ladyPanel.AddChild(spriteLady);

            // The bubble is 52% of the window height and 60% of its width.
            float bubbleHeight = winSize.Height / 100 * 52;
            float bubbleWidth = winSize.Width / 100 * 60;

            // The bubble origin is taken from the sprite's pixel size, not from its scaled size:
            // 45% of the width and 72% of the height. Example: 400x600 gives (180, 432).
            float bubbleX = spriteLady.ContentSizeInPixels.Width;
            float bubbleY = spriteLady.ContentSizeInPixels.Height;

            bubbleX -= bubbleX / 100 * 55;
            bubbleY -= bubbleY / 100 * 28;

            this.bubblePanel = new CCNode();
            this.bubblePanel.ContentSize = new CCSize(bubbleWidth, bubbleHeight);
            // StopAnimating makes the bubble visible once the slide-up ends.
            this.bubblePanel.Visible = false;

            if (isRightAligned)
            {
                this.bubblePanel.AnchorPoint = new CCPoint(1, 0);
                // Mirrors the offset from the right edge. With anchor (1,0), the bubble's right
                // edge lands at winSize.Width - bubbleX.
                bubbleX = winSize.Width - bubbleX;
            }
            else
            {
                this.bubblePanel.AnchorPoint = new CCPoint(0, 0);
            }

            this.bubblePanel.Position = new CCPoint(bubbleX, bubbleY);
            this.ladyPanel.AddChild(this.bubblePanel);

            var bubble = new CCSprite(UIHelper.CI("controls/help_bubble"));
            bubble.ScaleX = bubbleWidth / bubble.ContentSize.Width;
            bubble.ScaleY = bubbleHeight / bubble.ContentSize.Height;
            bubble.AnchorPoint = new CCPoint(0, 0);
            bubble.Position = new CCPoint(0, 0);

            this.bubblePanel.AddChild(bubble);

            float labelCoverWidth = bubbleWidth / 100 * 90;
            float labelCoverHeight = bubbleHeight / 100 * 70;

            // The text box is 90% x 70% of the bubble. It is inset by 5% on the left, and its top
            // sits at bubbleHeight - (bubbleHeight - 70%)/4, which is 92.5% of the bubble height.
            // Example: a height of 250 gives y = 231.25.
            bubbleX = (bubbleWidth - labelCoverWidth) / 2;
            bubbleY = bubbleHeight - (bubbleHeight - labelCoverHeight) / 4;

            // A sample string of 17 upper-case and 17 lower-case letters is measured unscaled.
            // textScale makes that sample exactly as wide as the text box, and the message label
            // uses the same scale.
            var labelFontSize = new CCLabelBMFont(new string('A', 17) + new string('a', 17), "fonts/std-text-font-export.fnt");
            float textScale = labelCoverWidth / labelFontSize.ContentSize.Width;

            // The label wraps at labelCoverWidth and is anchored top-left, so the text grows
            // downward from the top of the box.
            var label = new CCLabelBMFont(message, "fonts/std-text-font-export.fnt", labelCoverWidth);
            label.Scale = textScale;
            label.AnchorPoint = new CCPoint(0f, 1f);
            label.Position = new CCPoint(bubbleX, bubbleY);
            this.bubblePanel.AddChild(label);

            // The grey "continue" hint fits a box of 40% x 10% of the bubble. Its bottom-right
            // corner is at 95% of the bubble width and 28% of its height.
            float touchLabelCoverWidth = bubbleWidth / 100 * 40;
            float touchLabelCoverHeight = bubbleHeight / 100 * 10;
            bubbleY = bubbleHeight / 100 * 28;
            bubbleX = bubbleWidth - bubbleWidth / 100 * 5;

            var touchLabel = new CCLabelBMFontFit(CDRes.help_continue, "fonts/std-text-font-export.fnt", touchLabelCoverWidth, touchLabelCoverHeight);
            touchLabel.Color = new CCColor3B(100, 100, 100);
            touchLabel.AnchorPoint = new CCPoint(1f, 0f);
            touchLabel.Position = new CCPoint(bubbleX, bubbleY);
            this.bubblePanel.AddChild(touchLabel);

            CreateOpeningEffect();
        }

        /// <summary>
        /// Slides ladyPanel from its off-screen start to y = 0, or to the right edge when
        /// right-aligned, in APPEAR_TIME_SEC. StopAnimating then runs.
        /// </summary>
        private void CreateOpeningEffect()
        {
            CCCallFunc stopAnimating = new CCCallFunc(StopAnimating);

            CCPoint ladyFinalPos = new CCPoint(0, 0);
            if (isRightAligned)
            {
                var ws = CCDirector.SharedDirector.WinSize;
                ladyFinalPos = new CCPoint(ws.Width, 0);
            }

            CCMoveTo moveAppear = new CCMoveTo(APPEAR_TIME_SEC, ladyFinalPos);
            CCSequence seqAppear = new CCSequence(moveAppear, stopAnimating);

            // Set before the action starts so that taps arriving during the slide are ignored.
            this.isAnimating = true;
            this.ladyPanel.RunAction(seqAppear);
        }

        /// <summary>
        /// End of the slide-up: taps are accepted again and the bubble appears.
        /// </summary>
        private void StopAnimating()
        {
            this.isAnimating = false;
            this.bubblePanel.Visible = true;
        }

        /// <summary>
        /// Hides the bubble at once and slides the panel back to y = -ladyHeight in
        /// DISAPPEAR_TIME_SEC. DoClose then removes the node.
        /// </summary>
        public void Close()
        {
            if (!this.isClosing)
            {
                CCPoint finalPos = new CCPoint(0, -ladyHeight);
                if (isRightAligned)
                {
                    var ws = CCDirector.SharedDirector.WinSize;
                    finalPos = new CCPoint(ws.Width, -ladyHeight);
                }

                CCCallFunc closing = new CCCallFunc(DoClose);
                CCMoveTo moveDisappear = new CCMoveTo(DISAPPEAR_TIME_SEC, finalPos);
                CCSequence seqDisappear = new CCSequence(moveDisappear, closing);

                // isAnimating is left true until DoClose, so TouchEnded ignores taps during the
                // slide-down.
                this.isClosing = true;
                this.isAnimating = true;
                this.bubblePanel.Visible = false;

                this.ladyPanel.RunAction(seqDisappear);
            }
        }

        /// <summary>
        /// Removes the overlay with cleanup, which also drops its touch registration. Any exception
        /// is swallowed.
        /// </summary>
        public void DoClose()
        {
            try
            {
                this.isAnimating = false;
                this.RemoveFromParentAndCleanup(true);
            }
            catch
            {
            }
        }
    }
}
