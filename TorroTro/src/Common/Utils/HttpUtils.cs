/*
 * Low-level HTTP and URL helpers: a GET that reads the body as UTF-8, POSTs through a new
 * HttpClient per call, building and parsing of query strings, and a percent-encoder with
 * upper-case escapes. buildQuery relies on UrlEncode for its values. The two PostSync overloads
 * share one implementation and differ only in whether the status code is handed back and in the
 * default media type. Neither PostSync overload checks the status code, so the body of an error
 * reply is returned like any other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;

namespace TorroTro.Common.Utils
{
    public class HttpUtils
    {
        #region HTTP POST
        public static string Get(string Url, string postDataStr)
        {            
            // postDataStr is appended as given, with no encoding, and the "?" is added only when
            // it is not the empty string; a null postDataStr still adds a bare "?".
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(Url+ (postDataStr == "" ? "" : "?") + postDataStr);
            request.Method = "GET";
            request.ContentType = "text/html;charset=UTF-8"; 

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream myResponseStream = response.GetResponseStream();
            // The body is decoded as UTF-8 whatever charset the response declares.
            StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.UTF8);
            string retString = myStreamReader.ReadToEnd();
            myStreamReader.Close();
            myResponseStream.Close();

            return retString;
        }

        public static string PostSync(string host, string strContent,string strMediatype = "application/x-www-form-urlencoded",Dictionary<string,string> header=null)
        {
            try
            {
                HttpStatusCode statuscode;
                // Delegates to the overload below and drops the status code; this overload
                // defaults to form-urlencoded, the other to JSON.
                return PostSync(host, strContent, out statuscode, strMediatype, header);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static string PostSync(string host, string strContent, out HttpStatusCode statuscode, string strMediatype = "application/json", Dictionary<string, string> header = null)
        {
            // A new client is created for each call and disposed in finally, so no connection or
            // header state carries over between calls.
            HttpClient httpClient = new HttpClient();
            HttpResponseMessage httpResponseMessage = null;
            HttpContent httpContent = null;
            try
            {
                // With null or empty strContent no body is sent, and the one-minute timeout and
                // the extra headers are skipped too, because both are set only inside this branch.
                if (!string.IsNullOrEmpty(strContent))
                {
                    httpContent = new StringContent(strContent);
                    httpClient.Timeout = new TimeSpan(0, 1, 0);
                    httpContent.Headers.ContentType = new MediaTypeHeaderValue(strMediatype);
                    if (header != null)
                    {
                        foreach (string strKey in header.Keys)
                        {
                            httpClient.DefaultRequestHeaders.Add(strKey, header[strKey]);
                        }
                    }
                }

                // .Result blocks the calling thread; a network failure or a timeout comes out as
                // an AggregateException.
                httpResponseMessage = httpClient.PostAsync(host, httpContent).Result;
                if (httpResponseMessage != null)
                {
                    statuscode = httpResponseMessage.StatusCode;
                    return httpResponseMessage.Content.ReadAsStringAsync().Result;
                }
                else
                    statuscode = HttpStatusCode.NotFound;
                // Reached only when no response object came back, in which case statuscode was set
                // to NotFound.
                return string.Empty;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (httpResponseMessage != null)
                    httpResponseMessage.Dispose();
                if (httpContent != null)
                    httpContent.Dispose();
                httpClient.Dispose();
                httpResponseMessage = null;
                httpClient = null;
            }
        }
        public static string buildQuery(Dictionary<string, string> dicParams, Encoding encoding = null)
        {
            // Returns null for a null or empty dictionary, but an empty string when every entry is
            // skipped.
            if (dicParams == null || dicParams.Count == 0) return null;
            if (encoding == null) encoding = Encoding.UTF8;
            StringBuilder query = new StringBuilder();
            bool hasParam = false;
            foreach (KeyValuePair<string, string> temp in dicParams)
            {
                string name = temp.Key;
                string value = temp.Value;
                //忽略参数名或参数值为空的参数
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                {
                    if (hasParam)
                    {
                        query.Append("&");
                    }
                    else
                    {
                        hasParam = true;
                    }
                    // Names are appended as they are and only values are encoded. Example: {a:"x
                    // y", b:""} gives "a=x+y", because b's empty value is skipped and HttpUtility
                    // encodes a space as "+".
                    query.Append(name).Append("=").Append(UrlEncode(value, encoding));
                }
            }
            return query.ToString();
        }
        #region 解析Http原始内容
        /// <summary>
        /// 将Http原始内容解析到一个Hashtable中
        /// </summary>
        /// <param name="content">Http原始内容</param>
        /// <returns>Http参数集合</returns>
        public static Hashtable AnalysisHttpContent(string content)
        {
            //利用.Net自带的解析Http路口的方法 得到一个集合
            NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(content);
            // A key with one value maps to a string, a repeated key maps to a string[], and a key
            // with no values maps to null. A parameter without "=" has no name and is left out.
            Hashtable hashtable = new Hashtable();
            // Example: "a=1&a=2&b=3" yields a → {"1","2"} and b → "3".
            foreach (string key in nameValueCollection.AllKeys)
            {
                if (key == null)
                {
                    continue;
                }
                string[] values = nameValueCollection.GetValues(key);
                if (values == null)
                {
                    hashtable.Add(key, null);
                }
                else if (values.Length == 0)
                {
                    hashtable.Add(key, null);
                }
                else if (values.Length == 1)
                {
                    hashtable.Add(key, values[0]);
                }
                else if (values.Length > 1)
                {
                    hashtable.Add(key, values);
                }
            }
            return hashtable;
        }
        #endregion

        /// <summary>
        /// 字符集编码
        /// </summary>
        /// <param name="str"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string UrlEncode(string str, Encoding encoding)
        {
            StringBuilder sb = new StringBuilder();
            //UTF-8 的URL编码格式化处理 用.Net自带的UrlEncode函数无法满足大写的需求 故进行二次编辑
            for (int i = 0; i < str.Length; i++)
            {
                // A surrogate pair (e.g. an emoji) is one character.
                string c = char.IsSurrogatePair(str, i) ? str.Substring(i++, 2) : str[i] + "";
                // Each character is encoded on its own so that ToUpper touches only escape
                // sequences and not plain letters. With UTF-8, "é" becomes "%c3%a9" and then
                // "%C3%A9", while "a" stays "a". A null str throws at str.Length.
                string et = HttpUtility.UrlEncode(c, encoding);
                if (c == et)
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append(et.ToUpper());
                }
            }

            return sb.ToString();
        }
        #endregion
    }
}
