/*
 * Builds the fixed catalogue of vehicle upgrades and the category list for the upgrade screens,
 * then fills in each upgrade's display data. GetAllUpgrades creates a new catalogue from
 * GetUpgradesList on every call and passes it through InitUpgrades. InitUpgrades sets names, image
 * paths, rim sizes, body-colour flags and a one-line bonus description, and copies catalogue bonus
 * values onto any upgrade not yet marked as having them. The by-category, purchasable and default
 * queries all filter that fresh catalogue, so changes they make to the returned objects, such as
 * scaled gold costs, never reach later calls. The two nested classes hold the string codes that
 * link categories to upgrades and form their image paths.
 */
using Zenvodor.CrazyDrivingBase.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Engine
{
    /// <summary>
    /// Every method is static and builds its data anew on each call rather than caching it, so each
    /// caller receives its own Upgrade and ItemCategory objects.
    /// </summary>
    public class UpgradeHelper
    {
        /// <summary>
        /// Returns the twelve shop categories in the fixed order added below, one per
        /// UpgradesCategories constant; callers get this order, not the order of the catalogue. The
        /// third argument repeats the stems that InitUpgrades uses in its controls/ icon paths for
        /// engines, turbos, NOS and recovers.
        /// </summary>
        public static List<ItemCategory> GetCategories(Vehicle vehicle)
        {
            var itemCategories = new List<ItemCategory>();

            // Each entry pairs a category code with its localised label from CDRes. A code must
            // equal the CategoryCode of the upgrades meant to appear under it, or filtering by
            // that code yields an empty list.
            itemCategories.Add(new ItemCategory(UpgradesCategories.Engines, CDRes.upgrades_cat_engine, "upg_cat_engine"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.Turbos, CDRes.upgrades_cat_turbo, "upg_cat_turbo"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.Nos, CDRes.upgrades_cat_nos, "upg_cat_nos"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.Recovers, CDRes.upgrades_cat_recover, "upg_cat_recovers"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.Rims, CDRes.upgrades_cat_rim, "upg_cat_rims"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.Exhausts, CDRes.upgrades_cat_exhaust, "upg_cat_exhausts"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.Spoilers, CDRes.upgrades_cat_spoiler, "upg_cat_spoiler"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.BumpersFront, CDRes.upgrades_cat_bumper_front, "upg_cat_bumpers_f"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.BumpersRear, CDRes.upgrades_cat_bumper_rear, "upg_cat_bumpers_r"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.BumpersMiddle, CDRes.upgrades_cat_bumper_side, "upg_cat_bumpers_m"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.AirScoopsFront, CDRes.upgrades_cat_air_front, "upg_cat_air_f"));
            itemCategories.Add(new ItemCategory(UpgradesCategories.AirScoopsTop, CDRes.upgrades_cat_air_top, "upg_cat_air_t"));

            return itemCategories;
        }

        /// <summary>
        /// Returns a newly built list of all 74 catalogue upgrades, already initialised. Because
        /// each call constructs new objects, a caller can modify what it gets without affecting
        /// other callers. The cost is that the catalogue is built twice per call: once here and
        /// once as the reference list inside InitUpgrades.
        /// </summary>
        public static List<Upgrade> GetAllUpgrades()
        {
            var upgrades = GetUpgradesList();

            // GetUpgradesList has already marked every item's bonuses as initialised, so
            // InitUpgrades skips its reference-copy step here and only fills names, images, rim
            // sizes, colour flags and descriptions.
            InitUpgrades(upgrades);

            return upgrades;
        }


        /// <summary>
        /// Defines the raw catalogue: category, code, two numeric constructor values and at most
        /// one bonus property per item. In engines, turbos and NOS the bonus grows with each tier;
        /// engines, for example, go from 0.05 to 0.25 of max speed in steps of 0.05. The cosmetic
        /// parts all give 0.02 air torque. InitUpgrades also uses this list as its bonus lookup
        /// table, so a bonus changed here changes what every upgrade with that code receives.
        /// </summary>
        private static List<Upgrade> GetUpgradesList()
        {
            var upgrades = new List<Upgrade>();

            //// ENGINES
            upgrades.Add(new Upgrade(UpgradesCategories.Engines, Upgrades.Engines01, 100, 0) { MaxSpeedBonusPct = 0.05f });
            upgrades.Add(new Upgrade(UpgradesCategories.Engines, Upgrades.Engines02, 350, 10) { MaxSpeedBonusPct = 0.10f });
            upgrades.Add(new Upgrade(UpgradesCategories.Engines, Upgrades.Engines03, 1250, 40) { MaxSpeedBonusPct = 0.15f });
            upgrades.Add(new Upgrade(UpgradesCategories.Engines, Upgrades.Engines04, 3000, 200) { MaxSpeedBonusPct = 0.20f });
            upgrades.Add(new Upgrade(UpgradesCategories.Engines, Upgrades.Engines05, 5500, 500) { MaxSpeedBonusPct = 0.25f });

            //// TURBOS
            upgrades.Add(new Upgrade(UpgradesCategories.Turbos, Upgrades.Turbos01, 100, 0) { TorqueBonusPct = 0.05f });
            upgrades.Add(new Upgrade(UpgradesCategories.Turbos, Upgrades.Turbos02, 350, 10) { TorqueBonusPct = 0.10f });
            upgrades.Add(new Upgrade(UpgradesCategories.Turbos, Upgrades.Turbos03, 1250, 40) { TorqueBonusPct = 0.15f });
            upgrades.Add(new Upgrade(UpgradesCategories.Turbos, Upgrades.Turbos04, 3000, 200) { TorqueBonusPct = 0.20f });
            upgrades.Add(new Upgrade(UpgradesCategories.Turbos, Upgrades.Turbos05, 5500, 500) { TorqueBonusPct = 0.25f });

            //// NOS
            upgrades.Add(new Upgrade(UpgradesCategories.Nos, Upgrades.Nos01, 100, 0) { NosBonusPct = 0.1f });
            upgrades.Add(new Upgrade(UpgradesCategories.Nos, Upgrades.Nos02, 350, 10) { NosBonusPct = 0.2f });
            upgrades.Add(new Upgrade(UpgradesCategories.Nos, Upgrades.Nos03, 1250, 40) { NosBonusPct = 0.3f });
            upgrades.Add(new Upgrade(UpgradesCategories.Nos, Upgrades.Nos04, 3000, 200) { NosBonusPct = 0.4f });
            upgrades.Add(new Upgrade(UpgradesCategories.Nos, Upgrades.Nos05, 5500, 500) { NosBonusPct = 0.5f });

            //// RECOVERS
            upgrades.Add(new Upgrade(UpgradesCategories.Recovers, Upgrades.Recovers01, 250, 0) { RecoverBonus = 1 });
            // Recovers has four tiers, and each one adds one more to RecoverBonus, a whole count
            // rather than a fraction.
            upgrades.Add(new Upgrade(UpgradesCategories.Recovers, Upgrades.Recovers02, 1250, 50) { RecoverBonus = 2 });
            upgrades.Add(new Upgrade(UpgradesCategories.Recovers, Upgrades.Recovers03, 3000, 100) { RecoverBonus = 3 });
            upgrades.Add(new Upgrade(UpgradesCategories.Recovers, Upgrades.Recovers04, 5500, 300) { RecoverBonus = 4 });

            //// EXHAUSTS
            upgrades.Add(new Upgrade(UpgradesCategories.Exhausts, Upgrades.Exhausts01, 200, 0) { MaxSpeedBonusPct = 0.05f });
            // Exhausts02 and Exhausts03 carry identical numbers, as do Exhausts04 and Exhausts05;
            // within each pair the items differ only by code, and therefore by image path.
            upgrades.Add(new Upgrade(UpgradesCategories.Exhausts, Upgrades.Exhausts02, 500, 150) { MaxSpeedBonusPct = 0.07f });
            upgrades.Add(new Upgrade(UpgradesCategories.Exhausts, Upgrades.Exhausts03, 500, 150) { MaxSpeedBonusPct = 0.07f });
            upgrades.Add(new Upgrade(UpgradesCategories.Exhausts, Upgrades.Exhausts04, 950, 500) { MaxSpeedBonusPct = 0.10f });
            upgrades.Add(new Upgrade(UpgradesCategories.Exhausts, Upgrades.Exhausts05, 950, 500) { MaxSpeedBonusPct = 0.10f });

            //// SPOILERS
            upgrades.Add(new Upgrade(UpgradesCategories.Spoilers, Upgrades.Spoilers01, 350, 0) { AirTorqueBonusPct = 0.02f });
            // Every spoiler gives the same 0.02 air torque, so within this category only the
            // second constructor number changes from tier to tier.
            upgrades.Add(new Upgrade(UpgradesCategories.Spoilers, Upgrades.Spoilers02, 350, 25) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.Spoilers, Upgrades.Spoilers03, 350, 75) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.Spoilers, Upgrades.Spoilers04, 350, 100) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.Spoilers, Upgrades.Spoilers05, 350, 150) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.Spoilers, Upgrades.Spoilers06, 350, 300) { AirTorqueBonusPct = 0.02f });

            //// FRONT BUMPERS
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersFront, Upgrades.BumpersFront01, 350, 0) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersFront, Upgrades.BumpersFront02, 350, 25) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersFront, Upgrades.BumpersFront03, 350, 50) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersFront, Upgrades.BumpersFront04, 350, 75) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersFront, Upgrades.BumpersFront05, 350, 100) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersFront, Upgrades.BumpersFront06, 350, 150) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersFront, Upgrades.BumpersFront07, 350, 150) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersFront, Upgrades.BumpersFront08, 350, 250) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersFront, Upgrades.BumpersFront09, 350, 300) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersFront, Upgrades.BumpersFront10, 350, 300) { AirTorqueBonusPct = 0.02f });

            //// REAR BUMPERS
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersRear, Upgrades.BumpersRear01, 350, 0) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersRear, Upgrades.BumpersRear02, 350, 25) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersRear, Upgrades.BumpersRear03, 350, 50) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersRear, Upgrades.BumpersRear04, 350, 75) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersRear, Upgrades.BumpersRear05, 350, 100) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersRear, Upgrades.BumpersRear06, 350, 150) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersRear, Upgrades.BumpersRear07, 350, 150) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersRear, Upgrades.BumpersRear08, 350, 250) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersRear, Upgrades.BumpersRear09, 350, 300) { AirTorqueBonusPct = 0.02f });

            //// MIDDLE BUMPERS
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersMiddle, Upgrades.BumpersMiddle01, 350, 0) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersMiddle, Upgrades.BumpersMiddle02, 350, 25) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersMiddle, Upgrades.BumpersMiddle03, 350, 50) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersMiddle, Upgrades.BumpersMiddle04, 350, 75) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersMiddle, Upgrades.BumpersMiddle05, 350, 100) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersMiddle, Upgrades.BumpersMiddle06, 350, 150) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersMiddle, Upgrades.BumpersMiddle07, 350, 150) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.BumpersMiddle, Upgrades.BumpersMiddle08, 350, 300) { AirTorqueBonusPct = 0.02f });

            //// AIR SCOOPS
            upgrades.Add(new Upgrade(UpgradesCategories.AirScoopsFront, Upgrades.AirScoopsFront01, 150, 0) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.AirScoopsFront, Upgrades.AirScoopsFront02, 350, 50) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.AirScoopsFront, Upgrades.AirScoopsFront03, 350, 150) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.AirScoopsTop, Upgrades.AirScoopsTop01, 150, 0) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.AirScoopsTop, Upgrades.AirScoopsTop02, 350, 50) { AirTorqueBonusPct = 0.02f });
            upgrades.Add(new Upgrade(UpgradesCategories.AirScoopsTop, Upgrades.AirScoopsTop03, 350, 150) { AirTorqueBonusPct = 0.02f });

            //// Rims
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.DefaultRims, 0, 0) { TorqueBonusPct = 0 });   // DEFAULT RIMS
            // The zero-bonus DefaultRims entry just above must stay the first Rims item, because
            // GetDefaultUpgrades picks the default rims by taking index 0 of the Rims category.
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.Rims01, 350, 25) { TorqueBonusPct = 0.05f });
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.Rims02, 350, 25) { TorqueBonusPct = 0.05f });
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.Rims03, 350, 100) { TorqueBonusPct = 0.05f });
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.Rims04, 350, 100) { TorqueBonusPct = 0.05f });
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.Rims05, 850, 250) { TorqueBonusPct = 0.07f });
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.Rims06, 850, 250) { TorqueBonusPct = 0.07f });
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.Rims07, 850, 250) { TorqueBonusPct = 0.07f });
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.Rims08, 1100, 350) { TorqueBonusPct = 0.10f });
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.Rims09, 1100, 350) { TorqueBonusPct = 0.10f });
            upgrades.Add(new Upgrade(UpgradesCategories.Rims, Upgrades.Rims10, 1100, 350) { TorqueBonusPct = 0.10f });

            // Flags every catalogue item as already carrying its bonuses, so InitUpgrades leaves
            // the values set above untouched. The reference list that InitUpgrades builds through
            // this same method is flagged the same way.
            foreach(var upgrade in upgrades){
                upgrade.IsBonusInitialised = true;
            }

            return upgrades;
        }

        /// <summary>
        /// Returns the catalogue upgrades in one category that the vehicle's AvailableUpgrades does
        /// not contain. Every candidate here is a freshly built object, so whether one counts as
        /// contained depends on how Upgrade defines equality. An unknown category code gives an
        /// empty list.
        /// </summary>
        public static List<Upgrade> GetPurchasableUpgradesByCategory(Vehicle vehicle, string categoryCode)
        {
            var availableUpgrades = vehicle.AvailableUpgrades;           

            var allUpgrades = GetAllUpgrades();
            var purchasableUpgrades = allUpgrades.Where(x => x.CategoryCode == categoryCode && !availableUpgrades.Contains(x)).ToList();

            // For a vehicle above level 0, gold cost scales with level and the points requirement
            // is dropped. For example, a GoldCost of 350 on a level 3 vehicle becomes 1050, with
            // PointsRequired set to 0. At level 0 or below, the catalogue values are returned
            // unchanged. These writes only touch this call's copies.
            if (vehicle.Level > 0)
            {
                foreach (var upgrade in purchasableUpgrades)
                {
                    upgrade.GoldCost = upgrade.GoldCost * vehicle.Level;
                    upgrade.PointsRequired = 0;
                }
            }

            return purchasableUpgrades;
        }


        /// <summary>
        /// Filters a freshly initialised catalogue by exact, case-sensitive string match on
        /// CategoryCode. The result keeps catalogue order, which GetDefaultUpgrades relies on.
        /// </summary>
        public static List<Upgrade> GetAllUpgradesByCategory(string categoryCode)
        {
            var allUpgrades = GetAllUpgrades();
            return allUpgrades.Where(x => x.CategoryCode == categoryCode).ToList();
        }

        /// <summary>
        /// Returns the upgrades a vehicle starts with, which here is the single DefaultRims item.
        /// Indexing with [0] throws ArgumentOutOfRangeException if the Rims category comes back
        /// empty.
        /// </summary>
        public static List<Upgrade> GetDefaultUpgrades()
        {
            var defaultUpgrades = new List<Upgrade>();

            defaultUpgrades.Add(GetAllUpgradesByCategory(UpgradesCategories.Rims)[0]); // default rims

            return defaultUpgrades;
        }

        /// <summary>
        /// Fills display and derived fields on each upgrade in place, based on the code and
        /// category already set on it. It accepts any list, not only the catalogue. For items whose
        /// IsBonusInitialised is false, it copies the five bonus values from the first catalogue
        /// item with the same code. Descriptions are written after that copy, so they reflect the
        /// copied bonuses.
        /// </summary>
        public static void InitUpgrades(List<Upgrade> upgrades)
        {
            // A separate catalogue instance used only to look up bonuses by code; its items are
            // never returned.
            var referenceUpgrades = GetUpgradesList();

            foreach (var upgrade in upgrades)
            {
                // Name is set to the raw code; no localised name is looked up here.
                upgrade.Name = upgrade.Code;

                // The four stat categories have no per-part art, so all three image names point at
                // their category icon. Every other category gets part images named after its code,
                // and the shop reuses the show image.
                if (upgrade.CategoryCode == UpgradesCategories.Engines)
                {
                    upgrade.ShopImageName = upgrade.CarShowImageName = upgrade.CarGameImageName = "controls/upg_cat_engine";
                }
                else if (upgrade.CategoryCode == UpgradesCategories.Turbos)
                {
                    upgrade.ShopImageName = upgrade.CarShowImageName = upgrade.CarGameImageName = "controls/upg_cat_turbo";
                }
                else if (upgrade.CategoryCode == UpgradesCategories.Nos)
                {
                    upgrade.ShopImageName = upgrade.CarShowImageName = upgrade.CarGameImageName = "controls/upg_cat_nos";
                }
                else if (upgrade.CategoryCode == UpgradesCategories.Recovers)
                {
                    upgrade.ShopImageName = upgrade.CarShowImageName = upgrade.CarGameImageName = "controls/upg_cat_recovers";
                }
                else
                {
                    // Renaming an Upgrades constant therefore changes the image each of these
                    // paths names; for example, Rims05 gives parts/part-game-rims05.
                    upgrade.CarGameImageName = "parts/part-game-" + upgrade.Code;
                    upgrade.CarShowImageName = "parts/part-show-" + upgrade.Code;
                    upgrade.ShopImageName = "parts/part-show-" + upgrade.Code;
                }

                // Rim size comes in three bands: DefaultRims and Rims01 to Rims03 get 0.75, and
                // Rims04 to Rims07 get 0.8. Any other rim code falls into the else branch and gets
                // 0.85; in the catalogue, that means Rims08 to Rims10.
                if (upgrade.CategoryCode == UpgradesCategories.Rims)
                {
                    if (upgrade.Code == Upgrades.DefaultRims || upgrade.Code == Upgrades.Rims01 || upgrade.Code == Upgrades.Rims02 || upgrade.Code == Upgrades.Rims03)
                    {
                        upgrade.RimSize = 0.75f;
                    }
                    else if (upgrade.Code == Upgrades.Rims04 || upgrade.Code == Upgrades.Rims05 || upgrade.Code == Upgrades.Rims06 || upgrade.Code == Upgrades.Rims07)
                    {
                        upgrade.RimSize = 0.8f;
                    }
                    else
                    {
                        upgrade.RimSize = 0.85f;
                    }
                }
                else if (upgrade.CategoryCode == UpgradesCategories.Spoilers)
                {
                    // Only Spoilers01, 04, 05 and 06 are marked body colour. Spoilers02 and 03
                    // keep whatever IsBodyColor value they arrived with, since nothing here sets
                    // it to false.
                    if (upgrade.Code == Upgrades.Spoilers01 || upgrade.Code == Upgrades.Spoilers04 || upgrade.Code == Upgrades.Spoilers05 || upgrade.Code == Upgrades.Spoilers06)
                    {
                        upgrade.IsBodyColor = true;
                    }
                }
                else if (upgrade.CategoryCode == UpgradesCategories.AirScoopsFront || upgrade.CategoryCode == UpgradesCategories.AirScoopsTop)
                {
                    // In both air scoop categories the first two tiers take body colour and the
                    // third tier is left as it arrived.
                    if (upgrade.Code == Upgrades.AirScoopsFront01 || upgrade.Code == Upgrades.AirScoopsFront02 || upgrade.Code == Upgrades.AirScoopsTop01 || upgrade.Code == Upgrades.AirScoopsTop02)
                    {
                        upgrade.IsBodyColor = true;
                    }
                }
                else if (upgrade.CategoryCode == UpgradesCategories.BumpersFront || upgrade.CategoryCode == UpgradesCategories.BumpersRear || upgrade.CategoryCode == UpgradesCategories.BumpersMiddle)
                {
                    // Every bumper, whether front, rear or middle, is marked body colour
                    // regardless of its code.
                    upgrade.IsBodyColor = true;
                }

                // Bonuses are copied only for upgrades not yet flagged. The linear search stops at
                // the first code match. If no catalogue item has the code, the bonuses stay as
                // they are and the flag stays false, so a later call searches again.
                if (!upgrade.IsBonusInitialised)
                {
                    foreach (var reference in referenceUpgrades)
                    {
                        if (reference.Code == upgrade.Code)
                        {
                            // All five values are copied, zeros included, so any bonus the upgrade
                            // already held on a different property is replaced by the catalogue's
                            // values.
                            upgrade.MaxSpeedBonusPct = reference.MaxSpeedBonusPct;
                            upgrade.TorqueBonusPct = reference.TorqueBonusPct;
                            upgrade.NosBonusPct = reference.NosBonusPct;
                            upgrade.RecoverBonus = reference.RecoverBonus;
                            upgrade.AirTorqueBonusPct = reference.AirTorqueBonusPct;
                            upgrade.IsBonusInitialised = true;
                            break;
                        }
                    }
                }

                // Starts as a single space, so an upgrade with no non-zero bonus, such as
                // DefaultRims, still ends up with a non-empty description.
                upgrade.Description = " ";
                // Only the first non-zero bonus is described, checked in the order max speed,
                // torque, NOS, recovers, air torque; later bonuses are not shown even if set.
                // Fractions become percentages, so 0.15 is shown as +15%.
                if (upgrade.MaxSpeedBonusPct != 0f)
                {
                    // G7 keeps seven significant digits, which hides float error in the product:
                    // 0.15f times 100f is not exactly 15 as a float, yet it formats as 15.
                    upgrade.Description = CDRes.upgrades_bonus_max_speed + " +" + (upgrade.MaxSpeedBonusPct * 100f).ToString("G7") + "%";
                }
                else if (upgrade.TorqueBonusPct != 0f)
                {
                    upgrade.Description = CDRes.upgrades_bonus_acceleration + " +" + (upgrade.TorqueBonusPct * 100f).ToString("G7") + "%";
                }
                else if (upgrade.NosBonusPct != 0f)
                {
                    upgrade.Description = CDRes.upgrades_bonus_nos + " +" + (upgrade.NosBonusPct * 100f).ToString("G7") + "%";
                }
                else if (upgrade.RecoverBonus != 0)
                {
                    // Recover bonuses are counts, so this branch appends the plain integer, for
                    // example +2 for Recovers02, with no percent sign.
                    upgrade.Description = CDRes.upgrades_bonus_quick_recovers + " +" + upgrade.RecoverBonus;
                }
                else if (upgrade.AirTorqueBonusPct != 0f)
                {
                    // Every cosmetic part reaches this branch with 0.02, which is shown as +2%.
                    upgrade.Description = CDRes.upgrades_bonus_air_torque + " +" + (upgrade.AirTorqueBonusPct * 100f).ToString("G7") + "%";
                }
            }
        }

        #region Sub-Classes

        /// <summary>
        /// Category codes, compared by exact string equality against Upgrade.CategoryCode and
        /// passed to ItemCategory. Each value must be distinct, because InitUpgrades and the
        /// filters tell categories apart only by this string.
        /// </summary>
        public class UpgradesCategories
        {
            public const string Engines = "engines";
            public const string Turbos = "turbos";
            public const string Nos = "nos";
            public const string Recovers = "recovers";
            public const string Exhausts = "exhausts";
            public const string Spoilers = "spoilers";
            public const string BumpersFront = "bumpers_f";
            public const string BumpersRear = "bumpers_r";
            public const string BumpersMiddle = "bumpers_m";
            public const string AirScoopsTop = "airscoops_t";
            public const string AirScoopsFront = "airscoops_f";
            public const string Rims = "rims";           
        }

        /// <summary>
        /// Upgrade codes serve three roles: InitUpgrades uses them as the lookup key for catalogue
        /// bonuses, as the assigned Name, and as the suffix of every part image path. Each code
        /// must therefore be unique across all categories, or the bonus lookup returns the first
        /// match.
        /// </summary>
        public class Upgrades {
            // ENGINES
            public const string Engines01 = "eng01";
            public const string Engines02 = "eng02";
            public const string Engines03 = "eng03";
            public const string Engines04 = "eng04";
            public const string Engines05 = "eng05";

            // TURBOS
            public const string Turbos01 = "turb01";
            public const string Turbos02 = "turb02";
            public const string Turbos03 = "turb03";
            public const string Turbos04 = "turb04";
            public const string Turbos05 = "turb05";

            // NOS
            public const string Nos01 = "nos01";
            public const string Nos02 = "nos02";
            public const string Nos03 = "nos03";
            public const string Nos04 = "nos04";
            public const string Nos05 = "nos05";

            // RECOVERS
            public const string Recovers01 = "rec01";
            public const string Recovers02 = "rec02";
            public const string Recovers03 = "rec03";
            public const string Recovers04 = "rec04";

            // RIMS
            public const string DefaultRims = "rims00";
            public const string Rims01 = "rims01";
            public const string Rims02 = "rims02";
            public const string Rims03 = "rims03";
            public const string Rims04 = "rims04";
            public const string Rims05 = "rims05";
            public const string Rims06 = "rims06";
            public const string Rims07 = "rims07";
            public const string Rims08 = "rims08";
            public const string Rims09 = "rims09";
            public const string Rims10 = "rims10";

            // SPOILERS
            public const string Spoilers01 = "sp01";
            public const string Spoilers02 = "sp02";
            public const string Spoilers03 = "sp03";
            public const string Spoilers04 = "sp04";
            public const string Spoilers05 = "sp05";
            public const string Spoilers06 = "sp06";

            // EXHAUSTS
            public const string Exhausts01 = "exa01";
            public const string Exhausts02 = "exa02";
            public const string Exhausts03 = "exa03";
            public const string Exhausts04 = "exa04";
            public const string Exhausts05 = "exa05";

            // BUMPERS FRONT
            public const string BumpersFront01 = "bf01";
            public const string BumpersFront02 = "bf02";
            public const string BumpersFront03 = "bf03";
            public const string BumpersFront04 = "bf04";
            public const string BumpersFront05 = "bf05";
            public const string BumpersFront06 = "bf06";
            public const string BumpersFront07 = "bf07";
            public const string BumpersFront08 = "bf08";
            public const string BumpersFront09 = "bf09";
            public const string BumpersFront10 = "bf10";

            // BUMPERS MIDDLE
            public const string BumpersMiddle01 = "bm01";
            public const string BumpersMiddle02 = "bm02";
            public const string BumpersMiddle03 = "bm03";
            public const string BumpersMiddle04 = "bm04";
            public const string BumpersMiddle05 = "bm05";
            public const string BumpersMiddle06 = "bm06";
            public const string BumpersMiddle07 = "bm07";
            public const string BumpersMiddle08 = "bm08";

            // BUMPERS REAR
            public const string BumpersRear01 = "br01";
            public const string BumpersRear02 = "br02";
            public const string BumpersRear03 = "br03";
            public const string BumpersRear04 = "br04";
            public const string BumpersRear05 = "br05";
            public const string BumpersRear06 = "br06";
            public const string BumpersRear07 = "br07";
            public const string BumpersRear08 = "br08";
            public const string BumpersRear09 = "br09";

            // AIR SCOOPS
            public const string AirScoopsFront01 = "af01";
            public const string AirScoopsFront02 = "af02";
            public const string AirScoopsFront03 = "af03";
            public const string AirScoopsTop01 = "at01";
            public const string AirScoopsTop02 = "at02";
            public const string AirScoopsTop03 = "at03";

        }
        #endregion
    }
}
