using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Growing.Authorware
{
    /// <summary>
    /// SoundRecorderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SoundRecorderWindow
    {
        private SoundRecorderViewModel vm;
        public SoundRecorderWindow()
        {
            InitializeComponent();
            this.PART_PlayButton.Checked += PART_PlayButton_Checked;
            this.PART_PlayButton.Unchecked += PART_PlayButton_Unchecked;
            this.btnCancel.Click += BtnCancel_Click;
            this.btnOK.Click += BtnOK_Click;
            this.gridTry.IsVisibleChanged += GridTry_IsVisibleChanged;
            //初始化计时器
            timer.Interval = TimeSpan.FromSeconds(1.0);
            timer.Tick += timer_Tick;
            //初始化媒体准备事件回调
            this.PART_Media.MediaOpened += PART_Media_MediaOpened;
            //初始化媒体播放结束事件回调
            this.PART_Media.MediaEnded += PART_Media_MediaEnded;
            //初始化媒体播放失败事件
            this.PART_Media.MediaFailed += PART_Media_MediaFailed;
        }

        /// <summary>
        /// Dialog entry point; the parameterless constructor alone leaves vm and the storyboards
        /// null.
        /// </summary>
        public SoundRecorderWindow(string savePath) : this()
        {
            vm = new SoundRecorderViewModel(this, savePath);
            this.DataContext = vm;
            //窗口启动的时候，加载动画
            storyboard1 = this.Resources["Storyboard1"] as Storyboard;
            storyboard1.Completed += Storyboard1_Completed;
            storyboard2 = this.Resources["Storyboard2"] as Storyboard;
            storyboard2.Completed += Storyboard2_Completed;
        }
        #region 试听相关事件
        /// <summary>
        /// 声明定时器
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// 媒体准备完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_Media_MediaOpened(object sender, RoutedEventArgs e)
        {
            //启动定时器
            timer.Start();
        }
        /// <summary>
        /// 定时器经过调用的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // NaturalDuration is unknown until the media opens; the position shown is truncated to
            // whole seconds.
            if (PART_Media.NaturalDuration.HasTimeSpan)
            {
                this.txtDua.Text = string.Format("{0:00}:{1:00}:{2:00}", PART_Media.Position.Hours, PART_Media.Position.Minutes, PART_Media.Position.Seconds);

            }
        }
        /// <summary>
        /// 试听面板是否可见
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridTry_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the playback panel shows, the record panel hides, so only one is active at a
            // time.
            if (bool.Parse(e.NewValue.ToString()))
            {
                gridRecord.Visibility = Visibility.Hidden;
            }
            else
            {
                gridRecord.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 试听发生错误
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_Media_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Unchecking the button also fires Unchecked, which calls Stop and rewinds for the
            // next play.
            PART_PlayButton.IsChecked = false; 
        }
        /// <summary>
        /// 播放结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_Media_MediaEnded(object sender, RoutedEventArgs e)
        {
            PART_PlayButton.IsChecked = false;
        }
        /// <summary>
        /// 确认按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.PART_Media.Stop();
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Discards the take and returns to the record panel; the record toggle itself is not
            // reset here.
            txtTime.Text = "00:00:00";
            //重置媒体播放
            this.PART_Media.Stop();
            this.PART_Media.Close();
            // Hiding the panel first lets the record panel return before the file is removed.
            vm.TryPanelVisibility = Visibility.Hidden;
            //如果录音存在，则删除掉
            if (File.Exists(vm.SaveFilePath))
            {
                // The MediaElement still has the file as its Source, but the media was closed
                // above so playback no longer holds it open.
                File.Delete(vm.SaveFilePath);
            }           
        }
        /// <summary>
        /// 播放按钮未选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_PlayButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.PART_Media.Stop();
        }
        /// <summary>
        /// 播放按钮选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_PlayButton_Checked(object sender, RoutedEventArgs e)
        {
            // LoadedBehavior is Manual, so playback starts only through these explicit calls.
            this.PART_Media.Play();
        }
        #endregion

        #region UI层动态动画处理

        private bool isStart1 = false;
        private bool isStart2 = false;
        /// <summary>
        /// 动画完成第二次播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard2_Completed(object sender, EventArgs e)
        {
            isStart2 = false;
        }
        /// <summary>
        /// 动画完成第一次播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Storyboard1_Completed(object sender, EventArgs e)
        {
            isStart1 = false;
        }
        private Storyboard storyboard1;
        private Storyboard storyboard2;
        /// <summary>
        /// 同步上下文调用更新UI
        /// </summary>
        /// <param name="peak"></param>
        /// <param name="timespan"></param>
        public void UpdatePeakMeter(float peak,string timespan)
        {
            txtTime.Text = timespan;
            // A new pulse starts only after the previous one ends, so with 0.4 s animations the
            // meter updates at most about twice a second whatever the buffer rate.
            if (!isStart1 && !isStart2)
            {
                // Peaks of 0.1 or less trigger no animation; up to 0.5 pulses one bar, and above
                // that pulses all three.
                if (peak > 0.1 && peak <= 0.5)
                {
                    storyboard1.Begin();
                    isStart1 = true;    
                }
                else if (peak > 0.5 && peak <= 1.0)
                {
                    storyboard2.Begin();
                    isStart2 = true;
                }
            }
        }

        #endregion
    }
}
