/*
 * Thin wrappers over Newtonsoft.Json that share NullValueHandling.Ignore: serializing leaves out
 * null properties, and deserializing leaves a property at its initial value when the JSON holds
 * null for it. JsonDeserialize also screens its input before parsing.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TorroTro.Common.Utils
{
    public class JsonUtils
    {
        /// <summary>
        /// 将Json字符串反序列化成对象 。jsonText为空时，则返回null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonText"></param>
        /// <returns></returns>
        public static T JsonDeserialize<T>(string jsonText)
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            // Text that is not a JSON object or array (leading whitespace aside) gives default(T).
            string text = jsonText?.TrimStart();
            // Example: "  [1,2]" is parsed, while "null", "\"text\"" or "" give default(T).
            // Malformed text that does start with "{" or "[" still reaches Json.NET, which throws.
            if (string.IsNullOrEmpty(text) || !(text.StartsWith("{") || text.StartsWith("[")))
            {
                return default(T);
            }
            // The untrimmed text is passed on; leading whitespace is valid JSON and Json.NET skips
            // it.
            return JsonConvert.DeserializeObject<T>(jsonText, setting);
        }

        /// <summary>
        /// 将对象序列化成Json字符串。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string JsonSerializer(object obj)
        {	//序列化时需要忽略null的属性，否则会带有null的属性
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.SerializeObject(obj, setting);

        }

        /// <summary>
        /// 将对象序列化成Json字符串。可以自行指定时间格式
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="strDateFormat"></param>
        /// <returns></returns>
        public static string JsonSerializer(object obj, string strDateFormat)
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            // Dates are written with strDateFormat instead of the converter's ISO 8601 default,
            // and the output is indented, unlike the single-line output of the overload above.
            IsoDateTimeConverter timeConverter = new IsoDateTimeConverter();
            timeConverter.DateTimeFormat = strDateFormat;
            setting.Converters.Add(timeConverter);
            return JsonConvert.SerializeObject(obj, Formatting.Indented, setting);
        }
    }
}
