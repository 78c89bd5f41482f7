using System;
using System.Collections.Generic;

namespace Quabetor.CoursewareLibPlugin.Models.Detail
{
    /// <summary>
    /// 录制课件时的基本课件信息
    /// </summary>
    public class AddCourseBasicInfoModel
    {
        /// <summary>
        /// 课件编号
        /// </summary>
        public String CourseId { get; set; }

        /// <summary>
        /// 课件名称
        /// </summary>
        public String CourseName { get; set; }

        /// <summary>
        /// 课件年级（年级字典编号）
        /// </summary>
        public String GradeId { get; set; }

        /// <summary>
        /// 课件科目（科目字典编号）
        /// </summary>
        public String SubjectId { get; set; }

        /// <summary>
        /// 课件简介
        /// </summary>
        public String Intro { get; set; }

        /// <summary>
        /// 课件标签
        /// </summary>
        public List<String> TagList { get; set; }

        /// <summary>
        /// 当前登录教师编号
        /// </summary>
        public String TeacherId { get; set; }
    }
}
