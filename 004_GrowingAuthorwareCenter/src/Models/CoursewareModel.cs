using System.Collections.Generic;

namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// Full courseware document; pages come in PageList, which stays null unless the caller assigns
    /// it.
    /// </summary>
    public class CoursewareModel
    {
        /// <summary>
        /// 课件Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 课件名称
        /// </summary>
        public string CoursewareName { get; set; }

        public string ThemePath { get; set; }

        /// <summary>
        /// 背景类型
        /// </summary>
        public int BackgroundType { get; set; }

        /// <summary>
        /// 背景内容
        /// </summary>
        public string Background { get; set; }

        /// <summary>
        /// 教案
        /// </summary>
        public string TeachPlan { get; set; }

        public string Summary { get; set; }

        /// <summary>
        /// Null until assigned; nothing here creates an empty list.
        /// </summary>
        public List<PageModel> PageList { get; set; }

        /// <summary>
        /// 课件作者id（课件库离线缓存写入课件包）
        /// </summary>
        public string AdderId { get; set; }
    }
}
