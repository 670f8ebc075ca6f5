#region

using System.Collections.Generic;
using System.Xml.Serialization;
using Cocos2D;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Domain.Vehicles;

#endregion

namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// Every subclass that can be stored as a Vehicle must be listed here, or XmlSerializer cannot
	/// write or read it.
	/// </summary>
	[XmlInclude(typeof(Sport03))]
	[XmlInclude(typeof(Sport01))]
	[XmlInclude(typeof(City04))]
	[XmlInclude(typeof(Jeep04))]
	[XmlInclude(typeof(Sport02))]
	[XmlInclude(typeof(City01))]
	[XmlInclude(typeof(Truck01))]
	[XmlInclude(typeof(Truck02))]
	[XmlInclude(typeof(Truck03))]
	[XmlInclude(typeof(Jeep02))]
	[XmlInclude(typeof(City03))]
	[XmlInclude(typeof(Mini01))]
	[XmlInclude(typeof(Mini02))]
	[XmlInclude(typeof(City02))]
	[XmlInclude(typeof(Sport04))]
	[XmlInclude(typeof(Mini03))]
	[XmlInclude(typeof(Truck04))]
	[XmlInclude(typeof(Jeep03))]
	[XmlInclude(typeof(Mini04))]
	[XmlInclude(typeof(Jeep01))]
	public class Vehicle : PurchasableItem
	{
		#region Properties

		/// <summary>
		///   basic locations of parts within a vehicle
		/// </summary>
		[XmlIgnore]
		public VehiclePartsLocation PartsLocation { get; set; }

		/// <summary>
		///   this is a metadata (loaded from disk), that can not be changed during a game
		///   to low level engineering purposes
		/// </summary>
		[XmlIgnore]
		public GameVehicleStats BaseStats { get; set; }

		/// <summary>
		///   vehicles current level
		/// </summary>
		[XmlIgnore]
		public int Level { get; set; }

		/// <summary>
		///   city, mini, sport, truck, jeep
		/// </summary>
		[XmlIgnore]
		public string VehicleClass { get; set; }

		/// <summary>
		///   all decals on a car
		/// </summary>
		public List<Decal> AppliedDecals { get; set; }

		/// <summary>
		///   all decals available for the car
		/// </summary>
		public List<Decal> AvailableDecals { get; set; }

		/// <summary>
		///   color of all body parts
		/// </summary>
		public List<PartColor> PartsColors { get; set; }

		/// <summary>
		///   all upgrades that are currently applied to the car
		/// </summary>
		public List<Upgrade> AppliedUpgrades { get; set; }

		/// <summary>
		///   all upgrades available for the car
		/// </summary>
		public List<Upgrade> AvailableUpgrades { get; set; }

		/// <summary>
		///   configrautions for the tunning view
		/// </summary>
		public List<TuningConfiguration> TuningConfigs { get; set; }

		#endregion

		#region Ctor & Init

		/// <summary>
		///   Ctor
		/// </summary>
		public Vehicle()
		{
			// Only the decal, colour, upgrade and tuning lists are serialized. BaseStats, Level,
			// VehicleClass and PartsLocation are rebuilt by InitStats after loading.
			this.BaseStats = new GameVehicleStats();
			this.AppliedDecals = new List<Decal>();
			this.AvailableDecals = new List<Decal>();
			this.PartsColors = new List<PartColor>();
			this.AppliedUpgrades = new List<Upgrade>();
			this.AvailableUpgrades = new List<Upgrade>();
			this.PartsLocation = new VehiclePartsLocation();
			this.TuningConfigs = new List<TuningConfiguration>();
		}

		/// <summary>
		///   Basic method to init vehicles stats. should be called after deserialization
		/// </summary>
		public virtual void InitStats()
		{
			// Order matters: subclasses set PartsLocation before calling this, and the helper runs
			// before the wheel heights are scaled.
			VehicleHelper.InitVehicleStats(this);
			// Wheel Y positions are reduced to 60% of their value. For example, City01's 11.7
			// becomes 7.02. This is not idempotent, so calling InitStats twice without resetting
			// PartsLocation would shrink the heights again, to 4.212.
			this.PartsLocation.WheelRearLocation = new CCPoint(
				this.PartsLocation.WheelRearLocation.X,
				this.PartsLocation.WheelRearLocation.Y/100*60);
			this.PartsLocation.WheelFrontLocation = new CCPoint(
				this.PartsLocation.WheelFrontLocation.X,
				this.PartsLocation.WheelFrontLocation.Y/100*60);

			if (this.AppliedDecals == null)
			{
				this.AppliedDecals = new List<Decal>();
			}

			if (this.AvailableDecals == null)
			{
				this.AvailableDecals = new List<Decal>();
			}

			// Decal lists are restored only after null lists have been replaced with empty ones.
			DecalHelper.RestoreDecals(this.AppliedDecals);
			DecalHelper.RestoreDecals(this.AvailableDecals);

			if (this.AppliedUpgrades == null)
			{
				this.AppliedUpgrades = new List<Upgrade>();
			}

			if (this.AvailableUpgrades == null)
			{
				this.AvailableUpgrades = new List<Upgrade>();
			}

			// An empty list is treated the same as a missing one and receives the default
			// upgrades.
			if (this.AvailableUpgrades.Count == 0)
			{
				this.AvailableUpgrades.AddRange(UpgradeHelper.GetDefaultUpgrades());
			}

			if (this.AppliedUpgrades.Count == 0)
			{
				this.AppliedUpgrades.AddRange(UpgradeHelper.GetDefaultUpgrades());
			}

			// Both lists are initialised after any defaults are added, so the default upgrades are
			// initialised too.
			UpgradeHelper.InitUpgrades(this.AppliedUpgrades);
			UpgradeHelper.InitUpgrades(this.AvailableUpgrades);
		}

		#endregion

		#region Virtual Methods

		/// <summary>
		/// The base vehicle adds no fixtures, so a subclass must override this to give its body a
		/// shape.
		/// </summary>
		public virtual void CreateVertices(Body body, float scale)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		///   gets color for specified part
		/// </summary>
		/// <param name="partCode">code of the part, for which we are looking for its color</param>
		/// <returns></returns>
		public PartColor GetPartColor(string partCode)
		{
			// Returns the first colour whose code matches, or null if none does. Codes are
			// compared case-sensitively.
			foreach (var partColor in this.PartsColors)
			{
				if (partColor.Code == partCode)
				{
					return partColor;
				}
			}

			return null;
		}

		/// <summary>
		///   returns currently applied upgrade by category code
		/// </summary>
		/// <param name="categoryCode">code of category, for which we are looking for applied upgrade</param>
		/// <returns></returns>
		public Upgrade GetAppliedUpgradeByCategory(string categoryCode)
		{
			// Returns the first upgrade in the category, or null if none matches.
			if (this.AppliedUpgrades != null)
			{
				foreach (var upgrade in this.AppliedUpgrades)
				{
					if (upgrade.CategoryCode == categoryCode)
					{
						return upgrade;
					}
				}
			}
			return null;
		}

		#endregion
	}

	/// <summary>
	/// Positions, rotations and scales of the wheels and add-on parts within one vehicle's image.
	/// </summary>
	public class VehiclePartsLocation
	{
		public CCSize WheelRearSize { get; set; }

		public CCSize WheelFrontSize { get; set; }

		public CCPoint WheelRearLocation { get; set; }

		public CCPoint WheelFrontLocation { get; set; }

		public CCPoint ExhaustLocation { get; set; }

		public CCPoint SpoilerLocation { get; set; }

		public CCPoint AirTopLocation { get; set; }

		public CCPoint AirFrontLocation { get; set; }

		public CCPoint BumperRearLocation { get; set; }

		public CCPoint BumperMiddleLocation { get; set; }

		public CCPoint BumperFrontLocation { get; set; }

		public float ExhaustRotation { get; set; }

		public float SpoilerRotation { get; set; }

		public float AirTopRotation { get; set; }

		public float AirFrontRotation { get; set; }

		public float BumperRearRotation { get; set; }

		public float BumperMiddleRotation { get; set; }

		public float BumperFrontRotation { get; set; }


		public float ExhaustScale { get; set; }

		public float SpoilerScale { get; set; }

		public float AirTopScale { get; set; }

		public float AirFrontScale { get; set; }

		public float BumperRearScale { get; set; }

		public float BumperMiddleScale { get; set; }

		public float BumperFrontScale { get; set; }
	}
}
