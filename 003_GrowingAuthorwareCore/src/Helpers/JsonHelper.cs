using Newtonsoft.Json;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// JSON帮助类 (Newtonsoft.Json)
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// 对象序列化为JSON字符串
        /// </summary>
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// JSON字符串反序列化为对象; an empty string gives default(T).
        /// </summary>
        public static T ToObject<T>(this string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
