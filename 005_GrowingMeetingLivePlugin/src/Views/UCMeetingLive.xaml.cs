/*
 * WPF user control without code-behind logic; its paired XAML markup defines everything.
 */
using System.Windows.Controls;

namespace Growing.MeetingLivePlugin.Views
{
    /// <summary>
    /// 会议直播
    /// </summary>
    public partial class UCMeetingLive: UserControl
    {
        public UCMeetingLive()
        {
            // Loads that markup; named elements stay null before this call.
            this.InitializeComponent();
        }
    }
}
