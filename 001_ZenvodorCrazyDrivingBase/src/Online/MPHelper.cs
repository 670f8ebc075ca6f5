/*
 * Static helpers that turn the server's text fields into typed values, turn game objects into JSON
 * text, clean user text before it goes out and pick a device icon path. Each Convert method
 * returns a fixed default (DateTime.MinValue, false or 0) on null, empty or unparsable input
 * instead of throwing, so a missing field and a real zero look the same to callers. The two
 * serialize helpers log any exception and return null.
 */
using System;
using Zenvodor.Common.Services.Logging;
using System.Globalization;
using Zenvodor.CrazyDrivingBase.Domain;
using System.Text.RegularExpressions;

namespace Zenvodor.CrazyDrivingBase.Online
{
    public class MPHelper
    {
        /// <summary>
        /// Reads the fixed server layout with the invariant culture, takes the time as UTC and
        /// hands back local time; null, empty or any other layout gives DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertServerToLocalDate(string serverStr)
        {
            if (!string.IsNullOrEmpty(serverStr))
            {
                DateTime dTmp = DateTime.MinValue;

                if (DateTime.TryParseExact(serverStr, MPConsts.DATETIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out dTmp))
                {
                    return dTmp.ToLocalTime();
                }
            }

            return DateTime.MinValue;
        }               
        
        /// <summary>
        /// Only the exact strings "1" and "true" count as true; "True", "yes" or "2" all give
        /// false.
        /// </summary>
        public static bool ConvertServerToBool(string serverStr)
        {
            if (!string.IsNullOrEmpty(serverStr))
            {
                return (serverStr == "1" || serverStr == "true");
            }

            return false;
        }

        /// <summary>
        /// Returns 0 for null, empty, non-numeric or out-of-range text; for example "3000000000"
        /// overflows Int32 and gives 0.
        /// </summary>
        public static int ConvertServerToInt(string serverStr)
        {
            if (!string.IsNullOrEmpty(serverStr))
            {
                int i = 0;

                if (Int32.TryParse(serverStr, out i))
                {
                    return i;
                }
            }

            return 0;
        }

        public static long ConvertServerToLong(string serverStr)
        {
            if (!string.IsNullOrEmpty(serverStr))
            {
                long l = 0;

                if (Int64.TryParse(serverStr, out l))
                {
                    return l;
                }
            }

            return 0;
        }

        /// <summary>
        /// Sets AvailableDecals, AvailableUpgrades and TuningConfigs to null on the object XmlClone
        /// returns, so those collections serialize as null rather than with their contents; any
        /// failure is logged and yields null.
        /// </summary>
        public static string GetVehicleConfigData(Vehicle vehicle)
        {
            try
            {
                Vehicle vehicleToReturn = ObjectHelper<Vehicle>.XmlClone(vehicle);
                vehicleToReturn.AvailableDecals = null;
                vehicleToReturn.AvailableUpgrades = null;
                vehicleToReturn.TuningConfigs = null;

                return ObjectHelper<Vehicle>.JSonSerializeToString(vehicleToReturn);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// A null configuration gives null without logging; a failing clone or serialization is
        /// logged and also gives null, so callers can't tell the two cases apart.
        /// </summary>
        public static string GetTuningConfigData(TuningConfiguration tuningConfig)
        {
            try
            {
                if(tuningConfig!=null)
                {
                    TuningConfiguration tuningConfigToReturn = ObjectHelper<TuningConfiguration>.XmlClone(tuningConfig);

                    return ObjectHelper<TuningConfiguration>.JSonSerializeToString(tuningConfigToReturn);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Maps every character outside ASCII letters, digits, space and underscore to "*", so the
        /// "#" field and "|" row separators never survive even if the regex step fails; for example
        /// "Max#1!" becomes "Max*1*" and "José" becomes "Jos*". Null or empty gives "".
        /// </summary>
        public static string GetSafeValue(string value)
        {
 	        string safeValue = value;

            if(string.IsNullOrEmpty(safeValue))
            {
                return "";
            }

            //HAND SETTING ...
            safeValue = safeValue.Replace(MPConsts.STD_SEPARATOR, MPConsts.SAFE_CHARACTER);
            safeValue = safeValue.Replace(MPConsts.LINE_SEPARATOR, MPConsts.SAFE_CHARACTER);

            //REGULAR EXPRESSION
            try
            {
                string unsafeCharsPattern = @"[^a-zA-Z0-9 _]";
                Regex unsafeCharsRegex = new Regex(unsafeCharsPattern);

                safeValue = unsafeCharsRegex.Replace(safeValue, MPConsts.SAFE_CHARACTER);
            }
            catch { }  

            //RETURN VALUE
            return safeValue;
        }

        /// <summary>
        /// Compares by lower-cased prefix: "WP7..." gives the wp7 icon, any other "wp" start gives
        /// wp8, an "and" start gives android, and every other string, including "", gives ios; only
        /// null falls back to wp7.
        /// </summary>
        public static string GetDeviceTypeIcon(string deviceType)
        {
            if (deviceType != null)
            {
                deviceType = deviceType.ToLower();

                if (deviceType.StartsWith("wp"))
                {
                    if (deviceType.StartsWith("wp7"))
                        return "controls/device_wp7";
                    else
                        return "controls/device_wp8";
                }
                else if(deviceType.StartsWith("and"))
                {
                    return "controls/device_android";
                }
                else
                {
                    return "controls/device_ios";
                }
            }

            return "controls/device_wp7";
        }
    }
}
