/*
 * Builds a horizontally scrolling backdrop from two copies of one image placed one screen width
 * apart. The constructor stores the settings and calls Init, which gets both sprites from
 * CreateBackgroundSprite; that method scales each sprite and sets its vertical position.
 * SetOffsetX multiplies the incoming offset by ParallaxSpeed. When a sprite would end up more than
 * one screen width past either edge, it shifts that sprite by two screen widths to the other side,
 * so the pair keeps covering the view.
 */
using Cocos2D;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    /// <summary>
    /// a repeatable background sprite
    /// two sprites are drawn side by side and wrapped around as they scroll, so they must be repeatable
    /// </summary>
    public class RepeatableBackround : CCNode
    {
        public string FileName { get; set; }
        public bool IsScaledX { get; set; }
        public bool IsScaledY { get; set; }
        public bool IsAlignMid { get; set; }
        public bool IsAlignBottom { get; set; }
        public float ParallaxSpeed { get; set; }

        private CCSprite backSprite1;
        private CCSprite backSprite2;

        public RepeatableBackround(string fileName, bool isScaledX, bool isScaledY, bool isAlignMid,
            bool isAlignBottom, float parallaxSpeed)
        {
            FileName = fileName;
            IsScaledX = isScaledX;
            IsScaledY = isScaledY;
            IsAlignMid = isAlignMid;
            IsAlignBottom = isAlignBottom;
            ParallaxSpeed = parallaxSpeed;
            // Init must run after the properties are assigned, because CreateBackgroundSprite
            // reads FileName and the scale and alignment flags.
            this.Init();

            base.ScheduleUpdate();
        }

        public override bool Init()
        {
            var winSize = CCDirector.SharedDirector.WinSize;

            backSprite1 = this.CreateBackgroundSprite();
            this.AddChild(backSprite1);

            backSprite2 = this.CreateBackgroundSprite();
            // The second copy starts exactly one window width to the right and keeps the Y
            // position chosen in CreateBackgroundSprite, so the two copies tile seamlessly.
            backSprite2.Position = new CCPoint(winSize.Width, backSprite2.Position.Y);
            this.AddChild(backSprite2);

            return true;
        }

        private CCSprite CreateBackgroundSprite()
        {
            var winSize = CCDirector.SharedDirector.WinSize;
            var spr = new CCSprite(FileName);
            // With a bottom-left anchor, Position is the sprite's lower-left corner, which the
            // alignment formulas below rely on.
            spr.AnchorPoint = new CCPoint(0, 0); //BOTTOM LEFT

            if (IsScaledX)
            {
                spr.Scale = winSize.Width / spr.ContentSize.Width;
            }

            // Scale sets both axes, so when both flags are set the height fit replaces the width
            // fit; for example, an 800x480 window and a 400x300 image give 2 and then 1.6, ending
            // at 1.6.
            if (IsScaledY)
            {
                spr.Scale = winSize.Height / spr.ContentSize.Height;
            }

            //manipulate position; default = top
            if (IsAlignMid)
            {
                // The height in pixels includes the sprite's scale, so the sprite is centred.
                spr.Position =
                    new CCPoint(
                        0, (winSize.Height - spr.ContentSizeInPixels.Height) / 2);
            } else if (IsAlignBottom)
            {
                spr.Position = 
                    new CCPoint(0,0);

            } else
            {
                // For example, a 480-high window and a 120-pixel sprite give Y = 360, so the
                // sprite's top meets the window's top.
                spr.Position =
                    new CCPoint(0, winSize.Height - spr.ContentSizeInPixels.Height);
            }

            return spr;
        }

        public void SetOffsetX(float offsetX)
        {
            // The parameter is reused as the parallax-scaled offset; for example, speed 0.5 and
            // offset -100 give -50.
            offsetX = this.ParallaxSpeed * offsetX;

            if (backSprite1 != null && backSprite2 != null)
            {
                // Example with an 800-wide window: a sprite at -760 and a scaled offset of -50
                // gives -810, which is below -800, so the sprite moves to 840 and lands to the
                // right of its partner.
                var winSize = CCDirector.SharedDirector.WinSize;

                //move background1
                if (offsetX + backSprite1.PositionX < -winSize.Width)
                {
                    // Only the wrap jump is applied here; the parallax node holding this node
                    // moves it by the offset.
                    backSprite1.Position = new CCPoint(backSprite1.PositionX + (winSize.Width * 2),
                                                        backSprite1.PositionY);
                }
                else if (offsetX + backSprite1.PositionX > winSize.Width)
                {
                    // This is the mirror case for scrolling right: once a sprite passes one width
                    // beyond the right edge, it moves back by two widths.
                    backSprite1.Position = new CCPoint(backSprite1.PositionX - (winSize.Width * 2),
                                                            backSprite1.PositionY);
                }

                //move background2
                if (offsetX + backSprite2.PositionX < -winSize.Width)
                {
                    // The second sprite is tested on its own against the same thresholds, so
                    // either copy can wrap in a given call.
                    backSprite2.Position = new CCPoint(backSprite2.PositionX + (winSize.Width * 2),
                                                        backSprite2.PositionY);
                }
                else if (offsetX + backSprite2.PositionX > winSize.Width)
                {
                    backSprite2.Position = new CCPoint(backSprite2.PositionX - (winSize.Width * 2),
                                                            backSprite2.PositionY);
                }
            }
        }
    }
}
