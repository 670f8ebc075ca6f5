/*
 * Gold and points prize amounts for one winner position of a tournament.
 */
namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class OnlineTournamentWinner {
		public string TournamentId { get; set; }
		public int WinnerIndex { get; set; }
		public int GoldWinner { get; set; }
		public int PointsWinner { get; set; }
    }
}
