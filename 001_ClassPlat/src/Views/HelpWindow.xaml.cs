/*
 * A WPF about dialog that blurs its owner window while it is open and shows the assembly version,
 * the current year and a beta marker chosen by which server the configured API site names.
 * Clicking the version text six times in a row, with no more than two seconds between each of the
 * first five clicks, writes the other server's address into the user INI file and restarts the
 * program.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Growing.AuthorwareCore.Helpers;
using System.Windows.Threading;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using Growing.AuthorwareCore;

namespace ClassPlat.Views
{
    /// <summary>
    /// HelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HelpWindow : Window
    {
        /// <summary>
        /// Counts the quick clicks on the version text; lastClickTime holds the time of the latest
        /// click that was counted.
        /// </summary>
        private int clickCount = 0;
        private DateTime lastClickTime; // 初始化一个用于存储点击发生时间的变量
        public HelpWindow()
        {
            InitializeComponent();
            this.Loaded += HelpWindow_Loaded;

        }

        #region Methold Events

        private void HelpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The blur is set on Owner, so Owner must be set before the window is shown; the close
            // button removes it.
            BlurEffect objBlur = new BlurEffect();
            objBlur.Radius = 6;
            objBlur.KernelType = KernelType.Gaussian;
            this.Owner.Effect = objBlur;

            this.txtVesion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.runYear.Text = DateTime.Now.Year.ToString();
            // If the site names neither server, txtBeta keeps the visibility set in XAML.
            if (ConfigBase.SoftAPIWebSite.Contains("serverone"))
            {
                txtBeta.Visibility = Visibility.Collapsed;//  测试版
            }
            else if (ConfigBase.SoftAPIWebSite.Contains("servertwo"))
            {
                txtBeta.Visibility = Visibility.Visible;
            }
        }

        #endregion


        /// <summary>
        /// 关于内部关闭关于界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EJiangButton_Click(object sender, RoutedEventArgs e)
        {
            this.Owner.Effect = null; // 如背景要释放使用
            this.Close();
        }

        /// <summary>
        /// 连续点击版本号切换配置的服务域名，重启应用使用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtVesion_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string path;
            // 点击次数在1到4之间时，检查距上次点击是否已经超过2秒
            if (clickCount >= 1 && clickCount < 5)
            {
                if (DateTime.Now.Subtract(lastClickTime).TotalSeconds > 2) // 若上次点击已超过2秒，则重置点击计数
                {
                    clickCount = 0;
                }
                else
                {
                    lastClickTime = DateTime.Now;
                    clickCount++;
                }
                return;
            }
            else if (clickCount < 1)
            {
                lastClickTime = DateTime.Now; // 存储第一次点击是发生的时间
                clickCount++; // 增加点击计数器值
            }
            else if (clickCount > 5)
            {
                clickCount = 0; // 重置点击计数
            }
            else if (clickCount == 5) // 完成特定的点击数
            {
                IniHelper app = new IniHelper(ConfigBase.AppUserInfoIniFilePath);
                // If neither server matches, nothing is written, but the program still restarts.
                if (ConfigBase.SoftAPIWebSite.Contains("serverone"))
                {
                    app.WriteString("SysConfig", "SoftUrl", "http://softapi.servertwo.example");
                }
                else if (ConfigBase.SoftAPIWebSite.Contains("servertwo"))
                {
                    app.WriteString("SysConfig", "SoftUrl", "http://softapi.serverone.example");
                }
                App.Current.Shutdown();

                // MainModule.FileName is a full path, so Path.Combine returns it as it is; the new
                // process gets this process's id as its argument.
                path = System.IO.Path.Combine(Environment.CurrentDirectory, Process.GetCurrentProcess().MainModule.FileName);//这里是要应用重新启动的程序
                Process.Start(path, Process.GetCurrentProcess().Id.ToString());//应用重新启动参数

            }
        }
    }
}
