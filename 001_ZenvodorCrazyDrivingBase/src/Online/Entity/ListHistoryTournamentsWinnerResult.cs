/*
 * One winner row of a history tournament. The list item shows PlayerName and Result, shows
 * GoldWinner or PointsWinner depending on the tournament's price type, and passes
 * TournamentPlayerId to the player-detail dialog on tap.
 */
using System;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Domain;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class ListHistoryTournamentsWinnerResult {
        public bool IsMe;
        public String TournamentId;
        public String TournamentWinnerId;
        public String TournamentPlayerId;
        public int WinnerIndex;
        public int GoldWinner;
        public int PointsWinner;
        public bool HasResult;
        public long Result;
        public string ResultVehicleCode;
        public String PlayerName;
        public int PlayerPointsAmount;
        public String PlayerDeviceType;
    }
}
