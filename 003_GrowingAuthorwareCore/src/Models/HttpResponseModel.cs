/*
 * Models the reply envelope of an API call as Json.NET deserializes it.
 */
using Growing.AuthorwareCore.Helpers;
using Newtonsoft.Json;

namespace Growing.AuthorwareCore.Models
{
    /// <summary>
    /// HTTP请求返回模型
    /// </summary>
    public class HttpResponseModel
    {
        public HttpResponseModel()
        {

        }
        /// <summary>
        /// 返回状态码
        /// </summary>
        [JsonProperty("ResponseStatus")]
        public int ResponseStatus { get; set; }

        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET stores a JSON object or array here as a JToken, which
        /// callers convert themselves.
        /// </summary>
        [JsonProperty("Data")]
        public object Data { get; set; }
    }
}
