using Growing.AuthorwareCore.Helpers;
using Growing.Authorware;
using Quabetor.CoursewareLibPlugin.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 课件详情
    /// </summary>
    public class CourseInfoModel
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
        /// 制作者
        /// </summary>
        [JsonProperty("Author")]
        public AuthorModel Author { get; set; }
        /// <summary>
        /// 操作简介
        /// </summary>
        [JsonProperty("ActionIntro")]
        public string ActionIntro { get; set; }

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
        /// 添加时间
        /// </summary>
        [JsonProperty("AddDate")]
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 课件介绍
        /// </summary>
        [JsonProperty("Intro")]
        public string Intro { get; set; }

        /// <summary>
        /// 预览视频
        /// </summary>
        [JsonProperty("VideoList")]
        public List<PubFileModel> VideoList { get; set; }

        /// <summary>
        /// 教学方案
        /// </summary>
        [JsonProperty("TeachPlan")]
        public string TeachPlan { get; set; }

        /// <summary>
        /// 是否已点赞
        /// </summary>
        [JsonProperty("IsGood")]
        public int IsGood { get; set; }

        /// <summary>
        /// 是否收藏
        /// </summary>
        [JsonProperty("IsCollect")]
        public int IsCollect { get; set; }
        /// <summary>
        /// 是否系列课件
        /// </summary>
        [JsonProperty("IsSeries")]
        public int IsSeries { get; set; }
        /// <summary>
        /// 系列课件Id
        /// </summary>
        [JsonProperty("SeriesId")]
        public string SeriesId { get; set; }
        /// <summary>
        /// 系列课件名称
        /// </summary>
        [JsonProperty("SeriesName")]
        public string SeriesName { get; set; }

        /// <summary>
        /// 是否有管理权限
        /// </summary>
        [JsonProperty("IsManage")]
        public int IsManage { get; set; }

        /// <summary>
        /// 是否已发布
        /// </summary>
        [JsonProperty("IsPublish")]
        public int IsPublish { get; set; }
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
        /// 是否有访问权限
        /// </summary>
        [JsonProperty("IsAccess")]
        public int IsAccess { get; set; }

        /// <summary>
        /// 是否复制（副本）
        /// </summary>
        [JsonProperty("IsCopy")]
        public int IsCopy { get; set; }
        /// <summary>
        /// 限定类型(普通用户不显示)
        /// </summary>
        [JsonProperty("LimitType")]
        public E_LimitType LimitType { get; set; }

    }
}
