/*
 * A pause menu with three buttons for exit, restart and resume, each tapped handler storing its
 * choice in Result and then closing the dialog. The dialog starts with Result set to Resume, so
 * code that reads Result after the dialog closes gets Resume unless a different button was tapped.
 * CreateContent builds the buttons and the caption inside DialogPanel, and sizes everything from
 * the panel's dimensions.
 */
using System;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Game;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    public class PauseDialog : BaseDialog
    {
        /// <summary>
        /// The explicit values 0, 1 and 2 give each outcome a fixed integer if the result is cast
        /// or stored as a number.
        /// </summary>
        public enum PauseDialogResults
        {
            Resume = 0,
            Restart = 1,
            Exit = 2,
        }

        private CDControlButton btnResume;
        private CDControlButton btnRestart;
        private CDControlButton btnExit;

        /// <summary>
        /// Set only by the constructor and the three tap handlers, and read once the dialog has
        /// closed.
        /// </summary>
        public PauseDialogResults Result { get; set; }

        public PauseDialog()
            : base()
        {
            Result = PauseDialogResults.Resume;
        }

        /// <summary>
        /// Only the three button areas count as inside the dialog, so a touch on the panel
        /// background or caption returns false. A button that CreateContent has not created yet is
        /// skipped rather than dereferenced.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if (btnResume != null && btnResume.IsTouchInside(touch))
            {
                return true;
            }

            if (btnRestart != null && btnRestart.IsTouchInside(touch))
            {
                return true;
            }

            if (btnExit != null && btnExit.IsTouchInside(touch))
            {
                return true;
            }

            return false;
        }

        protected override void CreateContent()
        {
            // Width, gap and height all come from the panel height, so the button row scales with
            // the panel. For example, a height of 400 gives a width of 140, a gap of 24 and a
            // height of 40.
            float buttonsWidth = DialogPanel.ContentSize.Height / 100 * 35;
            float buttonsSpace = DialogPanel.ContentSize.Height / 100 * 6;
            float buttonsHeight = DialogPanel.ContentSize.Height / 100 * 10;

            // With a panel width of 600 and the numbers above, posX starts at 300 - 140 - 24 =
            // 136, then moves to 300 and then to 464, placing exit, restart and resume left to
            // right.
            float posX = (DialogPanel.ContentSize.Width / 2) - buttonsWidth - buttonsSpace;

            btnExit = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_cancel"), buttonsWidth, posX, buttonsHeight);
            ((CCControlButton)btnExit).OnButtonTap += btnExit_OnButtonTap;
            DialogPanel.AddChild(btnExit);
            posX += buttonsWidth + buttonsSpace;

            btnRestart = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_retry"), buttonsWidth, posX, buttonsHeight);
            ((CCControlButton)btnRestart).OnButtonTap += new CCButtonTapDelegate(btnRestart_OnButtonTap);
            DialogPanel.AddChild(btnRestart);
            posX += buttonsWidth + buttonsSpace;

            btnResume = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_play"), buttonsWidth, posX, buttonsHeight);
            ((CCControlButton)btnResume).OnButtonTap += new CCButtonTapDelegate(btnResume_OnButtonTap);
            DialogPanel.AddChild(btnResume);

            // The caption is fitted into a box of 70% of the panel width and 40% of the panel
            // height, and then placed at the panel's centre.
            float fitWidth = DialogPanel.ContentSize.Width / 100 * 70;
            float fitHeight = DialogPanel.ContentSize.Height / 100 * 40;

            CCLabelBMFontFit labelMsg = new CCLabelBMFontFit("Game paused", "fonts/std-main-font-export.fnt", fitWidth, fitHeight);
            labelMsg.Position = new CCPoint(DialogPanel.ContentSize.Width / 2, DialogPanel.ContentSize.Height / 2);
            DialogPanel.AddChild(labelMsg);
        }

        private void btnExit_OnButtonTap(Object sender)
        {
            this.Result = PauseDialogResults.Exit;
            // Result is set before Close, so whatever runs when the dialog closes already sees the
            // choice.
            base.Close(true);
        }

        private void btnRestart_OnButtonTap(object sender)
        {
            this.Result = PauseDialogResults.Restart;
            base.Close(true);
        }

        private void btnResume_OnButtonTap(Object sender)
        {
            this.Result = PauseDialogResults.Resume;
            base.Close(true);
        }
    }
}
