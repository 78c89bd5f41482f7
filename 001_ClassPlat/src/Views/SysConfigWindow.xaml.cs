using System.Windows;

namespace ClassPlat.Views
{
    /// <summary>
    /// 系统设置窗口（SysConfigViewModel）
    /// </summary>
    public partial class SysConfigWindow : Window
    {
        public delegate void ToggleLanguageHandler(object sender);
        /// <summary>
        /// 切换语言后触发
        /// </summary>
        public event ToggleLanguageHandler ToggleLanguage;

        public SysConfigWindow()
        {
            InitializeComponent();
        }

        public void OnToggleLanguage()
        {
            if (ToggleLanguage != null)
            {
                ToggleLanguage(this);
            }
        }
    }
}
