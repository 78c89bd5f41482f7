using System.Windows;
using Growing.AuthorwareCore.Helpers;

namespace ClassPlat.Views
{
    /// <summary>
    /// 登录返回 NeedUnlock 时的设备激活提示：本机未激活，登录不生效，须由管理员激活本机
    /// </summary>
    public partial class DeviceActiveTipWindow : Window
    {
        public DeviceActiveTipWindow(string iTeacherId)
        {
            InitializeComponent();
            // The hardware code is the DeviceId the login sent; the administrator activates it.
            txtDeviceId.Text = ComputerHelper.GetHardwareCode();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
