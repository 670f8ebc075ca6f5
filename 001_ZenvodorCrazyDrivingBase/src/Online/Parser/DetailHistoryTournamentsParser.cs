using System;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using System.Net;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
public class DetailHistoryTournamentsParser
{
	public static DetailHistoryTournamentsResult ParseResult(DownloadStringCompletedEventArgs e) {
	    DetailHistoryTournamentsResult r = new DetailHistoryTournamentsResult();
		
		// Reads the HTTP reply into the result, with 1000000 passed as a limit.
		string responseContent = CommonParser.ParseHttpResult(e, r, 1000000);
		
		if (r.IsCancelled || r.HasError) {
		    return r;
		}
		
		CommonParser.ParseResult(responseContent, r);
		if (r.HasError) {
		    return r;
		}
		
		// The reply "5" means the player was not found.
		if (responseContent != "5") {
		    // Fields are '#'-separated in fixed order; extra fields beyond seven are ignored.
		    string[] resParts = responseContent.Split(new string[] { "#" }, StringSplitOptions.None);

		    if (resParts.Length >= 7) {
		        int i = 0;

                r.IsMe = MPHelper.ConvertServerToBool(resParts[i++]);
		        r.ResultVehicleCode = resParts[i++];
		        r.ResultVehicleConfigData = resParts[i++];
		        r.ResultTuningConfigName = resParts[i++];

                r.PlayerName = resParts[i++];
		        r.PlayerPointsAmount = MPHelper.ConvertServerToInt(resParts[i++]);
		        r.PlayerDeviceType = resParts[i++];
		
		        r.IsOk = true;
		    } else {
		        // Fewer than seven fields is reported as unexpected data.
		        r.HasError = true;
		        r.ErrorMessage = Res.Strings.CDRes.online_err_unexpected_data + System.Environment.NewLine + Res.Strings.CDRes.online_err_tryagain;
		    }
		} else {
		    r.HasError = true;
		    r.ErrorMessage = Res.Strings.CDRes.on_playerdetails_err_not_found;
		}

		return r;
	}
}
}
