/*
 * Holds a list of history tournaments, which the constructor starts as an empty list, so
 * Tournaments is not null unless reassigned.
 */
using System.Collections.Generic;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class ListHistoryTournamentsResult : BaseResult {
        public List<ListHistoryTournamentsSingleResult> Tournaments;
        
        public ListHistoryTournamentsResult() {
            this.Tournaments = new List<ListHistoryTournamentsSingleResult>();
        }
    }
}
