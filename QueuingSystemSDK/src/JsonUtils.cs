/*
 * Wraps Newtonsoft Json.NET with settings that skip null values. One method turns JSON text into
 * an object of the requested type, and two overloads turn an object into JSON text. The second
 * overload also applies a caller-chosen date format and indents the output. Every call builds
 * fresh settings, so nothing is shared between calls.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
  
namespace QueuingSystemSDK
{
    /// <summary>
    /// 基于Json.Net Json工具类
    /// </summary>
    public class JsonUtils
    {
        /// <summary>
        /// 把json字符串转化成指定对象
        /// </summary>
        /// <param name="jsonText"></param>
        /// <returns></returns>
        public static T JsonDeserialize<T>(string jsonText)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // With Ignore, a JSON null leaves the target member at whatever value it already had
            // instead of assigning null to it.
            settings.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.DeserializeObject<T>(jsonText, settings);
        }

        /// <summary>
        /// 把对象转化成json字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string JsonSerializer(object obj)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // Properties whose value is null are left out, so an object with A = null and B = 1
            // serializes to {"B":1}.
            settings.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>
        /// 把对象转化成json字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string JsonSerializer(object obj, string strDateFormat)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            IsoDateTimeConverter converter = new IsoDateTimeConverter();
            // The format applies to the DateTime values the converter handles; for example,
            // "yyyy-MM-dd" writes dates without a time part.
            converter.DateTimeFormat = strDateFormat;
            settings.Converters.Add(converter);
            // Unlike the one-argument overload, this output is indented across several lines.
            return JsonConvert.SerializeObject(obj, Formatting.Indented, settings);
        }

    }
}
