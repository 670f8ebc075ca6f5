/*
 * Parses the ladder reply: rows are split on "|", the first row goes to MyPlayer and the rest to
 * Players, and ParsePlayer splits each row on "#". The reply "5" is shown as a player-not-found
 * error; any other unflagged reply counts as success even when it holds no rows.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online.Parser;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class LadderPlayersParser
    {
        public static LadderPlayersResult ParseResult(DownloadStringCompletedEventArgs e)
        {
            LadderPlayersResult result = new LadderPlayersResult();

            string content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2);

            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);

                if (!result.HasError)
                {
                    if (content != MPConsts.LADDER_PLAYERS_RESULT_NOT_FOUND)
                    {
                        result.IsOk = true;

                        // Empty rows from doubled, leading or trailing "|" are dropped, so "|a"
                        // still gives "a" as the first row; a whitespace-only row survives this
                        // split.
                        string[] rows = content.Split(new string[] { MPConsts.LINE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

                        if (rows.Length > 0)
                        {
                            //PARSE MY PLAYER
                            result.MyPlayer = ParsePlayer(rows[0]);
                        }
                        
                        //PARSE PLAYERS
                        for (int i = 1; i < rows.Length; i ++)
                        {
                            // The loop starts at 1 so the MyPlayer row is not also listed;
                            // whitespace-only rows are skipped here.
                            if (!string.IsNullOrWhiteSpace(rows[i]))
                            {
                                result.Players.Add(ParsePlayer(rows[i]));
                            }
                        }
                    }
                    else
                    {
                        result.HasError = true;

                        result.ErrorMessage = CDRes.on_playerdetails_err_not_found;
                    }
                }                
            }

            return result;
        }

        /// <summary>
        /// A row with fewer than nine fields gives a result with default values instead of an
        /// error, so a short row still shows up in the list. Fields come in order: rank, name,
        /// device type, points, then played, won, lost, draw and expired counts; for example,
        /// "3#P1#wp8#900#10#6#3#1#0" is rank 3 with 6 wins.
        /// </summary>
        private static LadderPlayersSingleResult ParsePlayer(string content)
        {
            LadderPlayersSingleResult result = new LadderPlayersSingleResult();

            string[] res = content.Split(new string[] { MPConsts.STD_SEPARATOR }, StringSplitOptions.None);
            if (res.Length >= 9)
            {
                int iCount = 0;

                result.PlayerRank = MPHelper.ConvertServerToInt(res[iCount++]);
                result.PlayerName = res[iCount++];
                result.DeviceType = res[iCount++];
                result.PointsAmount = MPHelper.ConvertServerToInt(res[iCount++]);

                result.CountPlayed = MPHelper.ConvertServerToInt(res[iCount++]);
                result.CountWon = MPHelper.ConvertServerToInt(res[iCount++]);
                result.CountLost = MPHelper.ConvertServerToInt(res[iCount++]);
                result.CountDraw = MPHelper.ConvertServerToInt(res[iCount++]);
                result.CountExpired = MPHelper.ConvertServerToInt(res[iCount++]);
            }
            return result;
        }                           
    }
}
