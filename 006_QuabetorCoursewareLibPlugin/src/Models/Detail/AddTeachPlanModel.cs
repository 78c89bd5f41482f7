using System;

namespace Quabetor.CoursewareLibPlugin.Models.Detail
{
    /// <summary>
    /// 录制课件时的教案文本模型
    /// </summary>
    public class AddTeachPlanModel
    {
        /// <summary>
        /// 课件编号
        /// </summary>
        public String CourseId { get; set; }

        /// <summary>
        /// 教学计划（教案）文本富文本字符串
        /// </summary>
        public String TeachPlan { get; set; }
    }
}
