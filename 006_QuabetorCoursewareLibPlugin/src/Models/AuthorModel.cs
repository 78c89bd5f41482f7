/*
 * Author summary nested in the course, series and comment list models; the JsonProperty names
 * match the property names, which fixes the wire names even if a property is renamed.
 */
using Newtonsoft.Json;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 制作者模型
    /// </summary>
    public class AuthorModel
    {
        [JsonProperty("AuthorId")]
        public string AuthorId { get; set; }
        [JsonProperty("AuthorType")]
        public int AuthorType { get; set; }
        [JsonProperty("AuthorName")]
        public string AuthorName { get; set; }

        [JsonProperty("HeadPhoto")]
        public string HeadPhoto { get; set; }

        [JsonProperty("IsVerify")]
        public int IsVerify { get; set; }
    }
}
