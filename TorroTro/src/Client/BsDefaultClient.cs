/*
 * Sends requests to one server URL by HTTP POST and turns the replies into typed objects. execute
 * and nsfw both serialize the whole request to JSON and send it as a URL-encoded form field next
 * to request.bid. execute then unwraps a BsResponseMessage envelope and parses its domain.retJson
 * string a second time into T, while nsfw parses the reply directly. executeV2 posts four named
 * fields through QueuingSystemSDK.HttpHelper and parses the reply straight into T. Each method
 * runs its work in a task and blocks on Wait, so every call is synchronous for the caller.
 */
using TorroTro.Common.Utils;
using TorroTro.Request;
using TorroTro.Response;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TorroTro.Client
{
    public class BsDefaultClient
    {
        /// <summary>
        /// Target of every call made through this instance; it is read when a method runs, so
        /// assigning a new value affects later calls.
        /// </summary>
        public string serverUrl;

        public BsDefaultClient(string strServerUrl)
        {
            serverUrl = strServerUrl;
        }

        private static readonly ILog logger = LogManager.GetLogger(typeof(BsDefaultClient));

        public T execute<T>(BsRequest request) 
        {
            T objBsResponse = default(T);         

            string strContent = string.Empty;
            try
            {
                // Wait blocks until the lambda has finished, so objBsResponse is assigned before
                // it is returned; an exception thrown inside the lambda reaches the catch below
                // wrapped in an AggregateException.
                Task.Factory.StartNew(() =>
                {
                    strContent = strContent + "domain.ywId=" + request.bid;
                    // The body is "domain.ywId=<bid>&domain.parmJson=<JSON>". The JSON leaves out
                    // null properties and is percent-encoded with the platform's default encoding
                    // and upper-case escapes.
                    strContent = strContent + "&domain.parmJson=" + HttpUtils.UrlEncode(JsonUtils.JsonSerializer(request), System.Text.Encoding.Default);
                    logger.DebugFormat("BS Request:{0}", strContent);
                    string strResponse = HttpUtils.PostSync(serverUrl, strContent, "application/x-www-form-urlencoded");
                    // Logs at most the first 1024 characters of the reply; a null or empty reply
                    // is logged as an empty string.
                    logger.DebugFormat("BS Response:{0}", string.IsNullOrEmpty(strResponse) ? "" : strResponse.Substring(0, strResponse.Length > 1024 ? 1024 : strResponse.Length));
                    BsResponseMessage objResponse = JsonUtils.JsonDeserialize<BsResponseMessage>(strResponse);
                    if (objResponse != null)
                    {
                        // The reply has two levels: the outer JSON is the envelope, and retJson is
                        // itself a JSON string that is parsed again as T. A missing domain, or a
                        // retJson that is empty or is not an object or array, leaves default(T).
                        string strRetJson = objResponse.domain != null ? objResponse.domain.retJson :"";
                        objBsResponse = JsonUtils.JsonDeserialize<T>(strRetJson);

                    }
                }).Wait();

                return objBsResponse;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        public T executeV2<T>(SmzJhxtGetBsyGlqyxxV2Request request) where T : SmzJhxtGetBsyGlqyxxV2Result
        {
            // T is a class by constraint, so null serves as "no result" and is what the caller
            // gets when the reply could not be parsed.
            T result = null;

            try
            {
                Task.Factory.StartNew(() =>
                {
                    logger.DebugFormat("BS Request:{0}", request);

                    // The form field names come from nameof, so renaming a property of
                    // SmzJhxtGetBsyGlqyxxV2Request also changes the name sent to the server.
                    var dic = new Dictionary<string, string>
                    {
                       { nameof(SmzJhxtGetBsyGlqyxxV2Request.appKey), request.appKey},
                       { nameof(SmzJhxtGetBsyGlqyxxV2Request.token), request.token},
                       { nameof(SmzJhxtGetBsyGlqyxxV2Request.ywId), request.ywId},
                       { nameof(SmzJhxtGetBsyGlqyxxV2Request.requestBody), request.requestBody}
                    };
              
                    string strResponse =  QueuingSystemSDK.HttpHelper.HttpPost(serverUrl, dic);

                    logger.DebugFormat("BS Response:{0}", string.IsNullOrEmpty(strResponse) ? "" : strResponse.Substring(0, strResponse.Length > 1024 ? 1024 : strResponse.Length));
                  
                    // Newlines are stripped before parsing. An empty reply, or one that does not
                    // start with "{", leaves result null.
                    T objResponse = JsonUtils.JsonDeserialize<T>(strResponse?.Replace("\n",""));
          
                    if (objResponse!=null)
                    {
                        result = objResponse;
                    }

                }).Wait();
             

                return result;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public T nsfw<T>(BsRequest request)
        {
            T objBsResponse = default(T);
            string strContent = string.Empty;
            try
            {
                Task.Factory.StartNew(() =>
                {
                    // Same form layout as execute, but the field names are "ywId" and "parJson"
                    // with no "domain." prefix, and the reply below is parsed directly as T with
                    // no envelope.
                    strContent = strContent + "ywId=" + request.bid;
                    strContent = strContent + "&parJson=" + HttpUtils.UrlEncode(JsonUtils.JsonSerializer(request), System.Text.Encoding.Default);

                    logger.Debug("发送请求execute");
                    logger.Debug(strContent);
                    string strResponse = HttpUtils.PostSync(serverUrl, strContent, "application/x-www-form-urlencoded");
                    objBsResponse = JsonUtils.JsonDeserialize<T>(strResponse);
                    logger.Debug("处理返回值");

                    // Substring(0, 200) throws when the reply is shorter than 200 characters or
                    // null, and the empty catch swallows that, so only replies of at least 200
                    // characters get this log line.
                    try
                    {
                        logger.Debug(strResponse.Substring(0, 200));
                    }
                    catch
                    {

                    }
                }).Wait();

                return objBsResponse;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

    }
}
