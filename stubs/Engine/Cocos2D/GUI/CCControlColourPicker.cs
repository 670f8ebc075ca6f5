// Stand-in for Cocos2D's CCControlColourPicker (GUI extensions): a colour wheel of fixed size; SetColor sets Color, and a touch picks hue (angle) and saturation (distance from the centre) and sends ValueChanged; the renderer shows its colour as #rrggbb.
using System;

namespace Cocos2D
{
	public class CCControlColourPicker : CCControl
	{
		public CCControlColourPicker()
		{
			ContentSize = new CCSize(150, 150);
		}

		public override CCColor3B Color { get; set; }

		public void SetColor(CCColor3B color) { Color = color; }

		protected override string FrameTitle { get { return "#" + Color.R.ToString("x2") + Color.G.ToString("x2") + Color.B.ToString("x2"); } }

		void Pick(CCTouch touch)
		{
			var p = ConvertTouchToNodeSpace(touch) - ContentSize.Center;
			double radius = ContentSize.Width / 2;
			double hue = (Math.Atan2(p.Y, p.X) * 180 / Math.PI + 360) % 360;
			double sat = Math.Min(1, Math.Sqrt(p.X * p.X + p.Y * p.Y) / radius);
			Color = FromHsv(hue, sat);
			SendActionsForControlEvents(CCControlEvent.ValueChanged);
		}

		static CCColor3B FromHsv(double h, double s)
		{
			double c = s, x = c * (1 - Math.Abs(h / 60 % 2 - 1)), m = 1 - c;
			double r = 0, g = 0, b = 0;
			if (h < 60) { r = c; g = x; } else if (h < 120) { r = x; g = c; } else if (h < 180) { g = c; b = x; }
			else if (h < 240) { g = x; b = c; } else if (h < 300) { r = x; b = c; } else { r = c; b = x; }
			return new CCColor3B((byte)Math.Round((r + m) * 255), (byte)Math.Round((g + m) * 255), (byte)Math.Round((b + m) * 255));
		}

		public override bool TouchBegan(CCTouch touch)
		{
			var p = ConvertTouchToNodeSpace(touch) - ContentSize.Center;
			if (!AcceptsTouch(touch) || p.X * p.X + p.Y * p.Y > ContentSize.Width * ContentSize.Width / 4) return false;     // only the wheel takes a touch
			Pick(touch);
			return true;
		}

		public override void TouchMoved(CCTouch touch) { Pick(touch); }
	}
}
