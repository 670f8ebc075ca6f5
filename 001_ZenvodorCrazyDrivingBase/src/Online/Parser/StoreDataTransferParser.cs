/*
 * Turns the HTTP response of a store data upload into a StoreDataTransferResult. Transport and
 * common checks run first, and only a body of exactly "1" counts as success. The result is
 * returned in every case, so callers read its flags.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class StoreDataTransferParser
    {
        public static StoreDataTransferResult ParseResult(UploadStringCompletedEventArgs e)
        {
            var result = new StoreDataTransferResult();
            string content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_STD);

            if(!result.IsCancelled && !result.HasError)
            {
                CommonParser.ParseResult(content, result);
                if(!result.HasError)
                {
                    //expected value: "1"
                    if(content == "1")
                    {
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
