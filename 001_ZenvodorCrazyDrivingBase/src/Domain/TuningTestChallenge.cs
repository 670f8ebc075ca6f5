using Zenvodor.CrazyDrivingBase.Engine;

namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// A free test drive of a tuning set on the "tuning" track, drawn with the day-forest scenery
	/// and timed like that stage; it pays nothing and records nothing.
	/// </summary>
	public class TuningTestChallenge : BaseChallenge
	{
		public override bool IsTuningTest { get { return true; } }

		public TuningTestChallenge()
		{
			this.RaceType = "s-sp";
			this.Stage = new Stage(LevelHelper.StagesCodes.DAY_FOREST, LevelHelper.TracksCodes.TUNING_TEST_TRACK, 0,
				LevelHelper.DEFAULT_GRAVITY, LevelHelper.DEFAULT_FRICTION);
			this.LimitTimeElapsed = LevelHelper.GetLimitTimeByStage(this.Stage);
		}
	}
}
