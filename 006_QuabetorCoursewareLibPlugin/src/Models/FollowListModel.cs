/*
 * Describes one followed account or series in a follow list, filled from JSON by matching property
 * names. FollowNum and IsFollow notify on change, so a follow or unfollow can update the fan count
 * and button state in place; the other fields do not notify after loading.
 */
using Quabetor.CoursewareLibPlugin.ViewModels;
using Newtonsoft.Json;
using System;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 关注列表模型
    /// </summary>
    public class FollowListModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 被关注的人的编号
        /// </summary>
        [JsonProperty("Id")]
        public String Id { set; get; }
        /// <summary>
        /// 被关注的人的名称
        /// </summary>
        [JsonProperty("Name")]
        public String Name { get; set; }
        /// <summary>
        /// 被关注的人的头像
        /// </summary>
        [JsonProperty("Photo")]
        public String Photo { get; set; }
        /// <summary>
        /// 被关注者的类型（1-个人微课；2-学校微课；3-微课系列）
        /// </summary>
        [JsonProperty("FollowType")]
        public int FollowType { get; set; }
        /// <summary>
        /// 被关注者是否是认证用户
        /// </summary>
        [JsonProperty("IsVerify")]
        public int IsVerify { get; set; }

        /// <summary>
        /// 被关注者的课件数量
        /// </summary>
        [JsonProperty("CoursewareNum")]
        public int CoursewareNum { get; set; }

        /// <summary>
        /// Fan count for the followed item; when IsFollow flips, callers adjust this separately,
        /// since neither setter touches the other.
        /// </summary>
        private int followNum = 0;
        /// <summary>
        /// 被关注者的关注的（粉丝）数量
        /// </summary>
        [JsonProperty("FollowNum")]
        public int FollowNum
        {
            get { return followNum; }
            set
            {
                followNum = value;
                // Fires during deserialization too, because Json.NET assigns through this setter.
                RaisePropertyChanged("FollowNum");
            }
        }

        /// <summary>
        /// Starts at 0 until the server value is assigned.
        /// </summary>
        private int isFollow = 0;
        /// <summary>
        /// 自己是否关注了该用户
        /// </summary>
        [JsonProperty("IsFollow")]
        public int IsFollow
        {
            get { return isFollow; }
            set
            {
                isFollow = value;
                RaisePropertyChanged("IsFollow");
            }
        }
    }
}
