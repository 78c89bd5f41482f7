using System;

namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// Draft list entry; unlike the courseware list it raises no change notifications, so edits
    /// after binding are not reflected in the view.
    /// </summary>
    public class DraftsListModel
    {
        public string Id { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string CoursewareName { get; set; }

        /// <summary>
        /// 封面
        /// </summary>
        public string CoursewareCover { get; set; }

        public string CoursewareFile { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime LastUpdateDate { get; set; }
    }
}
