/*
 * Reads the list of open tournaments. The reply is split on '|' into records: "TMT" records become
 * OnlineTournament entries, and "TWIN" records become winner entries added to the Winners of the
 * tournament with the same id. Since records are handled in order, a winner record must follow its
 * tournament's record to be kept. A reply of exactly "5" skips record parsing but still counts as
 * OK.
 */
using System;
using System.Net;

using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Engine;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class ListOpenTournamentsParser
    {
        public static ListOpenTournamentsResult ParseResult(DownloadStringCompletedEventArgs e)
        {
            ListOpenTournamentsResult result = new ListOpenTournamentsResult();

            string httpResult = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2);
            if (result.IsCancelled || result.HasError)
                return result;

            CommonParser.ParseResult(httpResult, result);
            if (result.HasError)
                return result;

            // OK is set before any record is read, so a reply with no recognised records still
            // succeeds.
            result.IsOk = true;
            if (httpResult != "5")
            {
                string[] lines = httpResult.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < lines.Length; i++)
                {
                    // Stops parsing at the first record after the result has been flagged with an
                    // error.
                    if (result.HasError)
                        break;
                         
                    if (lines[i].StartsWith("TMT"))
                        ParseOpenTournament(lines[i], result);
                    else if (lines[i].StartsWith("TWIN"))
                        ParseOpenTournamentWinners(lines[i], result);
                }
            }

            return result;
        }


        private static void ParseOpenTournament(string content, ListOpenTournamentsResult result)
        {
            string[] tmtInfos = content.Split(new string[] { "#" }, StringSplitOptions.None);
            // Needs at least 11 fields: the marker at index 0, skipped by k = 1, and then ten
            // values. Shorter records are dropped silently.
            if (tmtInfos.Length >= 11)
            {
                int k = 1;
                OnlineTournament tmt = new OnlineTournament();

                tmt.TournamentId = tmtInfos[k++];
                tmt.RaceType = tmtInfos[k++];
                tmt.Stage = LevelHelper.GetStageByCode(tmtInfos[k++]);
                tmt.AllowedVehicleClass = tmtInfos[k++];
                tmt.AllowedVehicleLevel = MPHelper.ConvertServerToInt(tmtInfos[k++]);
                tmt.TournamentPriceType = tmtInfos[k++];
                tmt.GoldPrice = MPHelper.ConvertServerToInt(tmtInfos[k++]);
                tmt.PointsPrice = MPHelper.ConvertServerToInt(tmtInfos[k++]);
                int limitTimeElapsed = MPHelper.ConvertServerToInt(tmtInfos[k++]);
                // The limit arrives as whole seconds, and TimeSpan normalises it, so 3725 becomes
                // 1 hour, 2 minutes and 5 seconds.
                tmt.LimitTimeElapsed = new TimeSpan(0, 0, limitTimeElapsed);
                tmt.ExpireTime = MPHelper.ConvertServerToLocalDate(tmtInfos[k++]);

                result.Tournaments.Add(tmt);
            }
        }

        /// <summary>
        /// Needs at least 5 fields: the marker plus four values. The winner goes to the first
        /// already-parsed tournament with an equal id, or is discarded if none matches.
        /// </summary>
        private static void ParseOpenTournamentWinners(string content, ListOpenTournamentsResult result)
        {
            string[] winnerInfos = content.Split(new string[] { "#" }, StringSplitOptions.None);
            if (winnerInfos.Length >= 5)
            {
                int k = 1;
                OnlineTournamentWinner winner = new OnlineTournamentWinner();

                winner.TournamentId = winnerInfos[k++];
                winner.WinnerIndex = MPHelper.ConvertServerToInt(winnerInfos[k++]);
                winner.GoldWinner = MPHelper.ConvertServerToInt(winnerInfos[k++]);
                winner.PointsWinner = MPHelper.ConvertServerToInt(winnerInfos[k++]);

                foreach (var tmt in result.Tournaments)
                {
                    if (tmt.TournamentId == winner.TournamentId)
                    {
                        tmt.Winners.Add(winner);
                        break;
                    }
                }
            }
        }


    }
}
