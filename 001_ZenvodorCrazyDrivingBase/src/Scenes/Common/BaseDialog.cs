/*
 * Base for modal pop-up layers. InitDialog sizes a centred rectangle from screen percentages, then
 * adds a dimmed full-screen background, a scaled panel sprite, the subclass content and a zoom-in.
 * The layer takes touches at the highest priority and swallows those outside the panel, so nothing
 * beneath reacts while it is open. Close plays a shrink, then DoClose removes the layer and raises
 * DialogClosed with the stored result.
 */
using System;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    public abstract class BaseDialog : BaseLayer
    {
        public const float APPEAR_TIME_SEC = 0.2f;
        public const float DISAPPEAR_TIME_SEC = 0.15f;

        public event Action<bool> DialogClosed;

        public bool DialogResult { get; set; }
        public CCNode DialogPanel { get; set; }
        public CCRect DialogRect { get; set; }
        public bool IsClosing { get; set; }

        protected abstract bool IsTouchInsideDialog(CCTouch touch);
        protected abstract void CreateContent();

        public BaseDialog()
        {
            TouchEnabled = true;
        }

        /// <summary>
        /// Returning true claims and swallows touches outside the dialog; touches inside return
        /// false, so lower-priority handlers such as the dialog's own controls still get them.
        /// </summary>
        public override bool TouchBegan(CCTouch touch)
        {
            if (this.IsTouchInsideDialog(touch))
                return false;

            return true;
        }

        public override void RegisterWithTouchDispatcher()
        {
            var dispatcher = CCDirector.SharedDirector.TouchDispatcher;
            dispatcher.AddTargetedDelegate(this, -int.MaxValue, true);
        }

        /// <summary>
        /// Must run before Close, which animates the DialogPanel created here. CreateContent runs
        /// after the background, so subclasses can add to DialogPanel and read DialogRect.
        /// </summary>
        public virtual void InitDialog(float widthPct, float heightPct)
        {
            TouchEnabled = true;

            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float dlgWidth = winSize.Width / 100 * widthPct;
            float dlgHeight = winSize.Height / 100 * heightPct;
            DialogRect = new CCRect((winSize.Width - dlgWidth) / 2, (winSize.Height - dlgHeight) / 2, dlgWidth, dlgHeight);

            AddChild(new Background("backgrounds/bg_opacity"));
            CreateDialogBackground();
            CreateContent();
            CreateOpeningEffect();
        }

        private void CreateOpeningEffect()
        {
            DialogPanel.Scale = 0;
            CCScaleTo scaleTo = new CCScaleTo(APPEAR_TIME_SEC, 1f);
            DialogPanel.RunAction(scaleTo);
        }

        private void CreateDialogBackground()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            // The panel is not centred vertically: it sits 15% of the spare height below the top.
            // On a 480 px tall screen with 50% height, the panel is 240 px high, the margin is 36
            // px and its centre y is 480 − 120 − 36 = 324.
            float screenMargin = (winSize.Height - DialogRect.Size.Height) / 100 * 15;
            float panelY = winSize.Height - DialogRect.Size.Height / 2 - screenMargin;

            DialogPanel = new CCNode();
            DialogPanel.AnchorPoint = new CCPoint(.5f, .5f);
            DialogPanel.ContentSize = new CCSize(DialogRect.Size.Width, DialogRect.Size.Height);
            DialogPanel.Position = new CCPoint(winSize.Width / 2, panelY);
            AddChild(DialogPanel);

            CCSprite background = new CCSprite("backgrounds/bg_dialog");
            background.AnchorPoint = new CCPoint(.5f, .5f);
            background.ScaleX = DialogRect.Size.Width / background.ContentSize.Width;
            background.ScaleY = DialogRect.Size.Height / background.ContentSize.Height;
            background.Position = DialogPanel.ContentSize.Center;
            DialogPanel.AddChild(background);
        }

        /// <summary>
        /// IsClosing makes repeat calls no-ops, so the first result wins. The shrink plus an equal
        /// delay means DoClose runs about 0.3 s after the call.
        /// </summary>
        public virtual void Close(bool dialogResult)
        {
            if (!IsClosing)
            {
                DialogResult = dialogResult;
                IsClosing = true;
                CCScaleTo scaleTo = new CCScaleTo(DISAPPEAR_TIME_SEC, 0);
                CCDelayTime delayTime = new CCDelayTime(DISAPPEAR_TIME_SEC);
                CCCallFunc callClose = new CCCallFunc(DoClose);
                CCSequence sequence = new CCSequence(scaleTo, delayTime, callClose);

                DialogPanel.RunAction(sequence);
            }
        }

        /// <summary>
        /// The layer is detached before DialogClosed fires, so handlers run with the dialog already
        /// gone from the scene.
        /// </summary>
        public virtual void DoClose()
        {
            RemoveFromParentAndCleanup(true);
            if (DialogClosed != null)
            {
                DialogClosed(DialogResult);
            }
        }
    }

}
