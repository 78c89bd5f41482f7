using Quabetor.CoursewareLibPlugin.ViewModels;
using Newtonsoft.Json;
using System;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 教师课程贡献数
    /// </summary>
    public class TeacherContributionModel
    {
        /// <summary>
        /// 教师编号
        /// </summary>
        [JsonProperty("Id")]
        public String Id { get; set; }

        /// <summary>
        /// 教师姓名
        /// </summary>
        [JsonProperty("TeacherName")]
        public String TeacherName { get; set; }

        /// <summary>
        /// 教师头像
        /// </summary>
        [JsonProperty("HeadPhoto")]
        public String HeadPhoto { get; set; }

        /// <summary>
        /// 课件数量（本周）
        /// </summary>
        [JsonProperty("CoursewareNum")]
        public int CoursewareNum { get; set; }
    }
}
