/*
 * Shows a Flash movie from a local file inside a hosted ActiveX control. If the Flash ActiveX
 * registry key is missing, a fallback panel is shown instead. The constructor stores the title and
 * path, the Loaded handler decides whether to play, and closing disposes the control.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Growing.AuthorwareCenter.Controls;

using Growing.AuthorwareCore.Helpers;

namespace Growing.AuthorwareCenter
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using AxShockwaveFlashObjects;
    using Microsoft.Win32;

    /// <summary>
    /// FlashPlayerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FlashPlayerWindow : Window
    {
        private AxShockwaveFlash flashControl;
        private string url = string.Empty;

        public FlashPlayerWindow()
        {
            this.InitializeComponent();

            this.Loaded += this.FlashPlayerWindow_Loaded;
            this.btnClose.Click += this.btnClose_Click;
            this.Closing += this.FlashPlayerWindow_Closing;
            this.btnFlash.Click += this.btnFlash_Click;
        }

        public FlashPlayerWindow(string name, string iPath)
            : this()
        {
            this.Title = string.Format("Flash播放-{0}", name);
            this.url = iPath;
        }

        private void btnFlash_Click(object sender, RoutedEventArgs e)
        {
            // Passes the button's text to explorer.exe as its argument.
            Process.Start("explorer.exe", this.btnFlash.Text);
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void FlashPlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Looks for the Flash Player ActiveX key under HKEY_LOCAL_MACHINE. Without it, the
            // host is collapsed and the fallback grid is shown, and no control is created.
            var flash = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Macromedia\FlashPlayerActiveX\");
            if (flash == null)
            {
                this.winfromContainer.Visibility = Visibility.Collapsed;
                this.gridNoActiveX.Visibility = Visibility.Visible;
            }
            else
            {
                this.Play(this.url);
            }
        }

        void FlashPlayerWindow_Closing(object sender, CancelEventArgs e)
        {
            this.Stop();
        }

        private void Play(string iUrl)
        {
            try
            {
                // An empty path or a path with no existing file returns quietly and leaves the
                // host empty; File.Exists checks only the file system.
                if (string.IsNullOrEmpty(iUrl))
                {
                    return;
                }

                if (!System.IO.File.Exists(iUrl))
                {
                    return;
                }

                this.flashControl = new AxShockwaveFlash();
                this.flashControl.Dock = DockStyle.Fill;
                this.flashControl.Enabled = true;

                // The control is placed in the host before Movie is set, because an ActiveX
                // control's properties are only usable once the control has been created.
                this.winfromContainer.Child = this.flashControl;

                this.flashControl.Movie = iUrl;
                // EmbedMovie false keeps the movie referenced by its path rather than stored
                // inside the control.
                this.flashControl.EmbedMovie = false;
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }
        }

        public void Stop()
        {
            // The null check makes repeated calls harmless, and clearing the host's child stops it
            // holding the disposed control.
            if (this.flashControl != null)
            {
                this.flashControl.Dispose();
                this.flashControl = null;
                this.winfromContainer.Child = null;
            }
        }
    }
}
