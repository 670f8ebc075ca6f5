/*
 * Extends the player-details result with a flag that the detail parser reads from the first field
 * of the response.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class DetailHistoryTournamentsResult : PlayerDetailsResult {
        public bool IsMe;
    }
}
