/*
 * Builds each stage's terrain, and the tuning test's, in a physics world with that stage's
 * gravity. It checks that each track is over 100 m long and, for stages that give a length, within
 * 5% of it.
 */
using System;
using System.IO;
using System.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Xunit;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>The embedded track files, built into terrains as GameLayer builds them.</summary>
    [Collection("AppData")]
    public class TrackTests
    {
        public TrackTests()
        {
            // xunit makes a new instance for each test, so each test gets its own empty data
            // directory.
            Android.App.Host.Configure(Path.Combine(Path.GetTempPath(), "cd-tracks-" + Guid.NewGuid().ToString("N")), null);
        }

        [Fact]
        public void Every_track_builds_a_terrain_whose_finish_lies_inside_the_track_at_the_stage_length()
        {
            CDGameContext.InitCamera();
            foreach (var stage in LevelHelper.GetStages().Concat(new[] { new TuningTestChallenge().Stage }))
            {
                var world = new World(new Vector2(0f, stage.Gravity));
                var terrain = LevelHelper.GetTerrainByStage(null, world, stage);

                // MinX is the start wall, MaxX the finish sensor, both in metres (32 px).
                Assert.True(terrain.MaxX > terrain.MinX + 100, stage.TrackCode);
                // Stages with no length set get only the 100 m check; for example, a 1000 m stage
                // must measure 950 to 1050.
                if (stage.LengthMeters > 0)
                    Assert.InRange(terrain.MaxX - terrain.MinX, stage.LengthMeters * 0.95f, stage.LengthMeters * 1.05f);
            }
        }
    }
}
