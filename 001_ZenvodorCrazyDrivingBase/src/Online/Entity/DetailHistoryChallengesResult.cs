namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    /// <summary>
    /// Player details for one history entry, plus an IsMe flag.
    /// </summary>
    public class DetailHistoryChallengesResult : PlayerDetailsResult
    {
        public bool IsMe;
    }
}
