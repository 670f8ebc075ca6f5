/*
 * Composes a fixed-size screenshot scene. A background is stretched to fill it, a VehicleShowPanel
 * 65% of the width wide is centred horizontally at 44% of the height, and, only when a player name
 * is given, a size-fitted name label goes in the top-right corner.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.Vehicles
{
	public class VehicleScreenshotPanel : CCNode
	{
		public VehicleScreenshotPanel (Vehicle vehicle, string playerName, CCSize size)
		{
			ContentSize = size;
			CreateContents (vehicle, playerName);
		}

		private void CreateContents (Vehicle vehicle, string playerName)
		{
			var bg = new CCSprite ("backgrounds/bg_screenshot_1280");
			// Width and height are scaled separately, so the background fills the size exactly and
			// its aspect ratio can change.
			bg.ScaleX	= ContentSize.Width / bg.ContentSize.Width;
			bg.ScaleY	= ContentSize.Height / bg.ContentSize.Height;
			bg.AnchorPoint = new CCPoint (0, 0);
			bg.Position = new CCPoint (0, 0);
			AddChild (bg);		

			float w = ContentSize.Width / 100 * 65;
			float x = ContentSize.Width / 2;
			float y = ContentSize.Height / 100 * 44;
			var panel = new VehicleShowPanel (vehicle, new CCPoint( x, y), w, false, true, false, false, false);
			AddChild (panel);

			if (!string.IsNullOrEmpty (playerName)) {
				w = ContentSize.Width * 0.4f;
				float h = ContentSize.Height * 0.15f;
				x = ContentSize.Width * 0.98f;
				y = ContentSize.Height * 1;
				var label = new CCLabelBMFontFit (playerName, "fonts/std-main-font-export.fnt", w, h);
				// The top-right anchor at 98% width and full height hangs the label from the top
				// edge with a 2% right margin.
				label.AnchorPoint = new CCPoint (1, 1);
				label.Position = new CCPoint (x, y);
				AddChild (label);
			}
		}
	}
}
