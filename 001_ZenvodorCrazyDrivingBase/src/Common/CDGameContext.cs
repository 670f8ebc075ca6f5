using System;
using Zenvodor.CrazyDrivingBase.Domain;

namespace Zenvodor.CrazyDrivingBase.Common
{
	/// <summary>
	/// The race being played: its challenge, car, tuning set, camera range and score.
	/// </summary>
	public static class CDGameContext
	{
		#region Constants and Fields

		/// <summary>
		///   time races: each point scored takes one millisecond off the time
		/// </summary>
		private const double BONUS_MS_PER_POINT = 1;

		/// <summary>
		///   score races: each whole second left adds this many points
		/// </summary>
		private const int BONUS_POINTS_PER_SECOND = 100;

		#endregion

		#region Properties

		public static BaseChallenge CurrentChallenge { get; private set; }

		public static Vehicle Vehicle { get; private set; }

		public static TuningConfiguration TuningConfig { get; private set; }

		public static GameScore Score { get; private set; }

		public static float CameraMinScale { get; private set; }

		public static float CameraMaxScale { get; private set; }

		#endregion

		#region Public Methods

		public static void SetCurrentChallenge(BaseChallenge challenge)
		{
			CurrentChallenge = challenge;
		}

		public static void PrepareNewGame(Vehicle vehicle, TuningConfiguration tuningConfig)
		{
			Vehicle = vehicle;
			TuningConfig = tuningConfig;
			ResetCurrentScore();
		}

		/// <summary>
		/// The camera zooms out to half size at top speed and in to full size when slow.
		/// </summary>
		public static void InitCamera()
		{
			CameraMinScale = 0.5f;
			CameraMaxScale = 1.0f;
		}

		public static void ResetCurrentScore()
		{
			Score = new GameScore { TimeRemaining = CurrentChallenge.LimitTimeElapsed };
		}

		public static void TimeExpired()
		{
			Score.IsTimeExpired = true;
			Score.IsSuccess = false;
		}

		/// <summary>
		/// Time races ("sp", "s-sp") take a bonus off the time for the points scored; other races
		/// add a bonus to the score for the time left. A single-player challenge is won within its
		/// success time or at its success score; the first win records it and pays its prize.
		/// </summary>
		public static void CalculateFinalScore()
		{
			if (CurrentChallenge.RaceType == "sp" || CurrentChallenge.RaceType == "s-sp")
			{
				Score.BonusTime = TimeSpan.FromMilliseconds(Score.CurrentScore * BONUS_MS_PER_POINT);
				Score.FinalTime = Score.TimeElapsed > Score.BonusTime ? Score.TimeElapsed - Score.BonusTime : TimeSpan.Zero;
			}
			else
			{
				Score.BonusScore = (int)Score.TimeRemaining.TotalSeconds * BONUS_POINTS_PER_SECOND;
				Score.FinalScore = Score.CurrentScore + Score.BonusScore;
			}

			Score.IsSuccess = true;

			var challenge = CurrentChallenge as SinglePlayerChallenge;
			if (challenge != null)
			{
				Score.IsSuccess = challenge.RaceType == "s-sp"
				                  	? Score.FinalTime <= challenge.SuccessTimeElapsed
				                  	: Score.FinalScore >= challenge.SuccessScore;

				var userStats = CDContext.UserStats;
				if (Score.IsSuccess && !userStats.CompletedSPChallenges.Contains(challenge.Number))
				{
					userStats.CompletedSPChallenges.Add(challenge.Number);
					userStats.ChangeGoldAmount("single", challenge.Number.ToString(), challenge.GoldWinner);
					userStats.ChangePointsAmount("single", challenge.Number.ToString(), challenge.PointsWinner);
					userStats.Save();
				}
			}
		}

		/// <summary>
		/// Lets go of the car and tuning set when the race screen closes; the challenge stays for
		/// another start from the vehicle selection.
		/// </summary>
		public static void Clear()
		{
			Vehicle = null;
			TuningConfig = null;
			Score = new GameScore();
		}

		#endregion
	}

	/// <summary>
	/// Score and clock of the race being played, and its result.
	/// </summary>
	public class GameScore
	{
		public int CurrentScore { get; set; }

		public int BonusScore { get; set; }

		public int FinalScore { get; set; }

		public TimeSpan TimeElapsed { get; set; }

		public TimeSpan TimeRemaining { get; set; }

		public TimeSpan BonusTime { get; set; }

		public TimeSpan FinalTime { get; set; }

		public bool IsSuccess { get; set; }

		public bool IsTimeExpired { get; set; }
	}
}
