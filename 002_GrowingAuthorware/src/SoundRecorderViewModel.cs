/*
 * Records audio from the default capture device into a WAV file for a recorder window. The
 * constructor keeps the creating thread's synchronization context and loads the default capture
 * endpoint. A true RecordCommand starts a shared-mode float capture, and every DataAvailable chunk
 * is appended to a writer that is created on the first chunk. Each chunk also posts a peak and
 * elapsed-time update to the window. Stop, reached from a false RecordCommand, CloseCommand or
 * Dispose, only requests a stop. OnRecordingStopped then closes the file, reports the outcome,
 * shows the try-listen panel on success and releases the capture.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Growing.AuthorwareCore.Helpers;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System.Diagnostics;


namespace Growing.Authorware
{
    public class SoundRecorderViewModel:ViewModelBase, IDisposable
    {
        #region 属性定义

        private float peak = 0.2f;
        /// <summary>
        /// 峰值
        /// </summary>
        public float Peak
        {
            get { return peak; }
            set
            {
                if (peak != value)
                {
                    this.peak = value;
                }
            }
        }

        private MMDevice selectedDevice;
        /// <summary>
        /// 选择的设备
        /// </summary>
        public MMDevice SelectedDevice
        {
            get { return selectedDevice; }
            set { selectedDevice = value; }
        }

        /// <summary>
        /// Set by Record and cleared by OnRecordingStopped, so null means no capture is active, and
        /// Stop then does nothing.
        /// </summary>
        private WasapiCapture capture;
       

        private string message = "设备就绪";
        /// <summary>
        /// 消息
        /// </summary>
        public string Message
        {
            get { return message; }
            set
            {
                if (message != value)
                {
                    message = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }
        /// <summary>
        /// 文件保存目录
        /// </summary>
        private string saveFilePath = string.Empty;

        /// <summary>
        /// 录音文件保存路径
        /// </summary>
        public string SaveFilePath
        {
            get { return saveFilePath; }
            set
            {
                saveFilePath = value;
                this.RaisePropertyChanged("SaveFilePath");
            }
        }

        /// <summary>
        /// 是否显示试听面板
        /// </summary>
        private Visibility tryPanelVisibility = Visibility.Hidden;

        public Visibility TryPanelVisibility
        {
            get { return tryPanelVisibility; }
            set
            {
                tryPanelVisibility = value;
                this.RaisePropertyChanged("TryPanelVisibility");
            }
        }

        #endregion
        SoundRecorderWindow soundRecorderWindow;
        /// <summary>
        /// Created fresh by each Record and read by the callback that UpdatePeakMeter posts, so the
        /// time shown restarts at zero for every recording.
        /// </summary>
        Stopwatch stopwatch;
        /// <summary>
        /// 转换默认同步上下文
        /// </summary>
        private readonly SynchronizationContext synchronizationContext;

        /// <summary>
        /// UpdatePeakMeter posts to the context captured here, so the constructor needs to run on
        /// the window's UI thread.
        /// </summary>
        public SoundRecorderViewModel(SoundRecorderWindow win,string savePath)
        {
            this.soundRecorderWindow = win;
            this.SaveFilePath = savePath;
            //从当前线程获取同步上下文,使用上下文转换进行跨线程通信
            synchronizationContext = SynchronizationContext.Current;
            LoadAudioDevices();
        }

        #region 命令定义

        /// <summary>
        /// Exists only while data is arriving; it is disposed and nulled on stop, so the next
        /// recording creates a new file at SaveFilePath.
        /// </summary>
        private WaveFileWriter writer;
        /// <summary>
        /// 录制
        /// </summary>
        public ICommand RecordCommand
        {
            get
            {
                // A new RelayCommand is built on every read. The bool parameter is turned into
                // text and parsed back, so True records and False stops.
                return
                    new RelayCommand<bool>(o =>
                    {
                        if (bool.Parse(o.ToString()))
                        {
                            Record();
                        }
                        else
                        {
                            Stop();
                        }
                    });
            }
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Stop only requests the stop; the file is finished later, in
                    // OnRecordingStopped.
                    Stop();
                    soundRecorderWindow.DialogResult = false;
                    soundRecorderWindow.Close();
                });
            }
        }
        #endregion

        #region 业务实现方法
        /// <summary>
        /// 加载设备
        /// </summary>
        private void LoadAudioDevices()
        {
            try
            {
                MMDeviceEnumerator deviceEnum = new MMDeviceEnumerator();
                // Any exception from enumerating or opening the device falls to the catch below,
                // which sets an error message.
                SelectedDevice =deviceEnum.GetDefaultAudioEndpoint(DataFlow.Capture,Role.Console);
                if(SelectedDevice == null)
                {
                    Message = "未连接录音设备";
                }
                else
                {
                    // Sets the device's master input volume to half of its scalar range of 0 to 1.
                    SelectedDevice.AudioEndpointVolume.MasterVolumeLevelScalar = 0.5f;
                }
               
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                Message = "录音设备加载失败";
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        private void Stop()
        {
            if(capture != null)
            {
                capture.StopRecording();
            }
        }
        /// <summary>
        /// 录制
        /// </summary>
        private void Record()
        {
            try
             {
                int sampleRate = 0;
                int channels = 0;
                // A throwaway capture reads the device's sample rate and channel count. For
                // example, 48000 Hz stereo becomes a 32-bit IEEE float format at 48000 Hz with 2
                // channels.
                using (WasapiCapture probeCapture = new WasapiCapture(SelectedDevice))
                {
                    sampleRate = probeCapture.WaveFormat.SampleRate;
                    channels = probeCapture.WaveFormat.Channels;
                }
                  
                capture = new WasapiCapture(SelectedDevice);
                capture.ShareMode = AudioClientShareMode.Shared;
                capture.WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channels);
                // If starting fails, the catch reports an error and no handlers are attached.
                capture.StartRecording();
                capture.RecordingStopped += OnRecordingStopped;
                capture.DataAvailable += CaptureOnDataAvailable;
                this.Message = "录制中...";
                stopwatch = new Stopwatch();
                stopwatch.Start();
            }
            catch (Exception ex)
            {
                this.Message = "录制发生错误";
                LogHelper.Error(ex);
            }
        }
        /// <summary>
        /// 更新显示窗口
        /// </summary>
        private void UpdatePeakMeter()
        {
            //为synchronzationContext添加委托，这样能保证后续跟UI交互的操作是在ui线程上
            //从UI线程获取同步上下文后执行一个委托
            synchronizationContext.Post(resynchronizationContext =>
            {
                // Elapsed time is shown as hours, minutes and seconds; for example, 75000 ms
                // becomes 00:01:15.
                string t = TimeSpan.FromMilliseconds(stopwatch.ElapsedMilliseconds).ToString(@"hh\:mm\:ss");
                // The peak is read from the device's meter when the posted callback runs, not
                // taken from the recorded buffer.
                soundRecorderWindow.UpdatePeakMeter(SelectedDevice.AudioMeterInformation.MasterPeakValue,t);
            }, null);
        }
        #endregion
        /// <summary>
        /// 触发音频数据可用事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="waveInEventArgs"></param>
        private void CaptureOnDataAvailable(object sender, WaveInEventArgs waveInEventArgs)
        {
            //首次录制时创建录音文件
            if(writer == null)
            {
                // Uses the capture's float format, so the file header matches the samples that are
                // written.
                writer = new WaveFileWriter(SaveFilePath,capture.WaveFormat);
            }
            // Only the first BytesRecorded bytes of the buffer hold new audio.
            writer.Write(waveInEventArgs.Buffer, 0, waveInEventArgs.BytesRecorded);
            UpdatePeakMeter();
        }
        /// <summary>
        /// 录制停止的时候触发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRecordingStopped(object sender, StoppedEventArgs e)
        {
            if (writer != null)
            {
                // Disposing the WaveFileWriter finishes the WAV header, so the file on disk is
                // complete only after this step.
                writer.Dispose();
            }
            writer = null;
            //捕获录制线程上引发的异常
            if (e.Exception == null)
            {
                this.Message = "停止录制";
                this.TryPanelVisibility = Visibility.Visible;
            }
            else
            {
                this.Message = "录制发生错误";
            }
            // Releasing and nulling the capture lets a later Record start fresh and makes a second
            // Stop do nothing.
            capture.Dispose();
            capture = null;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
           // Only asks for a stop; the writer and capture are released by the stopped handler.
           this.Stop();
        }
    }
}
