/*
 * Builds the request parameters for submitting a tournament result. The constructor stores the
 * tournament, callers fill in the result and vehicle fields, and then GetEncodedParams joins them
 * into one string.
 */
using Zenvodor.CrazyDrivingBase.Domain;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class SubmitTournamentResultParams {
		public OnlineTournament Tournament;
		public long ResultValue;
		
		public string VehicleCode;
		public string VehicleConfigData;
		public string TuningConfigName;
		public string TuningConfigData;
		
		public SubmitTournamentResultParams(OnlineTournament tournament) {
			this.Tournament = tournament;
		}
		
		/// <summary>
		/// Tournament must be non-null. Values are appended as they are, after the keys a to g, and
		/// a null string field contributes an empty value.
		/// </summary>
		public string GetEncodedParams() {
			return
				"a=" + this.Tournament.TournamentId +
				"&b=" + this.Tournament.MyTournamentPlayerId +
				"&c=" + this.ResultValue +
				"&d=" + this.VehicleCode +
				"&e=" + this.VehicleConfigData +
				"&f=" + this.TuningConfigName +
				"&g=" + this.TuningConfigData;
		}
		
    }
}
