/*
 * Parses the reply to a player-name update into an UpdatePlayerResult. After CommonParser's
 * checks, two bare codes become localized errors and any other body is taken as the confirmed
 * player name.
 */
using System.Net;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
	public class UpdatePlayerParser
	{
		public static UpdatePlayerResult ParseResult(DownloadStringCompletedEventArgs e)
		{
			var result = new UpdatePlayerResult();
			var content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_STD);
			//no error
			if (!result.IsCancelled && !result.HasError)
			{
				CommonParser.ParseResult(content, result);
				//no error
				if (!result.HasError) 
				{
					//player already exist
					if (content == "8") {
						result.HasError = true;
						result.ErrorMessage = CDRes.on_updateplayer_err_already_exist;
					} else if (content == "9") {
						result.HasError = true;
						result.ErrorMessage = CDRes.on_updateplayer_err_not_found;
					} else {
						//ok (considering the content is the playerName)
						result.PlayerName = content;
						result.IsOk = true;
					}
				}
			}
			return result;
		}
	}
}
