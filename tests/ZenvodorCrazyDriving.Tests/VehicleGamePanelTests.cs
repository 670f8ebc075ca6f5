using System;
using System.IO;
using Cocos2D;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Xunit;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Scenes.Game.Items;
using Zenvodor.CrazyDrivingBase.Scenes.Vehicles;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>The race's car (VehicleGamePanel) in a world built as GameLayer builds it, stepped as GameLayer steps it.</summary>
    [Collection("AppData")]
    public class VehicleGamePanelTests
    {
        [Fact]
        public void Gas_on_flat_ground_drives_the_car_and_counts_no_air_time()
        {
            Android.App.Host.Configure(Path.Combine(Path.GetTempPath(), "cd-panel-" + Guid.NewGuid().ToString("N")), null);
            var stage = new TuningTestChallenge().Stage;
            var world = new World(new Vector2(0f, stage.Gravity));
            // Ground of a single edge in the terrain's category: a wheel resting on it holds that one contact alone
            // (the terrain's chain gives a contact per nearby edge, so the last one in a wheel's list is seldom the touching one).
            var ground = BodyFactory.CreateChainShape(world, new Vertices { new Vector2(0f, 1f), new Vector2(400f, 1f) });
            ground.BodyType = BodyType.Static;
            ground.Friction = stage.Friction;
            ground.CollisionCategories = Category.Cat1;
            var car = new VehicleGamePanel(VehicleHelper.GetDefaultVehicle(), TuningHelper.GetTuningConfig(null), world, new CCPoint(160f, 100f), 130f);
            int airTimes = 0;
            car.AirTimeDone += multiplier => airTimes++;
            var controls = new GameControls();
            controls.TouchBegan(new CCTouch(1, 600f, 100f));    // a finger held on the gas zone

            for (int frame = 0; frame < 120; frame++)
            {
                car.Update(1f / 30f, controls, true, false);
                world.Step(1f / 30f);
            }

            Assert.Equal(0, airTimes);
            Assert.True(car.LinearSpeed > 5f, "speed " + car.LinearSpeed);
        }
    }
}
