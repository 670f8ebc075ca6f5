using System;
using Cocos2D;

namespace Zenvodor.Common.Cocos2d.Controls
{
    /// <summary>
    /// A bitmap-font label scaled uniformly to fill a box of maxWidth x maxHeight without leaving
    /// it; it fits itself again whenever its text changes.
    /// </summary>
    public class CCLabelBMFontFit : CCLabelBMFont
    {
        private float maxWidth;
        private float maxHeight;

        public CCLabelBMFontFit(string text, string fntFile, float maxWidth, float maxHeight)
            : base(text, fntFile)
        {
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;
            this.FitToBounds();
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                this.FitToBounds();
            }
        }

        private void FitToBounds()
        {
            if (this.maxHeight <= 0 || this.ContentSize.Height <= 0)
                return;

            float scale = this.maxHeight / this.ContentSize.Height;
            if (this.ContentSize.Width > 0)
                scale = Math.Min(scale, this.maxWidth / this.ContentSize.Width);
            this.Scale = scale;
        }
    }
}
