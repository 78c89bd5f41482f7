using System;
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

        /// <summary>
        /// Takes the size and place of its owner (the blurred main window), so nothing behind can be clicked until the login closes.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (Owner == null)
                return;
            Left = Owner.Left;
            Top = Owner.Top;
            Width = Owner.ActualWidth;
            Height = Owner.ActualHeight;
            WindowState = Owner.WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        }
    }
}
