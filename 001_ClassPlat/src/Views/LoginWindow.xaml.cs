using System.Windows;

namespace ClassPlat.Views
{
    /// <summary>
    /// 登录窗口（LoginWindowViewModel）
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
        }
    }
}
