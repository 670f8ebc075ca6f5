// Stand-in for Cocos2D's CCControlSwitch (GUI extensions): an on/off switch from mask, on, off and thumb sprites; SetOn and a tap send ValueChanged.
namespace Cocos2D
{
	public class CCControlSwitch : CCControl
	{
		readonly CCSprite onSprite, offSprite, thumbSprite, maskSprite;
		bool on = true;

		public CCControlSwitch(CCSprite maskSprite, CCSprite onSprite, CCSprite offSprite, CCSprite thumbSprite)
		{
			this.maskSprite = maskSprite;
			this.onSprite = onSprite;
			this.offSprite = offSprite;
			this.thumbSprite = thumbSprite;
			ContentSize = maskSprite.ContentSize;
			foreach (var s in new[] { maskSprite, onSprite, offSprite, thumbSprite })
			{
				s.Position = ContentSize.Center;
				Parts.Add(s);
				AddChild(s);
			}
			Layout();
		}

		public bool IsOn() { return on; }

		public void SetOn(bool isOn)
		{
			on = isOn;
			Layout();
			SendActionsForControlEvents(CCControlEvent.ValueChanged);
		}

		void Layout()
		{
			onSprite.Visible = on;
			offSprite.Visible = !on;
			thumbSprite.Position = new CCPoint(on ? ContentSize.Width - thumbSprite.ContentSize.Width / 2 : thumbSprite.ContentSize.Width / 2, ContentSize.Height / 2);
		}

		public override bool TouchBegan(CCTouch touch) { return AcceptsTouch(touch); }

		/// <summary>
		/// Every release toggles. Cocos2D's switch lets a drag move the thumb and, after a drag,
		/// keeps the side the thumb was left on.
		/// </summary>
		public override void TouchEnded(CCTouch touch) { SetOn(!on); }

		protected override string FrameTitle { get { return on ? "on" : "off"; } }
	}
}
