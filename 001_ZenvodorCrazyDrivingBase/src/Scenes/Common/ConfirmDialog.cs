/*
 * Shows a confirm-or-cancel dialog, or a confirm-only one, whose message is split on
 * Environment.NewLine into one bitmap-font label per line. The constructor only prepares the line
 * list. The CreateContent override builds the buttons and text on DialogPanel, so the button
 * fields stay null until it runs. The tap handlers report the choice through Close, true for
 * confirm and false for cancel.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    public class ConfirmDialog : BaseDialog
    {
        private string text;
        private bool showConfirmOnly;
        private List<String> textLines;
        private CDControlButton btnConfirm;
        private CDControlButton btnCancel;

        public ConfirmDialog(string text)
            : this(text, false)
        {
        }

        public ConfirmDialog(string text, bool showConfirmOnly)
        {
            this.text = text;
            this.showConfirmOnly = showConfirmOnly;

            // A null message yields an empty list, so CreateContent adds buttons but no text
            // container.
            if (text != null)
            {
                textLines = new List<string>(text.Split(new[] {Environment.NewLine}, StringSplitOptions.None));
            }
            else
            {
                textLines = new List<string>();
            }
        }

        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            // Buttons exist only after CreateContent, and btnCancel stays null in confirm-only
            // mode; only a touch on a button counts.
            return (btnConfirm != null && btnConfirm.IsTouchInside(touch))
                || (btnCancel != null && btnCancel.IsTouchInside(touch));
        }

        protected override void CreateContent()
        {
            // All button metrics derive from panel height: for a height of 200 the buttons are 68
            // square, the gap is 10, and their Y is 10.
            var btnSize = DialogPanel.ContentSize.Height / 100f * 34;
            var btnGap = DialogPanel.ContentSize.Height / 100f * 5;
            var btnY = DialogPanel.ContentSize.Height/100*5;

            if (showConfirmOnly)
            {
                var btnX = DialogPanel.ContentSize.Width/2;
                btnConfirm = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), btnSize, btnX, btnY);
                btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
                DialogPanel.AddChild(btnConfirm);
            }
            else
            {
                // Each button sits half its size plus the gap from the centre; with width 400,
                // cancel lands at 156 and confirm at 244.
                var btnX = ((DialogPanel.ContentSize.Width/2f) - (btnSize/2f)) - btnGap;

                btnCancel = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_cancel"), btnSize, btnX, btnY);
                btnCancel.OnButtonTap += btnCancel_OnButtonTap;
                DialogPanel.AddChild(btnCancel);

                btnX = ((DialogPanel.ContentSize.Width/2f) + (btnSize/2f)) + btnGap;

                btnConfirm = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), btnSize, btnX, btnY);
                btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
                DialogPanel.AddChild(btnConfirm);
            }

            if (textLines.Count > 0)
            {
                var container = new CCNode();

                var contentHeight = 0f;

                var textHeight = DialogPanel.ContentSize.Height/100f*18;
                var textWidthLimit = DialogPanel.ContentSize.Width/100f*80;

                var containerScale = 0f;
                // Fewer than three lines get taller rows, 24 rather than 18 percent of panel
                // height.
                if (textLines.Count < 3)
                {
                    textHeight = DialogPanel.ContentSize.Height / 100f * 24;
                }

                var textLineY = 0f;
                for (var i = 0; i < textLines.Count; i++)
                {
                    var text = textLines[i];

                    var bmText = new CCLabelBMFont(text, "fonts/std-main-font-export.fnt");
                    bmText.AnchorPoint = new CCPoint(0.5f, 0.5f);
                    bmText.Position = new CCPoint(0, textLineY);

                    // Each label scales to whichever limit binds first, row height or 80 percent
                    // of panel width, keeping its aspect ratio.
                    var heightScale = textHeight / bmText.ContentSize.Height;
                    var widthScale = textWidthLimit / bmText.ContentSize.Width;
                    bmText.Scale = Math.Min(widthScale, heightScale);

                    container.AddChild(bmText);

                    if (containerScale == 0 || bmText.Scale < containerScale)
                    {
                        containerScale = bmText.Scale;
                    }

                    contentHeight += textHeight;
                    textLineY -= textHeight;
                }

                if (containerScale != 0)
                {
                    // Reapplying the smallest scale found, tracked in containerScale, gives every
                    // line one font size.
                    foreach (var child in container.Children)
                    {
                        child.Scale = containerScale;
                    }
                }

                container.ContentSize = new CCSize(DialogPanel.ContentSize.Width, contentHeight);
                container.AnchorPoint = new CCPoint(0, 0);
                // Lines sit at Y 0, minus one row, and so on; raising the container by half the
                // total height puts two 48-high rows on a 200-high panel at 148 and 100.
                container.Position = new CCPoint(DialogPanel.ContentSize.Center.X, (DialogPanel.ContentSize.Center.Y) + (contentHeight/2f));
                DialogPanel.AddChild(container);
            }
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
