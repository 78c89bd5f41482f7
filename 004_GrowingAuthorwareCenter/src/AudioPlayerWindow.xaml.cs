/*
 * Plays one audio source through a VLC media player and shows its progress on a slider with
 * elapsed and total time labels. A caller passes a title and path to Play. Play builds a new
 * player on a background task, attaches its event handlers once it exists, and then starts
 * playback on the UI thread. The play toggle pauses and resumes that player, and dragging the
 * slider seeks when the button is released. The player is disposed when the window closes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCore.Helpers;

namespace Growing.AuthorwareCenter
{
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Growing.AuthorwareCenter.Controls;
    using Growing.AuthorwareCore;

    /// <summary>
    /// AudioPlayerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AudioPlayerWindow : Window
    {
        /// <summary>
        /// True while the left button is held on the position slider. The TimeChanged handler skips
        /// slider updates while it is set, so playback progress does not pull the thumb away from
        /// the user's drag.
        /// </summary>
        private bool isMouseDown = false;

        /// <summary>
        /// Replaced on every InitVlcControl call; its MediaPlayer stays null until CreatePlayer
        /// finishes on the background task.
        /// </summary>
        private Vlc.DotNet.Wpf.VlcControl control;

        /// <summary>
        /// Read by the startup continuation and by the play toggle, so Play has to set it before
        /// building the player.
        /// </summary>
        private string mp3Path;

        public AudioPlayerWindow()
        {
            this.InitializeComponent();

            this.Closing += new System.ComponentModel.CancelEventHandler(this.AudioPlayerWindow_Closing);
            // Tunnelling Preview events are used so the press and release are seen before the
            // slider's own mouse handling.
            this.sliderPlay.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.SliderPlay_PreviewMouseLeftButtonDown);
            this.sliderPlay.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.SliderPlay_PreviewMouseLeftButtonUp);
            this.btnClose.Click += new RoutedEventHandler(this.btnClose_Click);
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void AudioPlayerWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            control.Dispose();
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Checked means the user asked to play (resume or start the source); unchecked means
            // pause.
            if (this.btnPlay.IsChecked.Value)
            {
                if (this.control.SourceProvider.MediaPlayer != null)
                {
                    // A paused player resumes where it stopped. Otherwise paths starting with
                    // "http" go to VLC as a URL string, anything else is opened as a local file.
                    if (control.SourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Paused)
                    {
                        control.SourceProvider.MediaPlayer.Play();
                    }
                    else if (mp3Path.StartsWith("http"))
                    {
                        control.SourceProvider.MediaPlayer.Play(mp3Path);
                    }
                    else
                    {
                        control.SourceProvider.MediaPlayer.Play(new FileInfo(mp3Path));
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
                // Slider values are milliseconds because the Playing handler sets Maximum to the
                // media Length, so releasing the thumb at 30000 seeks to 0:30.
                this.control.SourceProvider.MediaPlayer.Time = (long)this.sliderPlay.Value;
                this.isMouseDown = false;
            }
        }

        private void InitVlcControl()
        {
            // A repeated Play call releases the previous player before replacing it.
            if (this.control != null)
            {
                this.control.Dispose();
            }

            this.control = new Vlc.DotNet.Wpf.VlcControl();

            // CreatePlayer loads the native library from ConfigBase.VlcLibDirectory off the UI
            // thread. The continuation runs after it returns, so MediaPlayer exists when the
            // handlers are attached.
            Task.Factory.StartNew(() =>
            {
                this.control.SourceProvider.CreatePlayer(ConfigBase.VlcLibDirectory);
            }).ContinueWith(t =>
            {
                // These handlers may run off the UI thread, so each one queues its UI changes
                // through Dispatcher.BeginInvoke.
                this.control.SourceProvider.MediaPlayer.MediaChanged += (object sender, Vlc.DotNet.Core.VlcMediaPlayerMediaChangedEventArgs e) =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // New media resets both labels until TimeChanged and Playing fill them in.
                        this.runTime.Text = "00:00";
                        this.runLength.Text = "00:00";
                    }));
                };

                this.control.SourceProvider.MediaPlayer.TimeChanged += (object sender, Vlc.DotNet.Core.VlcMediaPlayerTimeChangedEventArgs e) =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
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
                        // Length in milliseconds becomes the slider range, matching the Time
                        // values used for progress and seeking.
                        this.sliderPlay.Maximum = this.control.SourceProvider.MediaPlayer.Length;
                        this.runLength.Text = FormatTime(this.control.SourceProvider.MediaPlayer.Length);
                    }));
                };

                this.control.SourceProvider.MediaPlayer.Stopped += (object sender, Vlc.DotNet.Core.VlcMediaPlayerStoppedEventArgs e) =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.btnPlay.IsChecked = false;
                    }));
                };

                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The toggle is checked first so it shows the playing state as playback
                    // starts; the same http-or-file test as btnPlay_Click decides how the path is
                    // passed.
                    this.btnPlay.IsChecked = true;

                    if (mp3Path.StartsWith("http"))
                    {
                        control.SourceProvider.MediaPlayer.Play(mp3Path);
                    }
                    else
                    {
                        control.SourceProvider.MediaPlayer.Play(new FileInfo(mp3Path));
                    }
                }));
            });
        }

        /// <summary>
        /// 毫秒转换为00:00格式
        /// </summary>
        private string FormatTime(long time)
        {
            // Milliseconds times 10,000 gives ticks: 83500 ms becomes 835,000,000 ticks, which is
            // 83.5 seconds and formats as 01:23.
            return TimeSpan.FromTicks((long)Math.Round(10000000 * time / 1000.0, 0)).ToString(@"mm\:ss");
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play(string name, string iPath)
        {
            this.Title = string.Format("音频播放-{0}", name);
            this.mp3Path = iPath;

            this.InitVlcControl();
        }
    }
}
