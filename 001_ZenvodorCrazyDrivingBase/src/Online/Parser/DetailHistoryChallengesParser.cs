/*
 * Parses one player's entry in a challenge's history detail after the shared HTTP and error-code
 * checks, using the largest size cap; the reply "5" is reported as a player-not-found error rather
 * than as an empty result.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online.Parser;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class DetailHistoryChallengesParser
    {
        public static DetailHistoryChallengesResult ParseResult(DownloadStringCompletedEventArgs e)
        {
            DetailHistoryChallengesResult result = new DetailHistoryChallengesResult();

            string content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2);

            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);

                if (!result.HasError)
                {
                    if (content != MPConsts.HISTORY_DTL_RESULT_NO_DATA)
                    {
                        // Fields are read in a fixed order: IsMe, vehicle code, vehicle config
                        // data, tuning config name, player name, points, device type. For example,
                        // "1#V2#cfg#T1#P1#120#wp8" gives IsMe true, player "P1" and 120 points.
                        // Extra fields are ignored, and fewer than seven is unexpected data.
                        string[] res = content.Split(new string[] { MPConsts.STD_SEPARATOR }, StringSplitOptions.None);

                        if (res.Length >= 7)
                        {
                            int iCount = 0;

                            result.IsMe = MPHelper.ConvertServerToBool(res[iCount++]);                            
                            result.ResultVehicleCode = res[iCount++];
                            result.ResultVehicleConfigData = res[iCount++];
                            result.ResultTuningConfigName = res[iCount++];
                            result.PlayerName = res[iCount++];
                            result.PlayerPointsAmount = MPHelper.ConvertServerToInt(res[iCount++]);
                            result.PlayerDeviceType = res[iCount++];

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
                        result.HasError = true;

                        result.ErrorMessage = CDRes.on_playerdetails_err_not_found;
                    }
                }
            }

            return result;
        }               
    }
}
