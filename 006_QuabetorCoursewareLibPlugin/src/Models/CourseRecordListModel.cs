/*
 * Row model for a classroom usage record list, read from JSON. Only IsShare notifies through
 * ViewModelBase, so toggling sharing can update the bound row without reloading the list.
 */
using System;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 课件记录模型
    /// </summary>
    public class CourseRecordListModel : ViewModelBase
    {
        /// <summary>
        /// 记录ID
        /// </summary>
        [JsonProperty("RecordId")]
        public string RecordId { get; set; }
        /// <summary>
        /// 课件ID
        /// </summary>
        [JsonProperty("CourseId")]
        public string CourseId { get; set; }

        /// <summary>
        /// 课件封面
        /// </summary>
        [JsonProperty("CoverImg")]
        public string CoverImg { get; set; }
        /// <summary>
        /// 课件名称
        /// </summary>
        [JsonProperty("CourseName")]
        public string CourseName { get; set; }

        /// <summary>
        /// 上课日期
        /// </summary>
        [JsonProperty("RecordDate")]
        public DateTime RecordDate { get; set; }

        /// <summary>
        /// 班级名称
        /// </summary>
        [JsonProperty("ClassName")]
        public string ClassName { get; set; }
        /// <summary>
        /// 是否分享
        /// </summary>
        [JsonProperty("IsShare")]
        public int IsShare { get{ return isShare; } set{ isShare = value; RaisePropertyChanged("IsShare"); }}

        /// <summary>
        /// Backs IsShare. It stays 0 if the JSON omits the field, and the setter raises the event
        /// even when the value is the same.
        /// </summary>
        private int isShare = 0;
    }
}
