namespace Zenvodor.CrazyDrivingBase.Common
{
	/// <summary>
	/// The player's settings. Music, sounds, notifications and high quality start on; this free
	/// edition starts as not paid.
	/// </summary>
	public class GameSettings
	{
		#region Constants and Fields

		private const string PREF_FOLDER = "settings";

		private const string PREF_NAME = "cdsets";

		#endregion

		#region Properties

		public bool IsMusicOn { get; set; }

		public bool IsSoundOn { get; set; }

		public bool IsEngineSoundOn { get; set; }

		public bool IsOnlineNotificationsEnabled { get; set; }

		public bool IsSpeedMPH { get; set; }

		public bool IsHighQuality { get; set; }

		public bool IsPaidApp { get; set; }

		/// <summary>
		///   how many times the in-game help was shown
		/// </summary>
		public int GameHelpCounter { get; set; }

		#endregion

		#region Ctor

		public GameSettings()
		{
			this.IsMusicOn = true;
			this.IsSoundOn = true;
			this.IsEngineSoundOn = true;
			this.IsOnlineNotificationsEnabled = true;
			this.IsHighQuality = true;
		}

		#endregion

		#region Load/Save

		public static GameSettings Load()
		{
			return CDStorage.Load<GameSettings>(PREF_FOLDER, PREF_NAME);
		}

		public void Save()
		{
			CDStorage.Save(PREF_FOLDER, PREF_NAME, this);
		}

		#endregion
	}
}
