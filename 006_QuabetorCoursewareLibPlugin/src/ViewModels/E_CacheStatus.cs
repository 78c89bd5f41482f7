using Quabetor.CoursewareLibPlugin.Models;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    /// <summary>
    /// 缓存状态
    /// </summary>
    public enum E_CacheStatus
    {
        /// <summary>
        /// 非缓存
        /// </summary>
        None,
        /// <summary>
        /// 等待缓存
        /// </summary>
        Wait,
        /// <summary>
        /// 缓存中
        /// </summary>
        Cacheing,
        /// <summary>
        /// 已缓存
        /// </summary>
        Cached
    }

}
