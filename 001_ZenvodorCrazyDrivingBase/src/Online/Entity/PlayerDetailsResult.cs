/*
 * Player details result: the vehicle code, config data and tuning config name of a result, plus
 * the player's name, points and device type.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class PlayerDetailsResult : BaseResult
    {
        public string ResultVehicleCode;
        public string ResultVehicleConfigData;
        public string ResultTuningConfigName;

        public string PlayerName;
        public int PlayerPointsAmount;
        public string PlayerDeviceType;
    }
}
