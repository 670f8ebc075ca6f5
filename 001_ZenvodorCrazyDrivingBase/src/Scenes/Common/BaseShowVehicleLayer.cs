/*
 * Displays the selected vehicle in a static VehicleShowPanel, placed like the physics layer's
 * panel but with no world stepping. It also lets the player capture a screenshot of the layer,
 * passing the selected vehicle and the player name. Screenshot failures go to the common error
 * handler instead of propagating.
 */
using System;

using Cocos2D;

using FarseerPhysics.Dynamics;

using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Scenes.Vehicles;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
	public class BaseShowVehicleLayer : BaseRightMenuLayer
	{
		protected World world;

		protected DebugViewFarseer debugView;
		protected VehicleShowPanel vehicle;

		public BaseShowVehicleLayer()
		{
			// Sets the inherited screenshot flag, which this class pairs with its TakeScreenshot
			// override.
			this.isScreenshotEnabled = true;
		}

		protected override void OnButtonTap(object sender)
		{
		}

		protected virtual void CreateVehicle()
		{
			CreateVehicle(null, false);
		}

		protected virtual void CreateVehicle(CCNode parent, bool isShowTitle)
		{
			CreateShowVehiclePanel(58f, parent, isShowTitle);
		}

		protected void CreateShowVehiclePanel(float widthPct, CCNode parent, bool isShowTitle)
		{
			var menu = new CCNode();

			// create vehicle panel
			var winSize = CCDirector.SharedDirector.WinSize;

			float width = (winSize.Width / 100.0f) * widthPct;

			float posX = width / 2f + (winSize.Width / 100.0f) * 2f;
			float posY = winSize.Height / 2f;

			// As in the physics layer, buttons and stats are shown only when more than one vehicle
			// is available.
			bool isShowButtons = CDContext.GameStats.AvailableVehicles.Count > 1;
			bool isShowStats = isShowButtons;

			vehicle = new VehicleShowPanel(
				CDContext.SelectedVehicle, new CCPoint(posX, posY), width, false, true, isShowTitle, isShowButtons, isShowStats);
			menu.AddChild(vehicle);

			if (parent == null)
			{
				AddChild(menu);
			}
			else
			{
				parent.AddChild(menu);
			}
		}

		protected override void TakeScreenshot()
		{
			try
			{
				UIHelper.TakeScreenshot(this, CDContext.SelectedVehicle, MPContext.PlayerName);
			}
			catch (Exception e)
			{
				CDHelper.HandleCommonError(e, this);
			}
		}
	}
}
