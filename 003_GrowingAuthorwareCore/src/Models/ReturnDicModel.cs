/*
 * Bundles a result value with its JSON text and a flag telling whether that value matched a cached
 * copy; the constructor sets all three together.
 */
using Growing.AuthorwareCore.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Growing.AuthorwareCore.Models
{
    /// <summary>
    /// HTTP请求返回字典模型
    /// </summary>
    public class ReturnDicModel
    {
        [JsonProperty("Vaule")]
        public object Vaule { get; set; }
        [JsonProperty("JsonValue")]
        public string JsonValue { get; set; }
        [JsonProperty("IsSameWithCache")]
        public bool IsSameWithCache { get; set; }
        /// <summary>
        /// No parameterless constructor exists, so Json.NET must use this one when deserializing.
        /// </summary>
        public ReturnDicModel(object value, string jsonValue, bool isSameWithCache)
        {
            Vaule = value;
            JsonValue = jsonValue;
            IsSameWithCache = isSameWithCache;
        }
    }
}
