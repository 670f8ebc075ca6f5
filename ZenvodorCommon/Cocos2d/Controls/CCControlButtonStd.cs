using System;
using Cocos2D;

namespace Zenvodor.Common.Cocos2d.Controls
{
    /// <summary>
    /// The standard button: a title over a 9-slice background stretched to width x height. The
    /// title is scaled to the area left after labelPaddingPct (percent of the width and height),
    /// centred, or at the right edge of that area when isRightAlign is set.
    /// </summary>
    public class CCControlButtonStd : CCControlButton
    {
        private static readonly CCSize DEFAULT_LABEL_PADDING_PCT = new CCSize(10, 30);

        private CCSize labelPaddingPct;
        private bool isRightAlign;

        public CCControlButtonStd()
        {
        }

        public CCControlButtonStd(CCNode label, CCScale9Sprite backgroundSprite, float width, float height)
            : this(label, backgroundSprite, width, height, DEFAULT_LABEL_PADDING_PCT, false)
        {
        }

        public CCControlButtonStd(CCNode label, CCScale9Sprite backgroundSprite, float width, float height, CCSize labelPaddingPct, bool isRightAlign)
            : base(label, backgroundSprite)
        {
            this.labelPaddingPct = labelPaddingPct;
            this.isRightAlign = isRightAlign;
            this.PreferredSize = new CCSize(width, height);
        }

        public override void NeedsLayout()
        {
            base.NeedsLayout();

            var label = this.TitleLabel;
            if (label == null || label.ContentSize.Width <= 0 || label.ContentSize.Height <= 0)
                return;

            var size = this.PreferredSize;
            float areaWidth = size.Width * (100 - this.labelPaddingPct.Width) / 100;
            float areaHeight = size.Height * (100 - this.labelPaddingPct.Height) / 100;
            label.Scale = Math.Min(areaWidth / label.ContentSize.Width, areaHeight / label.ContentSize.Height);

            if (this.isRightAlign)
            {
                label.AnchorPoint = new CCPoint(1f, 0.5f);
                label.Position = new CCPoint(size.Width - (size.Width - areaWidth) / 2, size.Height / 2);
            }
        }
    }
}
