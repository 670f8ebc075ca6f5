/*
 * Keeps a sprite inside a box with one uniform scale worked out from the box and the image's
 * content size. The bounds are stored, so loading a new image through InitWithFile applies them
 * again.
 */
using System;
using Cocos2D;

namespace Zenvodor.Common.Cocos2d.Controls
{
    /// <summary>
    /// A sprite scaled uniformly (aspect kept) to fit a box; it fits again when its image changes.
    /// </summary>
    public class CCSpriteFit : CCSprite
    {
        private float maxWidth;
        private float maxHeight;

        public CCSpriteFit(string file, float maxWidth, float maxHeight)
            : base(file)
        {
            this.SetBounds(maxWidth, maxHeight);
        }

        public void SetBounds(float maxWidth, float maxHeight)
        {
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;

            // Zero bounds or an empty image leave Scale as it was. Otherwise a 200x100 image in a
            // 100x100 box gets min(0.5, 1) = 0.5.
            if (maxWidth > 0 && maxHeight > 0 && this.ContentSize.Width > 0 && this.ContentSize.Height > 0)
                this.Scale = Math.Min(maxWidth / this.ContentSize.Width, maxHeight / this.ContentSize.Height);
        }

        public override bool InitWithFile(string fileName)
        {
            bool result = base.InitWithFile(fileName);
            this.SetBounds(this.maxWidth, this.maxHeight);
            return result;
        }
    }
}
