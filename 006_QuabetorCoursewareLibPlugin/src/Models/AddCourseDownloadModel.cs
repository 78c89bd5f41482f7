namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// Request body recording that a teacher downloaded a courseware.
    /// </summary>
    public class AddCourseDownloadModel
    {
        /// <summary>
        /// 课件ID
        /// </summary>
        public string CourseId { get; set; }
        /// <summary>
        /// 教师ID
        /// </summary>
        public string TeacherId { get; set; }
    }
}
