// Stand-in for Cocos2D's CCProgressTimer (bar type): shows the part of its sprite that Percentage uncovers; drawn as a sprite line with that part's box.
namespace Cocos2D
{
	public enum CCProgressTimerType { Radial, Bar }

	public class CCProgressTimer : CCNodeRGBA
	{
		public CCProgressTimer(CCSprite sprite)
		{
			Sprite = sprite;
			AnchorPoint = new CCPoint(0.5f, 0.5f);
			Midpoint = new CCPoint(0.5f, 0.5f);
			BarChangeRate = new CCPoint(1, 1);
			ContentSize = sprite.ContentSize;
		}

		public CCSprite Sprite { get; private set; }
		public CCProgressTimerType Type { get; set; }
		public CCPoint Midpoint { get; set; }
		public CCPoint BarChangeRate { get; set; }
		public float Percentage { get; set; }

		public override void Draw()
		{
			float p = Percentage / 100f, w = ContentSize.Width, h = ContentSize.Height;
			float vw = w * (1 - BarChangeRate.X * (1 - p)), vh = h * (1 - BarChangeRate.Y * (1 - p));
			if (Opacity == 0 || vw <= 0 || vh <= 0) return;
			var box = NodeToWorldTransform().Apply(new CCRect(Midpoint.X * (w - vw), Midpoint.Y * (h - vh), vw, vh));
			CCDrawManager.Record("sprite " + Sprite.DisplayName, box);
		}
	}
}
