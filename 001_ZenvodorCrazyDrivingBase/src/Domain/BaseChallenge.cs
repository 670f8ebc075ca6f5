using System;

namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// What every race has: its type ("sp"/"ac" online, "s-sp"/"s-ac" single player), stage, time
	/// limit, prize and the vehicles allowed. Subclasses say which kind of race they are.
	/// </summary>
	public abstract class BaseChallenge
	{
		#region Properties

		public string RaceType { get; set; }

		public Stage Stage { get; set; }

		public TimeSpan LimitTimeElapsed { get; set; }

		public int GoldWinner { get; set; }

		public int PointsWinner { get; set; }

		/// <summary>
		///   empty or "*" allows every class
		/// </summary>
		public string AllowedVehicleClass { get; set; }

		/// <summary>
		///   zero or less allows every level
		/// </summary>
		public int AllowedVehicleLevel { get; set; }

		public virtual bool IsSinglePlayer { get { return false; } }

		public virtual bool IsTuningTest { get { return false; } }

		public virtual bool IsOnline { get { return false; } }

		public virtual bool IsTournament { get { return false; } }

		#endregion
	}
}
