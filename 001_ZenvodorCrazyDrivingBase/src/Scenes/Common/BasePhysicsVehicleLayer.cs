/*
 * Simulates the selected vehicle on a Farseer world inside a right-menu layer. The constructor
 * builds the world with a downward gravity of 3. CreateVehicle places a VehiclePhysicsPanel on
 * that world, in this layer or in a given parent. Each Update then steps the world and refreshes
 * the panel's sprites, but only while the vehicle body is awake.
 */
using System;

using Cocos2D;

using FarseerPhysics.Dynamics;

using Microsoft.Xna.Framework;

using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Vehicles;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
	public class BasePhysicsVehicleLayer : BaseRightMenuLayer
	{
		protected World world;

		protected DebugViewFarseer debugView;
		protected VehiclePhysicsPanel vehicle;

		public BasePhysicsVehicleLayer()
		{
			SetupWorld();
		}

		protected void SetupWorld()
		{
			var visibleSize = CCDirector.SharedDirector.WinSize;

			world = new World(new Vector2(0.0f, -3.0f));
			world.ShiftOrigin(new Vector2(visibleSize.Width / 32f, 0f));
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
			CreatePhysicsVehiclePanel(58f, parent, isShowTitle);
		}

		protected void CreatePhysicsVehiclePanel(float widthPct, CCNode parent, bool isShowTitle)
		{
			var menu = new CCNode();

			// create vehicle panel
			var winSize = CCDirector.SharedDirector.WinSize;

			// For an 800-pixel window and 58%, width is 464 and posX is 232 + 16 = 248, so the
			// panel's left edge sits 16 pixels in.
			float width = (winSize.Width / 100.0f) * widthPct;

			float posX = width / 2f + (winSize.Width / 100.0f) * 2f;
			float posY = winSize.Height / 2f;

			bool isShowButtons = CDContext.GameStats.AvailableVehicles.Count > 1;
			bool isShowStats = isShowButtons;

			vehicle = new VehiclePhysicsPanel(
				CDContext.SelectedVehicle, world, new CCPoint(posX, posY), width, false, null, isShowTitle, isShowButtons, isShowStats);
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

		public override void Update(float dt)
		{
			base.Update(dt);

			if (vehicle != null)
			{
				if (vehicle.IsBodyAwake())
				{
					var gameTime = CCApplication.SharedApplication.GameTime;

					// Elapsed milliseconds become seconds capped at 1/30 s: a 16 ms frame steps
					// 0.016, while a 50 ms frame steps only 0.0333.
					float timestep = Math.Min((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f, 1.0f / 30.0f);

					// step the physics world simulation
					world.Step(timestep);

					vehicle.UpdateSprites();
				}
			}
		}
	}
}
