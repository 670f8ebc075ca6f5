/*
 * One gold and points change, with its reason code, referenced entity code, player-facing message,
 * and whether it came from a restore.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class OnlineChangeAmount
    {
        public string ReasonCode { get; set; }
        public string RefEntityCode { get; set; }
        public int ChangeGoldAmount { get; set; }
        public int ChangePointsAmount { get; set; }
        public string PlayerMessage { get; set; }
		public bool IsFromRestore { get; set; }
    }
}
