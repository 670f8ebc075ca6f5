/*
 * Turns the server's reply to a result upload into a SubmitTournamentResultResult, after the
 * shared transport and server-error checks. "8" marks expiry, "6" a worse result, "7" success, and
 * any other reply an unexpected-data error.
 */
using System;
using System.Net;

using Zenvodor.CrazyDrivingBase.Online.Entity;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class SubmitTournamentResultParser
    {
        public static SubmitTournamentResultResult ParseResult(UploadStringCompletedEventArgs e)
        {
            SubmitTournamentResultResult result = new SubmitTournamentResultResult();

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
            else if (httpResult == "6")
            {
                result.IsResultWorse = true;
            }
            else if (httpResult == "7")
            {
                // Here "7" means success, while JoinTournamentParser reads the same code as
                // another tournament in progress, so codes only have meaning for their own
                // request.
                result.IsOk = true;
            }
            else
            {
                result.HasError = true;
                result.ErrorMessage = Res.Strings.CDRes.online_err_unexpected_data + Environment.NewLine + Res.Strings.CDRes.online_err_tryagain;
            }

            return result;
        }




    }
}
