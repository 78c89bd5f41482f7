using Newtonsoft.Json;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 课件系列列表模型
    /// </summary>
    public class CourseSeriesListModel
    {
        /// <summary>
        /// 系列课件ID
        /// </summary>
        [JsonProperty("Id")]
        public string Id { get; set; }
        /// <summary>
        /// 系列课件名称
        /// </summary>
        [JsonProperty("SeriesName")]
        public string SeriesName { get; set; }
        /// <summary>
        /// 课件封面地址
        /// </summary>
        [JsonProperty("CoverImg")]
        public string CoverImg { get; set; }

        /// <summary>
        /// 制作者
        /// </summary>
        [JsonProperty("Author")]
        public AuthorModel Author { get; set; }

        /// <summary>
        /// 子课程数量
        /// </summary>
        [JsonProperty("CoursewareNum")]
        public int CoursewareNum { get; set; }

        /// <summary>
        /// 是否有权限
        /// </summary>
        [JsonProperty("IsAccess")]
        public int IsAccess { get; set; }

        /// <summary>
        /// 限定类型
        /// </summary>
        [JsonProperty("LimitType")]
        public E_LimitType LimitType { get; set; }
    }
}
