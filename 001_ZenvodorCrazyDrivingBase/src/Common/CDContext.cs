using System.Collections.Generic;
using Zenvodor.Common.Services.Store;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Online.Entity;

namespace Zenvodor.CrazyDrivingBase.Common
{
	/// <summary>
	/// The player's saved state and the purchases that change it. Each part is read from the app's
	/// files the first time it is used; every change is saved straight away.
	/// </summary>
	public static class CDContext
	{
		#region Constants and Fields

		private static UserStats userStats;

		private static GameStats gameStats;

		private static GameSettings settings;

		private static UserPreferences userPrefs;

		private static HelpMessages helpMsgs;

		private static GameUnlockedItems unlockedItems;

		private static bool? isPaidAppVersion;

		#endregion

		#region Properties

		public static UserStats UserStats
		{
			get { return userStats ?? (userStats = UserStats.Load()); }
		}

		public static GameStats GameStats
		{
			get { return gameStats ?? (gameStats = GameStats.Load()); }
		}

		public static GameSettings Settings
		{
			get { return settings ?? (settings = GameSettings.Load()); }
		}

		public static UserPreferences UserPrefs
		{
			get { return userPrefs ?? (userPrefs = UserPreferences.Load()); }
		}

		public static HelpMessages HelpMsgs
		{
			get { return helpMsgs ?? (helpMsgs = HelpMessages.Load()); }
		}

		public static GameUnlockedItems UnlockedItems
		{
			get { return unlockedItems ?? (unlockedItems = GameUnlockedItems.Load()); }
		}

		/// <summary>
		///   the car chosen in the garage; the first car when the stored index is out of range
		/// </summary>
		public static Vehicle SelectedVehicle
		{
			get
			{
				var vehicles = GameStats.AvailableVehicles;
				var index = UserPrefs.SelectedVehicleIndex;
				return vehicles[index >= 0 && index < vehicles.Count ? index : 0];
			}
		}

		/// <summary>
		///   starts as the saved setting; the online login can turn it off
		/// </summary>
		public static bool IsPaidAppVersion
		{
			get
			{
				if (isPaidAppVersion == null)
				{
					isPaidAppVersion = Settings.IsPaidApp;
				}

				return isPaidAppVersion.Value;
			}
			set { isPaidAppVersion = value; }
		}

		/// <summary>
		///   true while the app runs on a trial licence from the store
		/// </summary>
		public static bool IsDemoVersion
		{
			get { return StoreHelper.LicenseInformation.IsTrial; }
		}

		/// <summary>
		///   background music file now playing
		/// </summary>
		public static string MusicFilePlaying { get; set; }

		#endregion

		#region Selection

		public static void SetSelectedVehicleIndex(int index)
		{
			UserPrefs.SelectedVehicleIndex = index;
			UserPrefs.Save();
		}

		public static void SetSelectedVehicleCode(string code)
		{
			var index = GameStats.AvailableVehicles.FindIndex(x => x.Code == code);
			if (index >= 0)
			{
				SetSelectedVehicleIndex(index);
			}
		}

		public static void SetSelectedTuningConfigId(string uniqueId)
		{
			UserPrefs.SelectedTuningConfigId = uniqueId;
			UserPrefs.Save();
		}

		#endregion

		#region Purchases

		public static bool IsProductPurchased(string productId)
		{
			return UnlockedItems.IAPProducts.Contains(productId);
		}

		/// <summary>
		/// The caller has checked gold and points; the new car goes last in the garage.
		/// </summary>
		public static void BuyVehicle(Vehicle vehicle)
		{
			PayGold("vehicle", vehicle.Code, vehicle.GoldCost);
			GameStats.AvailableVehicles.Add(vehicle);
			GameStats.Save();
		}

		public static void BuyUpgrade(Upgrade upgrade)
		{
			PayGold("upgrade", upgrade.Code, upgrade.GoldCost);
			SelectedVehicle.AvailableUpgrades.Add(upgrade);
			GameStats.Save();
		}

		public static void BuyDecal(Decal decal)
		{
			PayGold("decal", decal.Code, decal.GoldCost);
			SelectedVehicle.AvailableDecals.Add(decal);
			GameStats.Save();
		}

		/// <summary>
		/// The price was agreed with the server when it created the challenge, so the change is an
		/// online one.
		/// </summary>
		public static void BuyOnlineChallenge(OnlineChallenge challenge)
		{
			PayOnline(challenge.ChallengeId, challenge.GoldPrice, challenge.PointsPrice);
		}

		public static void BuyOnlineTournament(OnlineTournament tournament)
		{
			PayOnline(tournament.TournamentId, tournament.GoldPrice, tournament.PointsPrice);
		}

		private static void PayGold(string reasonCode, string entityCode, int goldCost)
		{
			UserStats.ChangeGoldAmount(reasonCode, entityCode, -goldCost);
			UserStats.Save();
		}

		private static void PayOnline(string entityCode, int goldPrice, int pointsPrice)
		{
			if (goldPrice != 0)
			{
				UserStats.ChangeGoldAmount("online", entityCode, -goldPrice, true);
			}

			if (pointsPrice != 0)
			{
				UserStats.ChangePointsAmount("online", entityCode, -pointsPrice, true);
			}

			UserStats.Save();
		}

		#endregion

		#region Selected Vehicle Changes

		/// <summary>
		/// A car carries one part per category: the new part takes the place of the old one.
		/// </summary>
		public static void ApplyUpgrade(Upgrade upgrade)
		{
			var applied = SelectedVehicle.AppliedUpgrades;
			applied.RemoveAll(x => x.CategoryCode == upgrade.CategoryCode);
			applied.Add(upgrade);
			GameStats.Save();
		}

		public static void RemoveUpgrade(Upgrade upgrade)
		{
			SelectedVehicle.AppliedUpgrades.Remove(upgrade);
			GameStats.Save();
		}

		/// <summary>
		/// The decal is a placed copy of an owned one, which stays owned.
		/// </summary>
		public static void ApplyDecal(Decal decal)
		{
			SelectedVehicle.AppliedDecals.Add(decal);
			GameStats.Save();
		}

		public static void ApplyColors(List<PartColor> colors)
		{
			SelectedVehicle.PartsColors = colors;
			GameStats.Save();
		}

		#endregion
	}
}
