using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace Growing.AuthorwareCore.Models
{
    /// <summary>
    /// 活动类型 (a row of the week plan). DayPlanList holds its day slots, built by SetDayPlan.
    /// </summary>
    public class ActivityTypeModel : ObservableObject
    {
        public string Id { get; set; }
        public string TypeName { get; set; }
        /// <summary>0 上午, 1 下午</summary>
        public int TimePeriod { get; set; }
        /// <summary>1: one slot for the whole week instead of one per day</summary>
        public int IsMerge { get; set; }
        public bool IsHomeTask { get; set; }
        public int OrderNum { get; set; }

        private ObservableCollection<DayPlanModel> dayPlanList = new ObservableCollection<DayPlanModel>();
        /// <summary>
        /// 每天的活动 (view only, not sent to the server)
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<DayPlanModel> DayPlanList
        {
            get { return dayPlanList; }
            set { Set(ref dayPlanList, value); }
        }

        /// <summary>
        /// Builds the day slots of the week starting at startDate (7 days, or one whole-week slot
        /// when IsMerge is 1) and puts each activity into its slot.
        /// </summary>
        public void SetDayPlan(List<ActivityListModel> activityList, DateTime startDate)
        {
            var days = new ObservableCollection<DayPlanModel>();
            int count = IsMerge == 1 ? 1 : 7;
            for (int i = 0; i < count; i++)
            {
                days.Add(new DayPlanModel()
                {
                    TypeId = Id,
                    Date = startDate.Date.AddDays(i),
                    IsWholeWeek = IsMerge == 1,
                    IsHomeTask = IsHomeTask
                });
            }
            DayPlanList = days;
            ResetDayPlan(activityList);
        }

        /// <summary>
        /// Empties the day slots and puts the activities in again (null: all slots stay empty).
        /// </summary>
        public void ResetDayPlan(List<ActivityListModel> activityList)
        {
            foreach (var day in DayPlanList)
            {
                day.ActivityList.Clear();
            }
            if (activityList == null)
                return;
            foreach (var activity in activityList)
            {
                var day = IsMerge == 1 ? DayPlanList.FirstOrDefault() : DayPlanList.FirstOrDefault(p => p.Date.Date == activity.ActivityDate.Date);
                if (day != null)
                    day.ActivityList.Add(activity);
            }
        }
    }

    /// <summary>
    /// 一个活动类型在一天(或整周)的活动
    /// </summary>
    public class DayPlanModel
    {
        public string TypeId { get; set; }
        public DateTime Date { get; set; }
        public bool IsWholeWeek { get; set; }
        public bool IsHomeTask { get; set; }

        public ObservableCollection<ActivityListModel> ActivityList { get; } = new ObservableCollection<ActivityListModel>();
    }

    /// <summary>
    /// 活动列表项
    /// </summary>
    public class ActivityListModel : ObservableObject
    {
        private string id;
        public string Id { get { return id; } set { Set(ref id, value); } }
        private string weekId;
        public string WeekId { get { return weekId; } set { Set(ref weekId, value); } }
        private string typeId;
        public string TypeId { get { return typeId; } set { Set(ref typeId, value); } }
        private string activityName;
        public string ActivityName { get { return activityName; } set { Set(ref activityName, value); } }
        private DateTime activityDate;
        public DateTime ActivityDate { get { return activityDate; } set { Set(ref activityDate, value); } }
        private bool isWholeWeek;
        public bool IsWholeWeek { get { return isWholeWeek; } set { Set(ref isWholeWeek, value); } }
        private bool isHomeTask;
        public bool IsHomeTask { get { return isHomeTask; } set { Set(ref isHomeTask, value); } }
        private int isClass;
        public int IsClass { get { return isClass; } set { Set(ref isClass, value); } }
        private int isExistNote;
        public int IsExistNote { get { return isExistNote; } set { Set(ref isExistNote, value); } }
        private int isOriginal;
        public int IsOriginal { get { return isOriginal; } set { Set(ref isOriginal, value); } }
        private int recordNum;
        public int RecordNum { get { return recordNum; } set { Set(ref recordNum, value); } }
    }

    /// <summary>
    /// 评论
    /// </summary>
    public class CommentModel
    {
        public string CommentId { get; set; }
        public string ParentId { get; set; }
        public string SenderId { get; set; }
        public string SenderName { get; set; }
        public string ReplyUserName { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// 评论变化类型 (int constants: passed to OnChangedComment(int))
    /// </summary>
    public static class CommentChangedType
    {
        public const int Add = 1;
        public const int DeleteParnet = 2;
        public const int AddChild = 3;
        public const int DeleteChild = 4;
    }

    /// <summary>
    /// 添加评论
    /// </summary>
    public class AddCommentModel
    {
        public string CommentId { get; set; }
        public string Content { get; set; }
        public string ObjectId { get; set; }
        public string ObjectSenderId { get; set; }
        public string ParentId { get; set; }
        public string ReplyId { get; set; }
        public string ReplyUserName { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// 学生列表项
    /// </summary>
    public class StudentListModel : ObservableObject
    {
        /// <summary>GetStudentListByClass sends the student's Id as "Id" (as for 004's StuAppraiseListModel)</summary>
        [JsonProperty("Id")]
        public string StudentId { get; set; }
        public int StudentNo { get; set; }
        public string StudentName { get; set; }
        public string StudentHeader { get; set; }
        private bool isSelected;
        public bool IsSelected { get { return isSelected; } set { Set(ref isSelected, value); } }
    }
}
