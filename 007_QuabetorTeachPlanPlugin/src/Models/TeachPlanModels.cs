/*
 * Data shapes for the teach-plan plugin. They include requests that add or update activities,
 * teaching notes and weeks, and the week, theme, record, note and student data read back. Classes
 * deriving from MvvmLight's ObservableObject raise PropertyChanged through Set only for properties
 * written with a backing field, and Set raises it only when the value actually changes. The
 * auto-properties beside them never notify, so bindings are not updated when those are set later.
 * No list property has an initializer, so every list is null until assigned.
 */
using Growing.AuthorwareCore.Models;
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace Quabetor.TeachPlanPlugin.Models
{
    /// <summary>
    /// 添加活动
    /// </summary>
    public class AddActivityModel
    {
        /// <summary>
        /// Json.NET, used in this file, takes each property name as the JSON key by default. No
        /// property here is renamed by attribute, so renaming a property changes its key.
        /// </summary>
        public string Id { get; set; }
        public string WeekId { get; set; }
        public string ActivityTypeId { get; set; }
        public string ActivityName { get; set; }
        /// <summary>
        /// DateTime is not nullable, so a date that is never set reads as DateTime.MinValue.
        /// </summary>
        public DateTime ActivityDate { get; set; }
        public string AdderId { get; set; }
        public string LastModifier { get; set; }
        public string ClassId { get; set; }
        public string GradeId { get; set; }
        public string Intro { get; set; }
        public bool IsHomeTask { get; set; }
        public bool IsOrginal { get; set; }
        public string OrginalId { get; set; }
        public bool IsWholeWeek { get; set; }
        /// <summary>
        /// Both goal lists stay null until assigned.
        /// </summary>
        public List<GoalModel> GoalList { get; set; }
        public List<GoalModel> RemovedGoalList { get; set; }
    }

    /// <summary>
    /// 修改活动时间/类型
    /// </summary>
    public class UpdateActivityModel
    {
        public string Id { get; set; }
        public DateTime ActivityDate { get; set; }
        public string ActivityTypeId { get; set; }
        public string ClassId { get; set; }
        public bool IsHomeTask { get; set; }
        public bool IsWholeWeek { get; set; }
        /// <summary>
        /// This request names the modifier LastModifierId, while the add request uses LastModifier,
        /// and each name stands as its own key.
        /// </summary>
        public string LastModifierId { get; set; }
    }

    /// <summary>
    /// 活动目标
    /// </summary>
    public class GoalModel : ObservableObject
    {
        /// <summary>
        /// Id has no backing field and raises no change notice; only Intro, OrderNum and
        /// GuideTargetList notify.
        /// </summary>
        public string Id { get; set; }
        private string intro;
        public string Intro { get { return intro; } set { Set(ref intro, value); } }
        private int orderNum;
        public int OrderNum { get { return orderNum; } set { Set(ref orderNum, value); } }
        private List<GuideTargetModel> guideTargetList;
        /// <summary>
        /// Assigning a new list notifies. Adding to or removing from the current list does not,
        /// because List&lt;T&gt; raises no events.
        /// </summary>
        public List<GuideTargetModel> GuideTargetList { get { return guideTargetList; } set { Set(ref guideTargetList, value); } }
    }

    /// <summary>
    /// 指南目标
    /// </summary>
    public class GuideTargetModel : ObservableObject
    {
        public string Id { get; set; }
        public string TargetName { get; set; }
        private bool isSelected;
        /// <summary>
        /// IsSelected is the only property of this class that notifies.
        /// </summary>
        public bool IsSelected { get { return isSelected; } set { Set(ref isSelected, value); } }
    }

    /// <summary>
    /// 指南 (with its targets)
    /// </summary>
    public class GuideModel
    {
        public string Id { get; set; }
        public string GuideName { get; set; }
        /// <summary>
        /// Unlike GoalModel.GuideTargetList, this list is a plain auto-property and does not notify
        /// when it is replaced.
        /// </summary>
        public List<GuideTargetModel> TargetList { get; set; }
    }

    /// <summary>
    /// 教学笔记
    /// </summary>
    public class TeachNoteModel : ObservableObject
    {
        /// <summary>
        /// Only Title, Note, ActivityDate and CommentNum notify; AddDate, ClassName, Score and the
        /// teacher fields do not.
        /// </summary>
        public string Id { get; set; }
        private string title;
        public string Title { get { return title; } set { Set(ref title, value); } }
        private string note;
        public string Note { get { return note; } set { Set(ref note, value); } }
        private DateTime activityDate;
        public DateTime ActivityDate { get { return activityDate; } set { Set(ref activityDate, value); } }
        public DateTime AddDate { get; set; }
        public string ClassName { get; set; }
        private int commentNum;
        public int CommentNum { get { return commentNum; } set { Set(ref commentNum, value); } }
        /// <summary>
        /// Score does not notify, so a changed score is not pushed to bindings.
        /// </summary>
        public int Score { get; set; }
        public string TeacherId { get; set; }
        public string TeacherName { get; set; }
    }

    /// <summary>
    /// 添加教学笔记
    /// </summary>
    public class AddTeachNoteModel
    {
        public string Id { get; set; }
        public string ActivityId { get; set; }
        public DateTime ActivityDate { get; set; }
        public string AdderId { get; set; }
        public string ClassId { get; set; }
        public string NoteContent { get; set; }
        public string NoteTitle { get; set; }
        public List<TargetStatusModel> TargetStatusList { get; set; }
    }

    /// <summary>
    /// 修改教学笔记
    /// </summary>
    public class UpdateTeachNoteModel
    {
        public string Id { get; set; }
        public DateTime ActivityDate { get; set; }
        public string NoteContent { get; set; }
        public string NoteTitle { get; set; }
        public List<TargetStatusModel> TargetStatusList { get; set; }
    }

    /// <summary>
    /// 目标达成情况
    /// </summary>
    public class TargetStatusModel : ObservableObject
    {
        public string ActivityGoal { get; set; }
        public string TeachNoteId { get; set; }
        private int complatedNum;
        /// <summary>
        /// ComplatedNum is stored on its own and is not computed from the lists below.
        /// </summary>
        public int ComplatedNum { get { return complatedNum; } set { Set(ref complatedNum, value); } }
        private List<DicModel> complatedStudentList;
        public List<DicModel> ComplatedStudentList { get { return complatedStudentList; } set { Set(ref complatedStudentList, value); } }
        private List<DicModel> partCompatedStudentList;
        /// <summary>
        /// Both student lists notify only when a new list is assigned.
        /// </summary>
        public List<DicModel> PartCompatedStudentList { get { return partCompatedStudentList; } set { Set(ref partCompatedStudentList, value); } }
    }

    /// <summary>
    /// 教学周列表项
    /// </summary>
    public class TeachWeekListModel
    {
        public string WeekId { get; set; }
        public string WeekName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// IsCurrent is read as given; nothing here derives it from StartDate and EndDate.
        /// </summary>
        public bool IsCurrent { get; set; }
    }

    /// <summary>
    /// 教学周详情
    /// </summary>
    public class TeachWeekInfoModel
    {
        public string Id { get; set; }
        public string WeekName { get; set; }
        public string GradeId { get; set; }
        public string GradeName { get; set; }
        public string SemesterId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsExist { get; set; }
        public string ThemeId { get; set; }
        public string ThemeName { get; set; }
        /// <summary>
        /// All three lists are null until assigned, so readers must allow for a week that has none.
        /// </summary>
        public List<ActivityListModel> ActivityList { get; set; }
        public List<ActivityTypeModel> ActivityTypeList { get; set; }
        public List<GoalModel> GoalList { get; set; }
    }

    /// <summary>
    /// 添加教学周
    /// </summary>
    public class AddTeachWeekModel
    {
        public string Id { get; set; }
        public string WeekName { get; set; }
        public string GradeId { get; set; }
        public string SemesterId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int OrderNum { get; set; }
        public List<ActivityTypeModel> ActivityTypeList { get; set; }
    }

    /// <summary>
    /// 活动主题
    /// </summary>
    public class ThemeInfoModel
    {
        public string Id { get; set; }
        public string ThemeName { get; set; }
        public string GradeName { get; set; }
        public string Intro { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<GoalModel> GoalList { get; set; }
    }

    /// <summary>
    /// 活动记录列表项
    /// </summary>
    public class RecordListModel : ObservableObject
    {
        public string Id { get; set; }
        public string TeacherName { get; set; }
        public DateTime AddDate { get; set; }
        public string Content { get; set; }
        private string appraiseCountStr;
        /// <summary>
        /// AppraiseCountStr is already text and notifies. AppraiseStudentNum is a separate int that
        /// neither notifies nor is derived from it.
        /// </summary>
        public string AppraiseCountStr { get { return appraiseCountStr; } set { Set(ref appraiseCountStr, value); } }
        public int AppraiseStudentNum { get; set; }
        public List<string> AppraiseStudentPhotoList { get; set; }
        public List<PhotoModel> PhotoList { get; set; }
        public List<VideoModel> VideoList { get; set; }
    }

    /// <summary>
    /// 家庭任务的学生
    /// </summary>
    public class HomeTaskStudentModel : ObservableObject
    {
        public string StudentName { get; set; }
        public string HeadPhoto { get; set; }
        public bool IsComplated { get; set; }
        private System.Windows.Media.ImageSource headPhotoSource;
        /// <summary>
        /// JsonIgnore stops Json.NET from reading or writing the image, so it stays null after
        /// deserialization until code assigns it. HeadPhoto is the property that is serialized.
        /// </summary>
        [JsonIgnore]
        public System.Windows.Media.ImageSource HeadPhotoSource { get { return headPhotoSource; } set { Set(ref headPhotoSource, value); } }
    }

    /// <summary>
    /// 学生评价
    /// </summary>
    public class StudentAppraiseModel
    {
        public string StudentName { get; set; }
        public string StudentHeader { get; set; }
        public string AppraiseContent { get; set; }
    }

    /// <summary>
    /// 照片
    /// </summary>
    public class PhotoModel
    {
        public string PhotoPath { get; set; }
    }

    /// <summary>
    /// 视频
    /// </summary>
    public class VideoModel
    {
        public string Mp4Url { get; set; }
    }
}
