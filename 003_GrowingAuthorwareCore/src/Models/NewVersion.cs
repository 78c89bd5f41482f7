/*
 * Carries the update information found under the NewVersion key of a SoftInfoModel JSON reply;
 * each property maps to the JSON key of the same name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Growing.AuthorwareCore.Models
{
    /// <summary>
    /// 新版本信息模型
    /// </summary>
    public class NewVersion
    {
        [JsonProperty("VersionNum")]
        public int VersionNum { get; set; }

        [JsonProperty("VersionName")]
        public string VersionName { get; set; }

        [JsonProperty("DownloadPath")]
        public string DownloadPath { get; set; }

        [JsonProperty("UploadLog")]
        public string UploadLog { get; set; }
    }
}
