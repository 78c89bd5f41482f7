/*
 * Holds one student appraisal of a courseware item, read from JSON and bound to a list in the
 * view. Because the class opts in to serialization, only the members marked JsonProperty are read
 * or written; IsSelected is never serialized and exists only for the view.
 */
using Quabetor.CoursewareLibPlugin.ViewModels;
using Newtonsoft.Json;
using System;

namespace Quabetor.CoursewareLibPlugin.Models.Detail
{
    /// <summary>
    /// 课件评价模型
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CourseAppraiseModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 评价编号
        /// </summary>
        [JsonProperty("AppraiseId")]
        public String AppraiseId { get; set; }

        /// <summary>
        /// 学生编号
        /// </summary>
        [JsonProperty("StudentId")]
        public String StudentId { get; set; }

        /// <summary>
        /// 学生姓名
        /// </summary>
        [JsonProperty("StudentName")]
        public String StudentName { get; set; }

        /// <summary>
        /// 学生头像
        /// </summary>
        [JsonProperty("HeaderPhoto")]
        public String HeaderPhoto { get; set; }

        /// <summary>
        /// 评价内容
        /// </summary>
        [JsonProperty("AppraiseContent")]
        public String AppraiseContent { get; set; }

        /// <summary>
        /// Starts false for each new instance, so a freshly deserialized appraisal is unselected.
        /// </summary>
        private bool isSelected = false;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                // Raised on every assignment, even when the value is unchanged; the string must
                // match the property name for bindings to refresh.
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
