/*
 * Builds a selection panel with two stacked, tappable cards: one for the speed challenge ("sp")
 * and one for the acrobatic challenge ("ac"). It reports the tapped card's code through
 * ChallengeTypeSelected. The constructor lays out every child at once, and each card's button
 * carries its code in UserData, which the tap handler casts back to a string. The four Get*
 * helpers map the code to images and text, and they treat any code other than "sp" as acrobatic.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework.Input;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Cocos2d;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceCreateOnChallenge
{
    public class SelChallengeTypePanel : BaseSelectionPanel
    {
        /// <summary>
        /// sp: speed
        /// ac: acrobatic
        /// </summary>
        /// <param name="challengeType"></param>
        public delegate void ChallengeTypeSelectedDelegate(String challengeType);

        /// <summary>
        /// Raised with "sp" or "ac" on each card tap; with no subscribers a tap does nothing.
        /// </summary>
        public event ChallengeTypeSelectedDelegate ChallengeTypeSelected;

        public SelChallengeTypePanel(float width, float height, float x, float y)
            : base(width, height, x, y)
        {
            this.CreateContents();
        }

        private void CreateContents()
        {
            float pw = this.ContentSize.Width;
            float ph = this.ContentSize.Height;

            // Each card is 60% of the panel width by 45% of the panel height, and the gap between
            // the two cards is 5% of the panel height.
            float bgw = (pw / 100f) * 60f;
            float bgh = (ph / 100f) * 45f;
            float lineHeight = ph / 100f * 5f;


            float px = pw / 2f;
            // Places the first card so the pair is symmetric about the panel's middle. With
            // ph=100, bgh=45 and lineHeight=5, the first card sits at y=75. The second card, after
            // subtracting bgh+lineHeight, sits at y=25, which leaves a 5-unit gap between their
            // edges.
            float py = ph / 2f + lineHeight / 2f + bgh / 2f;


            string challengeType = "sp";
            // There are two passes: the first builds the speed card, and the second switches the
            // code to "ac" and moves down one card height plus the gap.
            for (int j = 0; j < 2; j++)
            {

                if (j == 1)
                {
                    challengeType = "ac";
                    py -= bgh + lineHeight;
                }

                // A plain node holds the card's position so the button can sit at the node's
                // origin with a centre anchor.
                CCNode cardNode = new CCNode();
                cardNode.AnchorPoint = new CCPoint(0.5f, 0.5f);
                cardNode.Position = new CCPoint(px, py);
                this.AddChild(cardNode);

                CDControlButton bgItem = UIHelper.CreateFixedSizeButton(UIHelper.CI(GetBackgroundIcon(challengeType)), bgw, bgh, 0, 0, " ");
                bgItem.AnchorPoint = new CCPoint(0.5f, 0.5f);
                bgItem.Position = new CCPoint(0, 0);
                // The code stored here is what the tap handler hands to subscribers, so it must
                // stay a string.
                bgItem.UserData = challengeType;
                bgItem.OnButtonTap += new CCButtonTapDelegate(bgItem_OnButtonTap);
                cardNode.AddChild(bgItem);

                CCSprite typeIcon = new CCSprite(UIHelper.CI(GetChallengeTypeIcon(challengeType)));
                typeIcon.AnchorPoint = new CCPoint(0.5f, 0.5f);
                // The type icon is centred at 15% of the card width and scaled so its height is
                // 60% of the card height.
                typeIcon.Position = new CCPoint(bgItem.ContentSize.Width / 100f * 15f, bgItem.ContentSize.Height / 2f);
                typeIcon.Scale = (bgItem.ContentSize.Height / 100f * 60f) / typeIcon.ContentSize.Height;
                bgItem.AddChild(typeIcon);

                // title desc

                float descy = bgh - (bgh / 100f * 3f);
                // Title and description both start at 25% of the card width and may use 65% of it;
                // the title's top edge sits 3% below the card's top.
                float descx = bgw / 100f * 25f;
                float descw = bgw / 100f * 65f;
                float desch = bgh / 100f * 33f;

                CCLabelBMFontFit lblTitle = new CCLabelBMFontFit(GetTitle(challengeType), "fonts/std-main-font-export.fnt", descw, desch);
                lblTitle.AnchorPoint = new CCPoint(0, 1f);
                lblTitle.Position = new CCPoint(descx, descy);
                bgItem.AddChild(lblTitle);

                // The description's top is placed under the title's measured height plus a 2% gap,
                // so a taller title pushes the description down.
                descy -= lblTitle.ContentSizeInPixels.Height;
                descy -= bgh / 100f * 2f;

                descw = bgw / 100f * 65f;
                desch = bgh / 100f * 60f;

                CCLabelBMFontFit lblDesc = new CCLabelBMFontFit(GetDescription(challengeType), "fonts/std-main-font-export.fnt", descw, desch);
                lblDesc.AnchorPoint = new CCPoint(0, 1f);
                lblDesc.Position = new CCPoint(descx, descy);
                bgItem.AddChild(lblDesc);

            }

        }

        private void bgItem_OnButtonTap(object sender)
        {
            if (this.ChallengeTypeSelected != null)
            {
                // sender is the tapped button, whose UserData holds the code set when the card was
                // built.
                this.ChallengeTypeSelected.Invoke((String)((CCNode)sender).UserData);
            }
        }

        /// <summary>
        /// Any code other than "sp" falls into the else branch and gets the acrobatic assets; the
        /// next three helpers work the same way.
        /// </summary>
        private string GetBackgroundIcon(String challengeType)
        {
            if (challengeType == "sp")
            {
                return "controls/list_item_bg01";
            }
            else
            {
                return "controls/list_item_bg02";
            }
        }

        private string GetChallengeTypeIcon(String challengeType)
        {
            if (challengeType == "sp")
            {
                return "controls/challenge_type_time";
            }
            else
            {
                return "controls/challenge_type_score";
            }
        }

        private string GetDescription(String challengeType)
        {
            if (challengeType == "sp")
            {
                // The description passes through CDHelper.FormatForPanel, while the title in
                // GetTitle is returned as stored.
                return CDHelper.FormatForPanel(CDRes.chall_type_speed);
            }
            else
            {
                return CDHelper.FormatForPanel(CDRes.chall_type_acrobatic);
            }
        }

        private string GetTitle(String challengeType)
        {
            if (challengeType == "sp")
            {
                return CDRes.chall_type_speed_title;
            }
            else
            {
                return CDRes.chall_type_acrobatic_title;
            }
        }



    }
}
