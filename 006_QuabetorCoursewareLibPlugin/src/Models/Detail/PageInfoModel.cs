using Growing.AuthorwareCore.Models;
using Quabetor.CoursewareLibPlugin.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Quabetor.CoursewareLibPlugin.Models.Detail
{
    /// <summary>
    /// 公众号首页信息模型
    /// </summary>
    public class PageInfoModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 公众号编号
        /// </summary>
        public String Id { get; set; }

        /// <summary>
        /// 运营者类型（1-个人 2-学校）
        /// </summary>
        public int PageType { get; set; }

        /// <summary>
        /// 公众号名称
        /// </summary>
        public String PageName { get; set; }

        /// <summary>
        /// 公众号头像
        /// </summary>
        public String CoverImg { get; set; }

        /// <summary>
        /// 公众号简介
        /// </summary>
        public String Intro { get; set; }

        /// <summary>
        /// 是否认证账号（1-是 2-否）
        /// </summary>
        public int IsVerify { get; set; }

        /// <summary>
        /// The initial 0 only stands until the server value is assigned. With no opt-in attribute,
        /// every public property here takes part in JSON mapping by name.
        /// </summary>
        private int fansNum = 0;
        /// <summary>
        /// 粉丝数
        /// </summary>
        public int FansNum
        {
            get { return fansNum; }
            set
            {
                // No lower bound. Decrementing on unfollow can go below zero if the local count
                // was already stale.
                fansNum = value;
                RaisePropertyChanged("FansNum");
            }
        }

        /// <summary>
        /// Kept as the server's integer code rather than a bool. The follow toggle and FansNum are
        /// separate properties and must be updated together by the caller.
        /// </summary>
        private int isFollow = 0;
        /// <summary>
        /// 是否关注该公众号
        /// </summary>
        public int IsFollow
        {
            get { return isFollow; }
            set
            {
                // Notifies so the follow button refreshes without reloading the whole page model.
                isFollow = value;
                RaisePropertyChanged("IsFollow");
            }
        }

        /// <summary>
        /// 课件数
        /// </summary>
        public int CourseNum { get; set; }

        /// <summary>
        /// Notifies because the comment count can change while the page is open, for example after
        /// a message is posted.
        /// </summary>
        private int commentNum = 0;
        /// <summary>
        /// 留言数
        /// </summary>
        public int CommentNum
        {
            get { return commentNum; }
            set
            {
                // Stored as given, with no validation of negative values.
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
    }
}
