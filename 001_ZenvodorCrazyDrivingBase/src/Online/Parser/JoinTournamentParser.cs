/*
 * Turns the server's reply to a join request into a JoinTournamentResult. Transport and cancel
 * checks come first, then the shared server-error checks. After that, the replies "8" and "7" mark
 * an expired tournament or another tournament in progress, and any other reply is read as
 * "id#playerId".
 */
using System;
using System.Net;

using Zenvodor.CrazyDrivingBase.Online.Entity;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class JoinTournamentParser
    {
        public static JoinTournamentResult ParseResult(DownloadStringCompletedEventArgs e)
        {
            JoinTournamentResult result = new JoinTournamentResult();

            string httpResult = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_STD);
            if (result.IsCancelled || result.HasError)
                return result;

            CommonParser.ParseResult(httpResult, result);
            if (result.HasError)
                return result;

            if (httpResult == "8")
            {
                result.IsExpired = true;
            }
            else if (httpResult == "7")
            {
                result.IsPlayingOtherTournament = true;
            }
            else
            {
                // Example: "42#1001" gives TournamentId "42" and TournamentPlayerId "1001". Fields
                // after the second are ignored, and a reply with no '#' becomes an unexpected-data
                // error.
                string[] headers = httpResult.Split(new string[] { "#" }, StringSplitOptions.None);
                if (headers.Length >= 2)
                {
                    result.TournamentId = headers[0];
                    result.TournamentPlayerId = headers[1];
                    result.IsOk = true;
                }
                else
                {
                    result.HasError = true;
                    result.ErrorMessage = Res.Strings.CDRes.online_err_unexpected_data + Environment.NewLine + Res.Strings.CDRes.online_err_tryagain;
                }
            }

            return result;
        }

    }
}
