/*
 * Shows a loading message above a spinning icon, laid out as percentages of the width and height
 * passed to the constructor. The constructor builds the children and prepares a repeating
 * rotation; StartLoading runs it on the icon and StopLoading halts it. The rotation action is kept
 * in a field so the same instance can be started again.
 */
using Cocos2D;

using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    public class ServerLoadingPanel : CCNode
    {
        private CCSprite loadingSprite;
        private CCRepeatForever loadingAnim;

        public ServerLoadingPanel(float width, float height, string loadingMessage)
        {
            this.ContentSize = new CCSize(width, height);
            this.CreateContents(loadingMessage);
        }

        private void CreateContents(string loadingMessage)
        {
            // Example for a 400x200 panel: the label box is 280x40 and its top edge sits at y =
            // 60.
            var labelWidth = this.ContentSize.Width / 100 * 70f;
            var labelHeight = this.ContentSize.Height / 100 * 20f;
            var labelTopPos = this.ContentSize.Height / 100 * 30f;

            //loading label
            if(string.IsNullOrEmpty(loadingMessage))
                loadingMessage = CDRes.srv_loading;

            var label = new CCLabelBMFontFit(loadingMessage, "fonts/std-text-font-export.fnt", labelWidth, labelHeight);
            label.Position = new CCPoint(this.ContentSize.Width / 2, labelTopPos);
            label.AnchorPoint = new CCPoint(0.5f, 1f);
            this.AddChild(label);

            var iconSize = this.ContentSize.Height / 100 * 20f;

            //loading sprite spinning
            loadingSprite = new CCSprite(UIHelper.CI("controls/icon_loading"));
            // Uniform scale makes the icon's width 20% of the panel height, for example 40 for a
            // 200-high panel.
            loadingSprite.Scale = iconSize / loadingSprite.ContentSize.Width;
            loadingSprite.Position = new CCPoint(this.ContentSize.Width / 2, this.ContentSize.Height / 2);
            this.AddChild(loadingSprite);

            var action = new CCRotateBy(.08f, 15);
            // The icon turns 15 degrees every 0.08 s, which is about 187.5 degrees per second, for
            // as long as the action runs.
            loadingAnim = new CCRepeatForever(action);
        }

        public void StartLoading()
        {
            try
            {
                // Running actions are stopped first so that repeated StartLoading calls do not
                // stack rotations.
                loadingSprite.StopAllActions();
                loadingSprite.RunAction(loadingAnim);
            }
            catch { }
        }

        public void StopLoading()
        {
            try
            {
                // The icon stays at whatever angle it had reached when stopped.
                loadingSprite.StopAllActions();
            }
            catch { }
        }
    }
}
