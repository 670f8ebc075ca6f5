/*
 * Parses the create-challenge reply, expected as "id#playerId#minutes", into a
 * CreateChallengeResult after the shared HTTP and error-code checks.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online.Parser;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class CreateChallengeParser
    {
        public static CreateChallengeResult ParseResult(DownloadStringCompletedEventArgs e)
        {
            CreateChallengeResult result = new CreateChallengeResult();

            string content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_STD);            

            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);

                if (!result.HasError)
                {
                    // For "12#34#60" this sets ChallengeId "12", ChallengePlayerId "34" and
                    // ChallengeExpireTimeMinutes 60. Fields past the third are ignored, and a
                    // non-numeric minutes value becomes 0. Fewer than three fields, such as a bare
                    // "1", counts as unexpected data.
                    string[] res = content.Split(new string[] { MPConsts.STD_SEPARATOR }, StringSplitOptions.None);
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
            }

            return result;
        }               
    }
}
