using Growing.AuthorwareCore.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 搜索结果模型
    /// </summary>
    public class SearchResultModel
    {
        /// <summary>
        /// 搜索的相关关注列表
        /// </summary>
        public List<FollowListModel> FollowList { get; set; }

        /// <summary>
        /// 筛选来源字典列表
        /// </summary>
        public List<DicModel> CourseSourceList { get; set; }

        /// <summary>
        /// 筛选年级字典列表
        /// </summary>
        public List<DicModel> CourseGradeList { get; set; }

        /// <summary>
        /// 筛选科目字典列表
        /// </summary>
        public List<DicModel> CourseSubjectList { get; set; }
    }
}
