/*
 * Checks the reply to an upload of store amounts. Only CommonParser's HTTP and generic checks
 * decide the outcome: when they raise no error or cancellation, IsOk is set without reading the
 * body.
 */
using System.Net;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
	public class StoreAmountsParser
	{
		public static StoreAmountsResult ParseResult(UploadStringCompletedEventArgs e)
		{
			var result = new StoreAmountsResult();
			var content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_STD);
			//no error
			if (!result.IsCancelled && !result.HasError)
			{
				CommonParser.ParseResult(content, result);
				//no error
				if (!result.HasError) 
				{
					//ok (ignoring content)
					result.IsOk = true;
				}
			}
			return result;
		}
	}
}
