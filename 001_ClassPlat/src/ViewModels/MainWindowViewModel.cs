/*
 * Acts as the WPF main-window view model: once MainWindowLoadedCommand hands it the window, it
 * looks up named controls and wires their events. From then on it drives login, plugin windows, a
 * three-screen swipe strip, file transfer indicators, a periodic network check and startup
 * configuration. When the machine is online, configuration is fetched and the login window opens.
 * A successful login triggers Init, which loads class and semester data first from the API cache
 * and then from the live API, applying the live answer only when its JSON differs. A one-second
 * System.Timers timer updates the clock and sends an asynchronous ping whose result sets NetStatus
 * and shows or closes a network tip window, and background work reaches the UI through the main
 * window's Dispatcher.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Growing.AuthorwareCore.Helpers;
using ClassPlat.Views;
using System.Windows.Controls;
using EJiang.SharePluginLibrary.Views;
using EJiang.CustomControlLibrary;
using System.Collections.Generic;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore;
using EJiang.SharePluginLibrary;
using System.Reflection;
using System.Timers;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Net.NetworkInformation;
using Quabetor.CoursewareLibPlugin.Views;
using Quabetor.CoursewareLibPlugin.ViewModels;
using GraffitiboardWindow = Growing.AuthorwareCenter.Views.GraffitiboardWindow;
using CameraWindow = Growing.AuthorwareCenter.Views.CameraWindow;
using IxroVo.ResourceCenterPlugin.Views;
using EJiang.SharePluginLibrary.Models;
using IxroVo.ClassAlbumPlugin.Views;
using Quabetor.TeachPlanPlugin.Views;
using IxroVo.DrawBookPlugin.Views;
using IxroVo.CartoonLibPlugin.Views;
using EJiang.SharePluginLibrary.ViewModels;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using IxroVo.OpusSetPlugin.Views;
using IxroVo.ClassAlbumPlugin.ViewModels;
using System.Windows.Media.Effects;
using Growing.MeetingLivePlugin.Views;
using System.Diagnostics;
using System.Linq;
using Timer = System.Timers.Timer;

namespace ClassPlat.ViewModels
{
    /// <summary>
    /// Many members dereference mainWindow or controls that are only resolved in
    /// MainWindowLoadedCommand, so that command must run before the other commands and handlers;
    /// until then those fields are null.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// Menu popup found by name at load; LoadSharePluginCommand closes it before opening a
        /// share tool.
        /// </summary>
        private Popup pop;
        private MainWindow mainWindow;
        /// <summary>
        /// Holds the module window opened most recently; the Closed handler added in LoadPlugins
        /// resets it to null, and OpenOfflineCourseware closes any window still held before opening
        /// its own.
        /// </summary>
        private ModuleTemplateWindow moduleTemplateWindow = null;
        private SysConfigWindow sysConfigWindow;
        /// <summary>
        /// Created on first use and never reset, so later Graffitiboard requests show the same
        /// window instance again.
        /// </summary>
        private GraffitiboardWindow graffitiboardWindow;
        private EJiangProgressBar ejiangProgressBar;
        private ComboBox cbClassList;
        private Grid gridMiddle;
        private Grid gridLeft;
        /// <summary>
        /// Strip that holds the left, middle and right screens side by side; switching screens
        /// moves its TranslateTransform horizontally.
        /// </summary>
        private UniformGrid screen;
        private UCStudentInfoShow ucStudentInfoShow;
        /// <summary>
        /// Created only when the machine is online at load, or after a successful Refresh from the
        /// disconnected tip; CloseWindow stops it.
        /// </summary>
        private Timer timer;
        private UCFileUpload ucFileUpload;
        private UCFileDownload ucFileDownload;
        /// <summary>
        /// Modal window shown when there is no connection at load; its Refresh, OfflineCourseware
        /// and Exit events are handled further down.
        /// </summary>
        private DisconnectedTipWindow disconnectedTipWindow;
        private UCMiniMusicPlayer ucMiniMusicPlayer;
        /// <summary>
        /// Built by the first PhoneConnectCommand and reused by every later one.
        /// </summary>
        private PhoneConnectWindow phoneWindow;
        /// <summary>
        /// 当前教态空间名
        /// </summary>
        private string teacherName = Application.Current.Resources["NoLogin"].ToString();
        /// <summary>
        /// Starts as the NoLogin resource text, takes ConfigBase.TeacherName after a login and
        /// returns to NoLogin on logout.
        /// </summary>
        public string TeacherName
        {
            get { return teacherName; }
            set
            {
                teacherName = value;
                RaisePropertyChanged("TeacherName");
            }
        }
        private string teacherPhoto;
        /// <summary>
        /// 当前教态空间头像
        /// </summary>
        public string TeacherPhoto
        {
            get { return teacherPhoto; }
            set
            {
                teacherPhoto = value;
                RaisePropertyChanged("TeacherPhoto");
            }
        }
        /// <summary>
        /// Before login and after logout this holds a single placeholder class named by the
        /// ToggleClass resource, so the class combo box is never empty.
        /// </summary>
        private List<TeacherClassModel> teacherClassList;
        /// <summary>
        /// 当前教师的班级列表
        /// </summary>
        public List<TeacherClassModel> TeacherClassList
        {
            get { return teacherClassList; }
            set
            {
                teacherClassList = value;
                RaisePropertyChanged("TeacherClassList");
            }
        }
        private TeacherClassModel currentTeacherClass;
        /// <summary>
        /// 当前被选中的教师班级信息
        /// </summary>
        public TeacherClassModel CurrentTeacherClass
        {
            get { return currentTeacherClass; }
            set
            {
                currentTeacherClass = value;
                // The selection is mirrored into ConfigBase.CurrentClass, which
                // MoveFileToUploadDir reads for the upload group's ClassId.
                ConfigBase.CurrentClass = value;
                RaisePropertyChanged("CurrentTeacherClass");
            }
        }

        /// <summary>
        /// Refreshed once a second by timer_Elapsed, which runs on the timer's thread.
        /// </summary>
        private DateTime currentTime = DateTime.Now;
        /// <summary>
        /// 当前时间
        /// </summary>
        public DateTime CurrentTime
        {
            get { return currentTime; }
            set
            {
                currentTime = value;
                RaisePropertyChanged("CurrentTime");
            }
        }

        /// <summary>
        /// One instance shared by the mini player, the music list window, the music plugin and
        /// SharePluginConfig, so all of them work on the same playlist state.
        /// </summary>
        private MusicLibViewModel musicLibVM = new MusicLibViewModel();
        /// <summary>
        /// 迷你播放器的绑定属性
        /// </summary>
        public MusicLibViewModel MusicLibVM
        {
            get { return musicLibVM; }
            set
            {
                musicLibVM = value;
                RaisePropertyChanged("MusicLibVM");
            }
        }

        /// <summary>
        /// Shown while a transfer component reports activity; the Messenger registrations in the
        /// constructor set it, and whichever message arrives last decides the value.
        /// </summary>
        private Visibility fileVisibility = Visibility.Hidden;
        /// <summary>
        /// 上传或下载文件时，下载传输按钮可见状态
        /// </summary>
        public Visibility FileVisibility
        {
            get { return fileVisibility; }
            set
            {
                fileVisibility = value;
                RaisePropertyChanged("FileVisibility");
            }
        }

        private NetStatus netStatus = NetStatus.OrdinaryEfforts;
        /// <summary>
        /// 网络状态
        /// </summary>
        public NetStatus NetStatus
        {
            get { return netStatus; }
            set
            {
                // Setting the status also refreshes NetStatusStr from the resource whose key is
                // the enum member's name, e.g. NetStatus.Boring reads the "Boring" resource; with
                // no running Application the text becomes empty.
                netStatus = value;
                RaisePropertyChanged("NetStatus");
                //将图片按钮鼠标经过时的提示文字也更改了
                NetStatusStr = Application.Current != null ? Application.Current.Resources[netStatus.ToString()].ToString() : string.Empty;
            }
        }

        private string netStatusStr;
        /// <summary>
        /// 网络状态字符串
        /// </summary>
        public string NetStatusStr
        {
            get { return netStatusStr; }
            set
            {
                netStatusStr = value;
                RaisePropertyChanged("NetStatusStr");
            }
        }

        /// <summary>
        /// 辅助点击事件
        /// </summary>
        private bool isClick = true;
        /// <summary>
        /// 已确认退出（主窗口关闭时登录窗口随之关闭，不再弹出退出提示）
        /// </summary>
        private bool isExiting = false;

        # region 网络状态检测声明

        /// <summary>
        /// Ping完成的同步信号
        /// </summary>
        private AutoResetEvent waiter = new AutoResetEvent(false);
        /// <summary>
        /// 网络错误提示窗口
        /// </summary>
        private NetStatusTipWindow netStatusTipWindow = null;
        /// <summary>
        /// 超时次数
        /// </summary>
        private int timeoutCount = 0;
        /// <summary>
        /// 是否执行Ping检测
        /// </summary>
        private bool isPing = true;
        private ManualResetEvent allDone = new ManualResetEvent(false);
        /// <summary>
        /// 当前网络服务器IP
        /// </summary>
        private string currentServerAddress;
        public string CurrentServerAddress
        {
            get { return currentServerAddress; }
            set
            {
                currentServerAddress = value;
                RaisePropertyChanged("CurrentServerAddress");
            }
        }

        /// <summary>
        /// 当前是否与UDP服务建立了连接
        /// </summary>
        private bool isConnectUDP = false;
        public bool IsConnectUDP
        {
            get { return isConnectUDP; }
            set
            {
                isConnectUDP = value;
                RaisePropertyChanged("IsConnectUDP");
            }
        }

        #endregion

        /// <summary>
        /// 带有百分比的遮罩窗口显示的文字
        /// </summary>
        private string maskWindowContent;
        /// <summary>
        /// 带有百分比的遮罩窗口显示的文字
        /// </summary>
        public string MaskWindowContent
        {
            get { return maskWindowContent; }
            set
            {
                maskWindowContent = value;
                RaisePropertyChanged("MaskWindowContent");
            }
        }
        /// <summary>
        /// 手机连接状态
        /// </summary>
        private string phoneConnectState = "PhoneConnect";
        public string PhoneConnectState
        {
            get { return phoneConnectState; }
            set
            {
                phoneConnectState = value;
                RaisePropertyChanged("PhoneConnectState");
                // The state string doubles as a resource key, and the text shown is that
                // resource's value, e.g. "PhoneConnecting" after a phone reports Connected.
                PhoneConnectStateStr = Application.Current.Resources[phoneConnectState].ToString();
            }
        }

        /// <summary>
        /// Initialised from the same key as phoneConnectState so the text matches before any
        /// change; SysConfigCommand reads it again after a language switch.
        /// </summary>
        private string phoneConnectStateStr = Application.Current.Resources["PhoneConnect"].ToString();
        public string PhoneConnectStateStr
        {
            get { return phoneConnectStateStr; }
            set
            {
                phoneConnectStateStr = value;
                RaisePropertyChanged("PhoneConnectStateStr");
            }
        }
        /// <summary>
        /// 横向滚动时定义的三个屏幕状态
        /// </summary>
        private bool isLeftScreen = false;
        public bool IsLeftScreen
        {
            get { return isLeftScreen; }
            set
            {
                isLeftScreen = value;
                RaisePropertyChanged("IsLeftScreen");
            }
        }
        /// <summary>
        /// Only the middle flag starts true, matching the initial screenNum of 1.
        /// </summary>
        private bool isMiddleScreen = true;
        public bool IsMiddleScreen
        {
            get { return isMiddleScreen; }
            set
            {
                isMiddleScreen = value;
                RaisePropertyChanged("IsMiddleScreen");
            }
        }
        private bool isRightScreen = false;
        public bool IsRightScreen
        {
            get { return isRightScreen; }
            set
            {
                isRightScreen = value;
                RaisePropertyChanged("IsRightScreen");
            }
        }

        /// <summary>
        /// 单屏宽度
        /// </summary>
        private double oneScreenSize;
        /// <summary>
        /// 当前屏幕序号（0左、1中、2右）
        /// </summary>
        private int screenNum = 1;
        /// <summary>
        /// 屏幕切换动画时长（毫秒）
        /// </summary>
        private int screenTime = 500;

        #endregion

        #region 构造函数

        /// <summary>
        /// Listens for the view models that the upload and download components publish through
        /// Messenger and maps their busy flags onto FileVisibility; CloseWindow removes these
        /// registrations with Unregister(this).
        /// </summary>
        public MainWindowViewModel()
        {
            //注册上传组件发送来的消息通知
            Messenger.Default.Register<UCFileUploadViewModel>(this, m =>
            {
                if (m.IsUploading)
                {
                    FileVisibility = Visibility.Visible;
                }
                else
                {
                    FileVisibility = Visibility.Hidden;
                }
            });

            //注册下载组件发送来的消息通知
            Messenger.Default.Register<UCFileDownloadViewModel>(this, m =>
            {
                if (m.IsDownloading)
                {
                    FileVisibility = Visibility.Visible;
                }
                else
                {
                    FileVisibility = Visibility.Hidden;
                }
            });
        }

        #endregion

        #region 命令处理

        /// <summary>
        /// 加载共享插件（上传附件、创建课件）
        /// </summary>
        public ICommand LoadSharePluginCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The popup menu closes before the tool opens so it does not stay over the new
                    // window; the parameter's string form picks the case in LoadSharePlugins.
                    pop.IsOpen = false;

                    LoadSharePlugins(x.ToString());
                });
            }
        }

        /// <summary>
        /// 加载插件
        /// </summary>
        public ICommand LoadPluginCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // isClick is false when the last press on the screen strip moved more than
                    // offsetPixel horizontally. screen_MouseUp sets it from PreviewMouseUp, which
                    // tunnels before bubbling handlers on the tile run, so a swipe that ends over
                    // a plugin tile does not open that plugin.
                    if (isClick)
                    {
                        LoadPlugins(x.ToString());
                    }
                });
            }
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        public ICommand UserLoginCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                    {
                        ShowLoginWindow(0);
                    });
            }
        }

        /// <summary>
        /// 用户注销
        /// </summary>
        public ICommand LogoutCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Only confirmation clears the saved session: the ConfigBase login fields are
                    // emptied and the header returns to its not-logged-in text; Cancel leaves
                    // everything as it is.
                    if (EJiangMessageBox.Show(Application.Current.Resources["IsLogout"].ToString() + "？", "提示", EJiangMessageBoxButton.OKCancel, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.OK)
                    {
                        ConfigBase.UserAccount = string.Empty;
                        ConfigBase.TeacherId = string.Empty;
                        ConfigBase.TeacherName = string.Empty;
                        ConfigBase.TeacherPhoto = string.Empty;
                        ConfigBase.IsLogin = false;
                        TeacherName = Application.Current.Resources["NoLogin"].ToString();
                        TeacherPhoto = string.Empty;
                        // A fresh placeholder list replaces the teacher's classes and becomes the
                        // selection, which also resets ConfigBase.CurrentClass through the
                        // property setter.
                        var noLoginList = new List<TeacherClassModel>() { new TeacherClassModel() { ClassName = Application.Current.Resources["ToggleClass"].ToString() } };
                        TeacherClassList = noLoginList;
                        CurrentTeacherClass = noLoginList[0];
                        // Type 1 gives the login window a view model with OperateType 1, marking
                        // it as opened by a logout; see ShowLoginWindow.
                        ShowLoginWindow(1);
                    }
                });
            }
        }

        /// <summary>
        /// 系统设置
        /// </summary>
        public ICommand SysConfigCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    //如果已经存在系统配置窗口，那么只需将其关闭再创建一个新的窗口对象
                    if (sysConfigWindow != null)
                    {
                        sysConfigWindow.Close();
                        sysConfigWindow = null;
                    }
                    sysConfigWindow = new SysConfigWindow();
                    //监听切换主题的事件
                    sysConfigWindow.ToggleLanguage += sender =>
                    {
                        // The phone state text is a stored string rather than a live resource
                        // reference, so after a language switch it is looked up again with the
                        // current key.
                        PhoneConnectStateStr = Application.Current.Resources[phoneConnectState].ToString();
                    };
                    sysConfigWindow.Closed += win_Closed;
                    sysConfigWindow.Owner = mainWindow;
                    // ShowDialog blocks until the settings window closes; win_Closed then brings
                    // the main window forward and turns pinging back on.
                    sysConfigWindow.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 主窗体加载完成
        /// </summary>
        public ICommand MainWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // Called with the main window as its parameter. Every control reference below
                    // is resolved here by name; a missing name makes FindName return null, so the
                    // next member access on it fails.
                    mainWindow = (MainWindow)x;
                    //获取ejiangProgressBar控件
                    ejiangProgressBar = (EJiangProgressBar)mainWindow.FindName("ejiangProgressBar");
                    //获取mini音乐播放器
                    ucMiniMusicPlayer = (UCMiniMusicPlayer)mainWindow.FindName("ucMiniMusicPlayer");
                    ucMiniMusicPlayer.ClickPlaylist += ucMiniMusicPlayer_ClickPlaylist;
                    //获取下载管理控件
                    ucFileDownload = (UCFileDownload)mainWindow.FindName("ucFileDownload");
                    // Each transfer control gets its own view model here; CloseWindow later calls
                    // StopDownload and StopUpload on these controls, and loginWindow_Closed reads
                    // their saved records.
                    ucFileDownload.DataContext = new UCFileDownloadViewModel();
                    //获取上传管理控件
                    ucFileUpload = (UCFileUpload)mainWindow.FindName("ucFileUpload");
                    ucFileUpload.DataContext = new UCFileUploadViewModel();
                    //获取班级下拉列表
                    cbClassList = (ComboBox)mainWindow.FindName("cbClassList");
                    // Closing the class drop-down reloads the semester for whatever class is
                    // selected at that moment, even when the selection did not change.
                    cbClassList.DropDownClosed += cbClassList_DropDownClosed;
                    //获取弹出菜单
                    pop = (Popup)mainWindow.FindName("pop");
                    //监听主窗口大小变化事件
                    mainWindow.SizeChanged += mainWindow_SizeChanged;

                    gridMiddle = (Grid)mainWindow.FindName("GridMiddle");
                    //获取教态空间控件
                    gridLeft = (Grid)mainWindow.FindName("GridLeft");
                    //获取横向滚动控件，用于实现左、中、右三屏，并通过滚动切换
                    screen = (UniformGrid)mainWindow.FindName("screen");
                    // Preview (tunneling) handlers also see presses and moves that start inside
                    // child controls, so a swipe can begin over any tile on the strip.
                    screen.PreviewMouseDown += screen_MouseDown;
                    screen.PreviewMouseMove += screen_MouseMove;
                    screen.PreviewMouseUp += screen_MouseUp;
                    screen.MouseLeave += screen_MouseLeave;
                    //获取主窗口的实际宽度
                    double winWidth = mainWindow.ActualWidth;
                    //获取主窗口上边栏高度
                    double barHeight = mainWindow.ActualHeight - mainWindow.bdTop.Height;
                    // The strip is three window widths wide and starts shifted left by one width
                    // so the middle screen shows, matching screenNum = 1; e.g. a 1000 px window
                    // gives a 3000 px strip at X = -1000.
                    oneScreenSize = winWidth;
                    //为横向滚动控件赋值
                    screen.Width = winWidth * 3;
                    // The strip height is the window height minus the top bar, and Canvas.SetTop
                    // places the strip directly under that bar.
                    screen.Height = barHeight;
                    //设置控件的位置
                    Canvas.SetLeft(screen, 0);
                    Canvas.SetTop(screen, mainWindow.bdTop.Height);
                    ((TranslateTransform)screen.RenderTransform).X = -winWidth;
                    //初始化班级列表
                    var lst = new List<TeacherClassModel>() { new TeacherClassModel() { ClassName = Application.Current.Resources["ToggleClass"].ToString() } };
                    // Before login the class list holds only the placeholder entry.
                    TeacherClassList = lst;
                    CurrentTeacherClass = lst[0];
                    //如果电脑处于连接互联网状态，则执行下面的操作
                    if (ComputerHelper.IsConnect())
                    {
                        // Online start: the one-second timer begins clock and ping updates, then
                        // GetConfigInfo waits for the software configuration, whose ApiUrl Init
                        // needs later, and only then does the login window open.
                        timer = new Timer(1000);
                        timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                        timer.Start();
                        //获取OSS存储服务器中的配置信息
                        GetConfigInfo();
                        //加载登录窗口
                        ShowLoginWindow(0);
                    }
                    else
                    {
                        // Offline start: no timer runs, and the window is blurred behind a modal
                        // DisconnectedTipWindow whose Refresh handler repeats the online start
                        // once a connection exists.
                        NetStatus = NetStatus.NoConnection;
                        //设置模糊效果
                        BlurEffect blur = new BlurEffect();
                        blur.Radius = 9.0;
                        blur.KernelType = KernelType.Gaussian;
                        mainWindow.Effect = blur;
                        disconnectedTipWindow = new DisconnectedTipWindow();
                        disconnectedTipWindow.Refresh += disconnectedTipWindow_Refresh;
                        disconnectedTipWindow.OfflineCourseware += disconnectedTipWindow_OfflineCourseware;
                        disconnectedTipWindow.Exit += disconnectedTipWindow_Exit;
                        disconnectedTipWindow.Owner = mainWindow;
                        disconnectedTipWindow.ShowDialog();
                    }
                });
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public ICommand BtnCloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CloseWindow();
                });
            }
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        public ICommand BtnMinWindowCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        mainWindow.WindowState = WindowState.Minimized;
                    });
            }
        }

        /// <summary>
        /// 帮助
        /// </summary>
        public ICommand BtnHelpCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Modal help window; closing it brings the main window forward and turns
                    // pinging back on through win_Closed.
                    HelpWindow hw = new HelpWindow();
                    hw.Closed += win_Closed;
                    hw.Owner = mainWindow;
                    hw.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 手机连接
        /// </summary>
        public ICommand PhoneConnectCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The window and its handlers are set up once; its ConnectStateChanged event
                    // drives PhoneConnectState.
                    if (phoneWindow == null)
                    {
                        phoneWindow = new PhoneConnectWindow();
                        phoneWindow.Closed += win_Closed;
                        phoneWindow.ConnectStateChanged += phoneWindow_ConnectStateChanged;
                        phoneWindow.Owner = mainWindow;
                    }
                    phoneWindow.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 切换屏幕
        /// </summary>
        public ICommand SwitchScreen
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    // The parameter is the target screen index (0 left, 1 middle, 2 right)
                    // converted from the bound value, e.g. the string "2" gives 2.
                    int index = Convert.ToInt32(o);
                    screenNum = index;

                    ScreenTranslate();
                });
            }
        }

        /// <summary>
        /// 切换任务栏
        /// </summary>
        public ICommand SwitchTaskBarCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Yes flips ConfigBase.IsShowTaskBar, writes it under SysConfig/IsShowTaskBar
                    // in the user ini file and restarts the program; No changes nothing.
                    if (EJiangMessageBox.Show(Application.Current.Resources["SwitchTaskBarTip"].ToString() + "？", "提示", EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.Yes)
                    {
                        ConfigBase.IsShowTaskBar = !ConfigBase.IsShowTaskBar;
                        IniHelper ini = new IniHelper(ConfigBase.AppUserInfoIniFilePath);
                        ini.WriteString("SysConfig", "IsShowTaskBar", ConfigBase.IsShowTaskBar.ToString());
                        
                        // The restart path is taken from the working directory before Shutdown, so
                        // ClassPlat.exe is started from that directory.
                        var path = Directory.GetCurrentDirectory();
                        //关闭程序
                        Application.Current.Shutdown();
                        //打开程序
                        Process.Start(path + "\\ClassPlat.exe");
                    }
                });
            }
        }

        #endregion

        #region 事件

        /// <summary>
        /// The three-screen strip is 3 window widths wide; on every resize the held screen
        /// animation is dropped and the X offset is set to the current screen's. For example,
        /// 1200 px gives 3600 px and, on the middle screen, X = -1200.
        /// </summary>
        void mainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //获取主窗口的实际宽度
            double winWidth = e.NewSize.Width;
            //获取主窗口上边栏高度
            double barHeight = e.NewSize.Height - mainWindow.bdTop.Height;
            oneScreenSize = winWidth;
            //为横向滚动控件赋值
            screen.Width = winWidth * 3;
            screen.Height = barHeight;
            //设置控件的位置
            Canvas.SetLeft(screen, 0);
            Canvas.SetTop(screen, mainWindow.bdTop.Height);
            // A HoldEnd animation from ScreenTranslate keeps overriding the local X value, so it
            // is removed first; otherwise the X assignment below would have no visible effect.
            screen.RenderTransform.BeginAnimation(TranslateTransform.XProperty, null);
            ((TranslateTransform)screen.RenderTransform).X = -screenNum * winWidth;
        }

        void cbClassList_DropDownClosed(object sender, EventArgs e)
        {
            // GetSemesterInfo reads currentTeacherClass on a background thread, so it is only
            // started when a class is selected.
            if (currentTeacherClass != null)
            {
                GetSemesterInfo();
            }
        }

        /// <summary>
        /// The list window is non-modal and shares musicLibVM with the mini player, so a change
        /// made in either shows in both.
        /// </summary>
        void ucMiniMusicPlayer_ClickPlaylist(object sender)
        {
            MusicListWindow mlw = new MusicListWindow();
            mlw.Closed += win_Closed;
            mlw.DataContext = musicLibVM;
            mlw.Owner = mainWindow;
            mlw.Show();
        }

        /// <summary>
        /// Drag state for the screen strip: isMove stays true from a press until release or leave,
        /// startPoint is the press position in main-window coordinates, and startTranslateX is the
        /// resting offset of the current screen.
        /// </summary>
        bool isMove = false;
        Point startPoint;
        double startTranslateX;
        //辅助偏移像素
        private int offsetPixel = 5;
        void screen_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Presses that start on the mini music player are ignored, so using its controls never
            // starts a swipe.
            if (e.Source is UCMiniMusicPlayer)
            {
                return;
            }
            startPoint = e.GetPosition(mainWindow);
            // The drag origin is the resting offset of screenNum, not the transform's current X;
            // e.g. with 1000 px screens on the right screen it is -2000.
            startTranslateX = -screenNum * oneScreenSize;
            isMove = true;
        }

        void screen_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isMove)
            {
                double offsetX = e.GetPosition(mainWindow).X - startPoint.X;
                double offsetY = e.GetPosition(mainWindow).Y - startPoint.Y;
                // Nothing moves until the pointer is more than 50 px away horizontally and the
                // motion is more horizontal than vertical; then the strip follows the pointer,
                // e.g. from -1000 with 120 px to the right X becomes -880.
                if (Math.Abs(offsetX) > 50 && Math.Abs(offsetX) > Math.Abs(offsetY))
                {
                    double translateX = startTranslateX + offsetX;
                    // A new transform replaces the animated one, so a held animation from
                    // ScreenTranslate no longer affects the strip; ScreenTranslate later animates
                    // this new transform from the dragged X.
                    screen.RenderTransform = new TranslateTransform(translateX, 0);
                }
            }
        }

        void screen_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isMove)
            {
                isMove = false;
                double offsetX = e.GetPosition(mainWindow).X - startPoint.X;
                double offsetY = e.GetPosition(mainWindow).Y - startPoint.Y;
                // More than offsetPixel (5 px) of horizontal travel marks the gesture as a drag
                // and blocks the plugin click; 5 px or less counts as a click.
                if (Math.Abs(offsetX) > offsetPixel)
                {
                    isClick = false;
                }
                else
                {
                    isClick = true;
                }
                // A mostly horizontal release picks a screen: more than 50 px right moves one
                // screen left, and more than 50 px left moves one screen right, clamped to 0..2.
                // Shorter swipes snap back. E.g. on the middle screen a release 200 px right takes
                // screenNum from 1 to 0 and animates the strip to X = 0.
                if (Math.Abs(offsetX) > Math.Abs(offsetY))
                {
                    if (offsetX > 50)//往右滚动
                    {
                        if (screenNum != 0)
                        {
                            screenNum--;
                        }
                    }
                    else if (offsetX < -50)
                    {
                        if (screenNum != 2)
                        {
                            screenNum++;
                        }
                    }
                    ScreenTranslate();
                }
            }
        }

        /// <summary>
        /// Leaving the strip mid-drag ends the gesture like a release, but without the
        /// horizontal-dominance check and without changing isClick.
        /// </summary>
        void screen_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isMove)
            {
                isMove = false;
                double offsetX = e.GetPosition(mainWindow).X - startPoint.X;
                double offsetY = e.GetPosition(mainWindow).Y - startPoint.Y;
                if (offsetX > 50)//往右滚动
                {
                    if (screenNum != 0)
                    {
                        screenNum--;
                    }
                }
                else if (offsetX < -50)
                {
                    if (screenNum != 2)
                    {
                        screenNum++;
                    }
                }
                ScreenTranslate();
            }
        }

        /// <summary>
        /// Animates the strip to -screenNum × oneScreenSize over screenTime ms and raises the flag
        /// for that screen; e.g. screenNum 2 with 1000 px screens ends at X = -2000 after 500 ms.
        /// </summary>
        private void ScreenTranslate()
        {
            int time = screenTime;
            double translate = -screenNum * oneScreenSize;
            // Only a target value is given, so the animation starts from the transform's current
            // X, which may be a dragged position.
            var animation = new DoubleAnimation(translate, TimeSpan.FromMilliseconds(time));
            // HoldEnd keeps the final value applied after the animation ends, which is why
            // mainWindow_SizeChanged clears the animation before it sets X directly.
            animation.FillBehavior = FillBehavior.HoldEnd;
            screen.RenderTransform.BeginAnimation(TranslateTransform.XProperty, animation);
            switch (screenNum)
            {
                case 0:
                    IsLeftScreen = true;
                    break;
                case 1:
                    IsMiddleScreen = true;
                    break;
                case 2:
                    IsRightScreen = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread once a second because the timer has no synchronizing
        /// object; that is why the tip window helpers go through the Dispatcher.
        /// </summary>
        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //获取当前时间
            CurrentTime = DateTime.Now;
            //测试网络
            RunPing();
        }

        /// <summary>
        /// Evaluates one ping result, updates NetStatus or the timeout run, and at the end signals
        /// the event passed in as user state.
        /// </summary>
        void ping_PingCompleted(object sender, PingCompletedEventArgs e)
        {
            // A cancelled, failed or unsuccessful ping is treated as 10000 ms, which is above the
            // 9999 limit and so counts as a timeout.
            long time = 10000;
            //测试成功，显示返回对象的RoundtripTime属性，这是一个毫秒值数字
            if (!e.Cancelled && e.Error == null && e.Reply.Status == IPStatus.Success)
            {
                time = e.Reply.RoundtripTime;
            }
            //如果超时，则累计超时次数
            if (time > 9999)
            {
                timeoutCount++;
                // Nothing changes until the fifth timeout in a row. If ComputerHelper.IsConnect
                // still reports a connection, the server is treated as not responding (Boring);
                // otherwise the count restarts and the network tip appears.
                if (timeoutCount >= 5)
                {
                    if (ComputerHelper.IsConnect())//如果有网，则是服务器未响应
                    {
                        NetStatus = NetStatus.Boring;
                    }
                    else
                    {
                        timeoutCount = 0;
                        ShowNetStatusTip();
                    }
                }
            }
            else
            {
                timeoutCount = 0;
                // A reply resets the timeout run and grades the round trip: up to 10 ms is
                // BestEffort, 11 to 300 ms is OrdinaryEfforts and above 500 ms is Boring; e.g. 45
                // ms gives OrdinaryEfforts.
                if (time <= 10)
                {
                    NetStatus = NetStatus.BestEffort;
                }
                else if (time > 10 && time <= 300)
                {
                    NetStatus = NetStatus.OrdinaryEfforts;
                }
                else if (time > 500)
                {
                    NetStatus = NetStatus.Boring;
                }
                // Any reply also closes a network tip window that is showing.
                CloseNetStatusTip();
            }
            ((AutoResetEvent)e.UserState).Set();
        }

        /// <summary>
        /// Close handler shared by the settings, help, phone, music list, upload and offline course
        /// windows; it brings the main window forward and turns pinging back on after
        /// netStatusTipWindow_OfflineClick turned it off.
        /// </summary>
        void win_Closed(object sender, EventArgs e)
        {
            mainWindow.Activate();
            //重启ping
            isPing = true;
        }

        void disconnectedTipWindow_Exit(object sender)
        {
            CloseWindow();
        }

        void disconnectedTipWindow_OfflineCourseware(object sender)
        {
            OpenOfflineCourseware();
        }

        /// <summary>
        /// Repeats the online start from the load command only if a connection now exists;
        /// otherwise the tip window stays open.
        /// </summary>
        void disconnectedTipWindow_Refresh(object sender)
        {
            //如果电脑处于连接互联网状态，则执行下面的操作
            if (ComputerHelper.IsConnect())
            {
                //将模糊效果关闭
                mainWindow.Effect = null;

                // Closing the modal tip ends the ShowDialog call in the load command.
                disconnectedTipWindow.Close();
                timer = new Timer(1000);
                timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                timer.Start();
                //获取OSS存储服务器中的配置信息
                GetConfigInfo();
                //加载登录窗口
                ShowLoginWindow(0);
            }
        }

        void phoneWindow_ConnectStateChanged(object sender, string state)
        {
            // Only the exact state "Connected" switches to the connecting text; any other value
            // resets to the default PhoneConnect key.
            if (state == "Connected")
            {
                PhoneConnectState = "PhoneConnecting";
            }
            else
            {
                PhoneConnectState = "PhoneConnect";
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// Opens the share tool named by the menu parameter; unknown names do nothing, and
        /// exceptions are logged instead of reaching the command.
        /// </summary>
        private void LoadSharePlugins(string iTitle)
        {
            try
            {
                switch (iTitle)
                {
                    case "UploadImage":
                        var m1 = new UploadAlbumViewModel();
                        // Type 1 opens the album upload for photos; UploadVideo below uses Type 2,
                        // the same photo/video numbering that MoveFileToUploadDir uses.
                        m1.Type = 1;
                        var w = new UploadAlbumWindow();
                        w.DataContext = m1;
                        //绑定关闭事件，关闭后将主窗口激活
                        w.Closed += win_Closed;
                        w.Owner = mainWindow;
                        w.Show();
                        break;
                    case "UploadVideo":
                        var m2 = new UploadAlbumViewModel();
                        m2.Type = 2;
                        var w2 = new UploadAlbumWindow();
                        w2.DataContext = m2;
                        //绑定关闭事件，关闭后将主窗口激活
                        w2.Closed += win_Closed;
                        w2.Owner = mainWindow;
                        w2.Show();
                        break;
                    case "UploadResource":
                        var w3 = new UploadResourceWindow();
                        //绑定关闭事件，关闭后将主窗口激活
                        w3.Closed += win_Closed;
                        w3.Owner = mainWindow;
                        w3.Show();
                        break;
                    case "CreateCourseware":
                        // Same call as the CreateCourseware case in LoadPlugins, so both menus
                        // start the authoring tool the same way.
                        ConfigBase.StartAuthorware(2, "0", mainWindow);
                        break;
                    case "Camera":
                        LoadCameraWindow();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Plugins hosted in a ModuleTemplateWindow only build it inside their case; the block
        /// after the switch sets the owner, adds the close handling and shows it. Exceptions are
        /// logged.
        /// </summary>
        private void LoadPlugins(string iWindowTitle)
        {
            try
            {
                switch (iWindowTitle)
                {
                    // The courseware library is its own window, not tracked in
                    // moduleTemplateWindow, and on close it only brings the main window forward.
                    case "CoursewareLib":
                        var w = new CoursewareLibWindow();
                        w.Owner = mainWindow;
                        w.Closed += (object sender, EventArgs e) => { mainWindow.Activate(); };
                        w.Show();
                        break;
                    case "ResourceCenter":
                        var uc1 = new UCResourceCenterPlugin();
                        moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["ResourceCenter"].ToString(), uc1);
                        break;
                    case "ListenMusic":
                        var uc5 = new UCMusicLibPlugin();
                        // The music plugin shares musicLibVM with the mini player and the playlist
                        // window.
                        uc5.DataContext = musicLibVM;
                        moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["ListenMusic"].ToString(), uc5);
                        break;
                    case "Graffitiboard":
                        // The drawing board is built once; when its visibility turns false the
                        // main window is activated again, and later requests show the same
                        // instance.
                        if (graffitiboardWindow == null)
                        {
                            graffitiboardWindow = new GraffitiboardWindow();
                            graffitiboardWindow.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
                            {
                                var isShow = (bool)e.NewValue;
                                if (isShow == false)//界面关闭后将主窗口激活状态
                                {
                                    mainWindow.Activate();
                                }
                            };
                            graffitiboardWindow.Owner = mainWindow;
                        }
                        graffitiboardWindow.Show();
                        break;
                    case "ClassAlbum":
                        var uc3 = new UCClassAlbum();
                        moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["ClassAlbum"].ToString(), uc3);
                        break;
                    case "CourseTable":
                        var uc7 = new UCPlanList();
                        moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["CourseTable"].ToString(), uc7);
                        break;
                    case "ReadDrawbook":
                        var uc8 = new UCDrawBookPlugin();
                        moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["ReadDrawbook"].ToString(), uc8);
                        break;
                    case "WatchCartoon":
                        var uc9 = new UCCartoonLibPlugin();
                        moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["WatchCartoon"].ToString(), uc9);
                        break;
                    case "Instructions":
                        var uc10 = new UCInstructions();
                        moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["Instructions"].ToString(), uc10);
                        break;
                    case "OfflineCourseware":
                        OpenOfflineCourseware();
                        break;
                    case "PhotoVideoDownload":
                        var uc11 = new UCClassStatistics();
                        moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["PhotoVideoDownload"].ToString(), uc11);
                        break;
                    case "OpusSet":
                        var uc12 = new UCOpusSet();
                        moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["OpusSet"].ToString(), uc12);
                        break;
                    case "CreateCourseware":
                        ConfigBase.StartAuthorware(2, "0", mainWindow);
                        break;
                    case "LiveClass":
                        var ucMeeting = new UCMeetingLive();
                        moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["LiveClass"].ToString(), ucMeeting);
                        break;
                    default:
                        break;
                }
                // Each module window built in the switch reaches this block through the field, so
                // owner, close handling and Show are written once for all of them.
                if (moduleTemplateWindow != null)
                {
                    //绑定关闭事件，关闭后将主窗口激活
                    moduleTemplateWindow.Owner = mainWindow;
                    // The close handler clears the field so the next plugin request starts without
                    // a tracked module window.
                    moduleTemplateWindow.Closed += (object sender, EventArgs e) => { moduleTemplateWindow = null; mainWindow.Activate(); };
                    moduleTemplateWindow.Show();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 打开摄像头窗口
        /// </summary>
        private void LoadCameraWindow()
        {
            //设置模糊效果
            BlurEffect blur = new BlurEffect();
            // The blur stays on while the modal camera window is open, and camera_Closing removes
            // it.
            blur.Radius = 6.0;
            blur.KernelType = KernelType.Gaussian;
            mainWindow.Effect = blur;

            // A finished photo is queued at once, while a finished video first asks the user
            // (camera_RecordCompleted) and receives only the file name from VideoOK.
            var w = new CameraWindow();
            //监听窗口关闭事件
            w.Closing += new System.ComponentModel.CancelEventHandler(camera_Closing);
            //监听完成拍照事件
            w.CaptureCompleted += camera_CaptureCompleted;
            //监听完成录制事件
            w.VideoOK += (thumbnailPath, fileName) => camera_RecordCompleted(fileName);
            w.Owner = mainWindow;
            w.ShowDialog();
        }

        /// <summary>
        /// 完成拍照事件处理
        /// </summary>
        /// <param name="iFileName"></param>
        private void camera_CaptureCompleted(string iFileName)
        {
            // Photos are queued without a prompt as file type 1.
            MoveFileToUploadDir(iFileName, 1);
        }

        /// <summary>
        /// 完成摄像事件处理
        /// </summary>
        /// <param name="iFileName"></param>
        private void camera_RecordCompleted(string iFileName)
        {
            //打开上传向导窗口
            if (EJiangMessageBox.Show(Application.Current.Resources["IsUploadVideo"].ToString() + "？", string.Empty, EJiangMessageBoxButton.OKCancel, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.OK)
            {
                // OK queues the recording as file type 2; Cancel deletes the recording if the file
                // still exists.
                MoveFileToUploadDir(iFileName, 2);
            }
            else
            {
                if (File.Exists(iFileName))
                {
                    File.Delete(iFileName);
                }
            }
        }

        /// <summary>
        /// 摄像头关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void camera_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close attempt and removes the blur before the camera window goes away.
            mainWindow.Effect = null;
            mainWindow.Activate();
        }

        /// <summary>
        /// 将文件移动到相应的目录中
        /// </summary>
        /// <param name="iFileName"></param>
        /// <param name="iFileType"></param>
        private void MoveFileToUploadDir(string iFileName, int iFileType)
        {
            // Builds a one-file album upload group, saves its JSON to the upload cache and
            // broadcasts it through Messenger to the upload components. Any exception, such as a
            // file name with no dot making Substring fail, is logged and nothing is queued.
            try
            {
                //获取上传文件的扩展名
                string extension = iFileName.Substring(iFileName.LastIndexOf("."));
                // The stored name is a new GUID plus the original extension, e.g. C:\Cam\a.jpg
                // gives ".jpg", a save name of the form "<guid>.jpg" and FileName "a.jpg".
                string saveName = Guid.NewGuid().ToString() + extension;
                // Type 1 targets the photo path from SoftConfigInfo and any other type targets the
                // video path; FileUrl and FilePath both hold the local file name.
                UploadFileModel uploadfile = new UploadFileModel()
                {
                    FileId = Guid.NewGuid().ToString(),
                    FileName = iFileName.Substring(iFileName.LastIndexOf("\\") + 1),
                    FileUrl = iFileName,
                    FilePath = iFileName,
                    FileCreateDate = new FileInfo(iFileName).CreationTime,
                    IsAddButton = false,
                    FileType = iFileType,
                    IsUploadCompleted = false,
                    SaveName = saveName,
                    SavePath = iFileType == 1 ? ConfigBase.SoftConfigInfo.PathAlbumPhoto : ConfigBase.SoftConfigInfo.PathAlbumVideo
                };

                // The group starts Waiting with 0 of 1 files uploaded and a fixed album target;
                // ClassId and TeacherId come from the current session in ConfigBase.
                UploadGroupModel gm = new UploadGroupModel()
                {
                    GroupId = Guid.NewGuid().ToString(),
                    TargetId = "默认相册",
                    GroupContent = string.Empty,
                    ClassId = ConfigBase.CurrentClass.ClassId,
                    TeacherId = ConfigBase.TeacherId,
                    UploadFileList = new List<UploadFileModel> { uploadfile },
                    UploadGroupType = UploadGroupTypes.Album,
                    UploadedCount = 0,
                    UploadTotalCount = 1,
                    UploadGroupStatus = UploadGroupStatus.Waiting,
                    UploadGroupLevel = 0
                };
                //将上传信息进行json序列化，然后缓存起来
                var groupJson = JsonHelper.ToJson(gm);
                // The cache entry is keyed by GroupId, so each capture gets its own record, and it
                // is written before the message is sent.
                DataCache.SaveCacheData(ConfigBase.UploadDataDirectory, gm.GroupId, groupJson);
                Messenger.Default.Send<UploadGroupModel>(gm);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 初始化界面，把相关数据获取到页面
        /// </summary>
        private void Init()
        {
            //显示遮罩窗口
            OpenMaskWindow(Application.Current.Resources["Initializing"].ToString());
            // Pass one reads the cached API responses on a background thread; a dictionary with
            // the fixed keys ClassList and SemesterModel carries the results, where null means
            // nothing was available.
            Task<Dictionary<string, ReturnDicModel>> task = Task.Factory.StartNew(() =>
            {
                Dictionary<string, ReturnDicModel> returnDic = new Dictionary<string, ReturnDicModel>();
                returnDic.Add("ClassList", null);
                returnDic.Add("SemesterModel", null);

                var d = new Dictionary<string, string> { { "teacherId", ConfigBase.TeacherId } };
                //班级信息
                var json = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetClassListByTeacher, d);
                List<TeacherClassModel> cl = null;
                if (!string.IsNullOrEmpty(json))
                {
                    cl = JsonHelper.ToObject<List<TeacherClassModel>>(json);
                    returnDic["ClassList"] = new ReturnDicModel(cl, json, false);
                }

                string currentClassId = string.Empty;
                //学期信息
                if (cl != null && cl.Count > 0)
                {
                    // Only the first class's semester is fetched, matching the first class that is
                    // selected on the UI thread below.
                    currentClassId = cl[0].ClassId;
                    d = new Dictionary<string, string> { { "classId", currentClassId } };
                    json = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSemesterByClass, d);
                    if (!string.IsNullOrEmpty(json))
                    {
                        SemesterModel semesterModel = JsonHelper.ToObject<SemesterModel>(json);
                        returnDic["SemesterModel"] = new ReturnDicModel(semesterModel, json, false);
                    }
                }
                
                return returnDic;
            });

            // Shows the cached data right away; Invoke waits until the UI thread has applied it,
            // and only then does the live pass start.
            Task<Dictionary<string, ReturnDicModel>> continueTask1 = task.ContinueWith<Dictionary<string, ReturnDicModel>>((t) =>
            {
                var tempResult = t.Result;
                mainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    if (tempResult["ClassList"] != null)
                    {
                        TeacherClassList = (List<TeacherClassModel>)tempResult["ClassList"].Vaule;
                        if (teacherClassList.Count > 0)
                        {
                            CurrentTeacherClass = teacherClassList.First();
                        }
                    }
                    if (tempResult["SemesterModel"] != null)
                    {
                        ConfigBase.CurrentSemester = (SemesterModel)tempResult["SemesterModel"].Vaule;
                        GetStudentInfo();
                    }
                }));
                return t.Result;
            });

            // Pass two asks the live API for the same data and marks each entry IsSameWithCache
            // when its JSON text equals the cached text; a missing cache entry always counts as
            // different. If an earlier stage faulted, reading t.Result rethrows and this stage
            // faults too.
            Task<Dictionary<string, ReturnDicModel>> continueTask2 = continueTask1.ContinueWith<Dictionary<string, ReturnDicModel>>((t) =>
            {
                var tempResult = t.Result;

                Dictionary<string, ReturnDicModel> returnDic = new Dictionary<string, ReturnDicModel>();
                returnDic.Add("ClassList", null);
                returnDic.Add("SemesterModel", null);

                var d = new Dictionary<string, string> { { "teacherId", ConfigBase.TeacherId } };
                //班级信息
                var json = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetClassListByTeacher, d);
                List<TeacherClassModel> cl = null;
                if (json != null)
                {
                    cl = JsonHelper.ToObject<List<TeacherClassModel>>(json.ToString());
                    // E.g. cached and live class lists with identical JSON give IsSameWithCache
                    // true, so the last stage leaves the list and selection already shown alone.
                    returnDic["ClassList"] = new ReturnDicModel(cl, json.ToString(), tempResult["ClassList"] != null && json.ToString() == tempResult["ClassList"].JsonValue);
                }

                string currentClassId = string.Empty;
                //学期信息
                if (cl != null && cl.Count > 0)
                {
                    currentClassId = cl[0].ClassId;
                    d = new Dictionary<string, string> { { "classId", currentClassId } };
                    json = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSemesterByClass, d);
                    if (json != null)
                    {
                        SemesterModel semesterModel = JsonHelper.ToObject<SemesterModel>(json.ToString());
                        returnDic["SemesterModel"] = new ReturnDicModel(semesterModel, json.ToString(), tempResult["SemesterModel"] != null && json.ToString() == tempResult["SemesterModel"].JsonValue);
                    }
                }
                return returnDic;
            });
            // Final stage: applies only live data that changed, opens the log, and lifts the mask
            // in both the faulted and the normal path.
            continueTask2.ContinueWith((t) =>
            {
                // A failed pass still opens the log and lifts the overlay.
                if (t.IsFaulted)
                {
                    LogHelper.Open();
                    CloseMaskWindow();
                    return;
                }
                var tempResult = t.Result;
                mainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    if (tempResult["ClassList"] != null)
                    {
                        // An unchanged list is not reassigned, so a class the user picked after
                        // the cached pass stays selected.
                        if (!tempResult["ClassList"].IsSameWithCache)
                        {
                            TeacherClassList = (List<TeacherClassModel>)tempResult["ClassList"].Vaule;
                            if (teacherClassList.Count > 0)
                            {
                                CurrentTeacherClass = teacherClassList.First();
                            }
                        }
                    }
                    if (tempResult["SemesterModel"] != null)
                    {
                        // A changed semester replaces ConfigBase.CurrentSemester and reloads the
                        // student panel.
                        if (!tempResult["SemesterModel"].IsSameWithCache)
                        {
                            ConfigBase.CurrentSemester = (SemesterModel)tempResult["SemesterModel"].Vaule;
                            GetStudentInfo();
                        }
                    }
                    //初始化日志模块
                    LogHelper.Open();

                }));
                // CloseMaskWindow posts its change to the Dispatcher, so it can be called from
                // this background continuation.
                CloseMaskWindow();
            });
        }

        /// <summary>
        /// Same cache-then-live sequence as Init, but for the selected class's semester only: the
        /// cached answer is applied first, and the live one replaces it only when its JSON differs.
        /// </summary>
        private void GetSemesterInfo()
        {
            Task<ReturnDicModel> task1 = Task.Factory.StartNew<ReturnDicModel>(() =>
            {
                // currentTeacherClass is read on the background thread, so the class used is the
                // one selected when the task runs.
                var d = new Dictionary<string, string> { { "classId", currentTeacherClass.ClassId } };
                //学期信息
                var json = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSemesterByClass, d);
                if (!string.IsNullOrEmpty(json))
                {
                    SemesterModel semesterModel = JsonHelper.ToObject<SemesterModel>(json);
                    return new ReturnDicModel(semesterModel, json, false);
                }
                return null;
            });

            Task<ReturnDicModel> continueTask = task1.ContinueWith<ReturnDicModel>((t1) =>
            {
                mainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    if (t1.Result != null)
                    {
                        ConfigBase.CurrentSemester = (SemesterModel)t1.Result.Vaule;
                        // GetStudentInfo creates the control when no semester was loaded before.
                        GetStudentInfo();
                    }
                }));
                return t1.Result;
            });

            // Errors in the live fetch, and a fault carried over from earlier stages through
            // t.Result, are logged and turned into null, so the last stage sees either a result or
            // null.
            Task<ReturnDicModel> continueTask2 = continueTask.ContinueWith<ReturnDicModel>((t) =>
            {
                try
                {
                    var d = new Dictionary<string, string> { { "classId", currentTeacherClass.ClassId } };
                    //学期信息
                    var json = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSemesterByClass, d);
                    if (json != null)
                    {
                        SemesterModel semesterModel = JsonHelper.ToObject<SemesterModel>(json.ToString());
                        return new ReturnDicModel(semesterModel, json.ToString(), t.Result != null && json.ToString() == t.Result.JsonValue);
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return null;
                }
            });
            continueTask2.ContinueWith((t) =>
            {
                mainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    if (t.Result != null)
                    {
                        if (!t.Result.IsSameWithCache)
                        {
                            ConfigBase.CurrentSemester = (SemesterModel)t.Result.Vaule;
                            GetStudentInfo();
                        }
                    }
                }));
            });
        }

        /// <summary>
        /// 加载登录窗口
        /// </summary>
        /// <param name="iOperateType">界面操作类型，0为默认值，1为注销</param>
        private void ShowLoginWindow(int iOperateType)
        {
            //设置模糊效果
            BlurEffect blur = new BlurEffect();
            // The blur stays until loginWindow_Closed sees a successful login.
            blur.Radius = 6.0;
            blur.KernelType = KernelType.Gaussian;
            mainWindow.Effect = blur;

            var w = new LoginWindow();
            //若是为注销操作则需要设置一部分属性
            if (iOperateType == 1)
            {
                // Logout passes OperateType 1 through a fresh view model; for type 0 no
                // DataContext is set here.
                var vm = new LoginWindowViewModel();
                vm.OperateType = 1;
                w.DataContext = vm;
            }
            //监听登录界面关闭事件
            w.Closing += new System.ComponentModel.CancelEventHandler(loginWindow_Closing);
            //监听登录成功界面关闭事件
            w.Closed += new EventHandler(loginWindow_Closed);
            w.Owner = mainWindow;
            // Show is non-modal, so this method returns at once and the follow-up work happens in
            // the Closing and Closed handlers.
            w.Show();
        }

        /// <summary>
        /// 登录界面关闭时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loginWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The login window can close only after a successful login or once the exit is
            // confirmed; any other close is cancelled and replaced by the exit prompt from CloseWindow.
            if (ConfigBase.IsLogin || isExiting)
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
                // Prompted after this handler returns, so the main window is not closed while the login window is closing.
                mainWindow.Dispatcher.BeginInvoke(new Action(CloseWindow));
            }
        }

        void loginWindow_Closed(object sender, EventArgs e)
        {
            // Because Closing cancels every close without a login unless exiting, a close without
            // a login only happens while exiting, and then nothing is loaded.
            if (ConfigBase.IsLogin)
            {
                mainWindow.Effect = null;
                mainWindow.Activate();
                TeacherName = ConfigBase.TeacherName;
                TeacherPhoto = ConfigBase.TeacherPhoto;
                //读取上传列表记录
                ucFileUpload.ReadUploadRecord();
                //读取下载列表记录
                ucFileDownload.ReadDownloadRecord();
                //加载最近一次播放记录
                musicLibVM.LoadLastPlayListList();
                SharePluginConfig.ControlType = ControlledTypes.MusicLib;
                SharePluginConfig.MusicLibVM = musicLibVM;

                // Init runs after the transfer records and the last playlist have been read, and
                // it runs again on every login, including one after a logout.
                Init();
            }
        }

        /// <summary>
        /// Creates the student panel once in the left grid with 80 px side margins; an instance
        /// that has already loaded is told to reload for the new semester, while one that was just
        /// added is not called here.
        /// </summary>
        private void GetStudentInfo()
        {
            if (ucStudentInfoShow == null)
            {
                ucStudentInfoShow = new UCStudentInfoShow();
                ucStudentInfoShow.Margin = new Thickness(80, 0, 80, 0);
                gridLeft.Children.Add(ucStudentInfoShow);
            }
            if (ucStudentInfoShow.IsLoaded)
            {
                ucStudentInfoShow.ReLoadStudentInfo();
            }
        }

        /// <summary>
        /// 用来检测是否安装XVID播放器
        /// </summary>
        /// <returns></returns>
        private bool CheckXvid()
        {
            // Any exception during the registry lookup makes the result false.
            try
            {
                var hkml = Microsoft.Win32.Registry.LocalMachine;
                var subkey = hkml.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\xvid");
                hkml.Close();
                hkml.Dispose();
                subkey.Close();
                subkey.Dispose();
                return subkey != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 显示ring_3.gif和文字进度
        /// </summary>
        /// <param name="iContent"></param>
        private void OpenMaskWindow(string iContent)
        {
            // Sets control state directly, so it must run on the UI thread; Init calls it there
            // before starting its tasks.
            MaskWindowContent = iContent;
            ejiangProgressBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 关闭ring_3.gif和文字进度
        /// </summary>
        private void CloseMaskWindow()
        {
            // Posted to the Dispatcher so background continuations can call it.
            mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                ejiangProgressBar.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// 执行Ping操作
        /// </summary>
        private void RunPing()
        {
            //创建Ping对象
            try
            {
                // While isPing is off (after choosing offline courseware from the tip), no check
                // runs until a window closing through win_Closed turns it on again. Each tick
                // creates a new Ping with a 10000 ms timeout, a 32-byte zero buffer and waiter as
                // user state.
                if (isPing)
                {
                    //Ping的服务器（当然可以改为其他合法的IP地址或网址）
                    string serverIP = "www.baidu.com";
                    //创建Ping对象
                    Ping ping = new Ping();
                    //绑定Ping完成后的回调函数
                    ping.PingCompleted += new PingCompletedEventHandler(ping_PingCompleted);
                    //上面两行的顺序不能颠倒，否则如果ping过程非常快，就会出现ping完成后才绑定回调函数，则回掉函数不会被调用，Ping类会一直处于假死状态
                    ping.SendAsync(serverIP, 10000, new byte[32], waiter);
                }
            }
            catch (PingException ex)
            {
                //如果没有网络，则显示网络错误连接提示窗
                if (!ComputerHelper.IsConnect())
                {
                    ShowNetStatusTip();
                }
                LogHelper.Error(ex);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 显示网络错误提示窗口
        /// </summary>
        private void ShowNetStatusTip()
        {
            // Runs on the UI thread because its callers are on timer and ping threads. The window
            // is shown only while the status is not yet NoConnection, so one outage opens it once;
            // the status is then set to NoConnection in either case.
            mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (netStatus != NetStatus.NoConnection)
                {
                    if (netStatusTipWindow == null)
                    {
                        netStatusTipWindow = new NetStatusTipWindow();
                        netStatusTipWindow.Owner = mainWindow;
                        netStatusTipWindow.OfflineClick += netStatusTipWindow_OfflineClick;
                        netStatusTipWindow.Closed += netStatusTipWindow_Closed;
                    }
                    netStatusTipWindow.Show();
                }
                NetStatus = NetStatus.NoConnection;
            }));
        }

        /// <summary>
        /// 关闭网络错误提示
        /// </summary>
        private void CloseNetStatusTip()
        {
            mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (netStatusTipWindow != null)
                {
                    // Asks a showing tip to close; its Closed event clears the field through
                    // netStatusTipWindow_Closed, so the next outage builds a new window.
                    netStatusTipWindow.WinClose();
                }
            }));
        }

        void netStatusTipWindow_Closed(object sender, EventArgs e)
        {
            netStatusTipWindow = null;
        }

        void netStatusTipWindow_OfflineClick(object sender)
        {
            CloseNetStatusTip();
            // Choosing offline work closes the tip and stops pinging, so the tip does not come
            // back while the offline courseware is in use.
            isPing = false;
            OpenOfflineCourseware();
        }

        private void OpenOfflineCourseware()
        {
            // A minimized main window is maximized first so the offline module opens over a
            // visible owner.
            if (mainWindow.WindowState == WindowState.Minimized)
            {
                mainWindow.WindowState = WindowState.Maximized;
            }
            UCOfflineCourse ucOfflineCourse = new UCOfflineCourse();
            ucOfflineCourse.Margin = new Thickness(0, 30, 0, 0);
            ucOfflineCourse.DataContext = new UCOfflineCourseViewModel();
            // A module window still tracked in the field is closed and replaced by the offline
            // course window.
            if (moduleTemplateWindow != null)
            {
                moduleTemplateWindow.Close();
                moduleTemplateWindow = null;
            }
            if (moduleTemplateWindow == null)
            {
                moduleTemplateWindow = new ModuleTemplateWindow(Application.Current.Resources["OfflineCourseware"].ToString(), ucOfflineCourse);
                moduleTemplateWindow.Owner = mainWindow;
                // This window uses win_Closed, which activates the main window and turns pinging
                // back on.
                moduleTemplateWindow.Closed += win_Closed;
                moduleTemplateWindow.Show();
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {
            // Cancel leaves the program running. OK stops the timer and the transfers, closes the
            // phone and shared pop windows, drops the Messenger registrations and then closes the
            // main window.
            if (EJiangMessageBox.Show(Application.Current.Resources["IsExitGrowing"].ToString() + "？", "提示", EJiangMessageBoxButton.OKCancel, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.OK)
            {
                if (timer != null)
                {
                    timer.Stop();
                }
                ucFileDownload.StopDownload();
                ucFileUpload.StopUpload();
                if (phoneWindow != null)
                {
                    phoneWindow.Close();
                }
                if (SharePluginConfig.PopWindow != null)
                {
                    SharePluginConfig.PopWindow.Close();
                    SharePluginConfig.PopWindow = null;
                }
                Messenger.Default.Unregister(this);
                // Set just before closing: owned windows such as the login window close with the
                // main window, and loginWindow_Closing lets that close through instead of
                // prompting again.
                isExiting = true;
                mainWindow.Close();
            }
        }

        private void GetConfigInfo()
        {
            // The request runs on a task, but task.Result is read right after Start, so the
            // calling thread waits until the request returns.
            Task<object> task = new Task<object>(() =>
            {
                APIHelper.SetTimeOffTicks();
                IniHelper ini = new IniHelper(ConfigBase.AppUserInfoIniFilePath);
                // The name of the last logged-in user selects the ini section that holds UserId;
                // with no saved user both reads fall back to empty strings.
                var lastLoginUser = ini.ReadString("最后登录人", "LastLoginUser", string.Empty);
                var userId = ini.ReadString(lastLoginUser, "UserId", string.Empty);
                Dictionary<string, string> d = new Dictionary<string, string>();
                d.Add("appId", APIHelper.AppID);
                d.Add("versionNum", Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString());
                d.Add("userId", userId);
                d.Add("userType", "0");
                object json = APIHelper.Get(ConfigBase.SoftAPIWebSite, APIMethod.GetSoftInfoById, d, false, false);
                return json;
            });
            task.Start();
            // A null answer leaves ConfigBase.SoftConfigInfo as it was.
            if (task.Result != null)
            {
                SoftInfoModel stm = JsonHelper.ToObject<SoftInfoModel>(task.Result.ToString());
                ConfigBase.SoftConfigInfo = stm;
                if (stm.NewVersion != null)
                {
                    var localVersion = Assembly.GetExecutingAssembly().GetName().Version;
                    // E.g. a local revision of 37 and a server VersionNum of 38 start the updater;
                    // an equal or higher local revision does nothing.
                    if (localVersion.Revision < stm.NewVersion.VersionNum)//线上最新版本号高于本地版本号
                    {
                        Process p = new System.Diagnostics.Process();
                        // AutoUpdate.exe gets the download path as one quoted argument; embedded
                        // double quotes become %22 and a null path becomes an empty argument. The
                        // updater starts with no window, and this method does not wait for it.
                        p.StartInfo = new ProcessStartInfo("AutoUpdate.exe", "\"" + (stm.NewVersion.DownloadPath ?? string.Empty).Replace("\"", "%22") + "\"");
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.CreateNoWindow = true;
                        p.Start();
                    }
                }
            }
        }

        #endregion
    }
}
