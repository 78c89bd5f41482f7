/*
 * Shows a small slide-in panel for one drive letter. The panel is stacked below earlier panels,
 * slides in from the right screen edge, then closes itself after five seconds unless the mouse is
 * over it or its file dialog is open. Closing by timer or button plays a storyboard before the
 * window closes. The upload button lets the user pick an image or video on that drive and then
 * raises StartUploadClick with the drive's root path.
 */
using Growing.AuthorwareCore;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ClassPlat.Views
{
    /// <summary>
    /// USBControlWindow.xaml 的交互逻辑
    /// </summary>
    public partial class USBControlWindow : Window
    {
        public delegate void StartUploadClickHandler(object sender, string drivePath);
        public event StartUploadClickHandler StartUploadClick;

        private System.Timers.Timer timer;
        private bool isAutoClose = true;
        private bool isMouseLeave = true;
        private string driveName = string.Empty;

        public USBControlWindow()
        {
            InitializeComponent();
        }

        public USBControlWindow(int iIndex, string iDriveName)
            : this()
        {
            driveName = iDriveName;
            // Panels are stacked 85 pixels apart starting at 90: index 0 sits at 90 and index 2 at
            // 260. The left edge starts just past the primary screen's right side, so the panel
            // begins off screen.
            this.Top = iIndex * 85 + 90;
            this.Left = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            this.Loaded += USBControlWindow_Loaded;
            this.MouseEnter += USBControlWindow_MouseEnter;
            this.MouseLeave += USBControlWindow_MouseLeave;
            // The five-second countdown is started only after the slide-in animation completes.
            timer = new System.Timers.Timer(5000);
            timer.Elapsed += timer_Elapsed;
        }

        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (isAutoClose)
            {
                // System.Timers.Timer fires on a thread-pool thread, so the close is handed to the
                // window's dispatcher. isAutoClose is checked first, so an elapse arriving while
                // the mouse is over the panel does nothing.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    WinClose();
                }));
            }
        }

        private void USBControlWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            // While the upload dialog is open, isMouseLeave is false, so moving the mouse away
            // does not restart the countdown.
            if (isMouseLeave == true)
            {
                CanClose(true);
            }
        }

        private void USBControlWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            CanClose(false);
        }

        private void USBControlWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Slides to the screen width minus the window's rendered width, so the panel ends
            // flush with the right edge.
            DoubleAnimation animation = new DoubleAnimation(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - ActualWidth, new Duration(System.TimeSpan.FromSeconds(0.5)));
            animation.Completed += animation_Completed;
            this.BeginAnimation(LeftProperty, animation);
        }

        private void animation_Completed(object sender, EventArgs e)
        {
            timer.Start();
        }

        private void CanClose(bool iCanClose)
        {
            isAutoClose = iCanClose;
            if (iCanClose == true)
            {
                timer.Start();
            }
            else
            {
                timer.Stop();
            }
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WinClose();
        }

        private void WinClose()
        {
            timer.Stop();
            // StoryboardWinClose must exist in the window's resources; its Completed handler
            // performs the actual Close.
            Storyboard closeStoryboard = this.FindResource("StoryboardWinClose") as Storyboard;
            closeStoryboard.Completed += closeStoryboard_Completed;
            closeStoryboard.Begin(this);
        }

        private void closeStoryboard_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnUpload_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            isMouseLeave = false;
            CanClose(false);
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            // Opens at the drive root: a drive name of E gives E:\. The filter joins ConfigBase's
            // image and video filters.
            fileDialog.InitialDirectory = driveName + ":\\";
            fileDialog.Filter = ConfigBase.ImageFilter + "|" + ConfigBase.VideoFilter;
            bool? selectResult = fileDialog.ShowDialog();
            // Only a confirmed pick raises StartUploadClick, and it passes the drive root rather
            // than the chosen file. The countdown resumes either way.
            if (selectResult.Value == true)
            {
                if (StartUploadClick != null)
                {
                    StartUploadClick(this, driveName + ":\\");
                }
            }
            isMouseLeave = true;
            CanClose(true);
        }
    }
}
