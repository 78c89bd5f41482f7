using System;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 添加课件/系列课件发布模型
    /// </summary>
    public class AddPublishModel
    {
        /// <summary>
        /// 课件/系列课件ID
        /// </summary>
        public string CourseId { get; set; }

        /// <summary>
        /// 发布类型
        /// </summary>
        public int PublishType { get; set; }

        /// <summary>
        /// 发布课堂Id
        /// </summary>
        public string IssueId { get; set; }

        /// <summary>
        /// 发布人ID
        /// </summary>
        public string PublisherId { get; set; }

        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime PublishDate { get; set; }
    }
}
