/*
 * Holds one message in a comment thread: its text, sender, optional recipient, time and whether
 * the current user manages the courseware. The class opts in to serialization, so every field
 * except IsSelected maps to a JSON key of the same name, and IsSelected exists only for the view.
 * All JSON fields are plain auto-properties, so changing them after loading does not refresh bound
 * controls.
 */
using Growing.AuthorwareCore.Models;
using Newtonsoft.Json;
using System;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 留言模型
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ReplyModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 留言编号
        /// </summary>
        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// 评论内容
        /// </summary>
        [JsonProperty("Content")]
        public string Content { get; set; }

        /// <summary>
        /// 评论用户编号
        /// </summary>
        [JsonProperty("SenderId")]
        public string SenderId { get; set; }

        /// <summary>
        /// 评论用户昵称
        /// </summary>
        [JsonProperty("SenderName")]
        public string SenderName { get; set; }

        /// <summary>
        /// 评论用户头像
        /// </summary>
        [JsonProperty("SenderPhoto")]
        public string SenderPhoto { get; set; }

        /// <summary>
        /// 评论给某用户的编号
        /// </summary>
        [JsonProperty("ToUserId")]
        public string ToUserId { get; set; }

        /// <summary>
        /// 评论给某用户的昵称
        /// </summary>
        [JsonProperty("ToUserName")]
        public string ToUserName { get; set; }

        /// <summary>
        /// 评论时间
        /// </summary>
        [JsonProperty("AddDate")]
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 当前用户是否是管理员（课件的创建者）
        /// </summary>
        [JsonProperty("IsManage")]
        public int IsManage { get; set; }

        /// <summary>
        /// Starts false, so a newly loaded list of replies shows nothing selected.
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
                // Notifies even when the same value is set again, and relies on the literal name
                // matching the property.
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
