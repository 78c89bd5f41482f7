/*
 * Plays one video source through a VLC control hosted in the window, with a position slider, time
 * labels, volume slider, loading overlay and full-screen mode. Play sets the titles and path, then
 * rebuilds the player on a background task, attaches its event handlers and starts playback on the
 * UI thread. Player events drive the overlay, slider range, time labels, play toggle and volume
 * icon. Full-screen mode switches between maximized and normal window states, and SwitchControl
 * hides or shows the title and control rows. The player is disposed when the window closes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCore.Helpers;

namespace Growing.AuthorwareCenter
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using Growing.AuthorwareCenter.Controls;
    using Growing.AuthorwareCore;

    /// <summary>
    /// VideoPlayerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPlayerWindow : Window
    {
        /// <summary>
        /// True while the left button is held on the position slider; progress updates leave the
        /// slider alone then, and the release performs the seek.
        /// </summary>
        private bool isMouseDown = false;
        /// <summary>
        /// Tracks whether the title and control rows are visible; SwitchControl keeps it in step
        /// with the layout.
        /// </summary>
        private bool isShowControl = true;

        private Vlc.DotNet.Wpf.VlcControl control;

        /// <summary>
        /// Read by the startup continuation, so Play sets it before InitVlcControl runs.
        /// </summary>
        private string videoPath = string.Empty;

        public VideoPlayerWindow()
        {
            this.InitializeComponent();

            this.Closing += new System.ComponentModel.CancelEventHandler(this.VideoPlayerWindow_Closing);
            this.btnClose.Click += new RoutedEventHandler(this.btnClose_Click);
            this.MouseDown += new MouseButtonEventHandler(this.VideoPlayerWindow_MouseDown);
            this.MouseDoubleClick += new MouseButtonEventHandler(this.FullScreenVideoPlayerWindow_MouseDoubleClick);
            this.sliderPlay.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.SliderPlay_PreviewMouseLeftButtonDown);
            this.sliderPlay.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.SliderPlay_PreviewMouseLeftButtonUp);
            this.sliderVolume.ValueChanged += this.SliderVolume_ValueChanged;
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void VideoPlayerWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            control.Dispose();
        }

        void VideoPlayerWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // While maximized, any mouse press on the window toggles the title and control rows.
            // Otherwise a left press drags the window, because DragMove needs the left button held
            // down.
            if (this.WindowState == WindowState.Maximized)
            {
                this.isShowControl = !this.isShowControl;
                this.SwitchControl(this.isShowControl);
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        void FullScreenVideoPlayerWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click whose source is the video control itself toggles full screen, so
            // double-clicks on buttons or sliders are ignored. The button's checked state is
            // flipped here because the button itself was not clicked.
            if (e.OriginalSource.GetType() == typeof(Vlc.DotNet.Wpf.VlcControl))
            {
                this.btnFullScreen.IsChecked = !this.btnFullScreen.IsChecked.Value;
                this.SwitchFullScreen();
            }
        }

        private void btnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            // The toggle button already changed its own state on click, so only the window has to
            // follow.
            this.SwitchFullScreen();
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            if (this.btnPlay.IsChecked.Value)
            {
                if (this.control.SourceProvider.MediaPlayer != null)
                {
                    if (control.SourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Paused)
                    {
                        control.SourceProvider.MediaPlayer.Play();
                    }
                    else if (videoPath.StartsWith("http"))
                    {
                        control.SourceProvider.MediaPlayer.Play(videoPath);
                    }
                    else
                    {
                        control.SourceProvider.MediaPlayer.Play(new FileInfo(videoPath));
                    }
                }
                else
                {
                    // With no player created yet, the toggle is reset instead of staying in a
                    // playing state.
                    this.btnPlay.IsChecked = false;
                }
            }
            else
            {
                control.SourceProvider.MediaPlayer.Pause();
            }
        }

        private void SliderPlay_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.isMouseDown = true;
        }

        private void SliderPlay_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.isMouseDown)
            {
                // Slider values are milliseconds, because the Playing handler sets Maximum to
                // Length; releasing at 90000 seeks to 1:30.
                this.control.SourceProvider.MediaPlayer.Time = (long)this.sliderPlay.Value;
                this.isMouseDown = false;
            }
        }

        private void SliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value truncated to int becomes VLC's volume, and the resulting
            // AudioVolume event refreshes the icon.
            this.control.SourceProvider.MediaPlayer.Audio.Volume = (int)this.sliderVolume.Value;
        }

        private void InitVlcControl()
        {
            // The overlay covers the video area from the start and is collapsed only when the
            // Playing event arrives.
            this.bdLayer.Visibility = Visibility.Visible;

            if (this.control != null)
            {
                this.control.Dispose();
            }

            this.control = new Vlc.DotNet.Wpf.VlcControl();

            // Placing the new control in the border is what makes its video visible in the window.
            this.bdVideoPlayer.Child = this.control;

            // CreatePlayer runs off the UI thread. The continuation starts only after it returns,
            // so MediaPlayer exists when the handlers are attached.
            Task.Factory.StartNew(() =>
            {
                this.control.SourceProvider.CreatePlayer(ConfigBase.VlcLibDirectory);
            }).ContinueWith(t =>
            {
                this.control.SourceProvider.MediaPlayer.MediaChanged += (object sender, Vlc.DotNet.Core.VlcMediaPlayerMediaChangedEventArgs e) =>
                {
                    // These handlers may run off the UI thread, so each one queues its UI changes
                    // through Dispatcher.BeginInvoke.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.runTime.Text = "00:00:00";
                        this.runLength.Text = "00:00:00";
                    }));
                };

                this.control.SourceProvider.MediaPlayer.Opening += (object sender, Vlc.DotNet.Core.VlcMediaPlayerOpeningEventArgs e) =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // The overlay is shown again whenever media starts opening.
                        this.bdLayer.Visibility = Visibility.Visible;
                    }));
                };

                this.control.SourceProvider.MediaPlayer.TimeChanged += (object sender, Vlc.DotNet.Core.VlcMediaPlayerTimeChangedEventArgs e) =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Skipped during a slider drag so the thumb stays where the user holds it.
                        if (this.control.SourceProvider.MediaPlayer != null && this.isMouseDown == false)
                        {
                            this.sliderPlay.Value = this.control.SourceProvider.MediaPlayer.Time;
                            this.runTime.Text = FormatTime(this.control.SourceProvider.MediaPlayer.Time);
                        }

                    }));
                };

                this.control.SourceProvider.MediaPlayer.Playing += (object sender, Vlc.DotNet.Core.VlcMediaPlayerPlayingEventArgs e) =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.bdLayer.Visibility = Visibility.Collapsed;
                        // Length in milliseconds becomes the slider range, matching Time for
                        // progress and seeking.
                        this.sliderPlay.Maximum = this.control.SourceProvider.MediaPlayer.Length;
                        this.runLength.Text = FormatTime(this.control.SourceProvider.MediaPlayer.Length);
                    }));
                };

                this.control.SourceProvider.MediaPlayer.Stopped += (object sender, Vlc.DotNet.Core.VlcMediaPlayerStoppedEventArgs e) =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // When the player stops, the toggle is unchecked to match.
                        this.btnPlay.IsChecked = false;
                    }));
                };

                this.control.SourceProvider.MediaPlayer.AudioVolume += (object sender, Vlc.DotNet.Core.VlcMediaPlayerAudioVolumeEventArgs e) =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        var imgPath = "/Growing.AuthorwareCenter;component/Themes/Images/6-7-5.png";
                        // A volume of 0 switches to the alternate icon; any other volume keeps the
                        // default one.
                        if (this.control.SourceProvider.MediaPlayer.Audio.Volume == 0)
                        {
                            imgPath = "/Growing.AuthorwareCenter;component/Themes/Images/6-7-5-1.png";
                        }
                        this.imgVolume.Source = new BitmapImage(new Uri(imgPath, UriKind.Relative));
                    }));
                };

                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The toggle is checked before playback starts; paths starting with "http" go
                    // to VLC as a string, and anything else is opened as a local file.
                    this.btnPlay.IsChecked = true;

                    if (videoPath.StartsWith("http"))
                    {
                        control.SourceProvider.MediaPlayer.Play(videoPath);
                    }
                    else
                    {
                        control.SourceProvider.MediaPlayer.Play(new FileInfo(videoPath));
                    }
                }));
            });
        }

        private void SwitchFullScreen()
        {
            // Maximized goes back to Normal with a 5-pixel rounded frame and both rows shown.
            // Normal goes to Maximized with no frame and both rows hidden. A minimized window is
            // left unchanged.
            if (this.WindowState == WindowState.Maximized)
            {
                this.rect.StrokeThickness = 5;

                this.rect.RadiusX = 8;
                this.rect.RadiusY = 8;
                this.WindowState = WindowState.Normal;

                this.SwitchControl(true);
            }
            else if (this.WindowState == WindowState.Normal)
            {
                this.rect.StrokeThickness = 0;

                this.rect.RadiusX = 0;
                this.rect.RadiusY = 0;
                this.WindowState = WindowState.Maximized;

                this.SwitchControl(false);
            }
        }

        private void SwitchControl(bool iFlag)
        {
            this.isShowControl = iFlag;
            if (iFlag)
            {
                // The visible layout has a 32-pixel title row, an 88-pixel control row and a
                // 10-pixel side margin; the hidden layout sets all three to zero so the video
                // fills the window.
                this.rowTitle.Height = new GridLength(32);
                this.borderMedia.Margin = new Thickness(10, 0, 10, 0);
                this.rowControl.Height = new GridLength(88);
            }
            else
            {
                this.rowTitle.Height = new GridLength(0);
                this.borderMedia.Margin = new Thickness(0);
                this.rowControl.Height = new GridLength(0);
            }
        }

        /// <summary>
        /// 毫秒转换为00:00:00格式
        /// </summary>
        private string FormatTime(long time)
        {
            // 3,725,000 ms becomes 37,250,000,000 ticks, which is 3725 seconds and formats as
            // 01:02:05.
            return TimeSpan.FromTicks((long)Math.Round(10000000 * time / 1000.0, 0)).ToString(@"hh\:mm\:ss");
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play(string name, string iPath)
        {
            this.Title = string.Format("视频播放-{0}", name);
            this.txtName.Text = string.Format("正在播放: {0}", name);
            this.videoPath = iPath;

            // The name and path are set first because the player startup reads videoPath once the
            // player exists.
            this.InitVlcControl();
        }
    }
}
