using System;

namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// One challenge of the single-player list: a speed race ("s-sp") is won within
	/// SuccessTimeElapsed, an acrobatic race ("s-ac") by reaching SuccessScore.
	/// </summary>
	public class SinglePlayerChallenge : BaseChallenge
	{
		#region Properties

		/// <summary>
		///   position in the list, stored in UserStats.CompletedSPChallenges once won
		/// </summary>
		public int Number { get; set; }

		public bool IsAvailable { get; set; }

		public bool IsCompleted { get; set; }

		public int SuccessScore { get; set; }

		public TimeSpan SuccessTimeElapsed { get; set; }

		public override bool IsSinglePlayer { get { return true; } }

		#endregion

		#region Ctor

		public SinglePlayerChallenge(int number, string raceType, Stage stage, int goldWinner, int pointsWinner,
			int successScore, int successTimeElapsedSecs, int timeLimitSecs)
		{
			this.Number = number;
			this.RaceType = raceType;
			this.Stage = stage;
			this.GoldWinner = goldWinner;
			this.PointsWinner = pointsWinner;
			this.SuccessScore = successScore;
			this.SuccessTimeElapsed = TimeSpan.FromSeconds(successTimeElapsedSecs);
			this.LimitTimeElapsed = TimeSpan.FromSeconds(timeLimitSecs);
		}

		#endregion
	}
}
