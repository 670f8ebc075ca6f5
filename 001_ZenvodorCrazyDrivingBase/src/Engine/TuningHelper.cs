/*
 * Builds, edits and stores tuning setups for the selected vehicle. GetTuningConfig always produces
 * the full set of ten values in three categories, each created with -100 and 100, and then
 * overlays saved values by code. The per-category getter hands out copies for editing, and
 * SetTuningValues puts the edited values back into the config. SaveConfig and DeleteConfig change
 * CDContext.SelectedVehicle.TuningConfigs and persist the change through CDContext.GameStats.Save.
 */
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvodor.CrazyDrivingBase.Engine
{
    public class TuningHelper
    {
        /// <summary>
        /// Category codes tie each TuningValue to the categories from GetCategories and to the
        /// filter in GetTuningValuesByCategory.
        /// </summary>
        public class TuningCategories
        {
            public const string General = "gen";
            public const string Wheels = "wheels";
            public const string Suspensions = "susps";
        }

        public class TuningCodes
        {
            public const string WheelsRearSize = "wheels_rs";
            public const string WheelsRearFriction = "wheels_rf";
            public const string WheelsFrontSize = "wheels_fs";
            public const string WheelsFrontFriction = "wheels_ff";
            public const string SuspensionsRearHardness = "susps_rh";
            public const string SuspensionsRearHeight = "susps_rt";
            public const string SuspensionsFrontHardness = "susps_fh";
            public const string SuspensionsFrontHeight = "susps_ft";
            public const string GeneralTransmissionRearFront = "gen_rf";
            public const string GeneralAccelerationMaxSpeed = "gen_acms";
        }

        public const int MAX_CONFIG__NAME_LENGTH = 15;

        public static List<ItemCategory> GetCategories(Vehicle vehicle)
        {
            var categories = new List<ItemCategory>();

            categories.Add(new ItemCategory(TuningCategories.General, CDRes.tuning_cat_general));
            categories.Add(new ItemCategory(TuningCategories.Wheels, CDRes.tuning_cat_wheels));
            categories.Add(new ItemCategory(TuningCategories.Suspensions, CDRes.tuning_cat_suspensions));

            return categories;
        }

        /// <summary>
        /// Given null, returns a new setup with a fresh GUID, an empty name and default values.
        /// Otherwise the setup keeps the edited config's id and name and copies each saved Value
        /// whose code matches. Saved codes missing from the list here are dropped, and codes absent
        /// from the saved list keep their defaults. Names and bounds always come from the current
        /// resources, not from the saved config.
        /// </summary>
        public static TuningConfiguration GetTuningConfig(TuningConfiguration editingConfig)
        {
            TuningConfiguration config = new TuningConfiguration();

            config.UniqueId = Guid.NewGuid().ToString();
            config.Name = "";

            config.Values=new List<TuningValue>();
            config.Values.Add(new TuningValue(TuningCategories.General, TuningCodes.GeneralTransmissionRearFront, CDRes.tuning_val_transmission, -100, 100));
            config.Values.Add(new TuningValue(TuningCategories.General, TuningCodes.GeneralAccelerationMaxSpeed, CDRes.tuning_val_accel, -100, 100));
            config.Values.Add(new TuningValue(TuningCategories.Wheels, TuningCodes.WheelsRearSize, CDRes.tuning_val_rear_wheel_size, -100, 100));
            config.Values.Add(new TuningValue(TuningCategories.Wheels, TuningCodes.WheelsRearFriction, CDRes.tuning_val_rear_wheel_friction, -100, 100));
            config.Values.Add(new TuningValue(TuningCategories.Wheels, TuningCodes.WheelsFrontSize, CDRes.tuning_val_front_wheel_size, -100, 100));
            config.Values.Add(new TuningValue(TuningCategories.Wheels, TuningCodes.WheelsFrontFriction, CDRes.tuning_val_front_wheel_friction, -100, 100));
            config.Values.Add(new TuningValue(TuningCategories.Suspensions, TuningCodes.SuspensionsRearHeight, CDRes.tuning_val_rear_height, -100, 100));
            config.Values.Add(new TuningValue(TuningCategories.Suspensions, TuningCodes.SuspensionsRearHardness, CDRes.tuning_val_rear_hardness, -100, 100));
            config.Values.Add(new TuningValue(TuningCategories.Suspensions, TuningCodes.SuspensionsFrontHeight, CDRes.tuning_val_front_height, -100, 100));
            config.Values.Add(new TuningValue(TuningCategories.Suspensions, TuningCodes.SuspensionsFrontHardness, CDRes.tuning_val_front_hardness, -100, 100));

            if (editingConfig != null)
            {
                config.UniqueId = editingConfig.UniqueId;
                config.Name = editingConfig.Name;

                if (editingConfig.Values != null)
                {
                    foreach (var editingItem in editingConfig.Values)
                    {
                        // If the saved list holds the same code twice, the later entry wins.
                        foreach (var valItem in config.Values)
                        {
                            if (valItem.Code == editingItem.Code)
                            {
                                valItem.Value = editingItem.Value;
                            }
                        }
                    }
                }
            }

            return config;
        }

        /// <summary>
        /// Returns copies, so edits on a category screen leave the config unchanged until
        /// SetTuningValues. Name, MinValue and MaxValue are copied back from the originals by
        /// position after XmlClone, which relies on the clone keeping the list order.
        /// </summary>
        public static List<TuningValue> GetTuningValuesByCategory(TuningConfiguration config, string categoryCode)
        {
            var values =  config.Values.Where(x => x.CategoryCode == categoryCode).ToList();

            var clonedValues = ObjectHelper<List<TuningValue>>.XmlClone(values);

            for (int i = 0; i < clonedValues.Count; i++)
            {
                clonedValues[i].Name = values[i].Name;
                clonedValues[i].MinValue = values[i].MinValue;
                clonedValues[i].MaxValue = values[i].MaxValue;
            }

            return clonedValues;
        }

        public static TuningValue GetTuningValueByCode(TuningConfiguration config, string code)
        {
            return config.Values.Where(x => x.Code == code).FirstOrDefault();
        }

        /// <summary>
        /// List.Remove matches by Equals and removes only the first match. Each value is then
        /// appended, so updated values move to the end of the list, and a value with no match is
        /// simply added.
        /// </summary>
        public static void SetTuningValues(TuningConfiguration config, List<TuningValue> values)
        {
            foreach (var value in values)
            {
                config.Values.Remove(value);
                config.Values.Add(value);
            }
        }


        /// <summary>
        /// Removing and then re-adding keeps a config from appearing twice when it is saved again,
        /// as long as Remove finds it. The list is then re-sorted by name and the whole game state
        /// is saved.
        /// </summary>
        public static void SaveConfig(TuningConfiguration config)
        {
            if (CDContext.SelectedVehicle.TuningConfigs == null)
            {
                CDContext.SelectedVehicle.TuningConfigs = new List<TuningConfiguration>();
            }

            CDContext.SelectedVehicle.TuningConfigs.Remove(config);

            config.LastUpdateTime = DateTime.Now;

            // The default name is computed after the config has been removed, so it counts only
            // the others; with two other configs the name is '003'.
            if (string.IsNullOrWhiteSpace(config.Name))
            {
                config.Name = TuningHelper.GetTuningDefaultName();
            }

            CDContext.SelectedVehicle.TuningConfigs.Add(config);
            // string.CompareTo compares by the current culture, so the order can differ between
            // devices.
            CDContext.SelectedVehicle.TuningConfigs.Sort(new Comparison<TuningConfiguration>((c1, c2) => { return c1.Name.CompareTo(c2.Name); }));

            CDContext.GameStats.Save();
        }

        /// <summary>
        /// Formats count + 1 with three digits, e.g. 4 configs give '005'. TuningConfigs must
        /// already exist; SaveConfig creates it before calling this.
        /// </summary>
        public static string GetTuningDefaultName()
        {
            return (CDContext.SelectedVehicle.TuningConfigs.Count + 1).ToString("000");
        }

        /// <summary>
        /// Expects TuningConfigs to be non-null; unlike SaveConfig, this does not create the list.
        /// </summary>
        public static void DeleteConfig(TuningConfiguration config)
        {
            CDContext.SelectedVehicle.TuningConfigs.Remove(config);

            CDContext.GameStats.Save();
        }
    }
}
