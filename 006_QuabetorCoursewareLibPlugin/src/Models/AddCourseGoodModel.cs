using Newtonsoft.Json;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 新建课件/系列课件点赞
    /// </summary>
    public class AddCourseGoodModel
    {
        /// <summary>
        /// 点赞记录ID
        /// </summary>
        [JsonProperty("Id")]
        public string Id { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        [JsonProperty("TeacherId")]
        public string TeacherId { get; set; }

        /// <summary>
        /// 课件Id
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
