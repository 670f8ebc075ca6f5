/*
 * Outcome of a tournament join request: base status, flags for expiry and for playing another
 * tournament, and the tournament and tournament-player ids.
 */
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Online.Entity;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class JoinTournamentResult : BaseResult {
        public bool IsExpired { get; set; }
        public bool IsPlayingOtherTournament { get; set; }
        public string TournamentId { get; set; }
        public string TournamentPlayerId { get; set; }
    }
}
