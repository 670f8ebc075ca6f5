namespace Zenvodor.CrazyDrivingBase.Common
{
	/// <summary>
	/// The player's choices kept between runs: the selected car and tuning set, and whether the
	/// review prompt was answered.
	/// </summary>
	public class UserPreferences
	{
		#region Constants and Fields

		private const string PREF_FOLDER = "settings";

		private const string PREF_NAME = "cdprefs";

		#endregion

		#region Properties

		/// <summary>
		///   index in GameStats.AvailableVehicles
		/// </summary>
		public int SelectedVehicleIndex { get; set; }

		/// <summary>
		///   UniqueId of the tuning set last raced with ("0" = the default set)
		/// </summary>
		public string SelectedTuningConfigId { get; set; }

		public bool IsReviewAnswered { get; set; }

		#endregion

		#region Load/Save

		public static UserPreferences Load()
		{
			return CDStorage.Load<UserPreferences>(PREF_FOLDER, PREF_NAME);
		}

		public void Save()
		{
			CDStorage.Save(PREF_FOLDER, PREF_NAME, this);
		}

		#endregion

		#region Review

		/// <summary>
		/// The player is asked once; the answer, yes or no, ends the asking.
		/// </summary>
		public bool ShouldPromptReview()
		{
			return !this.IsReviewAnswered;
		}

		public void SetReviewAnswer(bool answer)
		{
			this.IsReviewAnswered = true;
			this.Save();
		}

		#endregion
	}
}
