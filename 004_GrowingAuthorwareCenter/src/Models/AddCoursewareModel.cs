namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// Payload for creating or saving a courseware; AuthorType and LimitType default to 0 when not
    /// set.
    /// </summary>
    public class AddCoursewareModel
    {
        /// <summary>
        /// 课件Id
        /// </summary>
        public string CoursewareId { get; set; }

        /// <summary>
        /// 课件名称
        /// </summary>
        public string CoursewareName { get; set; }

        /// <summary>
        /// 年级Id
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 科目Id
        /// </summary>
        public string SubjectId { get; set; }

        /// <summary>
        /// 系列Id
        /// </summary>
        public string SeriesId { get; set; }

        /// <summary>
        /// 课件作者Id
        /// </summary>
        public string AuthorId { get; set; }

        /// <summary>
        /// 作者类型 0-教师，1-教研员
        /// </summary>
        public int AuthorType { get; set; }

        /// <summary>
        /// 教案
        /// </summary>
        public string TeachPlan { get; set; }

        /// <summary>
        /// 限制类型
        /// </summary>
        public int LimitType { get; set; }
    }
}
