namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    /// <summary>
    /// 消息类型（用于页面间跳转传值）
    /// </summary>
    public enum E_MessageType
    {
        /// <summary>
        /// 收藏课件
        /// </summary>
        收藏课件 = 0,

        /// <summary>
        /// 取消收藏课件
        /// </summary>
        取消收藏课件,

        /// <summary>
        /// 新增课件
        /// </summary>
        新增课件,

        /// <summary>
        /// 删除课件
        /// </summary>
        删除课件
    }

}
