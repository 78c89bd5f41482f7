namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 关注模型
    /// </summary>
    public class AddFollowModel
    {
        /// <summary>
        /// 操作记录ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 被关注人ID
        /// </summary>
        public string FollowId { get; set; }
        /// <summary>
        /// 被关注类型
        /// </summary>
        public int FollowType { get; set; }
        /// <summary>
        /// 关注人ID
        /// </summary>
        public string AdderId { get; set; }
    }
}
