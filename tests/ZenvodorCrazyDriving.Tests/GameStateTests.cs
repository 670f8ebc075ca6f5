/*
 * Drives the race-result rules directly, without starting the app process. Race sets the
 * challenge, prepares a game, writes the score and times, then calls CalculateFinalScore. The
 * first Fact checks the bonus, final values, success flag, gold and unlocking that follow. The
 * second writes an encrypted nil stats file and checks that loading it falls back to defaults.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using Zenvodor.Common.Common;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>
    /// The race result's rules, as the race screen calls them. The app's files folder is a fresh temp folder for this test run.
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
        public void Race_bonuses_follow_their_rules_and_a_lost_race_pays_nothing()
        {
            var challenges = SinglePlayerHelper.GetSinglePlayerChallenges();

            // Time race: 2,000 points take 2 s off the time.
            var speed = challenges[0];
            // Trace: FinalTime is the elapsed time (success time minus 1 s) less the 2 s bonus,
            // which gives success time minus 3 s.
            Race(speed, 2000, speed.SuccessTimeElapsed - TimeSpan.FromSeconds(1));
            Assert.Equal(TimeSpan.FromSeconds(2), CDGameContext.Score.BonusTime);
            Assert.Equal(speed.SuccessTimeElapsed - TimeSpan.FromSeconds(3), CDGameContext.Score.FinalTime);

            // Score race: 5.5 s left add 500 points, 100 short of the target.
            var acrobatic = challenges[1];
            // Gold before the race, so the assertion below shows the lost race leaves it
            // unchanged.
            int gold = CDContext.UserStats.CurrentGold;
            // The score is passed as SuccessScore minus 600, so after the 500 bonus the final is
            // exactly 100 short and the race fails.
            Race(acrobatic, acrobatic.SuccessScore - 600, acrobatic.LimitTimeElapsed - TimeSpan.FromSeconds(5.5));
            Assert.Equal(500, CDGameContext.Score.BonusScore);
            Assert.Equal(acrobatic.SuccessScore - 100, CDGameContext.Score.FinalScore);
            Assert.False(CDGameContext.Score.IsSuccess);
            Assert.Equal(gold, CDContext.UserStats.CurrentGold);
            // The challenge at index 3 is still not available after this lost race.
            Assert.False(SinglePlayerHelper.GetSinglePlayerChallenges()[3].IsAvailable);
        }

        [Fact]
        public void A_stats_file_that_reads_as_no_stats_loads_the_defaults()
        {
            // A UserStats element marked xsi:nil, encrypted and written to the stats file. Load
            // must treat it as no stats and return zero gold.
            var nil = Encoding.UTF8.GetBytes("<UserStats xsi:nil=\"true\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />");
            StorageEngine.WriteFile("settings", "cdusts", EncryptionHelper.EncryptToBytes_Aes(nil));

            Assert.Equal(0, UserStats.Load().CurrentGold);
        }

        /// <summary>
        /// The score fields are written after PrepareNewGame and before CalculateFinalScore reads
        /// them. TimeRemaining is derived from the limit, so elapsed and remaining always add up to
        /// the challenge's limit.
        /// </summary>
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
