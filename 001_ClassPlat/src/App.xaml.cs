using System;
using System.Windows;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;

namespace ClassPlat
{
    /// <summary>
    /// 程序入口：读取启动配置，打开主窗口
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The settings written by HelpWindow (SoftUrl), SwitchTaskBarCommand (IsShowTaskBar)
            // and SysConfigViewModel (SelectedLanguage) take effect here, at the next start.
            IniHelper ini = new IniHelper(ConfigBase.AppUserInfoIniFilePath);
            string softUrl = ini.ReadString("SysConfig", "SoftUrl", string.Empty);
            if (!string.IsNullOrEmpty(softUrl))
            {
                ConfigBase.SoftAPIWebSite = softUrl;
            }
            bool isShowTaskBar;
            if (bool.TryParse(ini.ReadString("SysConfig", "IsShowTaskBar", string.Empty), out isShowTaskBar))
            {
                ConfigBase.IsShowTaskBar = isShowTaskBar;
            }
            string lang = ini.ReadString("Language", "SelectedLanguage", "zh-CN");
            if (lang == "en-US")
            {
                Resources.MergedDictionaries[0] = new ResourceDictionary { Source = new Uri("pack://application:,,,/lang/en-US.xaml", UriKind.Absolute) };
            }
            Views.MainWindow mainWindow = new Views.MainWindow();
            MainWindow = mainWindow;
            mainWindow.Show();
        }
    }
}
