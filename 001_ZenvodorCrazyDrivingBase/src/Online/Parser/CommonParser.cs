/*
 * First stage of each reply parser here: ParseHttpResult turns a completed WebClient download or
 * upload into the reply text and records cancellation, connection failure, an empty reply or an
 * oversized reply on the shared BaseResult. Callers run ParseResult only when the result is
 * neither cancelled nor failed, so it can rely on non-empty text; it flags the server's generic
 * error codes and custom messages. Any reply it leaves unflagged is left for the page-specific
 * parser to interpret.
 */
using System;
using System.Net;
using System.ComponentModel;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
    public class CommonParser
    {
        /// <summary>
        /// Reads e.Result only when e.Error is null; any exception thrown while reading it is
        /// reported as a connection error and returns null before the shared checks in the third
        /// overload run.
        /// </summary>
        public static string ParseHttpResult(DownloadStringCompletedEventArgs e, BaseResult result, int maxResponseSize)
        {
            string contents = null;

            try
            {
                if (e.Error == null)
                {
                    contents = e.Result;
                }
            }
            catch
            {
                result.HasError = true;
                result.ErrorMessage = CDRes.online_err_connection;

                return null;
            }

            return ParseHttpResult(e, contents, result, maxResponseSize);
        }

        /// <summary>
        /// Same steps as the download overload, for replies to uploads such as the IAP receipt.
        /// </summary>
        public static string ParseHttpResult(UploadStringCompletedEventArgs e, BaseResult result, int maxResponseSize)
        {
            string contents = null;

            try
            {
                if (e.Error == null)
                {
                    contents = e.Result;
                }
            }
            catch
            {
                result.HasError = true;
                result.ErrorMessage = CDRes.online_err_connection;

                return null;
            }

            return ParseHttpResult(e, contents, result, maxResponseSize);
        }

        /// <summary>
        /// Checks run in order: cancellation, then transport error, then an empty or over-long
        /// reply. An over-long reply is still returned but with HasError set, so callers that check
        /// HasError never parse it; for example, a 600-character reply with maxResponseSize 500 is
        /// flagged as a server error.
        /// </summary>
        public static string ParseHttpResult(AsyncCompletedEventArgs e, string contents, BaseResult result, int maxResponseSize)
        {
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {
                    if (string.IsNullOrEmpty(contents))
                    {
                        result.HasError = true;
                        result.ErrorMessage = CDRes.online_err_empty + Environment.NewLine + CDRes.online_err_tryagain;
                    }
                    else if (contents.Length > maxResponseSize)
                    {
                        result.HasError = true;
                        result.ErrorMessage = CDRes.online_err_server_error + Environment.NewLine + CDRes.online_err_tryagain;
                    }

                    return contents;
                }
                else
                {
                    result.HasError = true;
                    result.ErrorMessage = CDRes.online_err_connection;
                }
            }
            else
            {
                result.IsCancelled = true;
            }

            return null;
        }

        /// <summary>
        /// Needs non-null content. 996, 997 and 998 set ErrorCode and a server error text, and 999
        /// a parameter error. A reply starting with "XXX" shows the text after the first "#", so
        /// "XXX#Try later" shows "Try later", while "XXX" alone falls back to a server error. Any
        /// other reply leaves the result untouched.
        /// </summary>
        public static void ParseResult(string content, BaseResult result)
        {            
            if(content == MPConsts.ERROR_DB_CONNECTION || content == MPConsts.ERROR_DB_QUERY || content == MPConsts.ERROR_GENERIC)
            {
                result.HasError = true;
                result.ErrorCode = content;

                result.ErrorMessage = CDRes.online_err_server_error + " (" + content + ")" + Environment.NewLine + CDRes.online_err_tryagain;
            }
            else if (content == MPConsts.ERROR_PARAMS_INCORRECT)
            {
                result.HasError = true;
                result.ErrorCode = content;

                result.ErrorMessage = CDRes.online_err_parameters + Environment.NewLine + CDRes.online_err_tryagain;
            }
            else if (content.StartsWith(MPConsts.STD_RESULT_CUSTOM_MESSAGE))
            {
                result.HasError = true;

                string[] res = content.Split(new string[] { MPConsts.STD_SEPARATOR }, StringSplitOptions.None);
                if (res.Length >= 2)
                {
                    result.ErrorMessage=res[1];
                }
                else
                {
                    result.ErrorMessage = CDRes.online_err_server_error + " (!777!)" + Environment.NewLine + CDRes.online_err_tryagain;
                }
            }
        }        
    }
}
