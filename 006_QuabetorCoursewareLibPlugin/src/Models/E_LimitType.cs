namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 课件限制类型
    /// </summary>
    public enum E_LimitType
    {
        /// <summary>
        /// 公开
        /// </summary>
        公开= 0,

        /// <summary>
        /// 订阅可见
        /// </summary>
        订阅可见 = 1,

        /// <summary>
        /// 私密
        /// </summary>
        私密,

        /// <summary>
        /// 本园
        /// </summary>
        本园可见
    }

}
