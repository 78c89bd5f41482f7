using System;

namespace Quabetor.CoursewareLibPlugin.Models.Detail
{
    /// <summary>
    /// 课程安排模型（录制课件时填写，上课的信息如下）
    /// </summary>
    public class AddCourseArrangeModel
    {
        /// <summary>
        /// 课程安排编号（新增时无值，修改时有值）
        /// </summary>
        public String ArrangeId { get; set; }
        /// <summary>
        /// 课程编号
        /// </summary>
        public String CourseId { get; set; }

        /// <summary>
        /// 上课日期
        /// </summary>
        public DateTime ArrangeDate { get; set; }

        /// <summary>
        /// 上课班级编号
        /// </summary>
        public String ClassId { get; set; }

        /// <summary>
        /// 上课老师编号
        /// </summary>
        public String TeacherId { get; set; }
    }
}
