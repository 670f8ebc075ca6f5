/*
 * Holds open tournaments from a list request, with Tournaments started as an empty list rather
 * than null.
 */
using System.Collections.Generic;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class ListOpenTournamentsResult : BaseResult {
        public List<OnlineTournament> Tournaments;
        public ListOpenTournamentsResult()
        {
            this.Tournaments = new List<OnlineTournament>();
        }
    }
}
