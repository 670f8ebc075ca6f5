/*
 * Shows a message box that slides down from above the top edge of the screen, stays for a while
 * and then slides back up and removes itself. The constructor formats the text, builds the
 * contents, starts the slide-in and schedules AutoClose after DISPLAY_TIME_SEC. Close is guarded
 * by IsClosing so that only one exit sequence runs. That sequence ends in DoClose, which detaches
 * the layer.
 */
using Cocos2D;

using Zenvodor.CrazyDrivingBase.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    public class ToastMessage : BaseLayer
    {
        public const float APPEAR_TIME_SEC = 0.4f;
        public const float DISAPPEAR_TIME_SEC = 0.3f;
        public const float DISPLAY_TIME_SEC = 5f;

        private string message;
        private float width;
        private float height;

        public bool IsClosing { get; set; }

        public ToastMessage(string message)
        {
            this.message = CDHelper.FormatForPanel(message); ;

            this.CreateContents();

            // The display time counts from construction, so it includes the 0.4 s slide-in;
            // AutoClose unschedules itself on its first call, so it acts only once.
            this.Schedule(this.AutoClose, DISPLAY_TIME_SEC);
        }

        public void CreateContents()
        {
            var screenSize = CCDirector.SharedDirector.WinSize;

            // Example for an 800x480 screen: the toast is 560x120.
            width = screenSize.Width / 100 * 70;
            height = screenSize.Height / 100 * 25;

            this.ContentSize = new CCSize(width, height);
            this.AnchorPoint = new CCPoint(0.5f, 0);
            // A bottom-centre anchor placed at the screen's top edge starts the toast fully
            // off-screen above the view.
            this.Position = new CCPoint(screenSize.Width / 2, screenSize.Height);

            //bg
            CCSprite bg = new CCSprite("backgrounds/bg_toast");
            bg.ScaleX = width / bg.ContentSize.Width;
            bg.ScaleY = height / bg.ContentSize.Height;
            // Anchored at the node origin, the background spans x from -width/2 to width/2, which
            // is why the label's X below is negative.
            bg.AnchorPoint = new CCPoint(0.5f, 0);
            this.AddChild(bg);

            var fixLabelWidth = width / 100 * 85;

            var tempLabel = new CCLabelBMFont(new string('A', 35), "fonts/std-main-font-export.fnt");
            // Scales the label so that 35 'A' characters fill the label width, giving the same
            // text size whatever the message length.
            var compWidth = fixLabelWidth / tempLabel.ContentSize.Width;

            var yPos = height / 100 * 95;
            // This leaves a 7.5% margin on each side; for a 560-wide toast, the label width is 476
            // and X = -280 + 42 = -238.
            var xPos = -width/2 + (width - fixLabelWidth)/2;

            var label = new CCLabelBMFont(message, "fonts/std-main-font-export.fnt", fixLabelWidth);
            label.Scale = compWidth;
            label.AnchorPoint = new CCPoint(0, 1);
            label.Position = new CCPoint(xPos, yPos);
            this.AddChild(label);

            //content - show
            var moveAction = new CCMoveTo(APPEAR_TIME_SEC, new CCPoint(screenSize.Width / 2, screenSize.Height - height));
            this.RunAction(moveAction);
        }

        private void AutoClose(float dt)
        {
            this.UnscheduleAllSelectors();
            this.Close();
        }

        public void Close()
        {
            // The flag keeps a manual Close and the timed AutoClose from starting two exit
            // sequences.
            if (!this.IsClosing)
            {
                this.IsClosing = true;
                var screenSize = CCDirector.SharedDirector.WinSize;
                // The exit moves back to the start position above the screen, waits 0.15 s and
                // then calls DoClose.
                var moveAction = new CCMoveTo(APPEAR_TIME_SEC, new CCPoint(screenSize.Width / 2, screenSize.Height));
                var delay = new CCDelayTime(0.15f);
                var doClose = new CCCallFunc(DoClose);

                CCSequence action = new CCSequence(new CCFiniteTimeAction[] { moveAction, delay, doClose });

                this.RunAction(action);
            }
        }

        public void DoClose()
        {
            try
            {
                this.RemoveFromParentAndCleanup(true);
            }
            catch { }
        }
    }
}
