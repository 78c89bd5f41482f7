/*
 * Code-behind for the meeting detail view. Its view model is taken from the DataContext after
 * InitializeComponent, and the id constructor stores the meeting Id there before Loaded starts the
 * load.
 */
using Growing.MeetingLivePlugin.ViewModels;
using System.Windows.Controls;


namespace Growing.MeetingLivePlugin.Views
{
    /// <summary>
    /// UCMeetingInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UCMeetingInfo : UserControl
    {
        UCMeetingInfoViewModel vm;

        public UCMeetingInfo()
        {
            InitializeComponent();
            vm = this.DataContext as UCMeetingInfoViewModel;
        }

        public UCMeetingInfo(string id)
            : this()
        {
            vm.Id = id;
        }



    }
}
