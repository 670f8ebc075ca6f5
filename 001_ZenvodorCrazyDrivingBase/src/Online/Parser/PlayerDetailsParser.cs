/*
 * Parses a player-details reply into a PlayerDetailsResult. After CommonParser's checks, the bare
 * code "5" means not found. Anything else is read as one "#"-separated record of name, points and
 * device type, optionally followed by vehicle data.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
	public class PlayerDetailsParser
	{
		public static PlayerDetailsResult ParseResult(DownloadStringCompletedEventArgs e)
		{
			var result = new PlayerDetailsResult();
			var content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2);
			//no error
			if (!result.IsCancelled && !result.HasError)
			{
				CommonParser.ParseResult(content, result);
				//no error
				if (!result.HasError) 
				{
					//player not found
					if (content == "5") {
						result.HasError = true;
						result.ErrorMessage = CDRes.on_playerdetails_err_not_found;
					} else {
						//parse attributes
						var attributes = content.Split(new string[] { "#" }, StringSplitOptions.None);
						if (attributes.Length >= 3)
						{
							//parse attributes
							int c = 0;
							result.PlayerName = attributes [c++];
							result.PlayerPointsAmount = MPHelper.ConvertServerToInt(attributes[c++]);
							result.PlayerDeviceType = attributes [c++];
							//result
							if (attributes.Length >= 6) 
							{
								result.ResultVehicleCode = attributes [c++];
								result.ResultVehicleConfigData = attributes [c++];
								result.ResultTuningConfigName = attributes [c++];
							}
							result.IsOk = true;
						}
						else 
						{
							result.HasError = true;
							result.ErrorMessage = CDRes.online_err_unexpected_data + Environment.NewLine +
								CDRes.online_err_tryagain;
						}
					}
				}
			}
			return result;
		}
	}
}
