#region

using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Online;
using System;
using System.Collections.Generic;
using Zenvodor.Common.Common;
using Zenvodor.Common.Services.Logging;

#endregion

namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// Player's gold and points balances plus an ordered history of every change, stored as one
	/// encrypted XML file. Changes are only recorded in memory here and are written to disk only
	/// when Save is called.
	/// </summary>
	public class UserStats
	{
		#region Constants and Fields

		private const string PREF_FOLDER = "settings";

		private const string PREF_NAME = "cdusts";

		#endregion

		#region Properties

		/// <summary>
		///   Gets or sets UserStatsId
		/// </summary>
		public string UserStatsId { get; set; }

		/// <summary>
		///   Gets or sets GoldChanges
		/// </summary>
		public List<UserStatsChange> GoldChanges { get; set; }

		/// <summary>
		///   Gets or sets PointsChanges
		/// </summary>
		public List<UserStatsChange> PointsChanges { get; set; }

		/// <summary>
		///   Gets or sets CurrentGold
		/// </summary>
		public int CurrentGold { get; set; }

		/// <summary>
		///   Gets or sets CurrentPoints
		/// </summary>
		public int CurrentPoints { get; set; }

		/// <summary>
		///   List of IDs of SinglePlay Challenges user finished.
		///   when opening challence window, each challence having id value that exists in this collection,
		///   will be marked as finished
		/// </summary>
		public List<int> CompletedSPChallenges { get; set; }

		#endregion

		#region Ctor

		/// <summary>
		///   Ctor
		/// </summary>
		public UserStats()
		{
			// Only the first 5 characters of a new Guid are kept, while InitAndRestore fills an
			// empty id with a full 36-character Guid, so ids can have either length.
			this.UserStatsId = Guid.NewGuid().ToString().Substring(0, 5);
			this.CurrentGold = 0;
			this.CurrentPoints = 0;
			this.CompletedSPChallenges = new List<int>();
			this.GoldChanges = new List<UserStatsChange>();
			this.PointsChanges = new List<UserStatsChange>();
		}

		#endregion

		#region Load/Save/Delete/Init/Restore

		/// <summary>
		///   Deletes current User Stats
		/// </summary>
		public static void Delete()
		{
			if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
			{
				StorageEngine.DeleteFile(PREF_FOLDER, PREF_NAME);
			}
		}

		/// <summary>
		///   Loads userstats. the common way is User.CurrentUser.UserStats
		///   When UserStats does not exists, new UserStats will be created and saved to file
		/// </summary>
		public static UserStats Load()
		{
			//default - new UserStats
			var result = new UserStats();
			// Stays true only when no file exists, so a file that exists but fails to read or
			// decrypt is not overwritten with defaults by this call.
			var saveNewAsDefault = true;

			// Any read, decrypt or deserialize failure is logged and swallowed, and the caller
			// gets a fresh UserStats with zero balances.
			try
			{
				//maybe there is some preferences
				if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
				{
					saveNewAsDefault = false;
					var bytes = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
					var data = EncryptionHelper.DecryptFromBytes_Aes(bytes);
					result = ObjectSerializer<UserStats>.XmlDeserialize(data) ?? result;
				}
			}
			catch (Exception e)
			{
				LogHelper.LogException(e);
			}

			// The XML deserializer can leave lists null, so this must run before the object is
			// used or saved.
			result.InitAndRestore();

			//first time saving with defaults
			if (saveNewAsDefault)
			{
				result.Save();
			}

			return result;
		}

		/// <summary>
		///   Inits UserStats and restores all fields, that are not serialized
		/// </summary>
		public void InitAndRestore()
		{
			// Covers both a file saved without an id and a fresh object whose short id was somehow
			// cleared.
			if (string.IsNullOrEmpty(this.UserStatsId))
			{
				this.UserStatsId = Guid.NewGuid().ToString();
			}

			if (this.CompletedSPChallenges == null)
			{
				this.CompletedSPChallenges = new List<int>();
			}

			if (this.GoldChanges == null)
			{
				this.GoldChanges = new List<UserStatsChange>();
			}

			if (this.PointsChanges == null)
			{
				this.PointsChanges = new List<UserStatsChange>();
			}
		}

		/// <summary>
		///   Saves user stats in to pref file
		/// </summary>
		public void Save()
		{
			// A failed write is only logged, and the caller is not told that the balance did not
			// reach disk.
			try
			{
				var raw = ObjectSerializer<UserStats>.XmlSerialize(this);
				var bytes = EncryptionHelper.EncryptToBytes_Aes(raw);

				StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, bytes);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e);
			}
		}

		#endregion

		#region Gold Managment

		/// <summary>
		///   Adds or removes Gold amount
		/// </summary>
		/// <param name = "changeAmount">amount of Gold to change</param>
		public void ChangeGoldAmount(string reasonCode, string entityCode, int changeAmount)
		{
			// Recorded as an offline change.
			this.ChangeGoldAmount(reasonCode, entityCode, changeAmount, false);
		}

		/// <summary>
		///   Adds or removes Gold amount
		/// </summary>
		/// <param name = "changeAmount">amount of Gold to change</param>
		/// <param name = "isOnlineChange">are we changing online or in offline mode</param>
		public void ChangeGoldAmount(string reasonCode, string entityCode, int changeAmount, bool isOnlineChange)
		{
			//increase or decrease
			this.CurrentGold += changeAmount;

			//if amount is below zero smth wrong maybe hacking detected
			if (this.CurrentGold < 0)
			{
				// Clamping to zero means the stored balance can differ from the sum of the logged
				// ChangeAmount values, which keep the unclamped request. For example, with 10 gold
				// and a change of -30, the balance is 0 but -30 is logged.
				this.CurrentGold = 0;
			}

			//determine change id
			var newChangeId = 1;
			if (this.GoldChanges != null && this.GoldChanges.Count > 0)
			{
				// Ids follow the last entry in the list, not the largest id in it, so they stay
				// increasing only while entries are appended in order. They are never reused on
				// the same list.
				newChangeId = this.GoldChanges[this.GoldChanges.Count - 1].ChangeId + 1;
			}

			//add gold change object
			var change = new UserStatsChange
			             	{
			             		ReasonCode = reasonCode,
			             		ChangeTime = DateTime.Now,
			             		ChangeAmount = changeAmount,
			             		ChangeId = newChangeId,
			             		RefEntityCode = entityCode,
			             		IsOnlineChange = isOnlineChange
			             	};

			// GoldChanges is null only if it is replaced after InitAndRestore. The null test above
			// would not prevent an exception here.
			this.GoldChanges.Add(change);

			//login is needed to send changes to server
			MPContext.IsLoginRequested = true;
		}

		#endregion

		#region Point Management

		/// <summary>
		///   Adds or removes points amount
		/// </summary>
		/// <param name = "changeAmount">amount of points to change</param>
		public void ChangePointsAmount(string reasonCode, string entityCode, int changeAmount)
		{
			// Recorded as an offline change.
			this.ChangePointsAmount(reasonCode, entityCode, changeAmount, false);
		}

		/// <summary>
		///   Adds or removes points amount
		/// </summary>
		/// <param name = "changeAmount">amount of points to change</param>
		public void ChangePointsAmount(string reasonCode, string entityCode, int changeAmount, bool isOnlineChange)
		{
			//increase or decrease
			this.CurrentPoints += changeAmount;
			//if amount is below zero smth wrong maybe hacking detected
			if (this.CurrentPoints < 0)
			{
				// As with gold, the clamp keeps the balance at zero or above while the history
				// logs the full requested amount.
				this.CurrentPoints = 0;
			}

			//determine change id
			var newChangeId = 1;
			if (this.PointsChanges != null && this.PointsChanges.Count > 0)
			{
				// Point ids are numbered separately from gold ids, so the same id can appear in
				// both histories.
				newChangeId = this.PointsChanges[this.PointsChanges.Count - 1].ChangeId + 1;
			}

			//add points change object
			var change = new UserStatsChange
			             	{
			             		ReasonCode = reasonCode,
			             		ChangeTime = DateTime.Now,
			             		ChangeAmount = changeAmount,
			             		ChangeId = newChangeId,
			             		RefEntityCode = entityCode,
			             		IsOnlineChange = isOnlineChange
			             	};

			this.PointsChanges.Add(change);

			//login is needed to send changes to server
			MPContext.IsLoginRequested = true;
		}

		#endregion
	}

	/// <summary>
	/// One entry in a balance history. IsSentToServer is never set in this file and stays false on
	/// new entries.
	/// </summary>
	public class UserStatsChange
	{
		#region Properties

		/// <summary>
		///   Gets or sets ChangeId
		/// </summary>
		public int ChangeId { get; set; }

		/// <summary>
		///   Gets or sets ChangeTime
		/// </summary>
		public DateTime ChangeTime { get; set; }

		/// <summary>
		///   Gets or sets ReasonCode
		/// </summary>
		public string ReasonCode { get; set; }

		/// <summary>
		///   Gets or sets RefEntityCode
		/// </summary>
		public string RefEntityCode { get; set; }

		/// <summary>
		///   Gets or sets ChangeAmount
		/// </summary>
		public int ChangeAmount { get; set; }

		/// <summary>
		///   Gets or sets IsOnlineChange
		/// </summary>
		public bool IsOnlineChange { get; set; }

		/// <summary>
		///   Gets or sets IsSentToServer
		/// </summary>
		public bool IsSentToServer { get; set; }

		#endregion
	}
}
