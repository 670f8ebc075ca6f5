/*
 * A panel node that rests one screen width to the right of its target position and slides in or
 * out horizontally. ShowPanel waits 0.3 s, then eases back-out to the stored position over 0.4 s.
 * HidePanel eases back-in to the offscreen position over 0.3 s. Both methods stop running actions
 * first, so a hide cancels a show that is still pending.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.VehicleSelection;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceCreateOnChallenge
{
	public class BaseSelectionPanel : CCNode
	{
		protected CCPoint originalPosition;

		public BaseSelectionPanel (float width, float height,
									float x, float y)
		{
			this.AnchorPoint = ccp (0.5f,0.5f);
			this.ContentSize = new CCSize (width,height);
			this.originalPosition = new CCPoint (x, y);

			var winSize = CCDirector.SharedDirector.WinSize;

			// For a screen 800 wide and x 400, the panel starts at x 1200, fully offscreen.
			this.Position = new CCPoint (winSize.Width+x,y);
		}
	
		public void ShowPanel()
		{
			this.StopAllActions ();

			var delay = new CCDelayTime (0.3f);
			var move = new CCMoveTo(0.4f, new CCPoint (originalPosition.X,originalPosition.Y));
			var ease = new CCEaseBackOut (move);

			var seq = new CCSequence (delay, ease);

			this.RunAction (seq);
		}

		public void HidePanel()
		{
			this.StopAllActions ();

			var winSize=CCDirector.SharedDirector.WinSize;

			var move = new CCMoveTo(0.3f, new CCPoint (winSize.Width+originalPosition.X,originalPosition.Y));
			var ease = new CCEaseBackIn (move);

			this.RunAction (ease);
		}
	}
}
