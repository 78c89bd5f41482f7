/*
 * Describes the software configuration that a Json.NET reply supplies: service addresses, an
 * upload host and port, a push address and optional new-version details. It also exposes fixed
 * resource folder paths that never come from JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace Growing.AuthorwareCore.Models
{
    /// <summary>
    /// 软件信息模型
    /// </summary>
    public class SoftInfoModel
    {
        /// <summary>
        /// DefaultValue only records a default for Json.NET's default-value handling and does not
        /// set the property, so under default settings a missing ApiUrl stays null.
        /// </summary>
        [JsonProperty("ApiUrl"),DefaultValue("http://courseapi.courseplat.example")]
        public string ApiUrl { get; set; }
        [JsonProperty("FileUrl"), DefaultValue("http://fileapi.courseplat.example/v1")]
        public string FileUrl { get; set; }
        [JsonProperty("UploadIp"), DefaultValue("203.0.113.67")]
        public string UploadIp { get; set; }
        /// <summary>
        /// UploadPort is an int, so an absent key leaves it 0 under default settings, not 8000.
        /// </summary>
        [JsonProperty("UploadPort"), DefaultValue(8000)]
        public int UploadPort { get; set; }
        [JsonProperty("PushUrl"), DefaultValue("http://203.0.113.67:6000")]
        public string PushUrl { get; set; }
        /// <summary>
        /// 学生照片资源路径
        /// </summary>
        public string PathStudentPhoto
        {
            // This getter has no setter, so Json.NET can write it out but never reads it back.
            // Like the other resource paths, it starts and ends with a slash, so it fits between a
            // base without a trailing slash and a file name with single separators.
            get
            {
                return "/ChildPlat/StudentHeader/";
            }
        }
        /// <summary>
        /// 课件资源路径
        /// </summary>
        public string PathCourseware
        { 
            get
            {
                return "/ChildPlat/Resource/Courseware/";
            }
        }

        /// <summary>
        /// 通知资源路径
        /// </summary>
        public string PathNotice
        {
            get
            {
                return "/ChildPlat/Resource/Notice/";
            }
        }
        /// <summary>
        /// 班级相册照片路径
        /// </summary>
        public string PathAlbumPhoto
        {
            get
            {
                return "/ChildPlat/Album/Photo/";
            }
        }
        /// <summary>
        /// 班级相册视频路径
        /// </summary>
        public string PathAlbumVideo
        {
            get
            {
                return "/ChildPlat/Album/Video/";
            }
        }

        /// <summary>
        /// Null when the reply has no NewVersion key.
        /// </summary>
        [JsonProperty("NewVersion")]
        public NewVersion NewVersion { get; set; }
    }
}
