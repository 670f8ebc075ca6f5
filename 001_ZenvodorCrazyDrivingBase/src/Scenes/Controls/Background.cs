/*
 * Loads an image as a sprite and scales it to the window, anchored at the bottom-left corner or,
 * for a top background, hanging from the top-left corner.
 */
#region Using Directives

using Cocos2D;

using Zenvodor.CrazyDrivingBase.Common;

#endregion


namespace Zenvodor.CrazyDrivingBase.Scenes.Controls
{
	public class Background : CCSprite
	{
		public Background(string fileName)
			: this (fileName, false)
		{
		}

		public Background (string fileName, bool topBg)
		{
			InitWithFile(fileName);

			// stretch the background to - at least- match winsize
			var winSize = CCDirector.SharedDirector.WinSize;

			if (topBg) {
				AnchorPoint = new CCPoint (0, 1);
				Position = new CCPoint (0, winSize.Height);

				ScaleX = winSize.Width / ContentSize.Width;
				// Height scales by the window-to-base-screen ratio, not the texture height, so a
				// top background need not fill the window vertically.
				ScaleY = winSize.Height / CDConsts.BaseScreenSize.Height;
			} else {
				AnchorPoint = new CCPoint (0, 0);
				Position = new CCPoint (0, 0);
				ScaleX = winSize.Width / ContentSize.Width;
				ScaleY = winSize.Height / ContentSize.Height;
			}
		}
	}
}
