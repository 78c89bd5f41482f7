/*
 * Row model for a course or series, filled from server JSON and bound to list views. Most members
 * are plain auto-properties. ActionIntro, IsPublish and LimitType store into private fields and
 * raise PropertyChanged, so code that changes them after loading updates the bound row in place.
 * Without OptIn, every public property takes part in JSON, and the private backing fields do not.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// ViewModelBase supplies RaisePropertyChanged for the three notifying properties; bindings do
    /// not see later changes to any other property.
    /// </summary>
    public class CourseListModel : ViewModelBase
    {
        /// <summary>
        /// 课件ID
        /// </summary>
        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// 课件名称
        /// </summary>
        [JsonProperty("CoursewareName")]
        public string CoursewareName { get; set; }
        /// <summary>
        /// 课件封面地址
        /// </summary>
        [JsonProperty("CoverImg")]
        public string CoverImg { get; set; }
        /// <summary>
        /// 课件年级
        /// </summary>
        [JsonProperty("GradeName")]
        public string GradeName { get; set; }

        /// <summary>
        /// 课件科目
        /// </summary>
        [JsonProperty("SubjectName")]
        public string SubjectName { get; set; }
        /// <summary>
        /// 操作简介
        /// </summary>
        [JsonProperty("ActionIntro")]
        public string ActionIntro { get { return actionIntro; } set { actionIntro = value; RaisePropertyChanged("ActionIntro"); } }

        /// <summary>
        /// 点赞数
        /// </summary>
        [JsonProperty("GoodNum")]
        public int GoodNum { get; set; }

        /// <summary>
        /// 评论数
        /// </summary>
        [JsonProperty("CommentNum")]
        public int CommentNum { get; set; }

        /// <summary>
        /// 使用数
        /// </summary>
        [JsonProperty("UseNum")]
        public int UseNum { get; set; }

        /// <summary>
        /// 收藏数
        /// </summary>
        [JsonProperty("CollectionNum")]
        public int CollectionNum { get; set; }

        /// <summary>
        /// 制作者
        /// </summary>
        [JsonProperty("Author")]
        public AuthorModel Author { get; set; }

        /// <summary>
        /// 是否系列课件
        /// </summary>
        [JsonProperty("IsSeries")]
        public int IsSeries { get; set; }
        /// <summary>
        /// 子课件数量
        /// </summary>
        [JsonProperty("CoursewareNum")]
        public int CoursewareNum { get; set; }
        /// <summary>
        /// 是否原创
        /// </summary>
        [JsonProperty("IsOriginal")]
        public int IsOriginal { get; set; }

        /// <summary>
        /// 原创课件Id
        /// </summary>
        [JsonProperty("OriginalId")]
        public string OriginalId { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        [JsonProperty("AddDate")]
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 是否有权限
        /// </summary>
        [JsonProperty("IsAccess")]
        public int IsAccess { get; set; }

        /// <summary>
        /// 是否管理
        /// </summary>
        [JsonProperty("IsManage")]
        public int IsManage { get; set; }

        /// <summary>
        /// 是否发布
        /// </summary>
        [JsonProperty("IsPublish")]
        public int IsPublish { get { return isPublish; } set { isPublish = value; RaisePropertyChanged("IsPublish"); } }

        /// <summary>
        /// 是否复制的课件
        /// </summary>
        [JsonProperty("IsCopy")]
        public int IsCopy { get; set; }

        /// <summary>
        /// 发布Id
        /// </summary>
        [JsonProperty("PublishId")]
        public string PublishId { get; set; }

        /// <summary>
        /// 发布类型
        /// </summary>
        [JsonProperty("PublishType")]
        public string PublishType { get; set; }

        /// <summary>
        /// 限定类型(普通用户不显示)
        /// </summary>
        [JsonProperty("LimitType")]
        public E_LimitType LimitType { get { return limitType; } set { limitType = value; RaisePropertyChanged("LimitType"); } }

        /// <summary>
        /// Backs IsPublish. It stays 0 when the JSON has no IsPublish key, because Newtonsoft calls
        /// setters only for keys that are present.
        /// </summary>
        private int isPublish = 0;

        /// <summary>
        /// Backs ActionIntro; null until a value is set.
        /// </summary>
        private string actionIntro;

        /// <summary>
        /// Backs LimitType; holds the enum's zero value when the JSON has no LimitType key.
        /// </summary>
        private E_LimitType limitType;
    }
}
