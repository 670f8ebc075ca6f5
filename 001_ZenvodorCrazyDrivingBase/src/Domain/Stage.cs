namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// A stage: its scenery (Code), its track file (TrackCode), length and physics.
	/// </summary>
	public class Stage
	{
		#region Properties

		public string Code { get; set; }

		public string TrackCode { get; set; }

		public int LengthMeters { get; set; }

		public float Gravity { get; set; }

		public float Friction { get; set; }

		public StageObjective Objective { get; set; }

		/// <summary>
		///   image shown for the stage in lists
		/// </summary>
		public string IconImage { get { return "stages/" + this.Code; } }

		#endregion

		#region Ctor

		public Stage(string code, string trackCode, int lengthMeters, float gravity, float friction)
		{
			this.Code = code;
			this.TrackCode = trackCode;
			this.LengthMeters = lengthMeters;
			this.Gravity = gravity;
			this.Friction = friction;
		}

		#endregion
	}

	/// <summary>
	/// Base targets of a stage, from which the single-player challenges are derived.
	/// </summary>
	public class StageObjective
	{
		public int SuccessTimeElapsedSecs { get; set; }

		public int SuccessScore { get; set; }

		public int TimeLimitSecs { get; set; }
	}
}
