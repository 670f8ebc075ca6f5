/*
 * Reads the list of past tournaments. The reply is split on '|' into records: those starting with
 * "TMT" become tournaments, and those starting with "TWIN" become winner entries attached to the
 * tournament with the same id. Records are handled in reply order, so a winner can only attach to
 * a tournament whose record came earlier. Inside each record, fields are split on '#' and read by
 * position.
 */
using System;
using System.Net;

using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Engine;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class ListHistoryTournamentsParser
    {
        public static ListHistoryTournamentsResult ParseResult(DownloadStringCompletedEventArgs e)
        {
            ListHistoryTournamentsResult result = new ListHistoryTournamentsResult();

            // Uses the LEV2 response size limit instead of the STD limit used by the join and
            // submit parsers.
            string httpResult = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2);
            if (result.IsCancelled || result.HasError)
                return result;

            CommonParser.ParseResult(httpResult, result);
            if (result.HasError)
                return result;

            // IsOk is set before any record is read, so a reply of exactly "5", or one with no
            // recognised records, ends as OK with no tournaments added here.
            result.IsOk = true;
            if (httpResult != "5")
            {
                // Empty pieces from "||" or a trailing '|' are dropped, and records with any other
                // prefix are skipped.
                string[] lines = httpResult.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < lines.Length; i++)
                {
                    // Stops at the first record after the result has been flagged with an error.
                    if (result.HasError)
                        break;

                    if (lines[i].StartsWith("TMT"))
                        ParseTournament(lines[i], result);
                    else if (lines[i].StartsWith("TWIN"))
                        ParseTournamentWinner(lines[i], result);
                }
            }

            return result;
        }


        /// <summary>
        /// Needs at least 11 fields: the "TMT" marker at index 0, which k = 1 skips, and then ten
        /// values in fixed order. Shorter records are dropped silently, and extra fields are
        /// ignored.
        /// </summary>
        private static void ParseTournament(string content, ListHistoryTournamentsResult result)
        {
            string[] tmtInfos = content.Split(new string[] { "#" }, StringSplitOptions.None);
            if (tmtInfos.Length >= 11)
            {
                int k = 1;
                ListHistoryTournamentsSingleResult tmt = new ListHistoryTournamentsSingleResult();

                tmt.TournamentId = tmtInfos[k++];
                tmt.TournamentStatusTime = MPHelper.ConvertServerToLocalDate(tmtInfos[k++]);
                tmt.RaceType = tmtInfos[k++];
                tmt.Stage = LevelHelper.GetStageByCode(tmtInfos[k++]);
                tmt.AllowedVehicleClass = tmtInfos[k++];
                tmt.AllowedVehicleLevel = MPHelper.ConvertServerToInt(tmtInfos[k++]);
                tmt.TournamentPriceType = tmtInfos[k++];
                tmt.GoldPrice = MPHelper.ConvertServerToInt(tmtInfos[k++]);
                tmt.PointsPrice = MPHelper.ConvertServerToInt(tmtInfos[k++]);
                tmt.HasWinner = MPHelper.ConvertServerToBool(tmtInfos[k++]);

                result.Tournaments.Add(tmt);
            }
        }

        /// <summary>
        /// Needs at least 14 fields, the marker plus thirteen values. Only the first tournament
        /// with an equal TournamentId gets the winner; if none matches, the winner is discarded.
        /// </summary>
        private static void ParseTournamentWinner(string content, ListHistoryTournamentsResult result)
        {
            string[] winnerInfos = content.Split(new string[] { "#" }, StringSplitOptions.None);
            if (winnerInfos.Length >= 14)
            {
                int k = 1;
                ListHistoryTournamentsWinnerResult winner = new ListHistoryTournamentsWinnerResult();

                winner.IsMe = MPHelper.ConvertServerToBool(winnerInfos[k++]);
                winner.TournamentId = winnerInfos[k++];
                winner.TournamentWinnerId = winnerInfos[k++];
                winner.TournamentPlayerId = winnerInfos[k++];
                winner.WinnerIndex = MPHelper.ConvertServerToInt(winnerInfos[k++]);
                winner.GoldWinner = MPHelper.ConvertServerToInt(winnerInfos[k++]);
                winner.PointsWinner = MPHelper.ConvertServerToInt(winnerInfos[k++]);
                winner.HasResult = MPHelper.ConvertServerToBool(winnerInfos[k++]);
                winner.Result = MPHelper.ConvertServerToLong(winnerInfos[k++]);
                winner.ResultVehicleCode = winnerInfos[k++];
                winner.PlayerName = winnerInfos[k++];
                winner.PlayerPointsAmount = MPHelper.ConvertServerToInt(winnerInfos[k++]);
                winner.PlayerDeviceType = winnerInfos[k++];

                foreach (var tmt in result.Tournaments)
                {
                    if (tmt.TournamentId == winner.TournamentId)
                    {
                        tmt.WinnersResults.Add(winner);
                        break;
                    }
                }
            }
        }



    }
}
