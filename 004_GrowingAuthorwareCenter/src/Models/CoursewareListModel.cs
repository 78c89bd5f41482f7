using System;
using GalaSoft.MvvmLight;

namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// Courseware list row. Only IsPublish and PublishType notify the view, so those are the fields
    /// expected to change while the row is shown; changes to the others after binding stay
    /// invisible.
    /// </summary>
    public class CoursewareListModel : ObservableObject
    {
        public string Id { get; set; }

        /// <summary>
        /// 课件名称
        /// </summary>
        public string CoursewareName { get; set; }

        /// <summary>
        /// 课件封面
        /// </summary>
        public string CoursewareCover { get; set; }

        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId { get; set; }

        public string GradeName { get; set; }

        /// <summary>
        /// 科目ID
        /// </summary>
        public string SubjectId { get; set; }

        public string SubjectName { get; set; }

        /// <summary>
        /// 作者
        /// </summary>
        public string AuthorId { get; set; }

        /// <summary>
        /// 是否原创 1-原创，0-非原创
        /// </summary>
        public int IsOriginal { get; set; }

        /// <summary>
        /// 添加日期
        /// </summary>
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 系列Id
        /// </summary>
        public string SeriesId { get; set; }

        /// <summary>
        /// 发布系列名称
        /// </summary>
        public string SeriesName { get; set; }


        /// <summary>
        /// Kept as an int rather than bool so it can carry the 1/0 values listed below.
        /// </summary>
        private int isPublish;
        /// <summary>
        /// 是否发布 1-已发布，0-未发布
        /// </summary>
        public int IsPublish {
            get { return isPublish; }
            set
            {
                isPublish = value;
                // Raised so bound publish indicators update in place when a row is published or
                // withdrawn.
                RaisePropertyChanged("IsPublish");
            }
        }

        /// <summary>
        /// Changing this after binding updates the view, unlike LimitType, which is a plain
        /// property.
        /// </summary>
        private int publishType;
        /// <summary>
        /// 发布类型
        /// </summary>
        public int PublishType {
            get { return publishType; }
            set
            {
                publishType = value;
                RaisePropertyChanged("PublishType");
            }
        }

        /// <summary>
        /// 权限类型 1-本地，2-校内，3-相关教研组，4-相关区域，5-平台
        /// </summary>
        public int LimitType { get; set; }

        /// <summary>
        /// 是否教研员存储的课件
        /// </summary>
        public int IsRelation { get; set; }
    }
}
