/*
 * Builds a full-screen help overlay: a dimmed background, three speech bubbles with brake, gas and
 * nitro tips, and a tap prompt, all placed as percentages of the window size. The panel swallows
 * touches at near-top dispatch priority and claims every touch, so any tap closes it. Close
 * detaches the panel and then raises PanelClosed, guarded by a flag so repeated taps do not close
 * it twice. Subscription uses a compare-exchange loop, so concurrent add or remove calls do not
 * lose handlers.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using System;
using System.Collections.Generic;

namespace Zenvodor.CrazyDrivingBase.Scenes.Game
{
    public class GameHelpPanel : CCNode
    {
        private Action panelClosedHandler;

        /// <summary>
        /// Each accessor reads the current delegate, builds the new list, and stores it only if the
        /// field still holds what was read; otherwise it retries with the newer value.
        /// </summary>
        public event Action PanelClosed
        {
            add
            {
                Action prevHandler;
                Action currentHandler = panelClosedHandler;
                do
                {
                    prevHandler = currentHandler;
                    Action newHandlerValue = (Action)Delegate.Combine(prevHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<Action>(ref panelClosedHandler, newHandlerValue, prevHandler);
                } while (currentHandler != prevHandler);
            }
            remove
            {
                Action prevHandler;
                Action currentHandler = panelClosedHandler;
                do
                {
                    prevHandler = currentHandler;
                    // Removing the last handler leaves the field null, and Close then skips the
                    // invocation.
                    Action newHandlerValue = (Action)Delegate.Remove(prevHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<Action>(ref panelClosedHandler, newHandlerValue, prevHandler);
                } while (currentHandler != prevHandler);
            }
        }

        public GameHelpPanel()
        {
            CreateContents();
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher dispatcher = CCDirector.SharedDirector.TouchDispatcher;

            //register with very greater priority in order to force eat on this level
            dispatcher.AddTargetedDelegate(this, int.MinValue + 1, true);
        }

        public override bool TouchBegan(CCTouch touch)
        {
            // Returning true claims every touch, so TouchEnded is delivered and a tap anywhere
            // closes the panel.
            return true;
        }

        public override void TouchEnded(CCTouch touch)
        {
            Close();
        }

        private void CreateContents()
        {
            TouchEnabled = true;

            //Background
            var background = new Background("backgrounds/bg_opacity");
            // 150 out of 255 leaves the game partly visible behind the overlay.
            background.Opacity = 150;
            AddChild(background);

            //Win size
            var ws = CCDirector.SharedDirector.WinSize;
            // The panel spans the window from the bottom-left corner, so child positions are
            // effectively screen coordinates.
            ContentSize = ws;
            AnchorPoint = new CCPoint(0, 0);
            Position = new CCPoint(0, 0);


            //Brake
            var x = ws.Width / 100 * 5;
            var y = ws.Height / 100 * 30;
            var width = ws.Width / 100 * 28;
            var height = ws.Height / 100 * 30;

            CreateBubble(x, y, width, height, false, Res.Strings.CDRes.gamehelp_brake);

            //Gas
            x = ws.Width / 100 * 65;
            y = ws.Height / 100 * 40;
            width = ws.Width / 100 * 30;
            height = ws.Height / 100 * 30;

            // Passing true mirrors the bubble sprite horizontally, for bubbles on the other side.
            CreateBubble(x, y, width, height, true, Res.Strings.CDRes.gamehelp_gas);

            //Nitro
            x = ws.Width / 100 * 50;
            y = ws.Height / 100 * 15;
            width = ws.Width / 100 * 28;
            height = ws.Height / 100 * 29;

            CreateBubble(x, y, width, height, true, Res.Strings.CDRes.gamehelp_nos);

            //Tap anywhere

            var labelWidth = ws.Width / 100 * 70;
            var labelHeight = ws.Height / 100 * 15;
            y = ws.Height / 100 * 90;
            x = ws.Width / 2;
            var mes = new CCLabelBMFontFit(Res.Strings.CDRes.gamehelp_tap, "fonts/std-main-font-export.fnt", labelWidth, labelHeight);
            mes.Color = new CCColor3B(252, 250, 30);
            // The top-centre anchor makes the label hang down from 90% of the window height.
            mes.AnchorPoint = new CCPoint(0.5f, 1);
            mes.Position = new CCPoint(x, y);
            this.AddChild(mes);
        }

        private void CreateBubble(float x, float y, float w, float h, bool isInverted, string message)
        {
            message = CDHelper.FormatForPanel(message);

            var containerNode = new CCNode();
            containerNode.ContentSize = new CCSize(w, h);
            containerNode.Position = new CCPoint(x, y);
            this.AddChild(containerNode);

            //The background layer
            var bg = new CCSprite(UIHelper.CI("controls/help_bubble"));

            // A negative ScaleX mirrors the sprite around its left-edge anchor, so it would extend
            // leftwards. Moving it to x = w keeps it inside the container: with w = 224 it spans
            // 224 back to 0.
            bg.ScaleX = (isInverted ? -1 : 1) * (w / bg.ContentSize.Width);
            bg.ScaleY = h / bg.ContentSize.Height;
            bg.AnchorPoint = new CCPoint(0, 0);
            bg.Position = new CCPoint(isInverted ? w : 0, 0);
            containerNode.AddChild(bg);

            //Text container
            var textWidth = w / 100 * 88;
            var textHeight = h / 100 * 80;
            var containerY = h / 100 * 5; //margin
            x = (w - textWidth) / 2;
            // y is the top edge of the text area plus a 5% margin: for h = 144, textHeight is
            // 115.2, so 144 - 14.4 + 7.2 = 136.8.
            y = h - ((h - textHeight) / 2) + containerY;

            //Font label size differances
            var letterLabel = new CCLabelBMFont(new string('A', 9) + new string('a', 9), "fonts/std-text-font-export.fnt");
            // The scale makes an 18-letter mixed-case reference string exactly fill textWidth. The
            // message wraps at textWidth in the label's own units before this scale is applied.
            var letterSizeScale = textWidth / letterLabel.ContentSize.Width;
            var lableText = new CCLabelBMFont(message, "fonts/std-text-font-export.fnt", textWidth);
            lableText.Scale = letterSizeScale;
            lableText.AnchorPoint = new CCPoint(0, 1);
            lableText.Position = new CCPoint(x, y);
            containerNode.AddChild(lableText);
        }

        public void Close()
        {
            try
            {
                // The flag keeps repeated touches or calls from removing the node twice or
                // re-raising PanelClosed.
                if (!isClosing)
                {
                    isClosing = true;
                    this.RemoveFromParentAndCleanup(true);

                    //call parent event handlers after control is completly closed
                    if (panelClosedHandler != null)
                        panelClosedHandler();
                }
            }
            catch
            {
                // If removal or a handler throws, the flag is reset so a later Close can retry,
                // which may run the handlers again.
                isClosing = false;
            }

        }

        private bool isClosing = false;


    }
}
