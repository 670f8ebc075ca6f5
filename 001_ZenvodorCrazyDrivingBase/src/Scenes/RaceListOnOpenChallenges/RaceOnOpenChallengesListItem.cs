/*
 * Builds a fixed row node for one online challenge. Sizes and offsets are percentages of the row
 * width and height passed in. The constructor stores Challenge and then builds every child once,
 * reading Challenge's stage, race type, time limit and price fields. Each money element (price
 * text, prize value, prize icon and buy button image) is chosen by the same ChallengePriceType
 * test, so the price and the prize always show the same currency.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnOpenChallenges
{
    /// <summary>
    /// One open challenge row: stage icon, race type, time limit, the winner prize and a buy
    /// button showing the price. Tapping buy raises ItemTapped with this challenge.
    /// </summary>
    public class RaceOnOpenChallengesListItem : CCNode
    {
        public delegate void ItemTappedDelegate(OnlineChallenge item);
        /// <summary>
        /// The handler checks for null, so a tap with no subscriber does nothing.
        /// </summary>
        public event ItemTappedDelegate ItemTapped;

        /// <summary>
        /// The visuals are built only in the constructor, so assigning this later changes only what
        /// ItemTapped passes, not what the row shows.
        /// </summary>
        public OnlineChallenge Challenge { get; set; }

        public RaceOnOpenChallengesListItem(OnlineChallenge challenge, float itemWidth, float itemHeight)
        {
            // Must be set before CreateContents, which reads Stage, RaceType and the price fields
            // from it.
            Challenge = challenge;
            CreateContents(itemWidth, itemHeight);
        }

        private void btnBuy_OnButtonTap(object sender)
        {
            if (ItemTapped != null)
            {
                ItemTapped(Challenge);
            }
        }

        private void CreateContents(float itemWidth, float itemHeight)
        {
            ContentSize = new CCSize(itemWidth, itemHeight);
            // With the anchor at the left middle, Position places the row's left edge, centred
            // vertically on that point.
            AnchorPoint = new CCPoint(0, 0.5f);

            CCSprite bg = new CCSprite("backgrounds/bg_dialog");
            bg.Position = new CCPoint(itemWidth / 2, itemHeight / 2);
            // X and Y are scaled separately, so the background fills the row exactly whatever its
            // own aspect.
            bg.ScaleX = itemWidth / bg.ContentSize.Width;
            bg.ScaleY = itemHeight / bg.ContentSize.Height;
            AddChild(bg);

            // Stage image: a square 70% of the row height, 5% in from the left.
            float x = itemWidth / 100 * 5;
            // Example: a 400 by 100 row gives x = 20 and a 70 by 70 icon area.
            float size = itemHeight / 100 * 70;

            CCSprite image = new CCSprite(Challenge.Stage.IconImage);
            image.AnchorPoint = new CCPoint(0, 0.5f);
            image.Position = new CCPoint(x, itemHeight / 2);
            image.ScaleX = size / image.ContentSize.Width;
            image.ScaleY = size / image.ContentSize.Height;
            AddChild(image);

            // Type icon and title on the first line; unknown race types show the title alone.
            x += size + (itemWidth / 100 * 3);
            // Example with itemHeight 100: the title is 24 high with its top at 85. The time label
            // is 18 high with its top at 56 (85-24-5), and the prize top is at 33 (56-18-5).
            float y = itemHeight - (itemHeight / 100 * 15);
            float height = itemHeight / 100 * 24;
            float width = itemWidth / 100 * 40;

            string typeIcon = ChallengeHelper.GetOnlineChallengeTypeIcon(Challenge.RaceType);
            if (typeIcon != null)
            {
                CCSprite icon = new CCSprite(UIHelper.CI("controls/" + typeIcon));
                icon.AnchorPoint = new CCPoint(0, 1);
                icon.Position = new CCPoint(x, y);
                // A uniform scale to the title height, so the icon's width follows its own aspect
                // ratio.
                icon.Scale = height / icon.ContentSize.Height;
                AddChild(icon);
            }

            CCLabelBMFontFit lblTitle = new CCLabelBMFontFit(GetTitle(), "fonts/std-main-font-export.fnt", width, height);
            lblTitle.AnchorPoint = new CCPoint(0, 1);
            // The 1.2 x height offset applies even when no icon was added, so the titles of all
            // rows start at the same x.
            lblTitle.Position = new CCPoint(x + height * 1.2f, y);
            lblTitle.Color = new CCColor3B(249, 241, 27);
            AddChild(lblTitle);

            y -= height + (itemHeight / 100 * 5);
            height = itemHeight / 100 * 18;

            // Time limit
            CCLabelBMFontFit lblTime = new CCLabelBMFontFit(CDRes.std_time + ": " + CDHelper.FormatTimespan(Challenge.LimitTimeElapsed, 0), "fonts/std-main-font-export.fnt", width, height);
            lblTime.AnchorPoint = new CCPoint(0, 1);
            lblTime.Position = new CCPoint(x, y);
            AddChild(lblTime);

            y -= height + (itemHeight / 100 * 5);

            // Winner prize, in the currency of the price
            CCLabelBMFontFit lblPrize = new CCLabelBMFontFit(CDRes.chall_prize + " +" + GetPrize(), "fonts/std-main-font-export.fnt", width, height);
            lblPrize.AnchorPoint = new CCPoint(0, 1);
            lblPrize.Position = new CCPoint(x, y);
            AddChild(lblPrize);

            CCSprite coin = new CCSprite(UIHelper.CI(GetPrizeIcon()));
            coin.AnchorPoint = new CCPoint(0, 1);
            // The coin follows the label's rendered pixel width plus 1% of the row width.
            coin.Position = new CCPoint(x + lblPrize.ContentSizeInPixels.Width + (itemWidth / 100 * 1), y);
            coin.Scale = height / coin.ContentSize.Height;
            AddChild(coin);

            // Buy button on the right, placed by its centre.
            width = itemWidth / 100 * 25;
            height = itemHeight / 100 * 40;

            // The button's centre is itemWidth - 5% - width/2, so its right edge sits 5% in from
            // the right. Example with width 400: the button is 100 wide, centred at 330.
            CDControlButton btnBuy = UIHelper.CreateFixedSizeButton(UIHelper.CI(GetBuyButton()), width, height, itemWidth - (itemWidth / 100 * 5) - width / 2, itemHeight / 2, GetPrice());
            btnBuy.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnBuy.OnButtonTap += btnBuy_OnButtonTap;
            AddChild(btnBuy);
        }

        private string GetTitle()
        {
            // Any race type other than "sp" gets the acrobatic title, including types with no
            // icon.
            if (Challenge.RaceType == "sp")
            {
                return CDRes.chall_type_speed_title;
            }
            else
            {
                return CDRes.chall_type_acrobatic_title;
            }
        }

        private string GetPrice()
        {
            // The price type "g" means gold; any other value uses points, as for tournaments.
            var txt = CDHelper.FormatValue(Challenge.ChallengePriceType == "g" ? Challenge.GoldPrice : Challenge.PointsPrice);
            // The formatted text is compared, so only a price that FormatValue renders as "0"
            // shows the free label.
            if (txt == "0")
            {
                txt = CDRes.std_price_free;
            }
            return txt;
        }

        private string GetPrize()
        {
            return CDHelper.FormatValue(Challenge.ChallengePriceType == "g" ? Challenge.GoldWinner : Challenge.PointsWinner);
        }

        private string GetPrizeIcon()
        {
            return Challenge.ChallengePriceType == "g" ? "controls/coin_icon" : "controls/points_icon";
        }

        private string GetBuyButton()
        {
            return Challenge.ChallengePriceType == "g" ? "controls/btn_buy" : "controls/btn_buy_points";
        }
    }
}
