/*
 * Result of creating a challenge: the new challenge's id, the creator's player id within it, and
 * its expiry in minutes.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class CreateChallengeResult : BaseResult
    {
        public string ChallengeId { get; set; }
        public string ChallengePlayerId { get; set; }
        public int ChallengeExpireTimeMinutes { get; set; }
    }
}
