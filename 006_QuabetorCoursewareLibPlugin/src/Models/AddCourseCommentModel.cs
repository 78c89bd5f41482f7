using Newtonsoft.Json;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 新增课件/系列课件评论模型
    /// </summary>
    public class AddCourseCommentModel
    {
        /// <summary>
        /// 评论记录ID
        /// </summary>
        [JsonProperty("CommentId")]
        public string CommentId { get; set; }
        /// <summary>
        /// 评论内容
        /// </summary>
        [JsonProperty("Content")]
        public string Content { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        [JsonProperty("AdderId")]
        public string AdderId { get; set; }

        /// <summary>
        /// 课件ID
        /// </summary>
        [JsonProperty("ObjectId")]
        public string ObjectId { get; set; }
        /// <summary>
        /// 课件作者
        /// </summary>
        [JsonProperty("ObjectSenderId")]
        public string ObjectSenderId { get; set; }

        /// <summary>
        /// 课件类型
        /// </summary>
        [JsonProperty("ObjectType")]
        public E_Course_Type ObjectType { get; set; }
        /// <summary>
        /// 是否系列课件
        /// </summary>
        [JsonProperty("IsSeries")]
        public int IsSeries { get; set; }
    }
}
