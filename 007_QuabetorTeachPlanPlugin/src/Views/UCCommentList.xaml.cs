/*
 * Holds the teacher id and activity id a comment list is built for. Its ChangedComment event
 * passes an integer type to handlers and is raised only when at least one handler is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCCommentList.xaml 的交互逻辑
    /// </summary>
    public partial class UCCommentList : UserControl
    {
        public UCCommentList(string teacherId, string activityId)
        {
            InitializeComponent();

            this.TeacherId = teacherId;
            this.ActivityId = activityId;
        }

        public string TeacherId { get; set; }

        public string ActivityId { get; set; }

        public event ChangedCommentHandler ChangedComment;
        public void OnChangedComment(int type)
        {
            if (ChangedComment != null)
            {
                this.ChangedComment(this, type);
            }
        }

        public delegate void ChangedCommentHandler(object sender, int type);

    }
}
