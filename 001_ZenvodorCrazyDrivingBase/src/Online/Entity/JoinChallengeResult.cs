/*
 * Result of joining a challenge: its id, the joining player's id within it, the expiry in minutes,
 * and an IsClosed flag.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class JoinChallengeResult : BaseResult
    {
        public bool IsClosed { get; set; }
        public string ChallengeId { get; set; }
        public string ChallengePlayerId { get; set; }
        public int ChallengeExpireTimeMinutes { get; set; }
    }
}
