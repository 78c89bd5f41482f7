/*
 * Describes one resource attached to a courseware item, with its name, path, cover and kind, as
 * read from JSON and shown in a selectable list. Only members marked JsonProperty take part in
 * serialization, so IsSelected is kept in memory only. FileType arrives as a number and maps onto
 * E_FileType: 0 image, 1 video, 2 other.
 */
using Growing.AuthorwareCore.Models;
using Quabetor.CoursewareLibPlugin.Models.Detail;
using Newtonsoft.Json;
using System;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 课件相关资源信息
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PubFileModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 课件关联的资源编号
        /// </summary>
        [JsonProperty("Id")]
        public String Id { get; set; }

        /// <summary>
        /// 课件关联资源名称（包含文件扩展名）
        /// </summary>
        [JsonProperty("FileName")]
        public String FileName { get; set; }

        /// <summary>
        /// 文件类型（0-图片；1-视频；2-其他）
        /// </summary>
        [JsonProperty("FileType")]
        public E_FileType FileType { get; set; }

        /// <summary>
        /// 课件关联的资源的封面图（视频显示）
        /// </summary>
        [JsonProperty("CoverImg")]
        public String CoverImg { get; set; }

        /// <summary>
        /// 课件关联的资源路径
        /// </summary>
        [JsonProperty("FilePath")]
        public String FilePath { get; set; }


        /// <summary>
        /// 视频标签
        /// </summary>
        [JsonProperty("Tag")]
        public String Tag { get; set; }

        /// <summary>
        /// Selection state for list binding; it starts false, and the setter notifies on each
        /// assignment.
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
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
