/*
 * Shows a confirm dialog whose message is one word-wrapped bitmap-font label rather than separate
 * lines. The constructor formats the text with CDHelper.FormatForPanel and normalises line breaks.
 * CreateContent then places the buttons along the panel bottom and the label in a box below the
 * top edge, and the choice is reported through Close.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    public class ConfirmTextDialog : BaseDialog
    {
        private bool showConfirmOnly;
        private CDControlButton btnConfirm;
        private CDControlButton btnCancel;
        public string Text { get; set; }

        public ConfirmTextDialog(string text)
            : this(text, false)
        {
        }

        public ConfirmTextDialog(string text, bool showConfirmOnly)
        {
            Text = CDHelper.FormatForPanel(text);
            this.showConfirmOnly = showConfirmOnly;

            // Replace runs only on a non-null result, so line breaks reach the label as a single
            // \n.
            if (Text != null)
            {
                Text = Text.Replace(System.Environment.NewLine, "\n"); 
            }
        }

        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            // Buttons are null before CreateContent, and btnCancel stays null in confirm-only
            // mode.
            return (btnConfirm != null && btnConfirm.IsTouchInside(touch))
                || (btnCancel != null && btnCancel.IsTouchInside(touch));
        }

        protected override void CreateContent()
        {
            // Buttons are 38 percent of height here and rest at Y 0.
            var btnSize = DialogPanel.ContentSize.Height / 100f * 38;
            var margin = DialogPanel.ContentSize.Height / 100f * 5;
            var btnY = 0f;

            if (showConfirmOnly)
            {
                var btnX = DialogPanel.ContentSize.Width / 2;
                btnConfirm = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), btnSize, btnX, btnY);
                btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
                DialogPanel.AddChild(btnConfirm);
            }
            else
            {
                var btnX = ((DialogPanel.ContentSize.Width / 2f) - (btnSize / 2f)) - margin;

                btnCancel = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_cancel"), btnSize, btnX, btnY);
                btnCancel.OnButtonTap += btnCancel_OnButtonTap;
                DialogPanel.AddChild(btnCancel);

                btnX = ((DialogPanel.ContentSize.Width / 2f) + (btnSize / 2f)) + margin;

                btnConfirm = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), btnSize, btnX, btnY);
                btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
                DialogPanel.AddChild(btnConfirm);
            }

            var boxWidth = DialogPanel.ContentSize.Width / 100f * 80f;
            var boxY = DialogPanel.ContentSize.Height / 100f * 10;
            // margin is reused as the text's left inset: 10 percent of width, which with the 80
            // percent box leaves equal 10 percent sides.
            margin = DialogPanel.ContentSize.Width / 100f * 10;

            var char30 = new CCLabelBMFont(new string('a', 30), "fonts/std-main-font-export.fnt");
            // Thirty 'a' characters measure the font, so scaling by boxWidth over that width makes
            // thirty such characters fill the box; a 400-wide panel and a 600-wide sample give
            // 320/600, about 0.53.
            var targetSize = boxWidth/char30.ContentSize.Width;

            // The label wraps at boxWidth measured after its scale, so lines span the box.
            var contentText = new CCLabelBMFont(Text, "fonts/std-main-font-export.fnt", boxWidth);
            contentText.Scale = targetSize;
            // Anchored at its top-left, the text hangs down from 10 percent below the panel's top
            // edge.
            contentText.AnchorPoint = new CCPoint(0, 1f);
            contentText.Position = new CCPoint(margin, DialogPanel.ContentSize.Height - boxY);
            DialogPanel.AddChild(contentText);
        }

        void btnCancel_OnButtonTap(object sender)
        {
            Close(false);
        }

        void btnConfirm_OnButtonTap(object sender)
        {
            Close(true);
        }
    }
}
