/*
 * Carries the detail of one courseware series along with its like, favorite and comment counts for
 * display. With no opt-in attribute on the class, Json.NET maps every public property by name.
 * Only GoodNum, IsGood, CollectNum, IsCollect and CommentNum raise change notifications, so these
 * are the values that can change on screen after loading; the other properties update the view
 * only if the whole object is bound again.
 */
using Growing.AuthorwareCore.Models;
using Quabetor.CoursewareLibPlugin.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Quabetor.CoursewareLibPlugin.Models.Detail
{
    /// <summary>
    /// 课件系列信息模型
    /// </summary>
    public class CourseSeriesInfoModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 课件系列编号
        /// </summary>
        public String SeriesId { get; set; }

        /// <summary>
        /// 课件系列名称
        /// </summary>
        public String SeriesName { get; set; }

        /// <summary>
        /// 课件系列封面图
        /// </summary>
        public String CoverImg { get; set; }

        /// <summary>
        /// 课件系列简介
        /// </summary>
        public String Intro { get; set; }

        /// <summary>
        /// 系列运营者
        /// </summary>
        public AuthorModel Author { get; set; }

        /// <summary>
        /// Backing field for the like count; it starts at 0, and no setter here keeps it in step
        /// with IsGood, so callers toggling a like must set both.
        /// </summary>
        private int goodNum = 0;
        /// <summary>
        /// 点赞数
        /// </summary>
        public int GoodNum
        {
            get { return goodNum; }
            set
            {
                goodNum = value;
                RaisePropertyChanged("GoodNum");
            }
        }

        /// <summary>
        /// Defaults to 0, which matches neither documented state (1 liked, 2 not liked) until a
        /// value is assigned.
        /// </summary>
        private int isGood = 0;
        /// <summary>
        /// 是否点赞（1-是 2-否）
        /// </summary>
        public int IsGood
        {
            get { return isGood; }
            set
            {
                isGood = value;
                RaisePropertyChanged("IsGood");
            }
        }

        /// <summary>
        /// Favorite count; like GoodNum it is not tied to IsCollect, so the two must be updated
        /// together.
        /// </summary>
        private int collectNum = 0;
        /// <summary>
        /// 收藏数
        /// </summary>
        public int CollectNum
        {
            get { return collectNum; }
            set
            {
                collectNum = value;
                RaisePropertyChanged("CollectNum");
            }
        }

        /// <summary>
        /// Uses the same 1/2 convention as IsGood, with the same 0 default outside that range.
        /// </summary>
        private int isCollect = 0;
        /// <summary>
        /// 是否收藏（1-是 2-否）
        /// </summary>
        public int IsCollect
        {
            get { return isCollect; }
            set
            {
                isCollect = value;
                RaisePropertyChanged("IsCollect");
            }
        }

        /// <summary>
        /// 课件数
        /// </summary>
        public int CourseNum { get; set; }

        private int commentNum = 0;
        /// <summary>
        /// 评论数
        /// </summary>
        public int CommentNum
        {
            get { return commentNum; }
            set
            {
                commentNum = value;
                RaisePropertyChanged("CommentNum");
            }
        }

        /// <summary>
        /// 本系列课件年级列表
        /// </summary>
        public List<DicModel> GradeList { get; set; }

        /// <summary>
        /// 本系列课件科目列表
        /// </summary>
        public List<DicModel> SubjectList { get; set; }

        /// <summary>
        /// 是否有权限访问（0可访问 1不可访问）
        /// </summary>
        public int IsAccess { get; set; }


        /// <summary>
        /// 课件限制访问类型（0-公开;1-订阅可见;2-私密);3-本园
        /// </summary>
        public E_LimitType LimitType { get; set; }
    }
}
