using System;

namespace Quabetor.CoursewareLibPlugin.Models.Detail
{
    /// <summary>
    /// 录制课件时的视频信息
    /// </summary>
    public class AddCourseVideoModel
    {
        /// <summary>
        /// 课件视频的编号（新增时无值，修改时有值）
        /// </summary>
        public String Id { get; set; }

        /// <summary>
        /// 课件编号
        /// </summary>
        public String CourseId { get; set; }

        /// <summary>
        /// 视频名称
        /// </summary>
        public String VideoName { get; set; }

        /// <summary>
        /// 视频封面（公网路径）
        /// </summary>
        public String CoverImg { get; set; }

        /// <summary>
        /// 视频路径（公网路径）
        /// </summary>
        public String VideoPath { get; set; }

        /// <summary>
        /// 添加者编号
        /// </summary>
        public String AdderId { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime AddDate { get; set; }
    }
}
