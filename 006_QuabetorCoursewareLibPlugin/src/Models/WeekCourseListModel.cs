using Quabetor.CoursewareLibPlugin.Views;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 一周课程列表
    /// </summary>
    public class WeekCourseListModel
    {
        /// <summary>
        /// 课件发布到课程表的计划编号
        /// </summary>
        [JsonProperty("PlanId")]
        public String PlanId { get; set; }

        /// <summary>
        /// 课件编号
        /// </summary>
        [JsonProperty("CoursewareId")]
        public String CoursewareId { get; set; }

        /// <summary>
        /// 课件名称
        /// </summary>
        [JsonProperty("CoursewareName")]
        public String CoursewareName { get; set; }

        /// <summary>
        /// 课件封面图
        /// </summary>
        [JsonProperty("CoverImg")]
        public String CoverImg { get; set; }

        /// <summary>
        /// 是否上过课(1-是 2-否)
        /// </summary>
        [JsonProperty("IsTeach")]
        public int IsTeach { get; set; }

        /// <summary>
        /// 是否是学校排课（1-学校课程表 2-个人发布的课程表）
        /// </summary>
        [JsonProperty("IsSchoolPlan")]
        public int IsSchoolPlan { get; set; }
    }
}
