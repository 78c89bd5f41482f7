namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 添加评论回复模型
    /// </summary>
    public class AddReplyModel
    {
        /// <summary>
        /// 评论回复ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 被回复对象ID
        /// </summary>
        public string CommentId { get; set; }

        /// <summary>
        /// 回复内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 被回复人ID
        /// </summary>
        public string ReplyUserId { get; set; }

        /// <summary>
        /// 回复父级ID
        /// </summary>
        public string ReplyId { get; set; }

        /// <summary>
        /// 添加人ID
        /// </summary>
        public string AdderId { get; set; }
    }
}
