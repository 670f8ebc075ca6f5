/*
 * Login response: the player's id, pass code and name, request and app flags, any open challenge
 * or tournament, balance changes to apply, the available challenge types, an optional info
 * message, and data-transfer flags.
 */
using System.Collections.Generic;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class LoginResult : BaseResult
    {
        public string PlayerId { get; set; }
        public string PassCode { get; set; }
        public string PlayerName { get; set; }
        public bool IsResendRequested { get; set; }
        public bool IsFreeApp { get; set; }

        public OnlineChallenge OpenChallenge { get; set; }
        public OnlineTournament OpenTournament { get; set; }

        public List<OnlineChangeAmount> ChangeAmounts { get; set; }
        public List<OnlineChallenge> ChallengeTypes { get; set; }

		public InfoMessage InfoMessage { get; set; }

		public LoginResultDataTransfer DataTransfer { get; set; }

        /// <summary>
        /// Defaults: open challenge, tournament and message are null, both lists are empty, and
        /// DataTransfer exists with all four flags false. Only those three single references need
        /// null checks.
        /// </summary>
        public LoginResult()
        {
            this.OpenChallenge = null;
            this.OpenTournament = null;
            this.InfoMessage = null;
            this.ChangeAmounts = new List<OnlineChangeAmount>();
            this.ChallengeTypes = new List<OnlineChallenge>();

            this.DataTransfer = new LoginResultDataTransfer();
        }
    }

	public class LoginResultDataTransfer
	{
		public bool IsBoth{ get; set; }
		public bool IsRemote{ get; set; }
		public bool IsLocal{ get; set; }
		public bool IsBlockLogin{ get; set; }
	}
}
