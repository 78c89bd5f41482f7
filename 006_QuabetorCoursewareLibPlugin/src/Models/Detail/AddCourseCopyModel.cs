using Quabetor.CoursewareLibPlugin.ViewModels.Detail;
using System;

namespace Quabetor.CoursewareLibPlugin.Models.Detail
{
    /// <summary>
    /// 课件拷贝模型，从课件拷贝的页面中传递参数给课件录制页面
    /// </summary>
    public class AddCourseCopyModel
    {
        /// <summary>
        /// 被拷贝课件的编号
        /// </summary>
        public String CourseId { get; set; }

        /// <summary>
        /// 拷贝人的编号
        /// </summary>
        public String TeacherId { get; set; }
    }
}
