/*
 * Provides a button type that plays a tap sound and a bar type that shows a value against a
 * maximum. The button adds a tap handler only when sound is on at construction time. The bar
 * stacks a background, an upgrade layer and a fill layer, all stretched to the same size. Setting
 * Value or UpgradedValue crops the matching layer's texture in proportion to MaxValue.
 */
using Cocos2D;

using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.Controls
{
    public class CDControlButton : CCControlButtonStd
    {
        /// <summary>
        /// Each constructor calls InitSoundEffect after the base setup.
        /// </summary>
        public CDControlButton() { this.InitSoundEffect(); }
        public CDControlButton(CCNode label, CCScale9Sprite backgroundSprite, float width, float height)
            : base(label, backgroundSprite, width, height) { this.InitSoundEffect(); }
        public CDControlButton(CCNode label, CCScale9Sprite backgroundSprite, float width, float height, CCSize labelPaddingPct, bool isRightAlign)
            : base(label, backgroundSprite, width, height, labelPaddingPct, isRightAlign) { this.InitSoundEffect(); }

        private void InitSoundEffect()
        {
            try
            {
                // The setting is read once, when the button is built, so changing it later does
                // not affect existing buttons.
                if (CDContext.Settings.IsSoundOn)
                {
                    this.OnButtonTap += new CCButtonTapDelegate(CDControlButton_OnButtonTap);
                }
            }
            catch { }
        }

        void CDControlButton_OnButtonTap(object sender)
        {
            UIHelper.PlayEffect("sounds/sfx/sfx_button");
        }


    }

    class OpacityBox
    {
    }

    public class ProgressBar : CCNode
    {
        private float _value;
        private float _upgradedValue;

        private float origFillWidth;
        private CCSprite fillSprite;

        private float origUpgWidth;
        private CCSprite upgradeSprite;

        public float Width { get; set; }
        public float Height { get; set; }
        public float Value
        {
            get { return _value; }
            // Assigning the value redraws the fill immediately.
            set { _value = value; this.UpdateValue(); }
        }
        public float UpgradedValue
        {
            get { return _upgradedValue; }
            set { _upgradedValue = value; this.UpdateUpgradedValue(); }
        }
        public float MaxValue { get; private set; }

        public ProgressBar(float width, float height, float value, float maxValue) : base()
        {
            this.Width = width;
            this.Height = height;
            this.MaxValue = maxValue;

            // The sprites must exist before Value is assigned, because the setter calls
            // UpdateValue; an UpgradedValue of 0 crops the upgrade layer to zero width.
            this.InitProgressBar();
            this.Value = value;
            this.UpgradedValue = 0;
        }

        private void InitProgressBar()
        {
            //background
            var gfxBg = new CCSprite("prgbar_bg");
            gfxBg.ScaleX = this.Width / gfxBg.ContentSize.Width;
            gfxBg.ScaleY = this.Height / gfxBg.ContentSize.Height;
            // A top-left anchor makes the bar hang downward and to the right from the node's
            // position.
            gfxBg.AnchorPoint = new CCPoint(0, 1);
            this.AddChild(gfxBg);

            //upgrade
            upgradeSprite = new CCSprite("prgbar_upgrade");
            // Stretched to Width like the fill, so both crop to the same proportion of the bar.
            upgradeSprite.ScaleY = this.Height / upgradeSprite.ContentSize.Height;
            upgradeSprite.ScaleX = this.Width / upgradeSprite.ContentSize.Width;
            upgradeSprite.AnchorPoint = new CCPoint(0, 1);
            // The texture width is captured before any cropping, because SetTextureRect changes
            // ContentSize.
            origUpgWidth = upgradeSprite.ContentSize.Width;
            this.AddChild(upgradeSprite);

            //fill
            fillSprite = new CCSprite("prgbar_fill");
            // The fill is added after the upgrade layer, so it draws on top and the upgrade shows
            // only where it extends past the fill.
            fillSprite.ScaleY = this.Height / fillSprite.ContentSize.Height;
            fillSprite.ScaleX = this.Width / fillSprite.ContentSize.Width;
            fillSprite.AnchorPoint = new CCPoint(0, 1);
            origFillWidth = fillSprite.ContentSize.Width;
            this.AddChild(fillSprite);


        }

        public void UpdateValue()
        {
            // Example: a 200-wide texture with Value 30 and MaxValue 100 gives a 60-wide rect,
            // which the X scale then stretches.
            var val = origFillWidth * this.Value / this.MaxValue;
            // Cropping from x = 0 keeps the left edge fixed, so the bar grows to the right.
            fillSprite.SetTextureRect(new CCRect(0, 0, val, fillSprite.ContentSize.Height));
        }

        public void UpdateUpgradedValue()
        {
            // The upgrade width uses the same proportion and X scaling as the fill.
            var val = origUpgWidth * this.UpgradedValue / this.MaxValue;
            upgradeSprite.SetTextureRect(new CCRect(0, 0, val, upgradeSprite.ContentSize.Height));
        }
    }
}
