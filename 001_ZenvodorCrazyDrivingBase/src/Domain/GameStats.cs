using System.Collections.Generic;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;

namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// The player's garage: every car owned, with its parts, decals, colours and tuning sets,
	/// stored as one encrypted XML file beside the user stats.
	/// </summary>
	public class GameStats
	{
		#region Constants and Fields

		private const string PREF_FOLDER = "settings";

		private const string PREF_NAME = "cdgmsts";

		#endregion

		#region Properties

		public List<Vehicle> AvailableVehicles { get; set; }

		#endregion

		#region Ctor

		public GameStats()
		{
			this.AvailableVehicles = new List<Vehicle>();
		}

		#endregion

		#region Load/Save/Init/Restore

		/// <summary>
		///   Loads the garage; with no file (first run) or an unreadable one the player gets the
		///   default car
		/// </summary>
		public static GameStats Load()
		{
			var result = CDStorage.Load<GameStats>(PREF_FOLDER, PREF_NAME);
			result.InitAndRestore();
			return result;
		}

		/// <summary>
		///   Rebuilds what is not serialized on every car, and gives an empty garage the default car
		/// </summary>
		public void InitAndRestore()
		{
			if (this.AvailableVehicles == null)
			{
				this.AvailableVehicles = new List<Vehicle>();
			}

			foreach (var vehicle in this.AvailableVehicles)
			{
				vehicle.InitStats();
			}

			if (this.AvailableVehicles.Count == 0)
			{
				this.AvailableVehicles.Add(VehicleHelper.GetDefaultVehicle());
			}
		}

		public void Save()
		{
			CDStorage.Save(PREF_FOLDER, PREF_NAME, this);
		}

		#endregion
	}
}
