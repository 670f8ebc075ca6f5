// Stand-in for Cocos2D's CCControlSlider (GUI extensions): track, progress and thumb images; Value is clamped to [MinimumValue, MaximumValue] and every set sends ValueChanged; dragging sets it from the touch.
using System;

namespace Cocos2D
{
	public class CCControlSlider : CCControl
	{
		float value, minimumValue, maximumValue = 1;

		public CCControlSlider(string backgroundFile, string progressFile, string thumbFile)
		{
			BackgroundSprite = new CCSprite(backgroundFile);
			ProgressSprite = new CCSprite(progressFile);
			ThumbSprite = new CCSprite(thumbFile);
			ContentSize = new CCSize(BackgroundSprite.ContentSize.Width, Math.Max(BackgroundSprite.ContentSize.Height, ThumbSprite.ContentSize.Height));
			BackgroundSprite.Position = ContentSize.Center;
			ProgressSprite.AnchorPoint = new CCPoint(0, 0.5f);
			ProgressSprite.Position = new CCPoint(0, ContentSize.Height / 2);
			foreach (var s in new[] { BackgroundSprite, ProgressSprite, ThumbSprite }) { Parts.Add(s); AddChild(s); }
			LayoutWithValue();
		}

		public CCSprite BackgroundSprite { get; private set; }
		public CCSprite ProgressSprite { get; private set; }
		public CCSprite ThumbSprite { get; private set; }

		public float MinimumValue
		{
			get { return minimumValue; }
			set
			{
				minimumValue = value;
				// Raising the minimum above the maximum pulls the maximum to the same value, so a
				// minimum of 5 over a maximum of 1 gives [5, 5] and a pinned Value. Cocos2D's
				// slider instead sets the maximum one above, giving [5, 6].
				if (maximumValue < value) maximumValue = value;
				Value = this.value;
			}
		}

		public float MaximumValue
		{
			get { return maximumValue; }
			set
			{
				maximumValue = value;
				if (minimumValue > value) minimumValue = value;
				Value = this.value;
			}
		}

		public float Value
		{
			get { return value; }
			set
			{
				this.value = Math.Max(minimumValue, Math.Min(maximumValue, value));
				LayoutWithValue();
				SendActionsForControlEvents(CCControlEvent.ValueChanged);
			}
		}

		void LayoutWithValue()
		{
			float ratio = maximumValue > minimumValue ? (value - minimumValue) / (maximumValue - minimumValue) : 0;
			float x = ratio * ContentSize.Width;
			ThumbSprite.Position = new CCPoint(x, ContentSize.Height / 2);
			ProgressSprite.SetTextureRect(new CCRect(0, 0, x, ProgressSprite.Texture.PixelsHigh));
		}

		void SetValueFromTouch(CCTouch touch)
		{
			float x = ConvertTouchToNodeSpace(touch).X;
			Value = minimumValue + (maximumValue - minimumValue) * Math.Max(0, Math.Min(1, x / ContentSize.Width));
		}

		public override bool TouchBegan(CCTouch touch)
		{
			if (!AcceptsTouch(touch)) return false;
			SetValueFromTouch(touch);
			return true;
		}

		public override void TouchMoved(CCTouch touch) { SetValueFromTouch(touch); }
		public override void TouchEnded(CCTouch touch) { SetValueFromTouch(touch); }

		protected override string FrameTitle { get { return value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture); } }
	}
}
