/*
 * Shows an on-screen countdown of 3, 2, 1 followed by a "go" string, then raises
 * CountdownCompleted. An action repeated four times drives each step: the node is snapped to 2.5×
 * scale, shrinks back to 1× over 0.3 s, waits 0.4 s and then calls UpdateCountdown. That gives
 * roughly 0.7 s per step and about 2.8 s in total. The first beep plays when the node is built,
 * and each later step plays its own beep.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Cocos2d;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Scenes.Game.Items 
{
    public class StartGameText : CCNode
    {
        public event Action CountdownCompleted;

        /// <summary>
        /// Also sets the repeat count, which is one more than this value, so the extra step covers
        /// the "go" text.
        /// </summary>
        private const int COUNDOWN_SECONDS = 3;
        private const float SCALE_DURATION_SEC = 0.3f;
        private const float SHOW_TIME_SEC = 0.4f;

        CCLabelBMFont textSeconds;

        private int currentSeconds;

        public StartGameText()
        {
            CreateContents();
        }

        private void CreateContents()
        {
            currentSeconds = COUNDOWN_SECONDS;

            CCNode node = new CCNode();
            CCSize size = CCDirector.SharedDirector.WinSize;

            float width = size.Width / 100 * 30;

            textSeconds = new CCLabelBMFont(currentSeconds.ToString(), "fonts/std-main-font-export.fnt");
            textSeconds.Color = new CCColor3B(255, 200, 0);
            // Makes the label height equal to 30% of the window width. For example, an 800-wide
            // window and a 60-tall glyph give a scale of 240 / 60 = 4.
            float scale = width / textSeconds.ContentSize.Height;
            textSeconds.Scale = scale;
            float y = 0;
            float x = 0;

            textSeconds.Position = new CCPoint(x, y);

            x = size.Width / 2;
            y = size.Height / 2;

            node.ContentSize = new CCSize(textSeconds.ContentSizeInPixels.Width, textSeconds.ContentSizeInPixels.Height);
            node.Position = new CCPoint(x, y);
            node.AddChild(textSeconds);

            // A zero-duration ScaleTo resets the wrapper node to 2.5× at the start of every cycle,
            // so each number pops in large again.
            CCScaleTo scale0 = new CCScaleTo(0, 2.5f);
            CCScaleTo scale1 = new CCScaleTo(SCALE_DURATION_SEC, 1f);

            CCDelayTime delay1 = new CCDelayTime(SHOW_TIME_SEC);
            CCCallFunc call1 = new CCCallFunc(UpdateCountdown);
            CCSequence seq1 = new CCSequence(scale0, scale1, delay1, call1);

            // There are four cycles because UpdateCountdown runs four times: it shows 2, then 1,
            // then the "go" text, and the fourth call raises the event.
            var rep = new CCRepeat(seq1, COUNDOWN_SECONDS+1);

            AddChild(node);

            UIHelper.PlayEffect("sounds/sfx/sfx_beep_low");
            node.RunAction(rep);
        }

        /// <summary>
        /// Each call first decrements currentSeconds and then branches on the new value. Values
        /// above zero show the digit, zero shows the "go" text with the high beep, and only the
        /// call that takes it below zero invokes CountdownCompleted.
        /// </summary>
        public void UpdateCountdown()
        {
            try
            {
                currentSeconds--;
                if (currentSeconds > 0)
                {
                    textSeconds.Text = currentSeconds.ToString();
                    UIHelper.PlayEffect("sounds/sfx/sfx_beep_low");
                }
                else if (currentSeconds == 0)
                {
                    textSeconds.Text = CDRes.game_go;
                    UIHelper.PlayEffect("sounds/sfx/sfx_beep_high");
                }
                else
                {
                    // The null check lets the countdown finish without error when no handler is
                    // attached.
                    if (CountdownCompleted != null)
                    {
                        CountdownCompleted();
                    }
                }
            }
            catch
            { 
            }
        }
    }
}
