using Growing.AuthorwareCenter.Models;
using Quabetor.CoursewareLibPlugin.ViewModels;
using System;
using System.Collections.Generic;

namespace Quabetor.CoursewareLibPlugin.Models.Detail
{
    /// <summary>
    /// 课件中的上课记录模型
    /// </summary>
    public class CourseRecordInfoModel : GalaSoft.MvvmLight.ObservableObject
    {
        /// <summary>
        /// 上课记录编号
        /// </summary>
        public String RecordId { get; set; }

        /// <summary>
        /// 课件编号
        /// </summary>
        public String CourseId { get; set; }

        /// <summary>
        /// 课件封面图
        /// </summary>
        public String CoverImg { get; set; }

        /// <summary>
        /// 课件名称
        /// </summary>
        public String CourseName { get; set; }

        /// <summary>
        /// 课件制作人（主讲老师）编号
        /// </summary>
        public String TeacherId { get; set; }

        /// <summary>
        /// 主讲老師头像
        /// </summary>
        private string headPhoto;
        /// <summary>
        /// Only this and RecordTeacherName notify. The other properties are plain auto-properties,
        /// so changing them after binding will not update the view.
        /// </summary>
        public String HeadPhoto
        {
            get { return headPhoto; }
            set
            {
                // Setting the same value still raises PropertyChanged. There is no equality check.
                headPhoto = value;
                RaisePropertyChanged("HeadPhoto");
            }
        }

        /// <summary>
        /// 主讲老师姓名
        /// </summary>
        private string teacherName;
        /// <summary>
        /// The backing field is named teacherName, but the bound property and the notification
        /// string are RecordTeacherName. Keep the string in step with the property, not with the
        /// field.
        /// </summary>
        public String RecordTeacherName
        {
            get { return teacherName; }
            set
            {
                // Null is accepted as is. Any fallback display belongs to the view.
                teacherName = value;
                RaisePropertyChanged("RecordTeacherName");
            }
        }

        /// <summary>
        /// 上课时间
        /// </summary>
        public DateTime RecordDate { get; set; }

        /// <summary>
        /// 上课班级
        /// </summary>
        public String ClassName { get; set; }

        /// <summary>
        /// 是否分享（1-是 2-否）
        /// </summary>
        public int IsShare { get; set; }

        /// <summary>
        /// 核心课件资源列表
        /// </summary>
        public List<PubFileModel> FileList { get; set; }

        /// <summary>
        /// 画板课件资源列表
        /// </summary>
        public List<PubFileModel> DrawboardList { get; set; }

        /// <summary>
        /// 是否是本人：0是管理者 1否 管理者不显示（编辑修改功能）
        /// </summary>
        public int IsManage { get; set; }

        /// <summary>
        /// 学生评价列表
        /// </summary>
        public List<CourseAppraiseModel> AppraiseList { get; set; }
    }
}
