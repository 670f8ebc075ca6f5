/*
 * Parses the challenge history list, where each "|" row is tagged: "och" rows become challenges,
 * and "ocpl" rows become player results attached to the challenge with the same ChallengeId. A
 * player row only searches challenges already parsed, so it is kept only when its challenge row
 * came earlier in the reply. The reply "5" gives a successful, empty result rather than an error.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online.Parser;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Engine;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class ListHistoryChallengesParser
    {
        public static ListHistoryChallengesResult ParseResult(DownloadStringCompletedEventArgs e)
        {
            ListHistoryChallengesResult result = new ListHistoryChallengesResult();

            string content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2);

            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);

                if (!result.HasError)
                {
                    // IsOk is set before any row is read, so malformed or unknown rows are only
                    // skipped and never turn the result into a failure.
                    result.IsOk = true;

                    if (content != MPConsts.HISTORY_LIST_RESULT_NO_DATA)
                    {
                        string[] rows = content.Split(new string[] { MPConsts.LINE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = 0; i < rows.Length; i++)
                        {
                            if (result.HasError)
                                break;

                            // The comparison is case-sensitive, so rows tagged "OCH" or "OCPL"
                            // match neither test and are ignored.
                            if (rows[i].StartsWith(MPConsts.HISTORY_LIST_RESULT_CH))
                            {
                                ParseChallenge(rows[i], result);
                            }
                            else if (rows[i].StartsWith(MPConsts.HISTORY_LIST_RESULT_CH_PLAYERS))
                            {
                                ParseChallengePlayer(rows[i], result);
                            }
                        }
                    }
                }
            }

            return result;
        }               
        
        /// <summary>
        /// Index 0 holds the "och" tag, so reading starts at 1, and thirteen fields are needed for
        /// the twelve values; shorter rows are skipped without error. Dates become local time, and
        /// unparsable numbers become 0.
        /// </summary>
        private static void ParseChallenge(string content, ListHistoryChallengesResult result)
        {
            string[] res = content.Split(new string[] { MPConsts.STD_SEPARATOR }, StringSplitOptions.None);
            if (res.Length >= 13)
            {
                int iCount = 1;

                ListHistoryChallengesSingleResult singleResult = new ListHistoryChallengesSingleResult();

                singleResult.ChallengeId = res[iCount++];
                singleResult.ChallengeStatusTime = MPHelper.ConvertServerToLocalDate(res[iCount++]);
                singleResult.RaceType = res[iCount++];
                singleResult.Stage = LevelHelper.GetStageByCode(res[iCount++]);
                singleResult.ChallengePriceType = res[iCount++];
                singleResult.GoldPrice = MPHelper.ConvertServerToInt(res[iCount++]);
                singleResult.PointsPrice = MPHelper.ConvertServerToInt(res[iCount++]);
                singleResult.IsDrawResult = MPHelper.ConvertServerToBool(res[iCount++]);
                singleResult.IsPlayersExpired = MPHelper.ConvertServerToBool(res[iCount++]);
                singleResult.WinnerChallengePlayerId = res[iCount++];
                singleResult.WinnerAssignedGold = MPHelper.ConvertServerToInt(res[iCount++]);
                singleResult.WinnerAssignedPoints = MPHelper.ConvertServerToInt(res[iCount++]);

                result.Challenges.Add(singleResult);
            }
        }

        /// <summary>
        /// Also skips the tag at index 0, so eleven fields are needed for ten values; for example,
        /// "ocpl#1#c7#p3#..." gives IsMe true, ChallengeId "c7" and ChallengePlayerId "p3".
        /// </summary>
        private static void ParseChallengePlayer(string content, ListHistoryChallengesResult result)
        {
            string[] res = content.Split(new string[] { MPConsts.STD_SEPARATOR }, StringSplitOptions.None);
            if (res.Length >= 11)
            {
                int iCount = 1;

                ListHistoryChallengesPlayerResult playerResult = new ListHistoryChallengesPlayerResult();

                playerResult.IsMe = MPHelper.ConvertServerToBool(res[iCount++]);
                playerResult.ChallengeId = res[iCount++];
                playerResult.ChallengePlayerId = res[iCount++];
                playerResult.JoinTime = MPHelper.ConvertServerToLocalDate(res[iCount++]);
                playerResult.HasResult = MPHelper.ConvertServerToBool(res[iCount++]);
                playerResult.Result = MPHelper.ConvertServerToLong(res[iCount++]);
                playerResult.ResultVehicleCode = res[iCount++];
                playerResult.PlayerName = res[iCount++];
                playerResult.PlayerPointsAmount = MPHelper.ConvertServerToInt(res[iCount++]);
                playerResult.PlayerDeviceType = res[iCount++];

                // Adds the player only to the first challenge with an equal ChallengeId; when none
                // matches, the parsed player is discarded.
                foreach(ListHistoryChallengesSingleResult singleRes in result.Challenges)
                {
                    if (singleRes.ChallengeId == playerResult.ChallengeId)
                    {
                        singleRes.PlayersResults.Add(playerResult);
                        break;
                    }
                }
            }
        }        
    }
}
