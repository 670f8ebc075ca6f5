/*
 * Static helpers that build the vehicle catalogue, set each vehicle's price and base stats, apply
 * upgrades to those stats, and build image paths and screen geometry. GetAllVehicles creates fresh
 * instances in a fixed order and calls InitStats on each. GetPurchasableVehicles and
 * GetDefaultVehicle work from that list. InitVehicleStats sets GoldCost and BaseStats from a
 * per-code table. GetUpgradedVehicleStats reads BaseStats, so it must not run before BaseStats is
 * set. The only shared state read is CDContext.GameStats, in GetPurchasableVehicles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Domain.Vehicles;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Common;
using Microsoft.Xna.Framework;


namespace Zenvodor.CrazyDrivingBase.Engine
{
	public class VehicleHelper
	{
		/// <summary>
		/// Tuning constants. The Base values are the starting point in InitVehicleStats, and the
		/// Variation values scale upgrade bonuses in GetUpgradedVehicleStats.
		/// </summary>
		public class VehiclesPhysics
		{
			public const float BaseMaxSpeed = 15;
			public const float BaseTorque = 50;
			public const float BaseAirTorque = 25;
			public const float BaseNosQty = 50; 
			public const float BaseWheelFriction = 1;
			public const float VariationMaxSpeed = 10;
			public const float VariationTorque = 30;
			public const float VariationAirTorque = 30;
			public const float VariationNosQty = 50; 
			public const float VariationWheelFriction = 1;

			public const float DefaultMass = 2.5f;
			public const float DefaultSpringFrequency = 3.0f;
			public const float DefaultSpringDamping = 0.0f;
			public const float DefaultWheelAngularDamping = 2.0f;
			public const float DefaultWheelRestitution = 0.3f;

			public const float MaxWheelFrictionVar = 0.3f;
			public const float MaxSpringFrequencyVar = 1.0f;

			public const float MaxWheelSizeVarPct = 20.0f;
			public const float MaxWheelHeightVarPct = 40.0f;
		}

		/// <summary>
		/// Codes used as switch keys in GetVehicleByCode, InitVehicleStats and GetWheelsImage. A
		/// new code must be added to those switches, or it gets no instance, zero tuning and
		/// standard wheels.
		/// </summary>
		public class VehiclesCodes
		{
			public const string City01 = "city01";
			public const string City02 = "city02";
			public const string City03 = "city03";
			public const string City04 = "city04";
			public const string Mini01 = "mini01";
			public const string Mini02 = "mini02";
			public const string Mini03 = "mini03";
			public const string Mini04 = "mini04";
			public const string Jeep01 = "jeep01";
			public const string Jeep02 = "jeep02";
			public const string Jeep03 = "jeep03";
			public const string Jeep04 = "jeep04";
			public const string Sport01 = "sport01";
			public const string Sport02 = "sport02";
			public const string Sport03 = "sport03";
			public const string Sport04 = "sport04";
			public const string Truck01 = "truck01";
			public const string Truck02 = "truck02";
			public const string Truck03 = "truck03";
			public const string Truck04 = "truck04";
		}

		public class VehiclesClasses
		{
			public const string ClassCity = "city";
			public const string ClassMini = "mini";
			public const string ClassJeep = "jeep";
			public const string ClassSport = "sport";
			public const string ClassTruck = "truck";
		}

		public class PartsColors
		{
			public const string Body = "body";
			public const string Glass = "glass";
			public const string Rims = "rims";
		}

		public class ImageNames
		{
			public const string BodyBack = "body_back";
			public const string BodyFront = "body_front";
			public const string WheelsHolder = "wheels_holder";
			public const string FixedColor = "fixed_color";
			public const string Glass = "glass";
		}

		/// <summary>
		/// Builds the path from mode folder, code and image name, e.g. City01 with BodyBack in game
		/// gives "vehicles/game/city01/body_back".
		/// </summary>
		public static string GetVehicleImage(string vehicleCode, string imageName, bool inGame)
		{
			return String.Format("vehicles/{0}/{1}/{2}", (inGame ? "game" : "show"), vehicleCode, imageName);
		}

		/// <summary>
		/// Index 0 of GetAllVehicles is City01, so this returns a new, initialised City01.
		/// Reordering that list changes the default.
		/// </summary>
		public static Vehicle GetDefaultVehicle()
		{
			return VehicleHelper.GetAllVehicles()[0];
		}

		/// <summary>
		/// ritorna la lista dei veicoli di cui è possibile eseguire l'acquisto, ovvero i veicoli che non sono già
		/// presenti negli stats del gioco
		/// </summary>
		/// <returns></returns>
		public static List<Vehicle> GetPurchasableVehicles()
		{
			// Starts from a freshly built list, so removing entries never changes another caller's
			// list.
			List<Vehicle> allVehicles = GetAllVehicles();
			// Walks backwards so RemoveAt only shifts entries that have already been checked.
			for (int i = allVehicles.Count - 1; i >= 0; i--)
			{
				// The match uses Contains on the owned-vehicles collection, so it depends on how
				// that collection compares Vehicle instances.
				if(CDContext.GameStats.AvailableVehicles.Contains(allVehicles[i])) 
				{
					allVehicles.RemoveAt(i);
				}
			}
			return allVehicles;
		}

		/// <summary>
		/// Returns a new, uninitialised instance for a known code and null for any other code.
		/// InitStats is not called here, unlike in GetAllVehicles.
		/// </summary>
		public static Vehicle GetVehicleByCode(string code)
		{
			switch(code)
			{				
				case VehiclesCodes.City01: return new City01();
				case VehiclesCodes.City02: return new City02();
				case VehiclesCodes.City03: return new City03();
				case VehiclesCodes.City04: return new City04();
				case VehiclesCodes.Mini01: return new Mini01();
				case VehiclesCodes.Mini02: return new Mini02();
				case VehiclesCodes.Mini03: return new Mini03();
				case VehiclesCodes.Mini04: return new Mini04();
				case VehiclesCodes.Jeep01: return new Jeep01();
				case VehiclesCodes.Jeep02: return new Jeep02();
				case VehiclesCodes.Jeep03: return new Jeep03();
				case VehiclesCodes.Jeep04: return new Jeep04();
				case VehiclesCodes.Sport01: return new Sport01();
				case VehiclesCodes.Sport02: return new Sport02();
				case VehiclesCodes.Sport03: return new Sport03();
				case VehiclesCodes.Sport04: return new Sport04();
				case VehiclesCodes.Truck01: return new Truck01();
				case VehiclesCodes.Truck02: return new Truck02();
				case VehiclesCodes.Truck03: return new Truck03();
				case VehiclesCodes.Truck04: return new Truck04();
				default: return null;
			}
		}

		/// <summary>
		/// Each call builds new instances, grouped by tier: all 01 models first, then the 02, 03
		/// and 04 models, each tier ordered city, mini, jeep, truck, sport.
		/// </summary>
		public static List<Vehicle> GetAllVehicles()
		{
		    List<Vehicle> vehicles = new List<Vehicle>();
		    
			vehicles.Add(new City01());
			vehicles.Add(new Mini01());
			vehicles.Add(new Jeep01());
			vehicles.Add(new Truck01());
			vehicles.Add(new Sport01());
			vehicles.Add(new City02());
			vehicles.Add(new Mini02());
			vehicles.Add(new Jeep02());
			vehicles.Add(new Truck02());
			vehicles.Add(new Sport02());
			vehicles.Add(new City03());
			vehicles.Add(new Mini03());
			vehicles.Add(new Jeep03());
			vehicles.Add(new Truck03());
			vehicles.Add(new Sport03());
			vehicles.Add(new City04());
			vehicles.Add(new Mini04());
			vehicles.Add(new Jeep04());
			vehicles.Add(new Truck04());
			vehicles.Add(new Sport04());

			// Stats are initialised before the list is returned, so callers get vehicles ready to
			// use.
			InitVehicles(vehicles);
				
			return vehicles;
		}

		/// <summary>
		/// Gives every vehicle one upgrade per category: the one nearest the end of the
		/// GetAllUpgrades list.
		/// </summary>
		public static List<Vehicle> GetAllVehiclesWithBestUpgrades()
		{
		    List<Vehicle> vehicles = VehicleHelper.GetAllVehicles();

			List<Upgrade> allUpgrades = UpgradeHelper.GetAllUpgrades();

			foreach (var vehicle in vehicles)
			{
				// A new set for each vehicle, so each vehicle gets its own full set of upgrades.
				List<string> parsedCategories = new List<string>();

				// Walks backwards and keeps the first upgrade seen per category. With [A engine, B
				// engine, C tires], C and B are added and A is skipped.
				for (int i = allUpgrades.Count-1;i >= 0;i--)
				{
					if (!parsedCategories.Contains(allUpgrades[i].CategoryCode))
					{
						vehicle.AppliedUpgrades.Add(allUpgrades[i]);
						parsedCategories.Add(allUpgrades[i].CategoryCode);
					}
				}
			}

			return vehicles;

		}
		
		private static void InitVehicles(List<Vehicle> vehicles)
		{
			foreach (var item in vehicles)
			{
				item.InitStats();
			}
		}

		public static string GetWheelsImage(Vehicle vehicle, bool isShow)
		{
			string imageName;
			var stringMode = "game";
			if (isShow) { stringMode = "show"; }

			// All four jeeps and Truck04 use the jeep wheel. Every other code, including unknown
			// ones, uses the standard wheel.
			if (vehicle.Code == VehiclesCodes.Jeep01 || vehicle.Code == VehiclesCodes.Jeep02 || vehicle.Code == VehiclesCodes.Jeep03 || vehicle.Code == VehiclesCodes.Jeep04 || vehicle.Code == VehiclesCodes.Truck04)
			{
				// e.g. show mode gives "parts/part-show-wheel_jeep".
				imageName = String.Format("parts/part-{0}-wheel_jeep", stringMode);
			}
			else
			{
				imageName = String.Format("parts/part-{0}-wheel_std", stringMode);
			}

			return imageName;
		}

		/// <summary>
		/// torna il nome del file d'immagine da applicare per l'upgrade della macchina associtata alla categoria richiesta
		/// </summary>
		/// <returns>The upgrade image.</returns>
		public static string GetUpgradeImage(Vehicle vehicle, string categoryCode, bool isGame, bool isShow)
		{
		    // Returns null when no upgrade of that category is applied. If one is, isGame takes
		    // priority over isShow, and with both false the shop image is returned.
		    Upgrade appliedUpgrade = vehicle.GetAppliedUpgradeByCategory(categoryCode);

			if (appliedUpgrade != null)
			{
				if (isGame)
				{
					return appliedUpgrade.CarGameImageName;
				}

				if (isShow)
				{
					return appliedUpgrade.CarShowImageName;
				}

				return appliedUpgrade.ShopImageName;
			}


			return null;
		}

		/// <summary>
		/// Converts percentages to an absolute position and then divides by 32 for world units. For
		/// example, width 800, X 75% and centring give 600 - 400 = 200, and 200 / 32 = 6.25.
		/// </summary>
		public static Vector2 GetWorldAbsolutePosition(CCSize baseSize, CCPoint pctPosition, bool translateToCenter)
		{
		    var absPosition = GetAbsolutePosition(baseSize, pctPosition, translateToCenter);
			return absPosition / 32f;
		}

		public static Vector2 GetAbsolutePosition(CCSize baseSize, CCPoint pctPosition, bool translateToCenter)
		{
			// Each axis is percent / 100 of the base size, minus half the size when centring, so
			// 50% maps to 0 when centred.
			return new Vector2((baseSize.Width / 100 * pctPosition.X) - (translateToCenter ? baseSize.Width / 2 : 0), (baseSize.Height / 100 * pctPosition.Y) - (translateToCenter ? baseSize.Height / 2 : 0));
		}

		/// <summary>
		/// Same conversion for sizes: for example, 10% of a width of 640 is 64, which becomes 2
		/// world units.
		/// </summary>
		public static Vector2 GetWorldAbsoluteSize(CCSize baseSize, CCSize pctSize)
		{
		    var absSize = GetAbsoluteSize(baseSize, pctSize);
			return absSize / 32f;
		}

		public static Vector2 GetAbsoluteSize(CCSize baseSize, CCSize pctSize)
		{
			return new Vector2((baseSize.Width / 100 * pctSize.Width), (baseSize.Height / 100 * pctSize.Height));
		}

		/// <summary>
		/// calcola gli stats base del veicolo in forza del prezzo di listino.
		/// </summary>
		/// <param name="vehicle">Vehicle.</param>
		public static void InitVehicleStats(Vehicle vehicle)
		{
			int goldCost = 0;
			float speedVar = 0;
			float torqueVar = 0;
			float accelerationVar = 0;
			float nosVar = 0;
			float frictionVar = 0;

			switch(vehicle.Code)
			{
				case VehiclesCodes.City01: 
					goldCost = 0;
					speedVar = 0;
					torqueVar = 0;
					accelerationVar = 0;
					nosVar = 0;
					frictionVar = 0;
					break;
				case VehiclesCodes.Mini01: 
					goldCost = 750;
					speedVar = -10;
					torqueVar = 25;
					accelerationVar = 20;
					nosVar = -15;
					frictionVar = -15;
					break;
				case VehiclesCodes.Jeep01: 
					goldCost = 1000;
					speedVar = 5;
					torqueVar = 0;
					accelerationVar = -15;
					nosVar = 5;
					frictionVar = 15;
					break;
				case VehiclesCodes.Truck01:
					goldCost = 1250;
					speedVar = 10;
					torqueVar = -5;
					accelerationVar = -10;
					nosVar = 0;
					frictionVar = 15;
					break;
				case VehiclesCodes.Sport01:
					goldCost = 1400;
					speedVar = 15;
					torqueVar = -10;
					accelerationVar = -25;
					nosVar = 15;
					frictionVar = 5;
					break;
				case VehiclesCodes.City02: 
					goldCost = 8500;
					speedVar = 20;
					torqueVar = 20;
					accelerationVar = 10;
					nosVar = 20;
					frictionVar = 20;
					break;
				case VehiclesCodes.Mini02: 
					goldCost = 9200;
					speedVar = 10;
					torqueVar = 45;
					accelerationVar = 30;
					nosVar = 5;
					frictionVar = 5;
					break;
				case VehiclesCodes.Jeep02: 
					goldCost = 9900;
					speedVar = 25;
					torqueVar = 20;
					accelerationVar = -5;
					nosVar = 25;
					frictionVar = 35;
					break;
				case VehiclesCodes.Truck02:
					goldCost = 10300;
					speedVar = 30;
					torqueVar = 15;
					accelerationVar = 0;
					nosVar = 20;
					frictionVar = 35;
					break;
				case VehiclesCodes.Sport02:
					goldCost = 11400;
					speedVar = 35;
					torqueVar = 10;
					accelerationVar = -15;
					nosVar = 35;
					frictionVar = 25;
					break;
				case VehiclesCodes.City03: 
					goldCost = 22500;
					speedVar = 40;
					torqueVar = 40;
					accelerationVar = 20;
					nosVar = 40;
					frictionVar = 40;
					break;
				case VehiclesCodes.Mini03: 
					goldCost = 24500;
					speedVar = 30;
					torqueVar = 65;
					accelerationVar = 40;
					nosVar = 25;
					frictionVar = 25;
					break;
				case VehiclesCodes.Jeep03: 
					goldCost = 25800;
					speedVar = 45;
					torqueVar = 40;
					accelerationVar = 5;
					nosVar = 45;
					frictionVar = 55;
					break;
				case VehiclesCodes.Truck03:
					goldCost = 26900;
					speedVar = 50;
					torqueVar = 35;
					accelerationVar = 10;
					nosVar = 40;
					frictionVar = 55;
					break;
				case VehiclesCodes.Sport03:
					goldCost = 28200;
					speedVar = 55;
					torqueVar = 30;
					accelerationVar = -5;
					nosVar = 55;
					frictionVar = 45;
					break;
				case VehiclesCodes.City04: 
					goldCost = 42500;
					speedVar = 55;
					torqueVar = 55;
					accelerationVar = 30;
					nosVar = 55;
					frictionVar = 50;
					break;
				case VehiclesCodes.Mini04: 
					goldCost = 44000;
					speedVar = 45;
					torqueVar = 80;
					accelerationVar = 50;
					nosVar = 40;
					frictionVar = 35;
					break;
				case VehiclesCodes.Jeep04: 
					goldCost = 46500;
					speedVar = 60;
					torqueVar = 55;
					accelerationVar = 15;
					nosVar = 60;
					frictionVar = 65;
					break;
				case VehiclesCodes.Truck04:
					goldCost = 48200;
					speedVar = 65;
					torqueVar = 50;
					accelerationVar = 20;
					nosVar = 55;
					frictionVar = 65;
					break;
				case VehiclesCodes.Sport04:
					goldCost = 49500;
					speedVar = 70;
					torqueVar = 45;
					accelerationVar = 5;
					nosVar = 70;
					frictionVar = 55;
					break;
			}

			vehicle.GoldCost = goldCost;
			// PointsRequired is always reset to 0 here, whatever the code.
			vehicle.PointsRequired = 0;
			GameVehicleStats stats = new GameVehicleStats();
			stats.BaseMaxSpeed = VehiclesPhysics.BaseMaxSpeed;
			stats.BaseFrontTorque = VehiclesPhysics.BaseTorque;
			stats.BaseRearTorque = VehiclesPhysics.BaseTorque;
			stats.BaseMaxNos = VehiclesPhysics.BaseNosQty;
			// Every vehicle starts with one recover. Only upgrades raise this.
			stats.BaseMaxRecovers = 1;
			stats.BaseAirTorque = VehiclesPhysics.BaseAirTorque;
			stats.BaseWheelFriction = VehiclesPhysics.BaseWheelFriction;

			// Each variation is scaled before it is added: torque by 0.3, speed by 0.1, NOS by
			// 0.5, air torque by 0.3 and friction by 0.01. For Mini01 this gives torque 57.5, max
			// speed 14, NOS 42.5, air torque 31 and friction 0.85. The accelerationVar column
			// feeds BaseAirTorque.
			stats.BaseFrontTorque += 0.3f * torqueVar;
			stats.BaseRearTorque += 0.3f * torqueVar;
			stats.BaseMaxSpeed += 0.1f * speedVar;
			stats.BaseMaxNos += 0.5f * nosVar;
			stats.BaseAirTorque += 0.3f * accelerationVar;
			stats.BaseWheelFriction += 0.01f * frictionVar;

			vehicle.BaseStats = stats;
		}

		/// <summary>
		/// Gets the upgraded vehicle stats.
		/// </summary>
		/// <returns>The upgraded vehicle stats.</returns>
		/// <param name="vehicle">Vehicle.</param>
		public static GameVehicleStats GetUpgradedVehicleStats(Vehicle vehicle)
		{
			// Each call starts from BaseStats, so upgrades are never added twice across calls. The
			// Current fields are then seeded from the Base values.
			GameVehicleStats currentVehicleStats = vehicle.BaseStats.CloneBaseStats();
		    currentVehicleStats.CurrentMaxSpeed = currentVehicleStats.BaseMaxSpeed;
		    currentVehicleStats.CurrentRearTorque = currentVehicleStats.BaseRearTorque;
		    currentVehicleStats.CurrentFrontTorque = currentVehicleStats.BaseFrontTorque;
		    currentVehicleStats.CurrentMaxNos = currentVehicleStats.BaseMaxNos;
		    currentVehicleStats.CurrentMaxRecovers = currentVehicleStats.BaseMaxRecovers;
		    currentVehicleStats.CurrentAirTorque = currentVehicleStats.BaseAirTorque;
		    // Wheel friction is carried over from base, and no upgrade field below changes it.
		    currentVehicleStats.CurrentWheelFriction = currentVehicleStats.BaseWheelFriction;
			
            // A null or empty upgrade list leaves Current equal to Base.
            if (vehicle.AppliedUpgrades != null && vehicle.AppliedUpgrades.Count > 0)
            {
                foreach (var applied in vehicle.AppliedUpgrades)
                {
                    if (applied.MaxSpeedBonusPct != 0)
					{
						// Bonus percentages multiply the variation directly, so a MaxSpeedBonusPct
						// of 0.2 adds 10 × 0.2 = 2. Bonuses from several upgrades add up.
						currentVehicleStats.CurrentMaxSpeed += VehiclesPhysics.VariationMaxSpeed * applied.MaxSpeedBonusPct;
					}

					if (applied.TorqueBonusPct != 0)
					{
						// Front and rear torque always get the same bonus.
						currentVehicleStats.CurrentRearTorque += VehiclesPhysics.VariationTorque * applied.TorqueBonusPct;
						currentVehicleStats.CurrentFrontTorque += VehiclesPhysics.VariationTorque * applied.TorqueBonusPct;
					}

					if (applied.NosBonusPct != 0)
					{
						currentVehicleStats.CurrentMaxNos += VehiclesPhysics.VariationNosQty * applied.NosBonusPct;
					}

					if (applied.RecoverBonus != 0)
					{
						// RecoverBonus is added unscaled, as a count of recovers.
						currentVehicleStats.CurrentMaxRecovers += applied.RecoverBonus;
					}

					if (applied.AirTorqueBonusPct != 0)
					{
						currentVehicleStats.CurrentAirTorque += VehiclesPhysics.VariationAirTorque * applied.AirTorqueBonusPct;
					}
                }
            }

			// Filled only after all bonuses are applied, so current NOS and recovers start at
			// their upgraded maximum.
			currentVehicleStats.CurrentNos = currentVehicleStats.CurrentMaxNos;
			currentVehicleStats.CurrentRecovers = currentVehicleStats.CurrentMaxRecovers;

			return currentVehicleStats;
		}
	}
}
