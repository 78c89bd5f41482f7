/*
 * Drives the meeting detail view. The Loaded command caches named controls, takes the host window
 * from Tag and hooks its size and drag events, then LoadMeetingInfo fetches the meeting for Id on
 * a background task. The result goes to ShowMeetingInfo on the dispatcher, which binds MeetingInfo
 * and shows one control chosen by status. Id must be set before Loaded, and the other commands
 * depend on the fields filled in by that sequence. The browser and video windows opened here are
 * owned by the host window and reactivate it when they close.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using EJiang.SharePluginLibrary.Views;
using Growing.MeetingLivePlugin.Models;
using Growing.MeetingLivePlugin.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;

namespace Growing.MeetingLivePlugin.ViewModels
{
    public class UCMeetingInfoViewModel : ViewModelBase
    {
        private UCMeetingInfo ucMeetingInfo;
        private EJiang.SharePluginLibrary.Views.ModuleTemplateWindow meetingInfoWindow;
        private EJiangSprocketProgressBar ejiangProgressBar;
        private Growing.AuthorwareCenter.VideoPlayerWindow fullScreenVideoPlayerWindow;
        private Border bdContainer;
        private Grid gridTime;
        private Grid gridNoSupport;
        private Grid gridUploading;
        private EJiangImageButton btnLive;
        private EJiangImageButton btnReplay;
        private string id;
        private MeetingInfoModel meetingInfo;
        /// <summary>
        /// Collapsed height of the intro area; MoreCommand swaps it with Auto.
        /// </summary>
        private GridLength infoHeight = new GridLength(100);
        /// <summary>
        /// Time left until StartTime, refreshed every second while Status is 0.
        /// </summary>
        private TimeSpan startDuration;

        #region 属性
        public string Id { get { return id; } set { id = value; } }
        public MeetingInfoModel MeetingInfo
        {
            get { return meetingInfo; }
            set
            {
                meetingInfo = value;
                this.RaisePropertyChanged("MeetingInfo");
            }
        }
        public GridLength InfoHeight
        {
            get { return infoHeight; }
            set
            {
                infoHeight = value;
                this.RaisePropertyChanged("InfoHeight");
            }
        }

        public TimeSpan StartDuration
        {
            get { return startDuration; }
            set
            {
                startDuration = value;
                this.RaisePropertyChanged("StartDuration");
            }
        }
        #endregion


        #region Commands
        /// <summary>
        /// Expects the UCMeetingInfo itself as parameter, with the host ModuleTemplateWindow stored
        /// in its Tag. FindName returns null for a name the view does not define.
        /// </summary>
        public ICommand UCMeetingInfoLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    ucMeetingInfo = (UCMeetingInfo)x;
                    btnLive = (EJiangImageButton)ucMeetingInfo.FindName("btnLive");
                    btnReplay = (EJiangImageButton)ucMeetingInfo.FindName("btnReplay");
                    gridTime = (Grid)ucMeetingInfo.FindName("gridTime");
                    gridUploading = (Grid)ucMeetingInfo.FindName("gridUploading");
                    gridNoSupport = (Grid)ucMeetingInfo.FindName("gridNoSupport");
                    ejiangProgressBar = (EJiangSprocketProgressBar)ucMeetingInfo.FindName("ejiangProgressBar");
                    meetingInfoWindow = (ModuleTemplateWindow)ucMeetingInfo.Tag;
                    // Handlers are added each time this command runs, so a second Loaded adds a
                    // second subscription and starts a second load.
                    meetingInfoWindow.SizeChanged += new SizeChangedEventHandler(meetingInfoWindow_SizeChanged);
                    meetingInfoWindow.DragMoving += new ModuleTemplateWindow.DragMovingHandler(meetingInfoWindow_DragMoving);
                    bdContainer = (Border)ucMeetingInfo.FindName("bdContainer");
                    LoadMeetingInfo();
                });
            }
        }
        public ICommand MoreCommand
        {
            get
            {
                return new RelayCommand(()=> {
                    // Auto switches back to 100 pixels; any other height, 100 included, expands to
                    // Auto.
                    if (infoHeight.Equals(GridLength.Auto))
                    {
                        InfoHeight = new GridLength(100);
                    }
                    else
                    {
                        InfoHeight = GridLength.Auto;
                    }
                });
            }
        }
        public ICommand StartLiveCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Reads the loaded meetingInfo, so this works only after ShowMeetingInfo has
                    // run.
                    BrowserWindow bw = new BrowserWindow(meetingInfo.LiveLink);
                    bw.Closed += (sender, e) => { meetingInfoWindow.Activate(); };
                    bw.Owner = meetingInfoWindow;
                    bw.Show();
                });
            }
        }
        public ICommand ReplayCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Each replay creates a new player, and the field keeps only the newest one,
                    // which is the one the drag and size handlers move.
                    fullScreenVideoPlayerWindow = new Growing.AuthorwareCenter.VideoPlayerWindow();
                    fullScreenVideoPlayerWindow.Closed += (sender, e) => { meetingInfoWindow.Activate(); };
                    fullScreenVideoPlayerWindow.Owner = meetingInfoWindow;
                    // The player is sized to bdContainer and placed at fixed coordinates 80,110.
                    // The startup location is Manual so that Left and Top take effect.
                    fullScreenVideoPlayerWindow.Width = bdContainer.ActualWidth;
                    fullScreenVideoPlayerWindow.Height = bdContainer.ActualHeight;
                    fullScreenVideoPlayerWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                    fullScreenVideoPlayerWindow.Left = 80;
                    fullScreenVideoPlayerWindow.Top = 110;
                    fullScreenVideoPlayerWindow.Show();
                    fullScreenVideoPlayerWindow.Play(meetingInfo.MeetingName, meetingInfo.ReplyVideoUrl);
                });
            }
        }
        public ICommand ShowArticleCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // Articles whose link is null or empty are ignored.
                    MeetingArticleModel model = (MeetingArticleModel)x;
                    if (!string.IsNullOrEmpty(model.AticleLink))
                    {
                        BrowserWindow bw = new BrowserWindow(model.AticleLink);
                        bw.Closed += (sender, e) => { meetingInfoWindow.Activate(); };
                        bw.Owner = meetingInfoWindow;
                        bw.Show();
                    }
                });
            }
        }
        #endregion

        #region 事件处理

        /// <summary>
        /// Follows the host window while it is dragged: Top becomes 110 plus the reported offset,
        /// so an offset of 40 gives Top 150, and Left is reset to 80.
        /// </summary>
        private void meetingInfoWindow_DragMoving(object sender, double offsetY)
        {
            if (fullScreenVideoPlayerWindow == null) { return;}
            fullScreenVideoPlayerWindow.Left = 80;
            fullScreenVideoPlayerWindow.Top = 110 + offsetY;
        }
        /// <summary>
        /// Keeps the player the same size as bdContainer when the host window resizes.
        /// </summary>
        private void meetingInfoWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (fullScreenVideoPlayerWindow == null) { return; }
            fullScreenVideoPlayerWindow.Width = bdContainer.ActualWidth;
            fullScreenVideoPlayerWindow.Height = bdContainer.ActualHeight;
        }

        #endregion


        /// <summary>
        /// The API call and JSON parsing run on a thread-pool task. The continuation also runs off
        /// the UI thread, so all UI work goes through the view's Dispatcher.
        /// </summary>
        private void LoadMeetingInfo()
        {
            ejiangProgressBar.Visibility = Visibility.Visible;
            var task = Task.Factory.StartNew<MeetingInfoModel>(() =>
            {
                Dictionary<string, string> p = new Dictionary<string, string>();
                p.Add("id", id);
                object o = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMeetingInfo, p);
                // A null response gives a null model, which the continuation reports with the
                // LoadDataFail resource message.
                if (o != null)
                {
                    MeetingInfoModel model = JsonHelper.ToObject<MeetingInfoModel>(o.ToString());
                    return model;
                }
                else { return null; }
            });
            task.ContinueWith(t =>
            {
                ucMeetingInfo.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (t.Result != null)
                    {
                        ShowMeetingInfo(t.Result);
                    }
                    else
                    {
                        EJiangMessageBox.Show(Application.Current.Resources["LoadDataFail"].ToString());
                    }
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// Sets MeetingInfo and makes one control visible by Status: the countdown grid for 0 and
        /// the live button for 1. For 2 it shows the replay button, the uploading grid or the
        /// no-support grid. Any other status leaves them all hidden.
        /// </summary>
        private void ShowMeetingInfo(MeetingInfoModel model)
        {
            this.MeetingInfo = model;

            switch (meetingInfo.Status)
            {
                case 0:
                    StartDuration = meetingInfo.StartTime - DateTime.Now;
                    gridTime.Visibility = Visibility.Visible;
                    // System.Timers.Timer raises Elapsed on a thread-pool thread every 1000 ms,
                    // with the first tick 1000 ms after Start. StartDuration keeps being
                    // recomputed and turns negative once StartTime has passed.
                    System.Timers.Timer t = new Timer(1000);
                    t.Start();
                    t.Elapsed += (sender, e) => {
                        StartDuration = meetingInfo.StartTime - DateTime.Now;
                    };
                    // The timer lives until the host window closes; it is then stopped and
                    // disposed.
                    meetingInfoWindow.Closed += (sender, e) => { t.Stop(); t.Dispose(); };

                    break;
                case 1:
                    btnLive.Visibility = Visibility.Visible;
                    break;
                case 2:
                    // Replay needs IsAllowReply equal to 1 and a non-empty ReplyVideoUrl; when
                    // replay is allowed but there is no URL, the uploading grid is shown.
                    if (meetingInfo.IsAllowReply == 1)
                    {
                        if (!string.IsNullOrEmpty(meetingInfo.ReplyVideoUrl))
                        {
                            btnReplay.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            gridUploading.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        gridNoSupport.Visibility = Visibility.Visible;
                    }
                    break;
            }
        }
    }
}
