using System.Xml.Serialization;

namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// A part for a car, one per category on the car at a time. Names, images and bonuses are
	/// filled in by UpgradeHelper.InitUpgrades; only the code, category and prices are kept.
	/// </summary>
	public class Upgrade : PurchasableItem
	{
		#region Properties

		public string CategoryCode { get; set; }

		[XmlIgnore]
		public string ShopImageName { get; set; }

		[XmlIgnore]
		public string CarShowImageName { get; set; }

		[XmlIgnore]
		public string CarGameImageName { get; set; }

		[XmlIgnore]
		public float RimSize { get; set; }

		[XmlIgnore]
		public bool IsBodyColor { get; set; }

		/// <summary>
		///   false on a loaded upgrade, so InitUpgrades copies its bonuses from the catalogue
		/// </summary>
		[XmlIgnore]
		public bool IsBonusInitialised { get; set; }

		[XmlIgnore]
		public float MaxSpeedBonusPct { get; set; }

		[XmlIgnore]
		public float TorqueBonusPct { get; set; }

		[XmlIgnore]
		public float NosBonusPct { get; set; }

		[XmlIgnore]
		public float AirTorqueBonusPct { get; set; }

		[XmlIgnore]
		public int RecoverBonus { get; set; }

		#endregion

		#region Ctor

		public Upgrade()
		{
		}

		public Upgrade(string categoryCode, string code, int goldCost, int pointsRequired)
		{
			this.CategoryCode = categoryCode;
			this.Code = code;
			this.GoldCost = goldCost;
			this.PointsRequired = pointsRequired;
		}

		#endregion
	}
}
