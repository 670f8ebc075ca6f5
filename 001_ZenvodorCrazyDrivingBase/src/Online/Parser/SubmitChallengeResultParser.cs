/*
 * Interprets the reply to a challenge-result upload by mapping three bare codes to flags on the
 * result. Any other body is treated as unexpected data.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
	public class SubmitChallengeResultParser
	{
		public static SubmitChallengeResultResult ParseResult(UploadStringCompletedEventArgs e)
		{
			var result = new SubmitChallengeResultResult();
			var content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_STD);
			//no error
			if (!result.IsCancelled && !result.HasError)
			{
				CommonParser.ParseResult(content, result);
				//no error
				if (!result.HasError) 
				{
					//challenge have expired
					if (content == "8") {
						// This case sets neither IsOk nor HasError, so only IsExpired marks it.
						result.IsExpired = true;
					} else if (content == "7") {
						result.IsOk = true;
						// Codes "7" and "6" both succeed and differ only in IsChallengeClosed.
						result.IsChallengeClosed = false;
					} else if (content == "6") {
						result.IsOk = true;
						result.IsChallengeClosed = true;
					} else {
						result.HasError = true;
						result.ErrorMessage = CDRes.online_err_unexpected_data + Environment.NewLine +
							CDRes.online_err_tryagain;
					}
				}
			}
			return result;
		}
	}
}
