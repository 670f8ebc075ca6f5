/*
 * Shows the priced challenge options as tappable cards, with a gold row and a points row, plus a
 * winner-prize line for the current choice. A buy button raises PrizeSelected with that choice.
 * The constructor only creates an empty button list, and LoadChallenges builds every child.
 * LoadChallenges must therefore run before any tap or price update, since those read the buy
 * buttons and prize label it creates. A card tap stores the matching challenge in
 * selectedChallenge, then UpdatePrize and UpdatePrice refresh the winner line and choose which buy
 * button to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Microsoft.Xna.Framework.Input;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Cocos2d;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Online.Entity;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceCreateOnChallenge
{
    public class SelPrizePanel : BaseSelectionPanel
    {
        public delegate void PrizeSelectedDelegate(OnlineChallenge challenge);

        public event PrizeSelectedDelegate PrizeSelected;

        /// <summary>
        /// The challenge whose card is selected. It is null until a card is tapped or
        /// auto-selected, and while null the buy handler and UpdatePrice do nothing.
        /// </summary>
        OnlineChallenge selectedChallenge;
        CDControlButton btnBuyPoints;
        CDControlButton btnBuyGold;
        /// <summary>
        /// Every placed card, in placement order; used to clear the selected state on all cards
        /// before marking the tapped one.
        /// </summary>
        List<CDControlButton> buttons;
        /// <summary>
        /// The list passed to LoadChallenges; each card's Tag indexes into it.
        /// </summary>
        List<OnlineChallenge> challenges;

        public SelPrizePanel(float width, float height, float x, float y)
            : base(width, height, x, y)
        {
            this.buttons = new List<CDControlButton>();
        }

        /// <summary>
        /// Lays everything out in fractions of the panel's content size. The title takes the top
        /// 12%, card rows run down from 85%, the winner line sits at 25%, and the buy buttons sit
        /// at 7%.
        /// </summary>
        public void LoadChallenges(List<OnlineChallenge> challenges)
        {
            this.challenges = challenges;
            this.buttons = new List<CDControlButton>();

            /*
                Prize! (title)
                COINS POINTS
                [obj] x [obj]

                Winner Prize:
                [obj] 
                                                 [Buy!][Buy!]

            */
            float pw = this.ContentSize.Width;
            float ph = this.ContentSize.Height;

            float titleh = ph / 100f * 12f;
            CCLabelBMFontFit lblTitle = new CCLabelBMFontFit(
                CDRes.newchall_prize_title,
                "fonts/std-text-font-export.fnt",
                pw, titleh);
            lblTitle.AnchorPoint = new CCPoint(0.5f, 1f);
            lblTitle.Position = new CCPoint(pw/2f, ph);
            this.AddChild(lblTitle);

            // Item width fits the longer of the two rows. With 3 coin and 3 points challenges that
            // is 3 per row; at pw=100 each margin is 3 and itemw=(100-4*3)/3≈29.3.
            int maxPerRow = Math.Max(challenges.Count(c => c.ChallengePriceType == "g"), challenges.Count(c => c.ChallengePriceType == "p"));
            float marginPerRowElement = pw / 100f * 3f;
            float marginPerColumn = ph / 100f * 3f;

            // When no challenge has price type "g" or "p", maxPerRow is 0 and itemw is not a
            // finite number; in that case no card is placed, so itemw is never used.
            float itemw = (pw - (maxPerRow + 1) * marginPerRowElement) / (float)maxPerRow;
            float itemh = ph / 100f * 22f;

            // The start x is the centre of the first card, one margin in from the left; cards are
            // 22% of the panel height tall.
            float lastItemX = marginPerRowElement + itemw / 2;
            // This is the centre of the first row, whose top edge is at 85% of the height; each
            // later row moves down one card height plus a 3% gap.
            float lastItemY = (ph / 100f * 85f) - (itemh / 2f);
            // k=0 places the gold-priced challenges with the coin icon, and k=1 the points-priced
            // ones with the points icon. Challenges with any other price type get no card.
            for (int k = 0; k < 2; k++)
            {
                String priceType = "g";
                String iconType = "coin_icon";
                if (k == 1)
                {
                    priceType = "p";
                    iconType = "points_icon";
                }

                for (int i = 0; i < challenges.Count; i++)
                {
                    OnlineChallenge onlineChall = challenges[i];
                    if (onlineChall.ChallengePriceType == priceType)
                    {
                        // Gold cards show GoldPrice and points cards show PointsPrice; a formatted
                        // value of "0" is replaced by the free label.
                        String priceText = CDHelper.FormatValue(onlineChall.GoldPrice);
                        if (k == 1)
                        {
                            priceText = CDHelper.FormatValue(onlineChall.PointsPrice);
                        }
                        if (priceText == "0")
                        {
                            priceText = CDRes.std_price_free;
                        }
                        CDControlButton itembutton =
                                       UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/list_item_bg01"),
                                                    itemw, itemh, lastItemX, lastItemY, " ");
                        // The Tag is the index into the full challenges list, not the position
                        // within the row, so btnItem_OnButtonTap can look up the right challenge.
                        itembutton.Tag = i;
                        CCScale9SpriteFile itembuttonSel = new CCScale9SpriteFile(
                            UIHelper.CI("controls/list_item_bg_sel"));
                        itembuttonSel.CapInsets = new CCRect(0f, 0f,
                            itembuttonSel.ContentSize.Width,itembuttonSel.ContentSize.Height);
                        // This background is shown once btnItem_OnButtonTap puts this card into
                        // the Selected state.
                        itembutton.SetBackgroundSpriteForState(itembuttonSel, CCControlState.Selected);
                        this.AddChild(itembutton);
                        this.buttons.Add(itembutton);
                        itembutton.OnButtonTap += new CCButtonTapDelegate(btnItem_OnButtonTap);


                        // The icon sits 8% of the card width in from the left and is 60% of the
                        // card height tall. The price label starts 3% of the card width past the
                        // icon's size.
                        float iconx = (itemw / 100f)*8f;
                        float iconSize = (itemh / 100f) * 60f;
                        CCSprite icon = new CCSprite(UIHelper.CI("controls/" + iconType));
                        icon.Scale = iconSize / icon.ContentSize.Height;
                        icon.AnchorPoint = new CCPoint(0, 0.5f);
                        icon.Position = new CCPoint(iconx, itemh / 2f);
                        itembutton.AddChild(icon);

                        float lblPriceX = iconx + iconSize + ((itemw/100f)*3f);
                        float lblPriceW = (itemw / 100f) * 80f - icon.ContentSizeInPixels.Width;
                        float lblPriceH = iconSize;
                        CCLabelBMFontFit lblPrice =
                            new CCLabelBMFontFit(priceText,
                               "fonts/std-main-font-export.fnt",
                               lblPriceW, lblPriceH);
                        lblPrice.AnchorPoint = new CCPoint(0, 0.5f);
                        lblPrice.Position = new CCPoint(lblPriceX, itemh / 2f);
                        itembutton.AddChild(lblPrice);

                        // Only placed entries advance x.
                        lastItemX += itemw + marginPerRowElement;
                    }
                }

                // Each row restarts at the left edge and drops one card height plus the column
                // gap.
                lastItemX = marginPerRowElement + itemw / 2;
                lastItemY -= itemh + marginPerColumn;
            }

            /*
               Winner Prize:
               [obj]           
             */

            float wpanelh = ph / 100f * 12f;
            // The winner line's bottom edge sits at 25% of the panel height, centred horizontally.
            lastItemY = ph / 100f * 25f;
            CCNode winnerPanel = new CCNode();
            winnerPanel.ContentSize = new CCSize(pw, wpanelh);
            winnerPanel.Position = new CCPoint(pw / 2f, lastItemY);
            winnerPanel.AnchorPoint = new CCPoint(0.5f, 0f);
            this.AddChild(winnerPanel);

            this.winnerMargins = pw / 100f * 1f;

            CCLabelBMFontFit label = new CCLabelBMFontFit(
                CDRes.newchall_winner_prize,
                "fonts/std-text-font-export.fnt",
                pw / 2f, wpanelh);
            // The caption is right-aligned to one margin left of centre and the value is
            // left-aligned at centre, so the two meet in the middle.
            label.AnchorPoint = new CCPoint(1f, 0f);
            label.Position = new CCPoint((pw / 2f) - this.winnerMargins, 0f);

            winnerPanel.AddChild(label);

            // Placeholder text until UpdatePrize writes the selected challenge's winner amount.
            this.winnerPrizeLabel = new CCLabelBMFontFit(
                "00000",
                "fonts/std-text-font-export.fnt",
                pw / 2f, wpanelh);
            this.winnerPrizeLabel.AnchorPoint = new CCPoint(0f, 0f);
            this.winnerPrizeLabel.Position = new CCPoint(pw / 2f, 0f);
            winnerPanel.AddChild(this.winnerPrizeLabel);


            // The prize icon follows the value label's measured width plus a 1% margin;
            // UpdatePrize repeats this after each text change.
            lastItemX = (pw / 2f) + this.winnerPrizeLabel.ContentSizeInPixels.Width + this.winnerMargins;
            this.winnerPrizeIcon = new CCSprite(UIHelper.CI("controls/" + "coin_icon"));
            // Scaled so the icon fills the full winner-line height.
            this.winnerPrizeIcon.Scale = wpanelh / this.winnerPrizeIcon.ContentSize.Height;
            this.winnerPrizeIcon.AnchorPoint = new CCPoint(0, 0f);
            this.winnerPrizeIcon.Position = new CCPoint(lastItemX, 0f);
            winnerPanel.AddChild(this.winnerPrizeIcon);


            /*
                [Buy!][Buy!]
            */
            float btnw = pw / 100f * 35f;
            float btnh = ph / 100f * 26f;
            lastItemY = ph / 100f * 7f;
            lastItemX = pw / 2;
            // Both buy buttons share the same position, and UpdatePrice shows at most one of them,
            // matching the selected challenge's price type. Both report through
            // btnBuy_OnButtonTap.
            this.btnBuyGold = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/btn_buy"),
                                       btnw, btnh,
                                       lastItemX, lastItemY, " ");
            this.AddChild(this.btnBuyGold);
            this.btnBuyGold.OnButtonTap+=new CCButtonTapDelegate(btnBuy_OnButtonTap);

            this.btnBuyPoints = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/btn_buy_points"),
                           btnw, btnh,
                           lastItemX, lastItemY, " ");
            this.AddChild(this.btnBuyPoints);
            this.btnBuyPoints.OnButtonTap += new CCButtonTapDelegate(btnBuy_OnButtonTap);

            // Auto-selects the first placed card: the first gold card if one exists, otherwise the
            // first points card.
            if (this.buttons.Count > 0)
            {
                this.btnItem_OnButtonTap(this.buttons[0]);
            }

            // Called again so that, when no card was placed, both buy buttons still end up hidden.
            this.UpdatePrice();
        }

        /// <summary>
        /// Only one buy button is visible at a time, so a single handler serves both and sends the
        /// selected challenge.
        /// </summary>
        private void btnBuy_OnButtonTap(object sender)
        {
            if (this.PrizeSelected != null &&
                this.selectedChallenge != null)
            {
                this.PrizeSelected.Invoke(this.selectedChallenge);
            }
        }

        /// <summary>
        /// Space between the value label and the prize icon, 1% of the panel width, set in
        /// LoadChallenges.
        /// </summary>
        float winnerMargins;
        CCLabelBMFontFit winnerPrizeLabel;
        CCSprite winnerPrizeIcon;
        /// <summary>
        /// Clears the Selected state from every card before setting it on the tapped one, so only
        /// the tapped card stays highlighted.
        /// </summary>
        private void btnItem_OnButtonTap(object sender)
        {
            try
            {
                CDControlButton btn = (CDControlButton)sender;
                foreach (CDControlButton b in this.buttons)
                {
                    b.State = CCControlState.Normal;
                    b.Selected = false;
                }
                btn.State = CCControlState.Selected;
                btn.Selected = true;

                // Tag holds the challenge's index in challenges, assigned when the card was
                // placed.
                this.selectedChallenge = challenges[btn.Tag];

                this.UpdatePrize();

                this.UpdatePrice();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Shows the winner amount and icon that match the price type: GoldWinner with the coin
        /// icon, or PointsWinner with the points icon. Any other type shows "0" and leaves the icon
        /// as it was.
        /// </summary>
        private void UpdatePrize()
        {
            String iconFile = "";
            if (this.selectedChallenge.ChallengePriceType == "g")
            {
                this.winnerPrizeLabel.Text =
                    CDHelper.FormatValue(this.selectedChallenge.GoldWinner);
                iconFile = "coin_icon";
            }
            else if (this.selectedChallenge.ChallengePriceType == "p")
            {

                this.winnerPrizeLabel.Text =
                    CDHelper.FormatValue(this.selectedChallenge.PointsWinner);
                iconFile = "points_icon";
            }
            else
            {
                this.winnerPrizeLabel.Text = "0";
                return;
            }

            // The icon's x is recomputed from the label's new measured width, because a longer or
            // shorter amount changes where the text ends.
            float lastItemX = this.winnerPrizeLabel.Position.X +
                              this.winnerPrizeLabel.ContentSizeInPixels.Width +
                              this.winnerMargins;
            // Reloads the sprite from the chosen image, so the same node switches between the coin
            // and points icons.
            this.winnerPrizeIcon.InitWithFile(UIHelper.CI("controls/" + iconFile));
            this.winnerPrizeIcon.AnchorPoint = new CCPoint(0f, 0f);
            this.winnerPrizeIcon.Position = new CCPoint(lastItemX, 0f);
        }

        private void UpdatePrice()
        {
            // Both buttons start hidden and disabled, so switching between gold and points never
            // leaves the other button showing. The early returns below keep both hidden.
            this.btnBuyGold.Enabled = this.btnBuyGold.Visible = false;
            this.btnBuyPoints.Enabled = this.btnBuyPoints.Visible = false;
            // update price according selected challenge

            if (this.selectedChallenge == null)
            {
                return;
            }

            CDControlButton button = null;
            int price = 0;
            // Gold challenges use the gold button with GoldPrice, and points challenges use the
            // points button with PointsPrice.
            if (this.selectedChallenge.ChallengePriceType == "g")
            {
                button = this.btnBuyGold;
                price = this.selectedChallenge.GoldPrice;
            }
            else if (this.selectedChallenge.ChallengePriceType == "p")
            {
                button = this.btnBuyPoints;
                price = this.selectedChallenge.PointsPrice;
            }
            if (button == null)
            {
                return;
            }

            button.Enabled = button.Visible = true;
            // A zero price shows the free label; for example, a GoldPrice of 0 gives the gold
            // button that label instead of a number.
            if (price != 0)
            {
                button.SetTitleForState(CDHelper.FormatValue(price), CCControlState.Normal);
            }
            else
            {
                button.SetTitleForState(CDRes.std_price_free, CCControlState.Normal);
            }
        }
    }
}
