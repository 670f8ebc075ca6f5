/*
 * Parses the join-challenge reply into a JoinChallengeResult after the shared HTTP and error-code
 * checks, using the same "id#playerId#minutes" shape as the create reply.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online.Parser;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class JoinChallengeParser
    {
        public static JoinChallengeResult ParseResult(DownloadStringCompletedEventArgs e)
        {
            JoinChallengeResult result = new JoinChallengeResult();

            string content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_STD);

            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);

                if (!result.HasError)
                {
                    // The closed reply "8" sets IsClosed instead of HasError and leaves IsOk
                    // unset, so callers have to check IsClosed on its own.
                    if (content != MPConsts.JOIN_CHALLENGE_RESULT_CLOSED)
                    {
                        string[] res = content.Split(new string[] { MPConsts.STD_SEPARATOR }, StringSplitOptions.None);
                        // For example, "12#35#45" gives ChallengeId "12", ChallengePlayerId "35"
                        // and 45 minutes; fewer than three fields is unexpected data.
                        if (res.Length >= 3)
                        {
                            result.ChallengeId = res[0]; result.ChallengePlayerId = res[1]; result.ChallengeExpireTimeMinutes = MPHelper.ConvertServerToInt(res[2]);

                            result.IsOk = true;
                        }
                        else
                        {
                            result.HasError = true;
                            result.ErrorMessage = CDRes.online_err_unexpected_data + Environment.NewLine + CDRes.online_err_tryagain;
                        }
                    }
                    else
                    {
                        result.IsClosed = true;
                    }
                }
            }

            return result;
        }               
    }
}
