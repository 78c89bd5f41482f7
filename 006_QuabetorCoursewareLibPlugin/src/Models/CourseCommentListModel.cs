using Newtonsoft.Json;
using System;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 课件评论列表
    /// </summary>
    public class CourseCommentListModel
    {
        /// <summary>
        /// 评论记录ID
        /// </summary>
        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// 课件ID
        /// </summary>
        [JsonProperty("CoursewareId")]
        public string CoursewareId { get; set; }
        /// <summary>
        /// 课件名称
        /// </summary>
        [JsonProperty("CoursewareName")]
        public string CoursewareName { get; set; }

        /// <summary>
        /// 评论人
        /// </summary>
        [JsonProperty("Author")]
        public AuthorModel Author { get; set; }

        /// <summary>
        /// 评论内容
        /// </summary>
        [JsonProperty("CommentContent")]
        public string CommentContent { get; set; }

        /// <summary>
        /// 操作位置
        /// </summary>
        [JsonProperty("ActionIntro")]
        public string ActionIntro { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        [JsonProperty("AddDate")]
        public DateTime AddDate { get; set; }
    }
}
