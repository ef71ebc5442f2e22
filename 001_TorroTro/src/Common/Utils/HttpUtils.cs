using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.IO;
using System.Net.Http.Headers;

namespace TorroTro.Common.Utils
{
    public class HttpUtils
    {
        public static string Get(string Url, string postDataStr)
        {
            // A "?" is added only when postDataStr is non-empty; a null postDataStr appends
            // nothing and still adds "?".
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + (postDataStr == "" ? "" : "?") + postDataStr);
            request.Method = "GET";
            request.ContentType = "text/html;charset=UTF-8";

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream myResponseStream = response.GetResponseStream();
            StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.UTF8);
            string retString = myStreamReader.ReadToEnd();
            // The reader and stream are closed only on success; if ReadToEnd throws they stay
            // open, and the response object is never closed.
            myStreamReader.Close();
            myResponseStream.Close();

            return retString;
        }

        public static string PostSync(string host, string strContent, string strMediatype = "application/x-www-form-urlencoded", Dictionary<string, string> header = null )
        {
            try
            {
                // Discards the status code; a non-success HTTP status still returns the body text,
                // so callers see only the content.
                return PostSync(host, strContent, out HttpStatusCode statuscode, strMediatype ,header);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The short overload passes form-urlencoded, so the JSON default here applies only to
        /// direct callers.
        /// </summary>
        public static string PostSync(string host, string strContent,out HttpStatusCode statuscode, string strMediatype = "application/json", Dictionary<string, string> header = null )
        {
            HttpClient httpClient = new HttpClient();
            HttpResponseMessage responseMessage = null;
            HttpContent content = null;
            try
            {
                // With empty or null content, no body, timeout or headers are set, so the default
                // timeout applies and a null content is posted.
                if(!string.IsNullOrEmpty(strContent))
                {
                    content = new StringContent(strContent);
                    // 600000000 ticks is 60 seconds.
                    httpClient.Timeout = new TimeSpan(600000000);
                    content.Headers.ContentType = new MediaTypeHeaderValue(strMediatype);
                    if ( header != null )
                    {
                        foreach ( string strHeaderKey in header.Keys )
                        {
                            // Headers are attached only when there is content, because this sits
                            // inside the content check.
                            httpClient.DefaultRequestHeaders.Add(strHeaderKey, header[strHeaderKey]);
                        }
                    }
                }
                // Blocking on .Result wraps failures in AggregateException.
                responseMessage = httpClient.PostAsync(host, content).Result;
                if(responseMessage != null)
                {
                    statuscode = responseMessage.StatusCode;
                    return responseMessage.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    statuscode = HttpStatusCode.NotFound;
                    return string.Empty;
                }
            }
            catch (Exception ex )
            {
                throw ex;
            }
            finally
            {
                if ( responseMessage != null )
                {
                    responseMessage.Dispose();
                }
                if ( content != null )
                {
                    content.Dispose();
                }
                httpClient.Dispose();

                responseMessage = null;
                httpClient = null;
            }
        }

        /// <summary>
        /// 组合参数
        /// </summary>
        /// <param name="dicParams"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static String buildQuery(Dictionary<String, String> dicParams, Encoding encoding = null)
        {
            // Returns null, not an empty string, when there are no parameters.
            if (dicParams == null || dicParams.Count == 0)
            {
                return null;
            }
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }

            StringBuilder query = new StringBuilder();
            Boolean hasParam = false;

            foreach(var item in dicParams )
            {
                String name = item.Key;
                String value = item.Value;
                // 忽略空值
                if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(value))
                {
                    if (hasParam)
                    {
                        query.Append("&");
                    }
                    else
                    {
                        hasParam = true;
                    }
                    // Only values are encoded; names are appended as they stand.
                    query.Append(name).Append("=").Append(UrlEncode(value, encoding));
                }
            }
            return query.ToString();
        }

        /// <summary>
        /// 解析HTTP内容
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static Hashtable AnalysisHttpContent(string content)
        {
            NameValueCollection requestItem = HttpUtility.ParseQueryString(content);
            Hashtable hsObj = new Hashtable();

            //遍历所有Key
            foreach (var key in requestItem.AllKeys)
            {
                //取出实际值
                string[] actualValues = requestItem.GetValues(key);

                //未拿到键值
                if (actualValues == null)
                {
                    hsObj.Add(key, null);
                }

                //未拿到键值
                else if (actualValues.Length == 0)
                {
                    hsObj.Add(key, null);
                }

                //拿到一个键值
                else if (actualValues.Length == 1)
                {
                    hsObj.Add(key, actualValues[0]);
                }

                //拿到多个键值
                else if (actualValues.Length > 1)
                {
                    hsObj.Add(key, actualValues);
                }
            }
            return hsObj;
        }

        /// <summary>
        /// 网关指定格式URLENCODE 
        /// </summary>
        /// <param name="str"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static String UrlEncode(String str, Encoding encoding)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                // Surrogate pairs are split here, so each half is encoded separately.
                string symbol = str[i].ToString();
                string strTmp = HttpUtility.UrlEncode(symbol, encoding);
                if ( symbol == strTmp )
                {
                    result.Append(symbol);
                }
                else
                {
                    result.Append(strTmp.ToUpper());
                }
            }
            return result.ToString();
        }
    }
}
