using System.ComponentModel;
using System.Windows;

namespace ClassPlat.Views
{
    /// <summary>
    /// 手机连接窗口。主窗口只创建一次并反复 ShowDialog，所以关闭时只隐藏；
    /// 连接状态（"Connected" 或其它）通过 ConnectStateChanged 通知主窗口。
    /// </summary>
    public partial class PhoneConnectWindow : Window
    {
        public delegate void ConnectStateChangedHandler(object sender, string state);
        public event ConnectStateChangedHandler ConnectStateChanged;

        public PhoneConnectWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closed only with its owner; a user close just hides it so it can be shown again.
            if (Owner != null && Owner.IsVisible)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnClosing(e);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
