/*
 * One history-tournament entry: the OnlineTournament data plus a status time, a winner flag and
 * per-winner rows. WinnersResults starts empty, so the list item's winner loop runs zero times
 * when no rows are added.
 */
using System;
using System.Collections.Generic;
using Zenvodor.CrazyDrivingBase.Online.Entity;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class ListHistoryTournamentsSingleResult : OnlineTournament {
        public DateTime TournamentStatusTime;
        public bool HasWinner;
        public List<ListHistoryTournamentsWinnerResult> WinnersResults;
        
        public ListHistoryTournamentsSingleResult() {
            this.WinnersResults = new List<ListHistoryTournamentsWinnerResult>();
        }
    }
}
