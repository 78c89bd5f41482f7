/*
 * Shows a live camera preview with an optional per-frame image filter, and uses it to save JPEG
 * stills or record video with sound. Every frame passes through the NewFrame handler, which
 * applies the chosen filter and, while isRecording is set, appends the frame to an XVID AVI and
 * reports elapsed time. Microphone audio is written to a temporary WAV file at the same time. When
 * audio capture stops, its handler finishes the WAV, merges it into the AVI and raises
 * RecordCompleted. A preview must be running (InitCapture or InitRecord) before Capture or
 * StartRecord, because both read the current frame.
 */
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore.Helpers;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using AForge.Video.DirectShow;
using AForge.Controls;
using AForge.Video;
using Image = System.Drawing.Image;
using Size = System.Drawing.Size;
using AForge.Video.VFW;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// CameraControlWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CameraControlWindow : Window
    {
        /// <summary>
        /// WASAPI capture of the default microphone; created in StartRecordAudio and set to null by
        /// the RecordingStopped handler.
        /// </summary>
        private WasapiCapture audioCapture;
        /// <summary>
        /// Created lazily on the first audio buffer that arrives while recording, so no WAV file
        /// exists until sound data is written.
        /// </summary>
        private WaveFileWriter audioWriter;

        /// <summary>
        /// Supplied by the constructor; while it is null, InitCapture returns false and InitRecord
        /// does nothing.
        /// </summary>
        private VideoCaptureDevice videoDevice;
        private AVIWriter aviWriter;

        /// <summary>
        /// Folder for the temporary WAV file that Combine merges into the AVI and then deletes.
        /// </summary>
        private string saveDir = string.Empty;
        private string photoFilePath = string.Empty;
        private string videoFilePath = string.Empty;
        private string videoThumbnailPath = string.Empty;
        private string soundFilePath = string.Empty;
        /// <summary>
        /// Preferred capture sizes, tried by InitCapture from largest to smallest.
        /// </summary>
        private Size size1080 = new Size(1920, 1080);
        private Size size720 = new Size(1280, 720);
        private Size size768 = new Size(1024, 768);
        private Size size480 = new Size(640, 480);
        /// <summary>
        /// Gates both frame writing and audio writing; it becomes true only after the AVI writer
        /// has opened successfully.
        /// </summary>
        private bool isRecording;
        /// <summary>
        /// Started in StartRecord; its elapsed time is reported once per recorded frame through
        /// VideoRecording.
        /// </summary>
        private Stopwatch stopwatch;
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Owned overlay that plays the capture flash; created once on Loaded.
        /// </summary>
        private FlashingWindow flashingWindow;

        /// <summary>
        /// Filter applied to every frame in NewFrame, so it affects the preview, stills and
        /// recordings alike; 正常 leaves frames unchanged.
        /// </summary>
        public FilterTypes FilterType { get; set; }

        public CameraControlWindow()
        {
            InitializeComponent();
            Loaded += CameraControlWindow_Loaded;
            Closed += CameraControlWindow_Closed;
            SizeChanged += CameraControlWindow_SizeChanged;
            videoSourcePlayer.NewFrame += videoSourcePlayer_NewFrame;
        }

        public CameraControlWindow(VideoCaptureDevice device, string dir)
            : this()
        {
            videoDevice = device;
            saveDir = dir;
        }

        private void CameraControlWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (flashingWindow == null)
            {
                flashingWindow = new FlashingWindow();
                flashingWindow.Owner = this;
                flashingWindow.Left = this.Left;
                flashingWindow.Top = this.Top;
                flashingWindow.Show();
            }
        }

        private void CameraControlWindow_Closed(object sender, EventArgs e)
        {
            flashingWindow.Close();
            flashingWindow = null;
            isRecording = false;
            CloseCamera();
            StopRecordAudio();
            StopRecordVideo();
        }

        /// <summary>
        /// The frame is passed by ref, so reassigning image changes what the player shows and what
        /// is recorded. The filter runs first, so the AVI holds filtered frames. For 哈哈镜 on a
        /// 640x480 frame, the centre is (320,240) and the radius is half the larger side, 320.
        /// </summary>
        private void videoSourcePlayer_NewFrame(object sender, ref Bitmap image)
        {
            if (FilterType != FilterTypes.正常)
            {
                switch (FilterType)
                {
                    case FilterTypes.哈哈镜:
                        image = FilterHelper.ConvexFilterProcess(image, image.Width / 2, image.Height / 2, image.Width >= image.Height ? image.Width / 2 : image.Height / 2);
                        break;
                    case FilterTypes.球形:
                        image = FilterHelper.SpherizeFilterProcess(image, image.Width / 2, image.Height / 2);
                        break;
                    case FilterTypes.挤压:
                        image = FilterHelper.PinchFilterProcess(image, image.Width / 2, image.Height / 2);
                        break;
                    case FilterTypes.水彩画:
                        image = FilterHelper.WatercolourFilterProcess(image, 10, 8);
                        break;
                    case FilterTypes.水波:
                        image = FilterHelper.WaveFilterProcess(image, 60);
                        break;
                    case FilterTypes.油画:
                        image = FilterHelper.OilpaintFilterProcess(image, 10);
                        break;
                    case FilterTypes.马赛克:
                        image = FilterHelper.MosaicFilterProcess(image, 10);
                        break;
                    case FilterTypes.素描:
                        image = FilterHelper.SketchFilterProcess(image);
                        break;
                }
            }

            // Both conditions are needed: isRecording can be set while the writer is missing, and
            // the writer exists before isRecording is set.
            if (isRecording && aviWriter != null)
            {
                // query elapsed time
                OnVideoRecording(TimeSpan.FromMilliseconds(stopwatch.ElapsedMilliseconds));

                // save video
                aviWriter.AddFrame(image);
            }
        }

        /// <summary>
        /// Keeps the preview host at the camera's aspect ratio; for example, an 800-wide host with
        /// a 640x480 source gets height 800*480/640 = 600.
        /// </summary>
        private void CameraControlWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (videoDevice != null && videoDevice.VideoResolution != null)
            {
                winformHost.Height = (winformHost.ActualWidth * videoDevice.VideoResolution.FrameSize.Height) / videoDevice.VideoResolution.FrameSize.Width;
            }
        }

        #region Camera

        /// <summary>
        /// Stops any running source, then picks the first of 1080p, 720p, 1024x768 and 640x480 that
        /// the device offers, falling back to its first capability. Returns true once the preview
        /// starts. Returns false if there is no device or anything throws; in that case the error
        /// is logged and the camera is closed.
        /// </summary>
        public bool InitCapture()
        {
            try
            {
                CloseCamera();

                if (videoDevice != null)
                {
                    var videoCapability = videoDevice.VideoCapabilities.FirstOrDefault(t => t.FrameSize.Width == size1080.Width && t.FrameSize.Height == size1080.Height);
                    if (videoCapability == null)
                    {
                        videoCapability = videoDevice.VideoCapabilities.FirstOrDefault(t => t.FrameSize.Width == size720.Width && t.FrameSize.Height == size720.Height);
                    }
                    if (videoCapability == null)
                    {
                        videoCapability = videoDevice.VideoCapabilities.FirstOrDefault(t => t.FrameSize.Width == size768.Width && t.FrameSize.Height == size768.Height);
                    }
                    if (videoCapability == null)
                    {
                        videoCapability = videoDevice.VideoCapabilities.FirstOrDefault(t => t.FrameSize.Width == size480.Width && t.FrameSize.Height == size480.Height);
                    }
                    if (videoCapability == null)
                    {
                        videoCapability = videoDevice.VideoCapabilities[0];
                    }

                    winformHost.Height = (winformHost.ActualWidth * videoCapability.FrameSize.Height) / videoCapability.FrameSize.Width;
                    videoDevice.VideoResolution = videoCapability;
                    videoSourcePlayer.VideoSource = videoDevice;
                    videoSourcePlayer.Start();
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                CloseCamera();
            }
            return false;
        }

        /// <summary>
        /// The shutter sound and flash are queued on the dispatcher while the current frame is
        /// saved as JPEG; a failure is only logged.
        /// </summary>
        public void Capture(string saveFilePath)
        {
            try
            {
                ShowFlashingWindow();

                photoFilePath = saveFilePath;

                var image = videoSourcePlayer.GetCurrentVideoFrame();
                image.Save(photoFilePath, ImageFormat.Jpeg);
                image.Dispose();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Prefers 640x480 for recording; otherwise it takes the middle capability, index 2 of 5.
        /// Unlike InitCapture it catches nothing, so exceptions reach the caller.
        /// </summary>
        public void InitRecord()
        {
            CloseCamera();

            if (videoDevice != null)
            {
                var videoCapability = videoDevice.VideoCapabilities.FirstOrDefault(t => t.FrameSize.Width == 640 && t.FrameSize.Height == 480);
                if (videoCapability == null)
                {
                    videoCapability = videoDevice.VideoCapabilities[videoDevice.VideoCapabilities.Length / 2];
                }

                winformHost.Height = (winformHost.ActualWidth * videoCapability.FrameSize.Height) / videoCapability.FrameSize.Width;
                videoDevice.VideoResolution = videoCapability;
                videoSourcePlayer.VideoSource = videoDevice;
                videoSourcePlayer.Start();
            }
        }

        public void StartRecord(string thumbnailPath, string saveFilePath)
        {
            videoThumbnailPath = thumbnailPath;
            videoFilePath = saveFilePath;

            // The stopwatch starts before the writers open, so the reported time includes setup.
            stopwatch = new Stopwatch();
            stopwatch.Start();

            // Video starts first: StartRecordVideo sets isRecording, and CaptureOnDataAvailable
            // ignores audio until that flag is true.
            StartRecordVideo();
            StartRecordAudio();
        }

        public void StopRecord()
        {
            // Cleared before the writers close, so NewFrame and the audio handler stop writing
            // into them.
            isRecording = false;

            StopRecordVideo();
            // Stopping audio leads to RecordingStopped, whose handler merges the files and raises
            // RecordCompleted.
            StopRecordAudio();

            if (stopwatch != null)
            {
                stopwatch.Stop();
            }
        }

        /// <summary>
        /// Signals the source, then waits for it to stop, so no frame callback is still running
        /// when the source is detached; does nothing if no source is attached.
        /// </summary>
        private void CloseCamera()
        {
            if (videoSourcePlayer.VideoSource != null)
            {
                videoSourcePlayer.SignalToStop();
                videoSourcePlayer.WaitForStop();
                videoSourcePlayer.VideoSource = null;
            }
        }

        /// <summary>
        /// Saves the current frame as the thumbnail, then opens the AVI at the device's resolution.
        /// If any step throws, the error is logged, isRecording stays false and no frames are
        /// written, though audio capture still starts.
        /// </summary>
        private void StartRecordVideo()
        {
            try
            {
                var image = videoSourcePlayer.GetCurrentVideoFrame();
                image.Save(videoThumbnailPath, ImageFormat.Jpeg);
                image.Dispose();
                
                aviWriter = new AVIWriter("XVID");
                aviWriter.Open(videoFilePath, videoDevice.VideoResolution.FrameSize.Width, videoDevice.VideoResolution.FrameSize.Height);                

                isRecording = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private void StopRecordVideo()
        {
            if (aviWriter != null)
            {
                // Closing finishes the AVI so that Combine can open it afterwards.
                aviWriter.Close();
                aviWriter.Dispose();
            }
        }
        #endregion

        #region Audio
        /// <summary>
        /// A throwaway capture reads the endpoint's sample rate and channel count. A second capture
        /// then records in shared mode as IEEE float in that same layout. The WAV path is saveDir
        /// plus a "yyyyMMddhhmmss" timestamp and ".wav". A null device shows the NoAudio message,
        /// and any exception shows AudioFail.
        /// </summary>
        private void StartRecordAudio()
        {
            try
            {
                var enumerator = new MMDeviceEnumerator();
                var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console);

                if (device != null)
                {
                    int sampleRate = 0;
                    int channels = 0;
                    using (WasapiCapture capture = new WasapiCapture(device))
                    {
                        sampleRate = capture.WaveFormat.SampleRate;
                        channels = capture.WaveFormat.Channels;
                    }

                    soundFilePath = Path.Combine(saveDir, DateTime.Now.ToString("yyyyMMddhhmmss")) + ".wav";

                    audioCapture = new WasapiCapture(device);
                    audioCapture.ShareMode = AudioClientShareMode.Shared;
                    audioCapture.WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channels);
                    audioCapture.StartRecording();
                    audioCapture.RecordingStopped += AudioCapture_RecordingStopped;
                    audioCapture.DataAvailable += CaptureOnDataAvailable;
                }
                else
                {
                    GrowingMessageBox.Show(this, Application.Current.Resources["NoAudio"].ToString());
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                GrowingMessageBox.Show(this, Application.Current.Resources["AudioFail"].ToString());
            }
        }

        private void StopRecordAudio()
        {
            if (audioCapture != null)
            {
                // NAudio raises RecordingStopped after StopRecording, which triggers the
                // finalise-and-merge path.
                audioCapture.StopRecording();
                audioCapture.Dispose();
            }
        }

        /// <summary>
        /// Runs only if the AVI exists. If the WAV also exists, its audio is added at offset 0 when
        /// the video has at least one frame, and the WAV is then deleted. RecordCompleted is raised
        /// whenever the AVI exists, with or without audio.
        /// </summary>
        private void Combine()
        {
            if (File.Exists(videoFilePath))
            {
                if (File.Exists(soundFilePath))
                {
                    var avi1 = new SoundMixer.AviManager(videoFilePath, true);
                    try
                    {
                        if (avi1.GetVideoStream().CountFrames > 0)
                        {
                            avi1.AddAudioStream(soundFilePath, 0);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed merge is only logged; the AVI is still closed and the WAV
                        // deleted, leaving a silent video.
                        LogHelper.Error(ex);
                    }
                    avi1.Close();

                    File.Delete(soundFilePath);
                }

                OnRecordCompleted();
            }
        }
        #endregion

        /// <summary>
        /// Receives the time elapsed since StartRecord, once per recorded frame.
        /// </summary>
        public delegate void VideoRecordingHandler(TimeSpan time);
        public event VideoRecordingHandler VideoRecording;
        protected void OnVideoRecording(TimeSpan time)
        {
            if (VideoRecording != null)
            {
                VideoRecording(time);
            }
        }

        /// <summary>
        /// Raised with null event args after Combine finishes.
        /// </summary>
        public event EventHandler RecordCompleted;
        protected void OnRecordCompleted()
        {
            if (RecordCompleted != null)
            {
                RecordCompleted(this, null);
            }
        }

        /// <summary>
        /// Work is queued on the window's dispatcher and needs flashingWindow, which Loaded
        /// creates.
        /// </summary>
        private void ShowFlashingWindow()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                media.Source = new Uri("Sound/camera.mp3", UriKind.Relative);
                media.Play();
                flashingWindow.Flashing();
            }));
        }

        /// <summary>
        /// Disposing the WaveFileWriter finishes the WAV file before Combine reads it.
        /// </summary>
        private void AudioCapture_RecordingStopped(object sender, StoppedEventArgs e)
        {
            if (audioWriter != null)
            {
                audioWriter.Dispose();
            }
            audioWriter = null;
            audioCapture.Dispose();
            audioCapture = null;

            Combine();
        }

        private void CaptureOnDataAvailable(object sender, WaveInEventArgs waveInEventArgs)
        {
            if (isRecording)
            {
                if (audioWriter == null)
                {
                    audioWriter = new WaveFileWriter(soundFilePath, audioCapture.WaveFormat);
                }
                // Only BytesRecorded bytes are valid; the buffer can be larger.
                audioWriter.Write(waveInEventArgs.Buffer, 0, waveInEventArgs.BytesRecorded);
            }
        }
    }
}
