/*
 * History of challenges built on OnlineChallenge. OnlineChallenge marks a challenge as
 * online-only, compares challenges by id, and keeps the expiry both as an absolute time and as a
 * remaining span. The two forms are converted with UpdateExpireTime and UpdateTimeToExpire. Each
 * history entry adds the outcome (winner, draw, expiry, rewards) and one row per player with their
 * result and vehicle.
 */
using System;
using System.Collections.Generic;

using Zenvodor.CrazyDrivingBase.Domain;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class ListHistoryChallengesResult : BaseResult
    {
        public List<ListHistoryChallengesSingleResult> Challenges;

        public ListHistoryChallengesResult()
        {
            // Starts empty rather than null, so an answer with no history can be iterated.
            this.Challenges = new List<ListHistoryChallengesSingleResult>();
        }
    }

    public class OnlineChallenge : BaseChallenge
    {
        public string ChallengeId;

        public string ChallengePriceType { get; set; }
        public int GoldPrice { get; set; }
        public int PointsPrice { get; set; }

        public TimeSpan TimeToExpire { get; set; }
        public DateTime ExpireTime { get; set; }

        public string MyChallengePlayerId;

        /// <summary>
        /// Fixed flags: this challenge type is online only, never single player, tuning test or
        /// tournament.
        /// </summary>
        public override bool IsSinglePlayer { get { return false; } }
        public override bool IsTuningTest { get { return false; } }
        public override bool IsOnline { get { return true; } }
        public override bool IsTournament { get { return false; } }

        public override bool Equals(object obj)
        {
            // Only ChallengeId is compared. Null and objects that are not OnlineChallenge are
            // never equal.
            return obj != null && obj is OnlineChallenge && this.ChallengeId == ((OnlineChallenge)obj).ChallengeId;
        }

        /// <summary>
        /// Turns the remaining span into an absolute local time. For example, 30 minutes left at
        /// 10:00 gives 10:30.
        /// </summary>
        public void UpdateExpireTime() { this.ExpireTime = DateTime.Now.Add(this.TimeToExpire); }

        /// <summary>
        /// The reverse conversion: the span from now to ExpireTime, which becomes negative once
        /// that time has passed.
        /// </summary>
        public void UpdateTimeToExpire() { this.TimeToExpire = TimeSpan.FromTicks((this.ExpireTime - DateTime.Now).Ticks); }
    }

    public class ListHistoryChallengesSingleResult : OnlineChallenge
    {
        public DateTime ChallengeStatusTime;
        public bool IsDrawResult;
        public bool IsPlayersExpired;
        public string WinnerChallengePlayerId;
        public int WinnerAssignedGold;
        public int WinnerAssignedPoints;

        public List<ListHistoryChallengesPlayerResult> PlayersResults;

        public ListHistoryChallengesSingleResult()
        {
            // Starts empty rather than null.
            this.PlayersResults = new List<ListHistoryChallengesPlayerResult>();
        }
    }


    public class ListHistoryChallengesPlayerResult
    {
        public bool IsMe;
        public string ChallengeId;
        public string ChallengePlayerId;
        public DateTime JoinTime;
        public bool HasResult;
        public long Result;
        public string ResultVehicleCode;
        public string PlayerName;
        public int PlayerPointsAmount;
        public string PlayerDeviceType;
    }
}
