/*
 * Shows a notice window that slides in from the right edge of the primary screen and offers close
 * and offline buttons. Both buttons end in WinClose, which plays the window's closing storyboard
 * and closes the window only once that storyboard completes; the offline button first raises
 * OfflineClick so subscribers act before the window goes.
 */
using System;
using System.Windows;

namespace ClassPlat.Views
{
    /// <summary>
    /// 网络可用通知窗体
    /// </summary>
    public partial class NetStatusTipWindow : Window
    {
        public delegate void OfflineClickHandler(object sender);

        public event OfflineClickHandler OfflineClick;

        public NetStatusTipWindow()
        {
            InitializeComponent();
            Top = 90;
            // Starts just off the right edge so the load animation can slide it into view.
            Left = SystemParameters.PrimaryScreenWidth;
            this.Loaded += new RoutedEventHandler(NetStatusTipWindow_Loaded);
        }
        /// <summary>
        /// 窗体加载事件
        /// </summary>
        private void NetStatusTipWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Slides Left from the screen width to width minus ActualWidth over half a second; on
            // a 1920-wide screen with a 300-wide window it ends at 1620, flush right.
            System.Windows.Media.Animation.DoubleAnimation doubleAnimation = new System.Windows.Media.Animation.DoubleAnimation(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenWidth - this.ActualWidth, new Duration(TimeSpan.FromSeconds(0.5)));
            this.BeginAnimation(LeftProperty, doubleAnimation);
        }
        /// <summary>
        /// 关闭按钮单击事件
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            WinClose();
        }
        /// <summary>
        /// 窗体关闭方法
        /// </summary>
        public void WinClose()
        {
            var storyboard = (System.Windows.Media.Animation.Storyboard)this.FindResource("StoryboardWinClose");
            storyboard.Completed += new EventHandler(closeStoryboard_Completed);
            // The storyboard targets "window" by name, which resolves only in this window's name scope.
            storyboard.Begin(this);
        }
        /// <summary>
        /// 窗体关闭动画执行完毕后，会触发此方法
        /// </summary>
        private void closeStoryboard_Completed(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 一键断网按钮单击事件
        /// </summary>
        private void btnOffline_Click(object sender, RoutedEventArgs e)
        {
            if (OfflineClick != null)
            {
                OfflineClick(this);
            }
            WinClose();
        }
    }
}
