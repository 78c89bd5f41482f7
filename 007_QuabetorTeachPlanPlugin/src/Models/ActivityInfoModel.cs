using Growing.AuthorwareCore.Models;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;

namespace Quabetor.TeachPlanPlugin.Models
{
    /// <summary>
    /// 活动信息实体类
    /// </summary>
    public class ActivityInfoModel : ViewModelBase
    {
        #region Field
        /// <summary>
        /// 教学日志列表
        /// </summary>
        List<TeachNoteModel> teachNoteList;
        #endregion

        #region Property
        /// <summary>
        /// Identifier of this activity; the other ID fields point to related week, grade, type,
        /// teacher and class records.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }

        /// <summary>
        /// 周次ID
        /// </summary>
        public string WeekId { get; set; }

        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 类型ID
        /// </summary>
        public string ActivityTypeId { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        public string ActivityTypeName { get; set; }

        ///<summary>
        /// 活动类型开始时间
        /// </summary>
        public string ActivityTypeStartTime { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName { get; set; }

        /// <summary>
        /// 教师Id
        /// </summary>
        public string TeacherId { get; set; }

        /// <summary>
        /// 教师姓名
        /// </summary>
        public string TeacherName { get; set; }

        /// <summary>
        /// 是否全周
        /// </summary>
        public bool IsWholeWeek { get; set; }

        /// <summary>
        /// 添加日期
        /// </summary>
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 活动日期
        /// </summary>
        public DateTime ActivityDate { get; set; }

        /// <summary>
        /// 备注(活动内容)
        /// </summary>
        public string Intro { get; set; }

        /// <summary>
        /// 评论数量
        /// </summary>
        public int CommentNum
        {
            // Only CommentNum and TeachNoteList raise change notifications, so the UI updates live
            // only for these two; other properties must be set before binding.
            get { return commentNum; }
            set {
                commentNum = value;
                this.RaisePropertyChanged("CommentNum");
            }
        }

        /// <summary>
        /// 教学记录数
        /// </summary>
        public int RecordNum { get; set; }

        /// <summary>
        /// 是否班级活动，0-年级，1-班级
        /// </summary>
        public int IsClassActivity { get; set; }

        /// <summary>
        /// 是否原创，O-原创，1-使用
        /// </summary>
        public int IsOriginal { get; set; }

        /// <summary>
        /// 原创活动Id
        /// </summary>
        public string OriginalId { get; set; }

        /// <summary>
        /// 最后修改人
        /// </summary>
        public string LastModifier { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastModifyTime { get; set; }

        /// <summary>
        /// 目标列表
        /// </summary>
        public List<GoalModel> GoalList { get; set; }

        /// <summary>
        /// 教学日志列表
        /// </summary>
        public List<TeachNoteModel> TeachNoteList
        {
            // Assigning a new list notifies the UI, but adding to or removing from the existing
            // List does not, since List raises no collection events.
            get { return teachNoteList; }
            set { teachNoteList = value; RaisePropertyChanged("TeachNoteList"); }
        }

        /// <summary>
        /// 班级Id
        /// </summary>
        public string ClassId { get; set; }

        /// <summary>
        /// 班级名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 是否有回家任务
        /// </summary>
        public bool IsHomeTask { get; set; }


        /// <summary>
        /// Backing field for CommentNum; the count starts at zero until set.
        /// </summary>
        private int commentNum = 0;
        #endregion
    }
}
