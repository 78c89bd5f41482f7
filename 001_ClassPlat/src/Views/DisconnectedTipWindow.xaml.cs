using System.Windows;

namespace ClassPlat.Views
{
    /// <summary>
    /// 启动时无网络的提示窗口：刷新、离线课件、退出
    /// </summary>
    public partial class DisconnectedTipWindow : Window
    {
        public delegate void TipClickHandler(object sender);
        public event TipClickHandler Refresh;
        public event TipClickHandler OfflineCourseware;
        public event TipClickHandler Exit;

        public DisconnectedTipWindow()
        {
            InitializeComponent();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (Refresh != null)
            {
                Refresh(this);
            }
        }

        private void btnOffline_Click(object sender, RoutedEventArgs e)
        {
            if (OfflineCourseware != null)
            {
                OfflineCourseware(this);
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            if (Exit != null)
            {
                Exit(this);
            }
        }
    }
}
