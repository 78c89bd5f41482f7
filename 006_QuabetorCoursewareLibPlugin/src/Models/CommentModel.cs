/*
 * Comment entry bound to the UI. The server fields arrive through JSON, while Replys and
 * IsSelected are view-only state. Opt-in serialization keeps those two out of JSON, and IsSelected
 * notifies bindings through ViewModelBase each time it is set.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// With OptIn, only members marked JsonProperty are read or written, so a new property without
    /// the attribute stays off the wire.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommentModel : ViewModelBase
    {
        /// <summary>
        /// 评论ID
        /// </summary>
        [JsonProperty("CommentId")]
        public string CommentId { get; set; }
        /// <summary>
        /// 评论人名称
        /// </summary>
        [JsonProperty("SenderName")]
        public string SenderName { get; set; }
        /// <summary>
        /// 评论人头像
        /// </summary>
        [JsonProperty("SenderPhoto")]
        public string SenderPhoto { get; set; }

        /// <summary>
        /// 评论内容
        /// </summary>
        [JsonProperty("Content")]
        public string Content { get; set; }

        /// <summary>
        /// 评论人Id
        /// </summary>
        [JsonProperty("SenderId")]
        public string SenderId { get; set; }

        /// <summary>
        /// 评论时间
        /// </summary>
        [JsonProperty("AddDate")]
        public string AddDate { get; set; }

        /// <summary>
        /// 是否拥有管理权限
        /// </summary>
        [JsonProperty("IsManage")]
        public int IsManage { get; set; }

        /// <summary>
        /// 评论回复数量
        /// </summary>
        [JsonProperty("ReplyNum")]
        public int ReplyNum { get; set; }

        /// <summary>
        /// Deserialization fills this list, and it is separate from Replys; nothing in this class
        /// copies one into the other.
        /// </summary>
        [JsonProperty("ReplyList")]
        public List<ReplyModel> ReplyList { get; set; }

        private ObservableCollection<ReplyModel> replys;

        /// <summary>
        /// 评论回复列表
        /// </summary>
        public ObservableCollection<ReplyModel> Replys
        {
            // Created on first read, so bindings never see null; with no setter, the same instance
            // is kept from then on.
            get
            {
                if (replys == null)
                {
                    replys = new ObservableCollection<ReplyModel>();
                }
                return replys;
            }
        }

        private bool isSelected = false;

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                // Raised even when the value is unchanged, so a repeated set still notifies
                // bindings.
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
