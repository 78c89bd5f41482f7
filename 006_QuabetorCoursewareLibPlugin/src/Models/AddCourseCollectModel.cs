namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// Request body for favouriting a courseware. It has no JsonProperty names, so properties
    /// serialize under their own names, including Teacherid.
    /// </summary>
    public class AddCourseCollectModel
    {
        /// <summary>
        /// 课件ID
        /// </summary>
        public string CourseId { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string Teacherid { get; set; }
        /// <summary>
        /// 课件类型
        /// </summary>
        public E_Course_Type ObjectType { get; set; }
    }
}
