/*
 * Fills the dialog panel with the details of the challenge given to the constructor, when the base
 * calls CreateContent. Positions and sizes are percentages of DialogPanel's size. The prize row is
 * laid out left to right, with AddPrize returning the next free x. IsTouchInsideDialog counts a
 * touch as inside only when it lands on one of the two buttons.
 */
using System;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceSingle
{
    /// <summary>
    /// Details of one single-player challenge: number and type, stage, objective and prizes. Play
    /// closes with true, cancel (or back) with false.
    /// </summary>
    public class RaceSingleDetailsDialog : BaseDialog
    {
        #region Fields

        /// <summary>
        /// Null until CreateContent runs, which is why IsTouchInsideDialog checks them first.
        /// </summary>
        private CDControlButton btnPlay;
        private CDControlButton btnCancel;

        #endregion

        #region Public Properties

        /// <summary>
        /// Read only in CreateContent, so changing it after the content exists does not update the
        /// display.
        /// </summary>
        public SinglePlayerChallenge Challenge { get; set; }

        #endregion

        #region Constructors and Destructors

        public RaceSingleDetailsDialog(SinglePlayerChallenge challenge)
        {
            Challenge = challenge;
        }

        #endregion

        #region Methods

        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            // Returns true only for a touch on a button that already exists. The null checks stop
            // a failure if it is called before CreateContent.
            return (btnPlay != null && btnPlay.IsTouchInside(touch))
                || (btnCancel != null && btnCancel.IsTouchInside(touch));
        }

        protected override void CreateContent()
        {
            float w = DialogPanel.ContentSize.Width;
            float h = DialogPanel.ContentSize.Height;

            // Buttons hang on the bottom edge, mirrored about the centre as in ConfirmDialog.
            float btnSize = h / 100f * 30;
            // Example with a panel 400 by 200: the buttons are 60 wide with a gap of 10 and y =
            // 10. Cancel is placed at x = 160 and play at x = 240, mirrored about 200.
            float btnGap = h / 100f * 5;
            float btnY = h / 100f * 5;

            btnCancel = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_cancel"), btnSize, w / 2f - btnSize / 2f - btnGap, btnY);
            btnCancel.OnButtonTap += btnCancel_OnButtonTap;
            DialogPanel.AddChild(btnCancel);

            btnPlay = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_play"), btnSize, w / 2f + btnSize / 2f + btnGap, btnY);
            btnPlay.OnButtonTap += btnPlay_OnButtonTap;
            DialogPanel.AddChild(btnPlay);

            // Title: number and race type
            var lblTitle = new CCLabelBMFontFit((Challenge.Number + 1) + " - " + SinglePlayerHelper.GetChallengeTitle(Challenge), "fonts/std-main-font-export.fnt", w / 100f * 80, h / 100f * 14);
            lblTitle.AnchorPoint = new CCPoint(0.5f, 1);
            lblTitle.Position = new CCPoint(w / 2f, h - h / 100f * 6);
            lblTitle.Color = new CCColor3B(249, 241, 27);
            DialogPanel.AddChild(lblTitle);

            // Stage icon with its length below
            float x = w / 100f * 8;
            // The icon's top is 24% below the panel top. The description box shares this top edge.
            float y = h - h / 100f * 24;
            float iconSize = h / 100f * 36;

            var stageIcon = new CCSprite(Challenge.Stage.IconImage);
            stageIcon.AnchorPoint = new CCPoint(0, 1);
            stageIcon.Position = new CCPoint(x, y);
            stageIcon.ScaleX = iconSize / stageIcon.ContentSize.Width;
            stageIcon.ScaleY = iconSize / stageIcon.ContentSize.Height;
            DialogPanel.AddChild(stageIcon);

            var lblStage = new CCLabelBMFontFit(CDHelper.FormatStageLength(Challenge.Stage.LengthMeters), "fonts/std-text-font-export.fnt", iconSize, h / 100f * 8);
            lblStage.AnchorPoint = new CCPoint(0.5f, 1);
            // Centred under the icon, 2% of the height below its bottom edge.
            lblStage.Position = new CCPoint(x + iconSize / 2f, y - iconSize - h / 100f * 2);
            DialogPanel.AddChild(lblStage);

            // Objective: the description always has two lines, scaled to fit its box.
            x += iconSize + w / 100f * 5;
            // Runs from the x after the icon to 8% from the right. With w=400, h=200: x = 32+72+20
            // = 124, so boxWidth = 400-124-32 = 244.
            float boxWidth = w - x - w / 100f * 8;
            float boxHeight = h / 100f * 24;

            var lblDescription = new CCLabelBMFont(SinglePlayerHelper.GetChallengeDescription(Challenge), "fonts/std-main-font-export.fnt");
            // The smaller of the two ratios keeps the text's aspect and fits both limits. A short
            // text is enlarged until it meets one of them.
            lblDescription.Scale = Math.Min(boxWidth / lblDescription.ContentSize.Width, boxHeight / lblDescription.ContentSize.Height);
            lblDescription.AnchorPoint = new CCPoint(0, 1);
            lblDescription.Position = new CCPoint(x, y);
            DialogPanel.AddChild(lblDescription);

            // Prizes: gold and points won on success
            y -= boxHeight + h / 100f * 4;
            float lineHeight = h / 100f * 10;

            var lblPrize = new CCLabelBMFontFit(CDRes.chall_prize, "fonts/std-main-font-export.fnt", boxWidth / 100f * 40, lineHeight);
            lblPrize.AnchorPoint = new CCPoint(0, 1);
            lblPrize.Position = new CCPoint(x, y);
            DialogPanel.AddChild(lblPrize);

            // The prize items start after the label's rendered pixel width plus 2% of the width.
            x += lblPrize.ContentSizeInPixels.Width + w / 100f * 2;
            x = AddPrize(x, y, lineHeight, "controls/coin_icon", Challenge.GoldWinner);
            // The returned x is not needed after the last item.
            AddPrize(x + w / 100f * 3, y, lineHeight, "controls/points_icon", Challenge.PointsWinner);
        }

        /// <summary>
        /// Adds an icon and its "+value" label at x, returning the x just after the label.
        /// </summary>
        private float AddPrize(float x, float y, float height, string icon, int value)
        {
            var sprite = new CCSprite(UIHelper.CI(icon));
            sprite.AnchorPoint = new CCPoint(0, 1);
            sprite.Position = new CCPoint(x, y);
            sprite.Scale = height / sprite.ContentSize.Height;
            DialogPanel.AddChild(sprite);

            // Advances by height, treating the scaled icon as square.
            x += height + DialogPanel.ContentSize.Width / 100f * 1;
            var label = new CCLabelBMFontFit("+" + CDHelper.FormatValue(value), "fonts/std-main-font-export.fnt", DialogPanel.ContentSize.Width / 100f * 15, height);
            label.AnchorPoint = new CCPoint(0, 1);
            label.Position = new CCPoint(x, y);
            DialogPanel.AddChild(label);

            // This x is where the next prize item may begin.
            return x + label.ContentSizeInPixels.Width;
        }

        void btnCancel_OnButtonTap(object sender)
        {
            // false tells the caller not to play.
            Close(false);
        }

        void btnPlay_OnButtonTap(object sender)
        {
            Close(true);
        }

        #endregion
    }
}
