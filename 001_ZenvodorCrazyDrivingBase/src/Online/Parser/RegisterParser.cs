/*
 * Parses a registration reply into a RegisterResult. After CommonParser's checks, two bare codes
 * become localized errors and any other body is taken as the new player id.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
	public class RegisterParser
	{
		public static RegisterResult ParseResult(DownloadStringCompletedEventArgs e)
		{
			var result = new RegisterResult();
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
						result.ErrorMessage = CDRes.online_err_server_error + Environment.NewLine +
							CDRes.online_err_tryagain;
					} else {
						//ok -> returns the id
						result.PlayerId = content;
						result.IsOk = true;
					}
				}
			}
			return result;
		}
	}
}
