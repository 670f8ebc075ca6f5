// Stand-in for Cocos2D's CCControlButton (GUI extensions): a title label over a background per state, sized to its preferred size; OnButtonTap fires when a touch ends inside it.
using System.Collections.Generic;

namespace Cocos2D
{
	public delegate void CCButtonTapDelegate(object sender);

	public class CCControlButton : CCControl
	{
		readonly Dictionary<CCControlState, string> titles = new Dictionary<CCControlState, string>();
		readonly Dictionary<CCControlState, CCNode> backgrounds = new Dictionary<CCControlState, CCNode>();
		CCSize preferredSize;
		bool pushed;

		public event CCButtonTapDelegate OnButtonTap;

		public CCControlButton() { }

		public CCControlButton(CCNode label, CCNode backgroundSprite)
		{
			InitWithLabelAndBackgroundSprite(label, backgroundSprite);
		}

		public CCNode TitleLabel { get; private set; }
		public CCNode BackgroundSprite { get; private set; }
		public bool IsPushed { get { return pushed; } }

		public virtual bool InitWithLabelAndBackgroundSprite(CCNode label, CCNode backgroundSprite)
		{
			TitleLabel = label;
			Parts.Add(label);
			AddChild(label, 1);
			var text = label as CCLabelBMFont;
			titles[CCControlState.Normal] = text != null ? text.Text : "";
			preferredSize = backgroundSprite.ContentSize;
			SetBackgroundSpriteForState(backgroundSprite, CCControlState.Normal);
			return true;
		}

		/// <summary>The button's size; the backgrounds are stretched to it.</summary>
		public CCSize PreferredSize
		{
			get { return preferredSize; }
			set
			{
				preferredSize = value;
				NeedsLayout();
			}
		}

		public virtual string GetTitleForState(CCControlState state)
		{
			string t;
			return titles.TryGetValue(state, out t) || titles.TryGetValue(CCControlState.Normal, out t) ? t : "";
		}

		public virtual void SetTitleForState(string title, CCControlState state)
		{
			titles[state] = title;
			NeedsLayout();
		}

		public virtual void SetBackgroundSpriteForState(CCNode sprite, CCControlState state)
		{
			CCNode old;
			if (backgrounds.TryGetValue(state, out old)) { Parts.Remove(old); RemoveChild(old, true); }
			backgrounds[state] = sprite;
			Parts.Add(sprite);
			AddChild(sprite, 0);
			NeedsLayout();
		}

		public override CCControlState State
		{
			get { return base.State; }
			set
			{
				base.State = value;
				NeedsLayout();
			}
		}

		/// <summary>Shows the background and title of the current state, stretched and centred.</summary>
		public override void NeedsLayout()
		{
			if (TitleLabel == null) return;
			var state = !Enabled ? CCControlState.Disabled : Selected ? CCControlState.Selected : Highlighted ? CCControlState.Highlighted : State;
			CCNode bg;
			if (!backgrounds.TryGetValue(state, out bg)) bg = backgrounds[CCControlState.Normal];
			BackgroundSprite = bg;
			var text = TitleLabel as CCLabelBMFont;
			if (text != null) text.Text = GetTitleForState(state);
			// By default Cocos2D fits the background to the title plus margins, with the preferred
			// size as a minimum; here the title's size plays no part.
			ContentSize = preferredSize;
			var center = new CCPoint(preferredSize.Width / 2, preferredSize.Height / 2);
			foreach (var b in backgrounds.Values)
			{
				b.Visible = b == bg;
				b.ContentSize = preferredSize;
				b.Position = center;
			}
			TitleLabel.Position = center;
		}

		protected override string FrameTitle
		{
			get
			{
				var text = TitleLabel as CCLabelBMFont;
				return text != null ? text.Text : "";
			}
		}

		protected override string FrameImage
		{
			get
			{
				var bg = BackgroundSprite as CCScale9Sprite;
				return bg != null ? bg.TextureFile : null;
			}
		}

		public override bool TouchBegan(CCTouch touch)
		{
			if (!AcceptsTouch(touch)) return false;
			pushed = true;
			Highlighted = true;
			return true;
		}

		public override void TouchMoved(CCTouch touch)
		{
			if (pushed) Highlighted = IsTouchInside(touch);
		}

		public override void TouchEnded(CCTouch touch)
		{
			pushed = false;
			Highlighted = false;
			// Cocos2D's button also sends touch control events (down, drag, up inside or outside)
			// to registered targets; this stub sends none and raises only OnButtonTap.
			if (IsTouchInside(touch) && OnButtonTap != null) OnButtonTap(this);
		}

		public override void TouchCancelled(CCTouch touch)
		{
			pushed = false;
			Highlighted = false;
		}
	}
}
