/*
 * A BaseChallenge specialised as a tournament. Its type flags report only IsTournament as true,
 * and it carries entry prices, expiry, the player's own result and the prize winners.
 */
using System;
using System.Collections.Generic;
using Zenvodor.CrazyDrivingBase.Domain;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class OnlineTournament : BaseChallenge {
        
		public string TournamentId;
		/// <summary>
		/// "g" makes the gold price and prize apply; any other value falls back to points, as the
		/// list item's helpers show.
		/// </summary>
		public string TournamentPriceType { get; set; }
		public int GoldPrice { get; set; }
		public int PointsPrice { get; set; }
		public DateTime ExpireTime { get; set; }
		public bool HasResult { get; set; }
		public long Result { get; set; }
		public string MyTournamentPlayerId;
		public List<OnlineTournamentWinner> Winners;
		
		public override Boolean IsSinglePlayer { get { return false; } }
		public override Boolean IsTuningTest { get { return false; } }
		public override Boolean IsOnline { get { return false; } }
		public override Boolean IsTournament { get { return true; } }
		
        public OnlineTournament() {
            this.Winners = new List<OnlineTournamentWinner>();
        }
        
		/// <summary>
		/// Two tournaments are equal when their TournamentId strings match, so two tournaments with
		/// null ids also compare equal.
		/// </summary>
		public override bool Equals(object obj) {
			return obj != null && obj is OnlineTournament && this.TournamentId == ((OnlineTournament)obj).TournamentId;
		}
    }
}
