/*
 * Submit-result outcome: base status plus flags for expiry and for a result that is worse.
 */
using Zenvodor.CrazyDrivingBase.Online.Entity;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class SubmitTournamentResultResult : BaseResult {
        public bool IsExpired { get; set; }
        public bool IsResultWorse { get; set; }
    }
}
