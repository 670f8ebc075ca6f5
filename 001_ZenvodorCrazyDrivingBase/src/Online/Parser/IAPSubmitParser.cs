/*
 * Checks the reply to an uploaded purchase receipt: after the shared HTTP and error-code checks,
 * only the exact reply "1" marks it successful.
 */
using System.Net;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online.Parser;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class IAPSubmitParser
    {
        public static IAPSubmitResult ParseResult(UploadStringCompletedEventArgs e)
        {
            IAPSubmitResult result = new IAPSubmitResult();            

            string content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_STD);

            if (!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);

                if (!result.HasError)
                {
                    if (content == MPConsts.STD_RESULT_OK)
                    {
                        result.IsOk = true;
                    }
                    else
                    {
                        // Any other unflagged reply, such as "0", becomes a server error without
                        // the try-again line other parsers add.
                        result.HasError = true;
                        result.ErrorMessage = CDRes.online_err_server_error;
                    }
                }
            }

            return result;
        }               
    }
}
