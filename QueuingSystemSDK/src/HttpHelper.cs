/*
 * HTTP helpers built on one shared HttpClient. getEndPoints splits a comma list of service
 * addresses; httpPostByJson sends the same JSON to all of them at once; HttpPost sends a form.
 * Both send methods block on .Result until the replies arrive.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace QueuingSystemSDK
{
    /// <summary>
    /// HTTP 调用：服务地址可用半角逗号分隔多个
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// A single client reused for all calls, in line with HttpClient guidance against creating
        /// one per request.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public static List<string> getEndPoints(string url)
        {
            return (url ?? "").Split(',').Select(o => o.Trim().TrimEnd('/')).Where(o => o != "").ToList();
        }

        /// <summary>
        /// 向每个地址并行 POST 同一段 JSON，返回各地址的应答
        /// </summary>
        public static string[] httpPostByJson(List<string> urls, string json)
        {
            // Replies come back in the same order as urls. One failing post faults the whole wait,
            // and .Result raises an AggregateException. Status codes are not checked, so error
            // bodies come back as ordinary text.
            return Task.WhenAll(urls.Select(async url =>
            {
                HttpResponseMessage response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
                return await response.Content.ReadAsStringAsync();
            })).Result;
        }

        /// <summary>
        /// 表单 POST，返回应答正文
        /// </summary>
        public static string HttpPost(string url, Dictionary<string, string> form)
        {
            HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(form)).Result;
            return response.Content.ReadAsStringAsync().Result;
        }
    }
}
