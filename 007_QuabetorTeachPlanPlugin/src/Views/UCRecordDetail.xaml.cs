/*
 * Loads its XAML layout and stores the activity id from the constructor in ActivityId; nothing in
 * this class reads it again.
 */
using System.Windows.Controls;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCRecordDetail.xaml 的交互逻辑
    /// </summary>
    public partial class UCRecordDetail : UserControl
    {
        public UCRecordDetail(string activityId)
        {
            InitializeComponent();
            this.ActivityId = activityId;
        }

        public string ActivityId { get; set; }
    }
}
