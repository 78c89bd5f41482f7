/*
 * WPF user control code-behind for comments that stores a target id, its course type and a sender
 * id. It also exposes a ChangedComment event for the host, which OnChangedComment raises with an
 * integer code.
 */
using EJiang.SharePluginLibrary;
using Quabetor.CoursewareLibPlugin.ViewModels.Detail;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// UCComment.xaml 的交互逻辑
    /// </summary>
    public partial class UCComment : UserControl
    {
        public string Id { get; set; }
        public string ObjectSenderId { get; set; }
        public Quabetor.CoursewareLibPlugin.Models.E_Course_Type Type { get; set; }

        public UCComment()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the markup exists before the three values
        /// are assigned; none of them is checked for null.
        /// </summary>
        public UCComment(string id, Quabetor.CoursewareLibPlugin.Models.E_Course_Type type, string objectSenderId)
            : this()
        {
            Id = id;
            Type = type;
            ObjectSenderId = objectSenderId;
        }

        /// <summary>
        /// 评论变更事件委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="type"></param>
        public delegate void ChangedCommentHandler(object sender, int type);
        /// <summary>
        /// 评论变更事件
        /// </summary>
        public event ChangedCommentHandler ChangedComment;
        /// <summary>
        /// 评论变更事件响应
        /// </summary>
        /// <param name="type"></param>
        public void OnChangedComment(int type)
        {
            // The null check skips raising when no handler is subscribed, which avoids a
            // NullReferenceException; otherwise the integer is passed unchanged to every
            // subscriber with this control as sender.
            if (ChangedComment != null)
            {
                ChangedComment(this, type);
            }
        }
    }
}
