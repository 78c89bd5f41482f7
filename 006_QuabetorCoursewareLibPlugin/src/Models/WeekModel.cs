using Newtonsoft.Json;
using System;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 周属性模型
    /// </summary>
    public class WeekModel
    {
        /// <summary>
        /// 周索引（从1开始）
        /// </summary>
        public int WeekIndex { get; set; }

        /// <summary>
        /// 周名称
        /// </summary>
        public String WeekName { get; set; }

        /// <summary>
        /// 周开始时间
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 周结束时间
        /// </summary>
        public DateTime EndDate { get; set; }
    }
}
