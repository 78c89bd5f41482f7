/*
 * Provides a camera window for taking photos and recording AVI videos, with files saved in a
 * Capture folder under the cache root. The live camera view is a separate CameraControlWindow
 * owned by this window and positioned over it. On load the window lists the DirectShow video input
 * devices and tries them in order until one starts in photo mode. The record toggle rebuilds that
 * overlay in photo or record mode. Results and state changes go to the host through the events at
 * the end of the class, and recorded videos are previewed with a VLC player.
 */
using AForge.Video.DirectShow;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Vlc.DotNet.Core;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// CameraWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CameraWindow : Window
    {
        /// <summary>
        /// 摄像头
        /// </summary>
        private VideoCaptureDevice videoDevice;

        /// <summary>
        /// 选择的摄像头名称
        /// </summary>
        private string selectedDeviceName;

        /// <summary>
        /// 摄像头操作界面
        /// </summary>
        private CameraControlWindow cameraControl;

        /// <summary>
        /// 视频保存目录
        /// </summary>
        private string saveDir = Path.Combine(ConfigBase.CacheRootDirectory, "Capture");

        /// <summary>
        /// 拍摄照片地址
        /// </summary>
        private string photoFilePath = string.Empty;

        /// <summary>
        /// 拍摄视频地址
        /// </summary>
        private string videoFilePath = string.Empty;

        /// <summary>
        /// 拍摄视频缩略图地址
        /// </summary>
        private string videoThumbnailPath = string.Empty;

        /// <summary>
        /// 正在拖动播放进度
        /// </summary>
        private bool isMouseDown = false;

        /// <summary>
        /// Vlc控件
        /// </summary>
        private Vlc.DotNet.Wpf.VlcControl control;

        /// <summary>
        /// 点击最小化按钮
        /// </summary>
        private bool isMini = false;

        #region 构造函数
        /// <summary>
        /// Wires loading, closing, dragging, the minimize button, overlay tracking on move, and
        /// slider press/release for seeking.
        /// </summary>
        public CameraWindow()
        {
            InitializeComponent();

            this.Loaded += CameraControlWindow_Loaded;
            Closed += CameraControlWindow_Closed;

            this.btnMin.Click += btnMin_Click;
            this.MouseLeftButtonDown += CameraControlWindow_MouseLeftButtonDown;
            this.LocationChanged += CameraWindow_LocationChanged;

            // Preview events tunnel, so isMouseDown is set before the slider handles the press;
            // while it is set, VLC time updates stop moving the slider.
            this.sliderPlay.PreviewMouseLeftButtonDown += SliderPlay_PreviewMouseLeftButtonDown;
            this.sliderPlay.PreviewMouseLeftButtonUp += SliderPlay_PreviewMouseLeftButtonUp;
        }
        #endregion

        /// <summary>
        /// 拖动窗体
        /// </summary>
        private void CameraControlWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only presses not handled by child controls reach this. The overlay window follows
            // through CameraWindow_LocationChanged.
            this.DragMove();
        }

        /// <summary>
        /// 摄像头主界面位置改变
        /// </summary>
        private void CameraWindow_LocationChanged(object sender, EventArgs e)
        {
            // The overlay is a separate top-level window, so it does not move with this one and
            // must be repositioned on every move, using the same offset formula as InitCapture and
            // InitRecord.
            if (cameraControl != null)
            {
                // x轴加borderThickness，y轴加标题栏高度
                if (!isMini)
                {
                    // While minimized only Top is kept in sync. Left is updated again only after
                    // RestoreWindow clears isMini and the window moves again.
                    cameraControl.Left = Left + BorderThickness.Left + 20;
                }
                cameraControl.Top = Top + BorderThickness.Top + row1.Height.Value;
            }
        }

        #region 生命周期
        private void CameraControlWindow_Loaded(object sender,RoutedEventArgs e)
        {
            // 创建摄像头视频保存目录
            if (!Directory.Exists(saveDir))
            {
                // The folder must exist before the photo and video paths built from saveDir are
                // written.
                Directory.CreateDirectory(saveDir);
            }

            // 选择摄像头
            FilterInfoCollection videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            // FilterInfoCollection enumerates DirectShow video input devices. An empty collection
            // disables both capture buttons in the else branch.
            if (videoDevices.Count != 0)
            {
                // 控制只初始化一个摄像头
                bool isFirstCamera = false;
                // i is advanced only when a device is tried, so SelectedIndex follows the device
                // being tried. If device 0 fails, i is 1 and device 1 gets index 1. Once one
                // succeeds, later devices are only listed.
                int i = 0;
                //添加摄像头列表
                foreach (FilterInfo videoDevice in videoDevices)
                {
                    this.cBoxCapture.Items.Add(videoDevice);
                    if (!isFirstCamera)
                    {
                        this.cBoxCapture.SelectedIndex = i++;

                        FilterInfo selectedDevice = this.cBoxCapture.SelectedItem as FilterInfo;
                        selectedDeviceName = selectedDevice.MonikerString;
                        // Each attempt replaces videoDevice. InitCapture closes the overlay from a
                        // previous failed attempt before building a new one.
                        this.videoDevice = new VideoCaptureDevice(selectedDevice.MonikerString);

                        if (this.InitCapture())
                        {
                            isFirstCamera = true;
                        }
                    }
                }

                // This is reached when devices exist but none initialized. Disabling both buttons
                // keeps the capture and record handlers from running without a working overlay.
                if (!isFirstCamera)
                {
                    GrowingMessageBox.Show(this, Application.Current.Resources["CameraError"].ToString());
                    this.btnCapture.IsEnabled = false;
                    this.cBtnRecord.IsEnabled = false;
                }
            }
            else
            {
                GrowingMessageBox.Show(this, Application.Current.Resources["NoCamera"].ToString());

                this.btnCapture.IsEnabled = false;
                this.cBtnRecord.IsEnabled = false;
            }

            // 添加滤镜列表
            this.cBoxFilters.Items.Add(FilterTypes.正常);
            this.cBoxFilters.Items.Add(FilterTypes.哈哈镜);
            this.cBoxFilters.Items.Add(FilterTypes.球形);
            this.cBoxFilters.Items.Add(FilterTypes.挤压);
            this.cBoxFilters.Items.Add(FilterTypes.水波);
            this.cBoxFilters.Items.Add(FilterTypes.马赛克);
            this.cBoxFilters.Items.Add(FilterTypes.水彩画);
            this.cBoxFilters.Items.Add(FilterTypes.油画);
            this.cBoxFilters.Items.Add(FilterTypes.素描);
            // Index 0 selects the first filter added, FilterTypes.正常.
            this.cBoxFilters.SelectedIndex = 0;
        }

        /// <summary>
        /// 关闭主窗口
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // During a recording the user must confirm. Cancel leaves the window open and the
            // recording running.
            if (btnRecord.IsChecked.Value)
            {
                if (GrowingMessageBox.Show(this, Application.Current.Resources["IsCloseRecordVideo"].ToString(), string.Empty, GrowingMessageBoxButton.OKCancel, GrowingMessageBoxImage.Question) == GrowingMessageBoxResult.OK)
                {
                    // The recording is stopped before Close, because the Closed handler closes and
                    // discards the overlay that does the recording.
                    cameraControl.StopRecord();
                    this.Close();
                }
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// 释放操作界面
        /// </summary>
        private void CameraControlWindow_Closed(object sender, EventArgs e)
        {
            // Closes the overlay window and nulls the reference when this window closes.
            CloseCamera();
        }
        #endregion


        #region 切换模式
        /// <summary>
        /// 录像模式选中，初始化录像
        /// </summary>
        private void cBtnRecord_Checked(object sender, RoutedEventArgs e)
        {
            // InitRecord rebuilds the overlay in record mode before the host is told about the
            // mode change.
            InitRecord();

            OnSwitchCameraMode(CameraModes.录像);
        }

        /// <summary>
        /// 拍照模式选中，初始化拍照
        /// </summary>
        private void cBtnRecord_Unchecked(object sender, RoutedEventArgs e)
        {
            // The success result of InitCapture is ignored here, unlike in the Loaded handler.
            InitCapture();

            OnSwitchCameraMode(CameraModes.拍照);
        }
        #endregion


        #region 拍照
        /// <summary>
        /// 拍照
        /// </summary>
        private void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            if (videoDevice != null && cameraControl != null)
            {
                // A new GUID name gives every shot its own file, so earlier photos are never
                // overwritten.
                photoFilePath = Path.Combine(saveDir, Guid.NewGuid().ToString() + ".jpg");

                // The file check below decides the outcome. If no file exists afterwards, nothing
                // on screen changes.
                cameraControl.Capture(photoFilePath);

                if (File.Exists(photoFilePath))
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // OnLoad reads the whole image during EndInit and releases the file, so
                    // btnCancel_Click can delete it later.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(photoFilePath, UriKind.RelativeOrAbsolute);
                    bitmap.EndInit();
                    this.imgPhoto.Source = bitmap;

                    this.gridShowPhoto.Visibility = Visibility.Visible;
                    // The overlay is a separate window drawn on top, so it must be hidden for the
                    // photo preview grid to be seen.
                    HideCapture();
                }
            }
        }

        /// <summary>
        /// 应用拍照
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The host gets the photo path, and the file stays on disk.
            OnCaptureCompleted(photoFilePath);

            // Clears the preview and returns to the live camera view.
            this.imgPhoto.Source = null;
            ShowCapture();

            this.gridShowPhoto.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 重拍
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.imgPhoto.Source = null;
            ShowCapture();

            this.gridShowPhoto.Visibility = Visibility.Hidden;
            // 删除文件
            if (File.Exists(photoFilePath))
            {
                // Retaking deletes the rejected photo. This works because the preview image no
                // longer holds the file.
                File.Delete(photoFilePath);
            }
        }
        #endregion


        #region 录制视频
        /// <summary>
        /// 录像
        /// </summary>
        private void btnRecord_Click(object sender, RoutedEventArgs e)
        {
            if (videoDevice != null && cameraControl != null)
            {
                if (this.btnRecord.IsChecked.Value)
                {
                    // The thumbnail and the video share one timestamp base name and differ only by
                    // extension, .jpg and .avi.
                    string fileName = DateTime.Now.ToString("yyyyMMddhhmmss");
                    this.videoThumbnailPath = Path.Combine(saveDir, fileName + ".jpg");
                    this.videoFilePath = Path.Combine(saveDir, fileName + ".avi");

                    // The overlay receives both paths and writes both files.
                    cameraControl.StartRecord(this.videoThumbnailPath, this.videoFilePath);

                    OnStartRecordVideo();
                }
                else
                {
                    // Unchecking only stops the recording. The result arrives later through
                    // RecordCompleted, handled in CameraControl_RecordCompleted.
                    cameraControl.StopRecord();
                }
            }
        }

        /// <summary>
        /// 录像过程中更新录制时长
        /// </summary>
        private void CameraControl_VideoRecording(TimeSpan time)
        {
            // BeginInvoke makes the text update run on the UI thread whatever thread raises
            // VideoRecording.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Shows the hours, minutes and seconds parts, so 75 seconds shows as 00:01:15.
                this.txtTime.Text = time.ToString(@"hh\:mm\:ss");
            }));
        }

        /// <summary>
        /// 录制结束
        /// </summary>
        private void CameraControl_RecordCompleted(object sender, System.EventArgs e)
        {
            // Unlike CameraControl_VideoRecording, this handler sets UI elements directly, so it
            // must be raised on the UI thread.
            OnRecordCompleted();

            this.gridShowVideo.Visibility = Visibility.Visible;
            if (File.Exists(videoThumbnailPath))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad caching releases the thumbnail file, so btnCancelVideo_Click can delete
                // it.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(videoThumbnailPath, UriKind.RelativeOrAbsolute);
                bitmap.EndInit();
                this.imgVideoThumbnail.Source = bitmap;
            }

            this.HideCapture();
            // Resets the playback position display for the new recording before any playback
            // starts.
            this.sliderPlay.Value = 0;
            this.txtProgress.Text = "00:00:00";
        }

        /// <summary>
        /// 应用录像
        /// </summary>
        private void btnOKVideo_Click(object sender, RoutedEventArgs e)
        {
            if (this.control != null)
            {
                // Releases the VLC player before leaving the preview.
                this.control.Dispose();
            }
            ShowCapture();

            this.gridShowVideo.Visibility = Visibility.Hidden;

            // The host is notified after the camera view is restored. Both files stay on disk.
            OnVideoOK(this.videoThumbnailPath, this.videoFilePath);
        }

        /// <summary>
        /// 重新录像
        /// </summary>
        private void btnCancelVideo_Click(object sender, RoutedEventArgs e)
        {
            if (this.control != null)
            {
                this.control.Dispose();
            }
            // Resets the duration display and play toggle so the next recording starts from a
            // clean state.
            this.txtTime.Text = "00:00:00";
            this.btnPlay.IsChecked = false;
            ShowCapture();

            this.gridShowVideo.Visibility = Visibility.Hidden;
            // 删除文件
            if (File.Exists(videoFilePath))
            {
                // Re-recording deletes both the rejected video and its thumbnail.
                File.Delete(videoFilePath);
            }
            if (File.Exists(videoThumbnailPath))
            {
                File.Delete(videoThumbnailPath);
            }
        }
        #endregion


        #region 查看视频

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Playback starts only when the recorded file exists. The thumbnail is collapsed so
            // the player area behind it shows.
            if (File.Exists(videoFilePath))
            {
                this.imgVideoThumbnail.Visibility = Visibility.Collapsed;
                InitVlcControl();
            }
        }
        #endregion

        /// <summary>
        /// 最小化摄像头窗口
        /// </summary>
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            // isMini stops the move handler from setting the overlay's Left. Both windows shrink
            // to zero size rather than changing WindowState, and RestoreWindow sets the sizes
            // back.
            isMini = true;
            this.cameraControl.Width = 0;
            this.cameraControl.Height = 0;
            this.Width = 0;
            this.Height = 0;

            OnMinimizeWindow();
        }

        /// <summary>
        /// 切换摄像头
        /// </summary>
        private void cBoxCapture_DropDownClosed(object sender, EventArgs e)
        {
            // Choosing the device already in use does nothing, because the monikers are compared
            // first.
            if (cBoxCapture.SelectedItem != null)
            {
                FilterInfo selectedDevice = this.cBoxCapture.SelectedItem as FilterInfo;
                if (!selectedDeviceName.Equals(selectedDevice.MonikerString))
                {
                    selectedDeviceName = selectedDevice.MonikerString;

                    // The old device is stopped before it is replaced. The new device then goes
                    // through InitCapture, which rebuilds the overlay in photo mode.
                    videoDevice.Stop();
                    videoDevice = new VideoCaptureDevice(selectedDevice.MonikerString);
                    InitCapture();
                }
            }
        }

        /// <summary>
        /// 切换滤镜
        /// </summary>
        private void cBoxFilters_DropDownClosed(object sender, EventArgs e)
        {
            if (cBoxFilters.SelectedItem != null && cameraControl != null)
            {
                // The items were added as FilterTypes values, so the selected item unboxes
                // straight to the enum.
                FilterTypes filterType = (FilterTypes)cBoxFilters.SelectedItem;

                cameraControl.FilterType = filterType;
            }
        }

        /// <summary>
        /// 视频进度
        /// </summary>
        private void SliderPlay_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks a drag in progress so the TimeChanged handler leaves the slider alone.
            isMouseDown = true;
        }

        /// <summary>
        /// 拖动视频进度
        /// </summary>
        private void SliderPlay_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isMouseDown)
            {
                if (this.control != null && this.control.SourceProvider.MediaPlayer != null)
                {
                    // The slider range is in milliseconds, because Maximum comes from
                    // MediaPlayer.Length and Value from MediaPlayer.Time. A value of 15000 seeks
                    // to 15 seconds.
                    this.control.SourceProvider.MediaPlayer.Time = (long)sliderPlay.Value;
                }
                // Clearing the flag lets TimeChanged update the slider again.
                isMouseDown = false;
            }
        }

        #region 摄像头操作界面
        /// <summary>
        /// 初始化拍照
        /// </summary>
        /// <returns></returns>
        private bool InitCapture()
        {
            // 重新初始化则先关闭
            CloseCamera();

            // CloseCamera has just set cameraControl to null, so the check below always builds a
            // fresh overlay.
            if (videoDevice != null)
            {
                this.btnCapture.Visibility = Visibility.Visible;
                this.btnRecord.Visibility = Visibility.Hidden;

                // The panel and the minimize button are shown only in record mode.
                this.stackPanel.Visibility = Visibility.Hidden;
                this.btnMin.Visibility = Visibility.Collapsed;

                if (cameraControl == null)
                {
                    cameraControl = new CameraControlWindow(videoDevice, saveDir);
                    cameraControl.Owner = this;
                }
                cameraControl.Show();

                // Uses the same offset as CameraWindow_LocationChanged: a 20 unit horizontal inset
                // plus the border, and the first row's height below the top.
                cameraControl.Left = this.Left + this.BorderThickness.Left + 20;
                cameraControl.Top = this.Top + this.BorderThickness.Top + this.row1.Height.Value;
                // This 620 by 462 size is also restored by RestoreWindow.
                cameraControl.Width = 620;
                cameraControl.Height = 462;

                // The Loaded handler uses this result to decide whether a device counts as
                // working.
                return cameraControl.InitCapture();
            }
            return false;
        }

        /// <summary>
        /// 初始化录像
        /// </summary>
        private void InitRecord()
        {
            // 重新初始化则先关闭
            CloseCamera();

            if (videoDevice != null)
            {
                this.btnCapture.Visibility = Visibility.Hidden;
                this.btnRecord.Visibility = Visibility.Visible;

                this.stackPanel.Visibility = Visibility.Visible;
                this.btnMin.Visibility = Visibility.Visible;

                if (cameraControl == null)
                {
                    cameraControl = new CameraControlWindow(videoDevice, saveDir);
                    // The recording progress and completion events are subscribed only for
                    // overlays built in record mode.
                    cameraControl.VideoRecording += (CameraControl_VideoRecording);
                    cameraControl.RecordCompleted += (CameraControl_RecordCompleted);
                    cameraControl.Owner = this;
                }
                cameraControl.Show();

                cameraControl.Left = this.Left + this.BorderThickness.Left + 20;
                cameraControl.Top = this.Top + this.BorderThickness.Top + this.row1.Height.Value;
                cameraControl.Width = 620;
                cameraControl.Height = 462;

                // The result of the overlay's InitRecord is not used.
                cameraControl.InitRecord();
            }
        }

        /// <summary>
        /// 显示摄像头操作界面
        /// </summary>
        private void ShowCapture()
        {
            // Shows the capture area together with the overlay window on top of it.
            this.gridCapture.Visibility = Visibility.Visible;
            if (cameraControl != null)
            {
                // 显示摄像头操作界面
                cameraControl.Show();
            }
        }

        /// <summary>
        /// 隐藏摄像头操作界面
        /// </summary>
        private void HideCapture()
        {
            // Hides both the capture area and the overlay window, so the photo or video preview is
            // visible.
            this.gridCapture.Visibility = Visibility.Hidden;
            if (cameraControl != null)
            {
                // 隐藏摄像头操作界面
                cameraControl.Hide();
            }
        }

        /// <summary>
        /// 关闭摄像头
        /// </summary>
        private void CloseCamera()
        {
            // 关闭摄像头操作界面
            if (cameraControl != null)
            {
                // Nulling the reference makes the next InitCapture or InitRecord build a new
                // overlay, and lets ShowCapture and HideCapture skip a closed one.
                cameraControl.Close();
                cameraControl = null;
            }
        }
        #endregion

        #region 接口
        /// <summary>
        /// 恢复窗口
        /// </summary>
        public void RestoreWindow()
        {
            // Undoes btnMin_Click by restoring 690 by 620 for this window and 620 by 462 for the
            // overlay. Clearing isMini lets later moves set the overlay's Left again.
            isMini = false;
            this.Width = 690;
            this.Height = 620;

            if (cameraControl != null)
            {
                this.cameraControl.Width = 620;
                this.cameraControl.Height = 462;
            }
        }
        #endregion

        #region 初始化Vlc控件
        /// <summary>
        /// 加载视频播放控件
        /// </summary>
        private void InitVlcControl()
        {
            // Each Play click discards any previous player and builds a new control inside the
            // border.
            if (this.control != null)
            {
                this.control.Dispose();
            }
            this.control = new Vlc.DotNet.Wpf.VlcControl();
            this.bdVideoPlayer.Child = this.control;

            // CreatePlayer loads VLC from VlcLibDirectory off the UI thread. The continuation
            // attaches the event handlers, then queues playback on the dispatcher.
            Task.Factory.StartNew(() =>
            {
                this.control.SourceProvider.CreatePlayer(ConfigBase.VlcLibDirectory);
            }).ContinueWith(t =>
            {
                // 在播放控件装载对象发生变化的时候触发
                this.control.SourceProvider.MediaPlayer.MediaChanged += (sender, e) =>
                    {
                        // Each VLC event handler marshals to the dispatcher because it changes UI
                        // elements.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            txtProgress.Text = "00:00:00";
                        }));
                    };
                // 视频播放进度改变时触发
                this.control.SourceProvider.MediaPlayer.TimeChanged += (sender, e) =>
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // While the user is dragging, isMouseDown skips the update so the drag
                            // position is not overwritten.
                            if (this.control.SourceProvider.MediaPlayer != null && !isMouseDown)
                            {
                                sliderPlay.Value = this.control.SourceProvider.MediaPlayer.Time;
                                txtProgress.Text = FormatTime(this.control.SourceProvider.MediaPlayer.Time);
                            }
                        }));
                    };
                // 开始播放时触发
                this.control.SourceProvider.MediaPlayer.Playing += (sender, e) =>
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The length is read once playback starts, and it sets the slider
                            // range in milliseconds.
                            sliderPlay.Maximum = this.control.SourceProvider.MediaPlayer.Length;
                        }));
                    };
                this.control.SourceProvider.MediaPlayer.Stopped += (sender, e) =>
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // When playback stops, the play toggle unchecks so the user can start
                            // it again.
                            this.btnPlay.IsChecked = false;
                        }));
                    };
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Playback is queued after every handler is attached, so the first
                    // MediaChanged and Playing events are not missed.
                    this.btnPlay.IsChecked = true;

                    this.control.SourceProvider.MediaPlayer.Play(new FileInfo(videoFilePath));
                }));
            });
        }

        /// <summary>
        /// 格式化时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private string FormatTime(long time)
        {
            // Converts milliseconds to ticks at 10,000 per millisecond. For example, 83500 ms
            // becomes 835,000,000 ticks, which is 83.5 seconds and prints as 00:01:23.
            return TimeSpan.FromTicks((long)Math.Round((10000000d * time) / (double)1000, 0)).ToString(@"hh\:mm\:ss");
        }
        #endregion

        #region 委托，事件

        #region 应用拍照
        /// <summary>
        /// 应用拍照
        /// </summary>
        public delegate void CaptureCompletedHandler(string iFileName);
        /// <summary>
        /// 应用拍照
        /// </summary>
        public event CaptureCompletedHandler CaptureCompleted;
        protected void OnCaptureCompleted(string iFileName)
        {
            // Raising the event does nothing when no handler is subscribed. The same pattern is
            // used for every event below.
            if (CaptureCompleted != null)
            {
                CaptureCompleted(iFileName);
            }
        }
        #endregion

        #region 开始录像
        /// <summary>
        /// 开始录像
        /// </summary>
        public delegate void StartRecordVideoHandle(object sender);
        /// <summary>
        /// 开始录像
        /// </summary>
        public event StartRecordVideoHandle StartRecordVideo;
        public void OnStartRecordVideo()
        {
            if (StartRecordVideo != null)
            {
                // Raised from btnRecord_Click right after the overlay is asked to start recording.
                StartRecordVideo(this);
            }
        }
        #endregion

        #region 录像结束
        /// <summary>
        /// 录像结束
        /// </summary>
        public delegate void RecordCompletedHandler(object sender);
        /// <summary>
        /// 录像结束
        /// </summary>
        public event RecordCompletedHandler RecordCompleted;
        protected void OnRecordCompleted()
        {
            if (RecordCompleted != null)
            {
                // Raised from CameraControl_RecordCompleted before the video preview is shown.
                RecordCompleted(this);
            }
        }
        #endregion

        #region 应用录像
        /// <summary>
        /// 应用录像
        /// </summary>
        public delegate void VideoOKHandle(string iThumbnailPath,string iFileName);
        /// <summary>
        /// 应用录像
        /// </summary>
        public event VideoOKHandle VideoOK;
        protected void OnVideoOK(string iThumbnailPath,string iFileName)
        {
            if (VideoOK != null)
            {
                // The arguments are the thumbnail path, then the video path, both built in
                // btnRecord_Click.
                VideoOK(iThumbnailPath,iFileName);
            }
        }
        #endregion

        #region 最小化主窗口
        /// <summary>
        /// 最小化主窗口
        /// </summary>
        public delegate void MinimizeWindowHandle(object sender);
        /// <summary>
        /// 最小化主窗口
        /// </summary>
        public event MinimizeWindowHandle MinimizeWindow;
        public void OnMinimizeWindow()
        {
            if (MinimizeWindow != null)
            {
                // Raised by btnMin_Click after both windows have been shrunk to zero size.
                MinimizeWindow(this);
            }
        }
        #endregion

        #region 切换摄像头模式
        /// <summary>
        /// 切换摄像头模式
        /// </summary>
        public delegate void SwitchCameraModeHandle(object sender, CameraModes mode);
        /// <summary>
        /// 切换摄像头模式
        /// </summary>
        public event SwitchCameraModeHandle SwitchCameraMode;
        public void OnSwitchCameraMode(CameraModes mode)
        {
            if (SwitchCameraMode != null)
            {
                // The mode is 录像 when the record toggle is checked and 拍照 when it is unchecked,
                // each raised after the overlay is rebuilt.
                SwitchCameraMode(this, mode);
            }
        }
        #endregion
        #endregion
    }
}
