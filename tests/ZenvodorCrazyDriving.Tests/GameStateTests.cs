using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>
    /// The player's saved state, changed as the shop, tuning and race screens change it. The app's
    /// files folder is a fresh temp folder for this test run.
    /// </summary>
    [Collection("AppData")]
    public class GameStateTests
    {
        private static readonly string DataDir = Path.Combine(Path.GetTempPath(), "cd-state-" + Guid.NewGuid().ToString("N"));

        public GameStateTests()
        {
            Android.App.Host.Configure(DataDir, null);
        }

        [Fact]
        public void Buying_a_car_an_upgrade_and_a_decal_pays_gold_and_is_saved()
        {
            IAPHelper.ApplyProduct("ctr_gld_003");
            var gold = CDContext.UserStats.CurrentGold;

            var car = VehicleHelper.GetPurchasableVehicles().First();
            CDContext.BuyVehicle(car);
            CDContext.SetSelectedVehicleIndex(CDContext.GameStats.AvailableVehicles.Count - 1);
            var upgrade = UpgradeHelper.GetPurchasableUpgradesByCategory(CDContext.SelectedVehicle, UpgradeHelper.UpgradesCategories.Engines)[0];
            CDContext.BuyUpgrade(upgrade);
            var decal = DecalHelper.GetPurchasableDecals(CDContext.SelectedVehicle)[0];
            CDContext.BuyDecal(decal);

            Assert.Equal(gold - car.GoldCost - upgrade.GoldCost - decal.GoldCost, CDContext.UserStats.CurrentGold);
            Assert.Equal(CDContext.UserStats.CurrentGold, UserStats.Load().CurrentGold);
            var saved = GameStats.Load().AvailableVehicles.Single(v => v.Code == car.Code);
            Assert.Contains(upgrade, saved.AvailableUpgrades);
            Assert.Contains(decal, saved.AvailableDecals);
            Assert.DoesNotContain(car, VehicleHelper.GetPurchasableVehicles());
            Assert.DoesNotContain(decal, DecalHelper.GetPurchasableDecals(CDContext.SelectedVehicle));
        }

        [Fact]
        public void An_applied_upgrade_or_a_tuning_set_replaces_the_one_it_matches()
        {
            var rims = UpgradeHelper.GetAllUpgradesByCategory(UpgradeHelper.UpgradesCategories.Rims);
            CDContext.ApplyUpgrade(rims[0]);
            CDContext.ApplyUpgrade(rims[1]);
            var appliedRims = CDContext.SelectedVehicle.AppliedUpgrades.Where(u => u.CategoryCode == rims[1].CategoryCode);
            Assert.Equal(new[] { rims[1].Code }, appliedRims.Select(u => u.Code));

            TuningHelper.SaveConfig(new TuningConfiguration { UniqueId = "cfg-1", Name = "first", Values = new List<TuningValue>() });
            TuningHelper.SaveConfig(new TuningConfiguration { UniqueId = "cfg-1", Name = "second", Values = new List<TuningValue>() });
            var configs = CDContext.SelectedVehicle.TuningConfigs.Where(c => c.UniqueId == "cfg-1");
            Assert.Equal(new[] { "second" }, configs.Select(c => c.Name));
        }

        [Fact]
        public void A_won_single_player_race_pays_once_and_unlocks_the_next_a_lost_one_pays_nothing()
        {
            var challenges = SinglePlayerHelper.GetSinglePlayerChallenges();
            var stats = CDContext.UserStats;
            int gold = stats.CurrentGold, points = stats.CurrentPoints;

            // Time race, won twice: 2,000 points take 2 s off the time.
            var speed = challenges[0];
            for (int i = 0; i < 2; i++)
            {
                Race(speed, 2000, speed.SuccessTimeElapsed - TimeSpan.FromSeconds(1));
            }
            Assert.Equal(TimeSpan.FromSeconds(2), CDGameContext.Score.BonusTime);
            Assert.Equal(speed.SuccessTimeElapsed - TimeSpan.FromSeconds(3), CDGameContext.Score.FinalTime);
            Assert.True(CDGameContext.Score.IsSuccess);
            Assert.Equal(gold + speed.GoldWinner, stats.CurrentGold);
            Assert.Equal(points + speed.PointsWinner, stats.CurrentPoints);
            Assert.Contains(speed.Number, UserStats.Load().CompletedSPChallenges);
            Assert.True(SinglePlayerHelper.GetSinglePlayerChallenges()[2].IsAvailable);

            // Score race: 5.5 s left add 500 points, 100 short of the target.
            var acrobatic = challenges[1];
            gold = stats.CurrentGold;
            Race(acrobatic, acrobatic.SuccessScore - 600, acrobatic.LimitTimeElapsed - TimeSpan.FromSeconds(5.5));
            Assert.Equal(500, CDGameContext.Score.BonusScore);
            Assert.Equal(acrobatic.SuccessScore - 100, CDGameContext.Score.FinalScore);
            Assert.False(CDGameContext.Score.IsSuccess);
            Assert.Equal(gold, stats.CurrentGold);
            Assert.False(SinglePlayerHelper.GetSinglePlayerChallenges()[3].IsAvailable);
        }

        [Fact]
        public void RoundValueUp_and_FormatTimespan_at_their_edges()
        {
            Assert.Equal(105, CDHelper.RoundValueUp(104, 5));
            Assert.Equal(105, CDHelper.RoundValueUp(105, 5));
            Assert.Equal(275f, CDHelper.RoundValueUp(267.5f, 25f));

            var almostMinute = TimeSpan.FromMilliseconds(59999);
            Assert.Equal("0:00", TimeSpan.Zero.FormatTimespan(0));
            Assert.Equal("0:59", almostMinute.FormatTimespan(0));
            Assert.Equal("0:59.9", almostMinute.FormatTimespan(1));
            Assert.Equal("0:59.999", almostMinute.FormatTimespan(3));
            Assert.Equal("61:05", new TimeSpan(1, 1, 5).FormatTimespan(0));
        }

        private static void Race(BaseChallenge challenge, int score, TimeSpan elapsed)
        {
            CDGameContext.SetCurrentChallenge(challenge);
            CDGameContext.PrepareNewGame(CDContext.SelectedVehicle, null);
            CDGameContext.Score.CurrentScore = score;
            CDGameContext.Score.TimeElapsed = elapsed;
            CDGameContext.Score.TimeRemaining = challenge.LimitTimeElapsed - elapsed;
            CDGameContext.CalculateFinalScore();
        }
    }
}
