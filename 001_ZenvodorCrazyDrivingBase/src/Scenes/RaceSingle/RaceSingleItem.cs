/*
 * Builds one square, tappable tile for a single-player challenge and reports taps back to whoever
 * subscribes. The constructor stores the challenge, builds the visuals, and only then hooks the
 * button. The button must exist before it can be subscribed to. The challenge's completed and
 * available flags decide whether the button is enabled, which background frame is used and which
 * status badge is shown. The race type code picks an optional icon. Every decoration is attached
 * to the frame, so the frame's scale also sizes them.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceSingle
{
    public class RaceSingleItem : CCNode
    {
        #region Public Events

        public delegate void ItemTappedDelegate(SinglePlayerChallenge item);

        /// <summary>
        /// Raised with the tile's challenge when its button is tapped; it fires only while
        /// something is subscribed.
        /// </summary>
        public event ItemTappedDelegate ItemTapped;

        #endregion

        #region Fields

        private CDControlButton btn;

        #endregion

        #region Public Properties

        public SinglePlayerChallenge Challenge { get; set; }

        #endregion

        #region Constructors and Destructors

        public RaceSingleItem(SinglePlayerChallenge challenge, float itemWidth, float itemHeight)
        {
            Challenge = challenge;

            CreateContents(itemWidth, itemHeight);

            // Subscribing here relies on CreateContents having already assigned btn.
            btn.OnButtonTap += RaceSingleItem_OnButtonTap;
        }

        #endregion

        #region Methods

        void RaceSingleItem_OnButtonTap(object sender)
        {
            // A tap with no subscribers is silently ignored.
            if (ItemTapped != null)
            {
                ItemTapped(Challenge);
            }
        }

        #endregion

        #region Methods

        private void CreateContents(float itemWidth, float itemHeight)
        {
            ContentSize = new CCSize(itemWidth, itemHeight);

            btn = UIHelper.CreateFixedSizeButton("backgrounds/bg-empty", itemWidth, itemHeight);

            // Only a challenge that is available and not yet completed can be tapped.
            btn.Enabled = Challenge.IsAvailable && !Challenge.IsCompleted;           
            
            AddChild(btn);

            CCSprite frame = null;

            // Completed takes precedence over available, so a completed challenge always gets the
            // green frame.
            if (Challenge.IsCompleted)
            {
                frame = new CCSprite(UIHelper.CI("controls/square_item_green_bg01"));
            }
            else if (Challenge.IsAvailable)
            {
                frame = new CCSprite(UIHelper.CI("controls/square_item_bg01"));
            }
            else
            {
                frame = new CCSprite(UIHelper.CI("controls/square_item_disabled_bg01"));
            }

            frame.Position = new CCPoint(itemWidth/2, itemHeight/2);
            // Scales the frame so its width matches the tile, e.g. a 200-wide image in a 110-wide
            // tile gets scale 0.55. Children placed in the frame's own unscaled coordinates shrink
            // with it.
            frame.Scale = itemWidth/frame.ContentSize.Width;

            btn.AddChild(frame);

            CCSprite typeIcon = null;

            // Only these two race type codes get an icon; any other code leaves the tile without
            // one.
            if (Challenge.RaceType == "s-sp")
            {
                typeIcon = new CCSprite(UIHelper.CI("controls/challenge_type_time"));
            }
            else if (Challenge.RaceType == "s-ac")
            {
                typeIcon = new CCSprite(UIHelper.CI("controls/challenge_type_score"));
            }

            if (typeIcon != null)
            {
                // Centred in frame coordinates and added before the number label, so the label is
                // drawn over the faded icon.
                typeIcon.Position = new CCPoint(frame.ContentSize.Width / 2, frame.ContentSize.Height/2);
                typeIcon.Opacity = 90;
                
                frame.AddChild(typeIcon);
            }

            // The label is sized to 80% of the unscaled frame height, e.g. a 100-high frame gives
            // an 80-high number.
            float labelHeight = frame.ContentSize.Height/100* 80;

            CCLabelBMFont itemLabel = new CCLabelBMFont(
                    (Challenge.Number + 1).ToString(), "fonts/std-main-font-export.fnt");
            itemLabel.Scale = labelHeight/itemLabel.ContentSize.Height;

            itemLabel.Position = new CCPoint(frame.ContentSize.Width / 2, frame.ContentSize.Height / 2);
            frame.AddChild(itemLabel);

            CCSprite icStatus = null;

            // Completed tiles get a star and unavailable ones a lock. Available, unfinished tiles
            // get no badge.
            if (Challenge.IsCompleted)
            {
                icStatus = new CCSprite(UIHelper.CI("controls/square_item_star_bg01"));

            }
            else if (!Challenge.IsAvailable)
            {
                icStatus = new CCSprite(UIHelper.CI("controls/square_item_lock_bg01"));
            }

            if (icStatus != null)
            {
                icStatus.Position = new CCPoint(frame.ContentSize.Width / 2, frame.ContentSize.Height / 2);
                frame.AddChild(icStatus);
            }
        }

        #endregion
    }
}
