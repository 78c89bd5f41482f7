namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 课件（课程）类型
    /// </summary>
    public enum E_Course_Type
    {
        /// <summary>
        /// 课件系列
        /// </summary>
        课件系列 =4,
        /// <summary>
        /// 课件
        /// </summary>
        课件
    }

}
