/*
 * Ladder ranking result. MyPlayer holds the requesting player's row and Players the listed rows,
 * each with rank, points, device type and match counts.
 */
using System.Collections.Generic;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class LadderPlayersResult : BaseResult
    {
        public LadderPlayersSingleResult MyPlayer;
        public List<LadderPlayersSingleResult> Players;

        public LadderPlayersResult()
        {
            // Players starts empty rather than null, so callers can iterate it without a check.
            this.Players = new List<LadderPlayersSingleResult>();
        }
    }

    public class LadderPlayersSingleResult
    {
        public int PlayerRank;
        public string PlayerName;
        public string DeviceType;
        public int PointsAmount;
        public int CountPlayed;
        public int CountWon;
        public int CountLost;
        public int CountDraw;
        public int CountExpired;
    }
}
