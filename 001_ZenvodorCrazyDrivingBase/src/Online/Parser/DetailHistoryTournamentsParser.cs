/*
 * Turns the HTTP response for one history-tournament player's details into a
 * DetailHistoryTournamentsResult. Cancellation and transport errors are checked first, then the
 * common status parse, then the body is split on '#' and read in fixed order. A body equal to "5"
 * becomes a not-found error. Fewer than seven fields become an unexpected-data error. IsOk is set
 * only after all seven fields are read.
 */
using System;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using System.Net;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
public class DetailHistoryTournamentsParser
{
	public static DetailHistoryTournamentsResult ParseResult(DownloadStringCompletedEventArgs e) {
	    DetailHistoryTournamentsResult result = new DetailHistoryTournamentsResult();
		
		string responseContent = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2);
		
		if (result.IsCancelled || result.HasError) {
		    return result;
		}
		
		CommonParser.ParseResult(responseContent, result);
		if (result.HasError) {
		    return result;
		}
		
		if (responseContent != "5") {
		    string[] resParts = responseContent.Split(new string[] { "#" }, StringSplitOptions.None);

		    // Fields beyond the seventh are ignored. Empty fields between '#' separators are kept,
		    // so positions do not shift.
		    if (resParts.Length >= 7) {
		        int i = 0;

                result.IsMe = MPHelper.ConvertServerToBool(resParts[i++]);
		        result.ResultVehicleCode = resParts[i++];
		        result.ResultVehicleConfigData = resParts[i++];
		        result.ResultTuningConfigName = resParts[i++];

                result.PlayerName = resParts[i++];
		        result.PlayerPointsAmount = MPHelper.ConvertServerToInt(resParts[i++]);
		        result.PlayerDeviceType = resParts[i++];
		
		        result.IsOk = true;
		    } else {
		        result.HasError = true;
		        result.ErrorMessage = Res.Strings.CDRes.online_err_unexpected_data + System.Environment.NewLine + Res.Strings.CDRes.online_err_tryagain;
		    }
		} else {
		    result.HasError = true;
		    result.ErrorMessage = Res.Strings.CDRes.on_playerdetails_err_not_found;
		}

		return result;
	}
}
}
