/*
 * Builds a centred pop-up holding a trick or landing label and an optional score line, animates it
 * with one action sequence, and fires RequestRemove when the sequence ends. Removing the node is
 * left to whoever handles RequestRemove.
 */
using System;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Scenes.Game.Items
{
    /// <summary>
    /// A trick or bonus text with its points: it pops in, holds, shrinks away and then asks its
    /// owner to remove it through RequestRemove.
    /// </summary>
    public class BonusGameText : CCNode
    {
        /// <summary>
        /// Each value maps to one localized label in GetText; the last two are landings, which
        /// CreateContents treats differently from tricks.
        /// </summary>
        public enum BonusGameTextTypes
        {
            QuickRecover,
            AirTime,
            MaxSpeed,
            OneWheel,
            Flip,
            BackFlip,
            GoodLanding,
            PerfectLanding
        }

        public event Action RequestRemove;

        /// <summary>
        /// Scaling in, holding and scaling out add up to 1.7 seconds on screen.
        /// </summary>
        private const float SCALE_IN_SEC = 0.5f;
        private const float SHOW_TIME_SEC = 1f;
        private const float SCALE_OUT_SEC = 0.2f;

        public BonusGameText(BonusGameTextTypes type, int multiplier, int score)
        {
            CreateContents(type, multiplier, score);
        }

        private void CreateContents(BonusGameTextTypes type, int multiplier, int score)
        {
            CCSize size = CCDirector.SharedDirector.WinSize;

            CCNode node = new CCNode();
            // The container sits at the horizontal centre, 65% up the screen, and holds both
            // labels, so one scale action animates them together.
            node.Position = new CCPoint(size.Width / 2, size.Height / 100 * 65);
            AddChild(node);

            // Landings pass their score in the multiplier slot, so only tricks show "xN", and only
            // above 1.
            string text = GetText(type);
            if (multiplier > 1 && type != BonusGameTextTypes.GoodLanding && type != BonusGameTextTypes.PerfectLanding)
            {
                text += " x" + multiplier;
            }

            // The label is fitted into 60% of the screen width and 12% of its height, and anchored
            // at its bottom so the text sits just above the container origin.
            var lblText = new CCLabelBMFontFit(text, "fonts/std-main-font-export.fnt", size.Width / 100 * 60, size.Height / 100 * 12);
            lblText.Color = new CCColor3B(255, 200, 0);
            lblText.AnchorPoint = new CCPoint(0.5f, 0);
            node.AddChild(lblText);

            // A zero or negative score shows no score line; when shown, it is anchored at its top
            // so it hangs below the text.
            if (score > 0)
            {
                var lblScore = new CCLabelBMFontFit("+" + CDHelper.FormatValue(score), "fonts/std-main-font-export.fnt", size.Width / 100 * 40, size.Height / 100 * 9);
                lblScore.AnchorPoint = new CCPoint(0.5f, 1);
                node.AddChild(lblScore);
            }

            // Starting at zero scale hides the pop-up until the elastic scale-in grows it to full
            // size.
            node.Scale = 0;
            node.RunAction(new CCSequence(
                new CCEaseElasticOut(new CCScaleTo(SCALE_IN_SEC, 1f)),
                new CCDelayTime(SHOW_TIME_SEC),
                new CCScaleTo(SCALE_OUT_SEC, 0),
                new CCCallFunc(AnimationCompleted)));
        }

        /// <summary>
        /// Runs as the last step of the sequence, once the pop-up has shrunk back to zero.
        /// </summary>
        private void AnimationCompleted()
        {
            if (RequestRemove != null)
            {
                RequestRemove();
            }
        }

        private static string GetText(BonusGameTextTypes type)
        {
            switch (type)
            {
                case BonusGameTextTypes.QuickRecover:
                    return CDRes.game_bonus_quickrecover;
                case BonusGameTextTypes.AirTime:
                    return CDRes.game_bonus_airtime;
                case BonusGameTextTypes.MaxSpeed:
                    return CDRes.game_bonus_maxspeed;
                case BonusGameTextTypes.OneWheel:
                    return CDRes.game_bonus_onewheel;
                case BonusGameTextTypes.Flip:
                    return CDRes.game_bonus_flip;
                case BonusGameTextTypes.BackFlip:
                    return CDRes.game_bonus_backflip;
                case BonusGameTextTypes.GoodLanding:
                    return CDRes.game_bonus_landing_good;
                // Of the declared values only PerfectLanding reaches this branch; any undeclared
                // value would also get the perfect-landing text.
                default:
                    return CDRes.game_bonus_landing_perfect;
            }
        }
    }
}
