namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 取消关注模型
    /// </summary>
    public class DelFollowModel
    {
        /// <summary>
        /// 关注ID
        /// </summary>
        public string FollowId { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        public string TeacherId { get; set; }
    }
}
