namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum E_FileType
    {
        /// <summary>
        /// 图片
        /// </summary>
        图片 =0,
        /// <summary>
        /// 视频
        /// </summary>
        视频,
        /// <summary>
        /// 其他
        /// </summary>
        其他
    }

}
