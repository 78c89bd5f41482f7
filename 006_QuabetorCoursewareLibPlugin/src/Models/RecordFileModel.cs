using Quabetor.CoursewareLibPlugin.ViewModels;
using System;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 上课记录中的资源信息
    /// </summary>
    public class RecordFileModel
    {
        /// <summary>
        /// 资源在服务器中的编号
        /// </summary>
        public String Id { get; set; }
        /// <summary>
        /// 所属上课记录编号
        /// </summary>
        public String RecordId { get; set; }
        /// <summary>
        /// 资源名称（与课件关联的资源名称）
        /// </summary>
        public String FileName { get; set; }
        /// <summary>
        /// 资源路径
        /// </summary>
        public String FilePath { get; set; }
        /// <summary>
        /// 资源预览图（PPT资源的预览图）
        /// </summary>
        public String Thumbnail { get; set; }
        /// <summary>
        /// 资源类型（课件关联资源的类型：1图片 2视频 3文档 4音频）
        /// -1-ppt 画板指令；一次性播放
        /// -2-批注类；一次性播放
        /// -3-定时推送消息体
        /// -4-视频开始播放； 一次性播放
        /// -5-视频重复播放当前视频；一次性播放
        /// -6-视频播放结束播放下一个
        /// -7-图片开始显示；一次性播放
        /// -8-图片停止显示；一次性播放
        /// -9-下一页ppt
        /// -10-上一页ppt
        /// -11-刷新到第一张ppt（修改删除ppt页面后 恢复直播端展示第一张ppt）
        /// </summary>
        public int FileType { get; set; }
        /// <summary>
        /// 时间(企业发送时间)
        /// </summary>
        public DateTime AddDate { get; set; }
    }
}
