/*
 * Runs the courseware editing window. One Presentation, bound by the XAML, is edited through
 * slide-in side panels, drops, double-clicks and file dialogs. Saving either exports a local .ga
 * draft and records it in a cached draft list, or gathers covers, backgrounds, strokes, resources
 * and voice files into an upload list; when that upload completes, the converted courseware is
 * posted to the API. Opening a cloud courseware fetches its JSON on a background task, downloads
 * its files in a modal window and converts them into the document. Edits clear isSave and
 * successful saves set it, which decides the prompt on closing. Preselected items are cached as
 * JSON per document ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Growing.Authorware;
using Growing.Authorware.Core;
using Growing.Authorware.Elements;
using System.IO;
using Growing.Authorware.Slides;
using Growing.Authorware.Models;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.Models;
using System.Collections.ObjectModel;
using System.Reflection;
using GalaSoft.MvvmLight;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCenter.Converts;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// 课件制作主窗口
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region 动画
        /// <summary>
        /// 显示容器动画
        /// </summary>
        DoubleAnimation containerShowAnimation;

        /// <summary>
        /// 隐藏容器动画
        /// </summary>
        DoubleAnimation containerHideAnimation;
        #endregion

        #region UserControl
        /// <summary>
        /// 素材视图
        /// </summary>
        UCMaterialView materialView;

        /// <summary>
        /// 场景视图
        /// </summary>
        UCSceneView sceneView;

        /// <summary>
        /// 形状视图
        /// </summary>
        UCShapeView shapeView;

        /// <summary>
        /// 文本视图
        /// </summary>
        UCTextView textView;

        /// <summary>
        /// 预选素材视图
        /// </summary>
        UCPreselectionView preselectionView;

        /// <summary>
        /// 课件背景视图
        /// </summary>
        BackgroundView backgroundView;

        /// <summary>
        /// 画笔视图
        /// </summary>
        UCInkView inkView;

        /// <summary>
        /// 多选视图
        /// </summary>
        UCMultiElementView multiView;
        #endregion

        #region PlayerWindow
        /// <summary>
        /// 播放器窗口
        /// </summary>
        PlayerWindow playerWindow;

        /// <summary>
        /// 音频播放器窗口
        /// </summary>
        AudioPlayerWindow audioPlayerWindow;

        /// <summary>
        /// 视频播放器窗口
        /// </summary>
        VideoPlayerWindow videoPlayerWindow;

        /// <summary>
        /// Flash播放器窗口
        /// </summary>
        FlashPlayerWindow flashPlayerWindow;
        #endregion

        /// <summary>
        /// 当前文档对象
        /// </summary>
        public Presentation Document
        {
            // Returns the same instance as the document field. The constructor makes it the window
            // DataContext and subscribes to its events, so bindings and handlers attach to the
            // object the field holds at that moment.
            get { return document; }
        }

        #region 预选列表
        /// <summary>
        /// 预选场景
        /// </summary>
        private ObservableCollection<SceneListModel> selectedSceneList;

        /// <summary>
        /// 预选素材
        /// </summary>
        private ObservableCollection<MaterialListModel> selectedMaterialList;

        /// <summary>
        /// 预选文件
        /// </summary>
        private ObservableCollection<FileSystemObjectModel> selectedFileList;

        /// <summary>
        /// 预选场景列表
        /// </summary>
        public ObservableCollection<SceneListModel> SelectedSceneList
        {
            get
            {
                // The collection is built on first read, and the CollectionChanged handler is
                // attached in the same step, so every insert or removal made after that updates
                // the on-screen count. Code that later serializes through the field is fine
                // because the property has already created it.
                if (selectedSceneList == null)
                {
                    selectedSceneList = new ObservableCollection<SceneListModel>();
                    selectedSceneList.CollectionChanged += SelectedList_CollectionChanged;
                }
                return selectedSceneList;
            }
        }

        /// <summary>
        /// 预选素材列表
        /// </summary>
        public ObservableCollection<MaterialListModel> SelectedMaterialList
        {
            get
            {
                // Follows the same lazy pattern as the scene list. The preselection panel is bound
                // to this window rather than to the document, so it reads this public property
                // directly.
                if (selectedMaterialList == null)
                {
                    selectedMaterialList = new ObservableCollection<MaterialListModel>();
                    selectedMaterialList.CollectionChanged += SelectedList_CollectionChanged;
                }
                return selectedMaterialList;
            }
        }

        /// <summary>
        /// 预选文件列表
        /// </summary>
        public ObservableCollection<FileSystemObjectModel> SelectedFileList
        {
            get
            {
                // Creation and hook-up follow the same pattern, but files are matched by Path
                // rather than by Id when they are added or removed elsewhere in this class.
                if (selectedFileList == null)
                {
                    selectedFileList = new ObservableCollection<FileSystemObjectModel>();
                    selectedFileList.CollectionChanged += SelectedList_CollectionChanged;
                }
                return selectedFileList;
            }
        }

        /// <summary>
        /// 预选列表变化时更新选择数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Turns each change into a signed delta for the badge: adding one item passes +1, and
            // removing two passes −2. NewItems is checked first, so the removal branch runs only
            // when no items were added.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                SetSelectedCount(e.NewItems.Count);
            }
            else if (e.OldItems != null && e.OldItems.Count > 0)
            {
                SetSelectedCount(-e.OldItems.Count);
            }
        }
        #endregion

        /// <summary>
        /// 鼠标释放时的位置
        /// </summary>
        private Point? dropPosition;

        /// <summary>
        /// Holds the cloud courseware ID passed to a constructor. LoadCourseware sends it as the
        /// coursewareId query value, and Save overwrites it with the document's own ID when the
        /// upload list is built.
        /// </summary>
        private string coursewareId = string.Empty;
        /// <summary>
        /// 云端加载的原始课件
        /// </summary>
        private CoursewareModel originalCourseware;

        /// <summary>
        /// 是否已保存
        /// </summary>
        private bool isSave = false;

        /// <summary>
        /// 本地课件文件路径
        /// </summary>
        private string filePath = string.Empty;

        /// <summary>
        /// 打开模式
        /// </summary>
        private OpenModes openMode;

        /// <summary>
        /// 是否取消加载
        /// </summary>
        private bool isCancelLoad;

        /// <summary>
        /// Window自定义边框大小
        /// </summary>
        private readonly int CUSTOMBORDERTHICKNESS = 7;

        #region Storyboard
        /// <summary>
        /// 预选数量动画
        /// </summary>
        Storyboard sb;
        #endregion
        /// <summary>
        /// Starts as an empty Presentation so the constructor can bind it and subscribe to its
        /// events before any content exists. New-slide creation and cloud conversion fill this same
        /// instance.
        /// </summary>
        private Presentation document = new Presentation();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isShowTaskBar">是否显示任务栏</param>
        public MainWindow(bool isShowTaskBar)
        {
            // LoadResource runs before InitializeComponent, so the string and style dictionaries
            // are already merged into the application resources when the XAML is built. The
            // message texts shown later, such as SaveError, are read from those resources.
            LoadResource();
            InitializeComponent();
            ConfigBase.IsShowTaskBar = isShowTaskBar;
            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);

            this.DataContext = Document;
            // Document_BeforeSelectedSlide must be hooked so the outgoing slide's cover image is
            // captured each time another slide is selected. Save later uploads those cover files.
            Document.NewSlideComplated += new Presentation.NewSlideComplatedHandler(Document_NewSlideComplated);
            Document.BeforeSelectedSlide += Document_BeforeSelectedSlide;
            this.Loaded += new System.Windows.RoutedEventHandler(MainWindow_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
            btnClose.Click += new RoutedEventHandler(btnClose_Click);
            btnPreview.Click += new RoutedEventHandler(btnPreview_Click);
            Document.SelectElementChanged += new Presentation.SelectElementChangedHandler(Document_SelectElementChanged);
            Document.PropertyChanged += Document_PropertyChanged;

            fileSystemView.DoubleClick += new FileSystemView.DoubleClickHandler(fileSystemView_DoubleClick);
            fileSystemView.PreselectionFile += FileSystemView_PreselectionFile;
            fileSystemView.DeletePreselectionFile += FileSystemView_DeletePreselectionFile;
            btnHideContainder.Click += new RoutedEventHandler(btnHideContainder_Click);
            btnBackground.Click += new RoutedEventHandler(btnBackground_Click);
            btnScene.Click += new RoutedEventHandler(btnScene_Click);
            btnSceneClose.Click += new RoutedEventHandler(btnSceneClose_Click);
            btnMaterial.Click += new RoutedEventHandler(btnMaterial_Click);
            btnShape.Click += new RoutedEventHandler(btnShape_Click);
            btnText.Click += new RoutedEventHandler(btnText_Click);
            btnPen.Click += new RoutedEventHandler(btnPen_Click);
            btnAuthorwareInfo.Click += new RoutedEventHandler(btnAuthorwareInfo_Click);
            // Drops are accepted on gridContent, the 16:9 slide area. Drop positions are taken
            // relative to this same element, so inserted shapes and materials land where the
            // pointer was released.
            gridContent.Drop += new DragEventHandler(ContentControl_Drop);
            btnSave.Click += new RoutedEventHandler(BtnSave_Click);
            btnImport.Click += new RoutedEventHandler(BtnImport_Click);
            btnExport.Click += new RoutedEventHandler(BtnExport_Click);
            bdArea.SizeChanged += new System.Windows.SizeChangedEventHandler(contentControl_SizeChanged);
            btnKnow.Click += new RoutedEventHandler(btnKnow_Click);
            btnSelected.Click += new RoutedEventHandler(BtnSelected_Click);

            // The sbCount storyboard must exist in the window resources, because SetSelectedCount
            // starts it on every increase of the preselection count.
            sb = this.Resources["sbCount"] as Storyboard;

            fileSystemView.Document = Document;

            btnMaximum.Checked += BtnMaximum_Checked;
            btnMaximum.Unchecked += BtnMaximum_Unchecked;
            btnMinimum.Click += BtnMinimum_Click;
            // StateChanged keeps the maximize toggle, border and size in step whatever caused the
            // change, including changes not made through the toolbar buttons.
            this.StateChanged += MainWindow_StateChanged;
            // Pressing the left button on the title grid starts DragMove. This is what lets the
            // custom title area move the window.
            gridTitle.MouseLeftButtonDown += GridTitle_MouseLeftButtonDown;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mode">打开模式</param>
        /// <param name="arg">课件ID或文件路径</param>
        public MainWindow(OpenModes mode, string arg) : this(true)
        {
            // Chains to the bool constructor with the task bar shown, then keeps only the argument
            // that fits the mode: a cloud ID for 打开云端课件, a file path for 打开本地课件, and nothing for
            // 新建课件. MainWindow_Loaded or btnKnow_Click later read openMode to choose what to load.
            openMode = mode;
            switch (mode)
            {
                case OpenModes.打开云端课件:
                    coursewareId = arg;
                    break;
                case OpenModes.新建课件:
                    break;
                case OpenModes.打开本地课件:
                    filePath = arg;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mode">打开模式</param>
        /// <param name="coursewareId">课件ID或文件路径</param>
        /// <param name="progressName">进程名称</param>
        /// <param name="teacherId">教师ID</param>
        /// <param name="token">Token</param>
        public MainWindow(OpenModes mode, string coursewareId, string progressName, string teacherId, string token) : this(true)
        {
            // For a launch by another process, the window stores the caller's process name, the 教师
            // user type, the user ID and the API token in shared configuration before anything
            // loads. Later API calls use these values, and so do the host messages sent after a
            // save.
            ConfigBase.IsOpenSelf = false;
            ConfigBase.OpenProgressName = progressName;
            ConfigBase.UserType = UserTypes.教师;
            ConfigBase.UserId = teacherId;
            APIHelper.JwtToken = token;
            openMode = mode;
            this.coursewareId = coursewareId;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mode">打开模式</param>
        /// <param name="coursewareId">课件ID</param>
        /// <param name="classId">班级ID</param>
        /// <param name="teacherId">教师ID</param>
        /// <param name="teacherAccout">教师账号</param>
        /// <param name="schoolId">学校ID</param>
        /// <param name="gradeLevel">年级水平</param>
        /// <param name="cacheDir">缓存目录</param>
        /// <param name="isShowTaskBar">是否显示任务栏</param>
        /// <param name="token">Token</param>
        public MainWindow(OpenModes mode, string coursewareId, string classId, string teacherId, string teacherAccout, string schoolId, int gradeLevel, string cacheDir, bool isShowTaskBar, string token) : this(isShowTaskBar)
        {
            // This launch marks the user as 城市管理员 and also stores class, school, grade level and
            // cache directory; the caller decides whether the task bar shows. Hiding minimize and
            // maximize leaves only closing. After a successful save, this user type gets the text
            // message in FileUploadWindow_UploadComplated.
            ConfigBase.IsOpenSelf = false;
            ConfigBase.ClassId = classId;
            ConfigBase.UserId = teacherId;
            ConfigBase.UserAccount = teacherAccout;
            ConfigBase.SchoolId = schoolId;
            ConfigBase.UserType = UserTypes.城市管理员;
            ConfigBase.GradeLevel = gradeLevel;
            ConfigBase.CacheDirectory = cacheDir;
            APIHelper.JwtToken = token;
            openMode = mode;
            this.coursewareId = coursewareId;

            btnMinimum.Visibility = Visibility.Hidden;
            btnMaximum.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mode">打开模式</param>
        /// <param name="coursewareId">课件ID</param>
        /// <param name="teacherId">教师ID</param>
        /// <param name="teacherAccout">教师账号</param>
        /// <param name="schoolId">学校ID</param>
        /// <param name="token">Token</param>
        public MainWindow(OpenModes mode, string coursewareId, string teacherId, string teacherAccout, string schoolId, string token) : this(false)
        {
            // Chains with the task bar hidden and sets a third user type. No process name is
            // stored, and FileUploadWindow_UploadComplated sends neither host message for this
            // user type.
            ConfigBase.IsOpenSelf = false;
            ConfigBase.UserId = teacherId;
            ConfigBase.UserAccount = teacherAccout;
            ConfigBase.SchoolId = schoolId;
            ConfigBase.UserType = UserTypes.星云教育平台;
            APIHelper.JwtToken = token;

            openMode = mode;
            this.coursewareId = coursewareId;

            btnMinimum.Visibility = Visibility.Hidden;
            btnMaximum.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 新增PPT
        /// </summary>
        /// <param name="sender"></param>
        private void Document_NewSlideComplated(object sender)
        {
            // Looks up the ScrollViewer by name inside the thumbnail list's template. If the
            // template has no element with that name, nothing scrolls.
            var scroll = lstBox.Template.FindName("scrollViewer", lstBox) as ScrollViewer;
            if (scroll != null)
            {
                // Adds one thumbnail slot to the current extent and scrolls only if that total no
                // longer fits. With an extent of 500 and a viewport of 600, 648 exceeds 600 and
                // the list jumps to the bottom so the new slide is visible. With an extent of 300,
                // 448 fits and the position is kept.
                var ch = scroll.ExtentHeight + 148; //缩略图高度+边距 100+60+10+10+8

                //滚动条
                if (ch > scroll.ViewportHeight)
                {
                    scroll.ScrollToBottom();
                }
            }
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The whole startup sequence is skipped when the XAML designer hosts the window.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // Places the window at the top-left and sizes it to the full primary screen. The
                // scene panel then takes the width right of column1 and is shifted by that same
                // width, so it starts fully out of view until ShowSceneContainer animates X to 0.
                // On a 1920-wide screen with column1 at 80, both values are 1840.
                Left = 0;
                Top = 0;
                this.Width = SystemParameters.PrimaryScreenWidth;
                this.Height = SystemParameters.PrimaryScreenHeight;
                bdSceneBound.Width = this.Width - column1.Width.Value;
                ttScene.X = bdSceneBound.Width;

                //默认选中背景
                btnBackground.IsChecked = true;
                // The click handler is called directly because setting IsChecked in code raises no
                // Click. Null arguments are fine, since the handler reads only the button state.
                btnBackground_Click(null, null);

                // A per-account flag in UserInfo.ini decides whether the import introduction
                // shows. On the first run the flag is written as True at once and the method
                // returns early, leaving the opening step to btnKnow_Click. Later runs fall
                // through to the switch below.
                IniHelper ifile = new IniHelper(Path.Combine(ConfigBase.CacheRootDirectory, "UserInfo.ini"));
                var _IsRead = ifile.ReadString(ConfigBase.UserAccount, "IsReadIntro", "False");
                if (!Convert.ToBoolean(_IsRead))
                {
                    bdImportIntro.Visibility = Visibility.Visible;
                    ifile.WriteString(ConfigBase.UserAccount, "IsReadIntro", "True");

                    return;
                }

                // Only the three known modes do anything. A new courseware gets the drive list and
                // one empty slide, a cloud courseware is fetched and downloaded, and a local one
                // loads the drive list and imports filePath.
                switch (openMode)
                {
                    case OpenModes.新建课件:
                        fileSystemView.GetSystemDrives();
                        document.CreateNewSlide();
                        break;

                    case OpenModes.打开云端课件:
                        LoadCourseware();
                        break;

                    case OpenModes.打开本地课件:
                        fileSystemView.GetSystemDrives();
                        ImportFile();
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //主动取消加载
            if (!isCancelLoad)
            {
                // Reached only when no load was cancelled; after a cancelled cloud download,
                // e.Cancel keeps its default of false and the window closes with no question. An
                // already saved courseware needs just OK to close, and Cancel keeps the window
                // open.
                if (isSave)
                {// 已经保存
                    GrowingMessageBoxResult result = GrowingMessageBox.Show(this, Application.Current.Resources["IsExitMakeCourseware"].ToString(), string.Empty, GrowingMessageBoxButton.OKCancel, GrowingMessageBoxImage.Question);
                    if (result == GrowingMessageBoxResult.OK)
                    {//确定不保存  关闭窗口
                        e.Cancel = false;
                    }
                    else
                    {//取消不保存  不关闭窗口
                        e.Cancel = true;
                    }
                }
                else
                {// 未保存

                    // Unsaved work offers three answers. Yes runs the normal save and closes only
                    // if isSave is true once InitSave returns, so a missing name, zero slides or a
                    // failed save keeps the window open. No closes without saving, and Cancel
                    // stays.
                    GrowingMessageBoxResult result = GrowingMessageBox.Show(this, Application.Current.Resources["IsExitMakeCourseware1"].ToString(), string.Empty, GrowingMessageBoxButton.YesNoCancel, GrowingMessageBoxImage.Question);
                    if (result == GrowingMessageBoxResult.Yes)
                    {//保存后退出  如果保存成功则可关闭窗口
                        InitSave();
                        e.Cancel = !isSave;
                    }
                    else if (result == GrowingMessageBoxResult.No)
                    {//不保存关闭窗口
                        e.Cancel = false;
                    }
                    else if (result == GrowingMessageBoxResult.Cancel)
                    {//取消不保存  不关闭窗口
                        e.Cancel = true;
                    }
                }
            }

            //程序即将退出
            if (!e.Cancel)
            {
                try
                {
                    // Removes a folder named after the local courseware file with a ~$ prefix, in
                    // the same directory. For C:\Lessons\math.ga this is C:\Lessons\~$math.ga.
                    // Errors are only logged, so a failure here does not stop the window from
                    // closing.
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        string tmpPath = Path.Combine(Path.GetDirectoryName(filePath), "~$" + Path.GetFileName(filePath));
                        if (Directory.Exists(tmpPath))
                        {
                            DelDir(tmpPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
        }

        /// <summary>
        /// 尺寸变化时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contentControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Keeps the slide area at 16:9 by deriving its height from its actual width: 1280 wide
            // gives 720 high, and 1600 gives 900. The handler listens to bdArea resizing but reads
            // gridContent's width. CaptureScreen stretches this area onto a 1600 by 900 bitmap, so
            // the ratio keeps captures undistorted.
            this.gridContent.Height = this.gridContent.ActualWidth * (9d / 16d);
        }

        /// <summary>
        /// 了解素材导入方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnKnow_Click(object sender, RoutedEventArgs e)
        {
            // Runs once the first-run introduction is dismissed. MainWindow_Loaded returned before
            // its own switch in that case, so the document is still opened only once per window.
            bdImportIntro.Visibility = Visibility.Collapsed;

            switch (openMode)
            {
                // This is the same switch as in MainWindow_Loaded.
                case OpenModes.新建课件:
                    fileSystemView.GetSystemDrives();
                    document.CreateNewSlide();
                    break;

                case OpenModes.打开云端课件:
                    LoadCourseware();
                    break;

                case OpenModes.打开本地课件:
                    fileSystemView.GetSystemDrives();
                    ImportFile();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 打开预览窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            // Needs a current slide. An already open player is shown again and restarted at index
            // 0 with the clone it was first created with. Only closing it, which clears
            // playerWindow, lets the next preview clone the current edits.
            if (document.CurrentSlide != null)
            {
                //创建新文档 因为预览窗口播放时绑定的全局播放命令对象，导致本窗口的播放命令失效，故克隆文档供预览窗口播放
                Presentation pre = document.Clone();

                if (playerWindow == null)
                {
                    playerWindow = new PlayerWindow(pre);
                    playerWindow.Closed += new EventHandler(playerWindow_Closd);
                    playerWindow.Owner = this;
                }
                playerWindow.Show();
                playerWindow.Play(0);
            }
        }

        private void playerWindow_Closd(object sender, EventArgs e)
        {
            // Clearing the reference makes the next preview create a new player from a fresh
            // clone. Activate brings the editor back to the front.
            this.playerWindow = null;
            this.Activate();
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The toolbar button, the Save command and the closing prompt all go through InitSave,
            // so the name, page-count and draft rules apply the same way to each.
            InitSave();
        }

        /// <summary>
        /// 上传失败
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileUploadWindow_UploadError(object sender, EventArgs e)
        {
            // Shows only the generic failure text; isSave keeps its previous value.
            GrowingMessageBox.Show(this, Application.Current.Resources["SaveError"].ToString());
        }

        /// <summary>
        /// 上传成功
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="files"></param>
        private void FileUploadWindow_UploadComplated(object sender, List<FileUploadModel> files)
        {
            try
            {
                // Converts the document together with the uploaded file list into the API model,
                // then posts it as JSON. The reply counts as success only when it converts to
                // true; a null reply counts as failure.
                CoursewareModel model = CoursewareConvert.GetCourseware(document, files);
                object obj = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCourseware, JsonHelper.ToJson(model), null, null);
                bool isSuccess = false;
                if (obj != null)
                {
                    isSuccess = Convert.ToBoolean(obj);
                }
                if (isSuccess)
                {
                    isSave = true;
                    GrowingMessageBox.Show(this, Application.Current.Resources["SaveSuccess"].ToString());

                    // After success, the launching host is notified. A 城市管理员 launch sends a
                    // message carrying text and a 教师 launch sends 1, while a 教师 launch sends 0 on
                    // any failure, including the exceptions below. Other user types send nothing.
                    if (ConfigBase.UserType == UserTypes.城市管理员)
                    {
                        Win32Helper.SendMessage((IntPtr)1, "已保存");
                    }
                    else if (ConfigBase.UserType == UserTypes.教师)
                    {
                        Win32Helper.SendMessage(1);
                    }
                }
                else
                {
                    GrowingMessageBox.Show(this, Application.Current.Resources["SaveError"].ToString());
                    if (ConfigBase.UserType == UserTypes.教师)
                    {
                        Win32Helper.SendMessage(0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during conversion or posting shows the same save error and is
                // logged, and isSave stays unchanged.
                GrowingMessageBox.Show(this, Application.Current.Resources["SaveError"].ToString());
                LogHelper.Error(ex);
                if (ConfigBase.UserType == UserTypes.教师)
                {
                    Win32Helper.SendMessage(0);
                }
            }
        }

        /// <summary>
        /// 文件管理器双击添加
        /// </summary>
        /// <param name="file"></param>
        private void fileSystemView_DoubleClick(FileSystemObjectModel file)
        {
            // Without a current slide the double-click is ignored entirely, so nothing is
            // preselected either. The preselection panel reuses this handler for its own
            // double-clicks.
            if (document.CurrentSlide == null)
            {
                return;
            }

            // Picks the insert call from the browser's file type. For any other type nothing is
            // inserted, but isSave is still cleared and the file still joins the preselection
            // list.
            switch (file.FileType)
            {
                case FileObjectType.Picture:
                    document.InsertPictureResource(file.Path);
                    break;

                case FileObjectType.Video:
                    document.InsertVideoResource(file.Path);
                    break;

                case FileObjectType.Flash:
                    document.InsertFlashResource(file.Path);
                    break;

                case FileObjectType.Music:
                    document.InsertMusicResource(file.Path);
                    break;

                default:
                    break;
            }
            isSave = false;

            // SavePreselectionFile ignores a path that is already listed. Double-clicking the same
            // file twice therefore inserts it twice but lists it only once.
            SavePreselectionFile(file);
        }

        private void FileSystemView_DeletePreselectionFile(object sender, FileSystemObjectModel file)
        {
            // The browser's remove request goes through DeletePreselectionFile, which also tells
            // the browser to clear its own mark.
            DeletePreselectionFile(file);
        }

        private void FileSystemView_PreselectionFile(object sender, FileSystemObjectModel file)
        {
            SavePreselectionFile(file);
        }

        /// <summary>
        /// 拖拽操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentControl_Drop(object sender, DragEventArgs e)
        {
            // Internal drags carry a DragObjectModel; anything else falls to the file-drop branch
            // below. The drop point is taken relative to gridContent and stored in dropPosition,
            // because the material branch inserts only after its download finishes.
            Growing.Authorware.Models.DragObjectModel data = e.Data.GetData(typeof(Growing.Authorware.Models.DragObjectModel)) as Growing.Authorware.Models.DragObjectModel;
            if (data != null)
            {//素材管理器拖拽操作
                dropPosition = e.GetPosition(gridContent);

                switch (data.Type)
                {
                    case Growing.Authorware.Core.DragObjectType.Material:
                        //资源服务器路径
                        string serverPath = data.FilePath;
                        //需要下载的文件名称
                        string local = Path.GetFileName(data.FilePath);

                        // Materials are cached under CacheRootDirectory\Materials by their server
                        // file name. The download window is modeless, so the drop returns at once
                        // and FileDownloadWindow_DownloadComplated inserts the material later.
                        string localFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Materials", local);

                        FileDownloadWindow fileDownloadWindow = new FileDownloadWindow(new FileDownloadModel() { Id = data.Id, ServerId = data.ServerId, Name = data.FileName, LocalFilePath = localFilePath, ServerFilePath = serverPath });
                        fileDownloadWindow.DownloadComplated += new FileDownloadWindow.DownloadComplatedHandler(FileDownloadWindow_DownloadComplated);
                        fileDownloadWindow.Owner = System.Windows.Window.GetWindow(this);
                        fileDownloadWindow.Show();

                        // The payload of a material drag is expected to be a MaterialListModel. It
                        // is added to the preselection list right away, before its download has
                        // finished.
                        MaterialListModel materialModel = (MaterialListModel)data.DragObject;
                        SavePreselectionMaterial(materialModel);
                        break;

                    case Growing.Authorware.Core.DragObjectType.File:
                        // Browser file drags carry a resource type rather than a file type. Audio
                        // maps to InsertMusicResource; other resource types insert nothing but are
                        // still preselected below.
                        switch (data.ResourceType)
                        {
                            case Growing.Authorware.Core.ResourceTypes.Picture:
                                document.InsertPictureResource(data.FilePath);
                                break;

                            case Growing.Authorware.Core.ResourceTypes.Video:
                                document.InsertVideoResource(data.FilePath);
                                break;

                            case Growing.Authorware.Core.ResourceTypes.Flash:
                                document.InsertFlashResource(data.FilePath);
                                break;

                            case Growing.Authorware.Core.ResourceTypes.Audio:
                                document.InsertMusicResource(data.FilePath);
                                break;

                            default:
                                break;
                        }

                        FileSystemObjectModel fileModel = (FileSystemObjectModel)data.DragObject;
                        SavePreselectionFile(fileModel);
                        break;

                    case Growing.Authorware.Core.DragObjectType.Shape:
                        // Shapes are centred on the pointer by shifting the top-left corner by
                        // half their size. Dropping a 100 by 60 shape at (400, 300) places it at
                        // (350, 270).
                        document.InsertShapeElement(data.ShapeType, data.Fill, data.ShapeGeometry, data.ShapePen, data.ShapeSize, new Point(dropPosition.Value.X - data.ShapeSize.Width / 2, dropPosition.Value.Y - data.ShapeSize.Height / 2));
                        break;

                    case Growing.Authorware.Core.DragObjectType.Text:
                        // Text is centred the same way, except that an empty size uses the drop
                        // point itself as the top-left corner. When an element is returned,
                        // textView receives its style so the panel shows the new text's
                        // formatting.
                        RichTextElement textElement = document.InsertTextElement(data.ShapeGeometry, data.Fill, data.ShapePen, data.ShapeSize, data.ShapeSize == Size.Empty ? dropPosition.Value : new Point(dropPosition.Value.X - data.ShapeSize.Width / 2, dropPosition.Value.Y - data.ShapeSize.Height / 2));
                        if (textElement != null)
                        {
                            textView.InitTextStyle(textElement);
                        }
                        break;

                    default:
                        break;
                }

                // Every internal drop marks the courseware unsaved and handles the event,
                // including material drops whose insertion happens later.
                isSave = false;
                e.Handled = true;
            }
            else
            {//资源管理器拖拽操作
                // A drop with neither format (text, for example) gives null and adds nothing.
                string[] fileNames = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop, true);
                if (fileNames == null)
                {
                    return;
                }
                // Each dropped path is classified by its upper-cased extension, and unknown types
                // insert nothing. Every dropped path, whatever its type, is still added to the
                // file preselection list, keyed by path.
                foreach (string fileName in fileNames)
                {
                    string FileExtions = Path.GetExtension(fileName).ToUpper();
                    switch (this.GetFileType(FileExtions))
                    {
                        case FileObjectType.Picture:
                            document.InsertPictureResource(fileName);
                            break;

                        case FileObjectType.Video:
                            document.InsertVideoResource(fileName);
                            break;

                        case FileObjectType.Flash:
                            document.InsertFlashResource(fileName);
                            break;

                        case FileObjectType.Music:
                            document.InsertMusicResource(fileName);
                            break;

                        default:
                            break;
                    }

                    // The preselection entry is named without its extension and bound to this
                    // window's dispatcher. Entries restored later by LoadPreselection are named
                    // with the extension.
                    FileSystemObjectModel file = new FileSystemObjectModel(Path.GetFileNameWithoutExtension(fileName), fileName, FileSystemObjectType.File, this.Dispatcher);
                    SavePreselectionFile(file);
                }
            }
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="files"></param>
        private void FileDownloadWindow_DownloadComplated(object sender, List<FileDownloadModel> files)
        {
            // Only the first downloaded file is used, placed 50 units up and left of the position
            // stored by ContentControl_Drop. A drop at (400, 300) puts the material's top-left
            // corner at (350, 250).
            document.InsertMaterial(files[0].Id, files[0].ServerId, files[0].LocalFilePath, files[0].ServerFilePath, new Point(dropPosition.Value.X - 50, dropPosition.Value.Y - 50));
        }

        /// <summary>
        /// 隐藏容器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHideContainder_Click(object sender, RoutedEventArgs e)
        {
            this.HideContainer();
        }

        /// <summary>
        /// 打开背景
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBackground_Click(object sender, RoutedEventArgs e)
        {
            // The toolbar toggles act as one radio group. Checking this one leaves ink mode and
            // unchecks the others, which does not re-enter their handlers because IsChecked set in
            // code raises no Click. The panel is built once, its changes clear isSave, and its
            // list loads after the slide-in animation.
            if (btnBackground.IsChecked.Value)
            {
                document.Mode = PresentationMode.Nothing;

                btnScene.IsChecked = false;
                btnMaterial.IsChecked = false;
                btnShape.IsChecked = false;
                btnText.IsChecked = false;
                btnPen.IsChecked = false;
                btnSelected.IsChecked = false;

                if (backgroundView == null)
                {
                    backgroundView = new BackgroundView();
                    backgroundView.CoursewareChanged += new BackgroundView.CoursewareChangedHandler((o) =>
                    {
                        isSave = false;
                    });
                    backgroundView.DataContext = document;
                }

                this.bdContainer.Child = backgroundView;
                ShowContainer();
            }
            else
            {
                HideContainer();
            }
        }

        /// <summary>
        /// 打开场景
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnScene_Click(object sender, RoutedEventArgs e)
        {
            // Scenes use their own container and transform, ttScene, separate from the editing
            // panel. The view is built once and forwards its preselect and unpreselect requests to
            // the shared lists and their cache.
            if (btnScene.IsChecked.Value)
            {
                document.Mode = PresentationMode.Nothing;

                btnBackground.IsChecked = false;
                btnMaterial.IsChecked = false;
                btnShape.IsChecked = false;
                btnText.IsChecked = false;
                btnPen.IsChecked = false;
                btnSelected.IsChecked = false;

                if (sceneView == null)
                {
                    sceneView = new UCSceneView();
                    sceneView.SelectComplated += new UCSceneView.SelectComplatedHandler(sceneView_SelectComplated);
                    sceneView.PreselectionScene += (s, arg) =>
                    {
                        SavePreselectionScene(arg);
                    };
                    sceneView.DeletePreselectionScene += (s, arg) =>
                    {
                        DeletePreselectionScene(arg);
                    };
                    sceneView.DataContext = document;
                }

                this.bdSceneContainer.Child = sceneView;
                ShowSceneContainer();
            }
            else
            {
                HideSceneContainer();
            }
        }

        /// <summary>
        /// 替换场景完成
        /// </summary>
        /// <param name="sender"></param>
        private void sceneView_SelectComplated(object sender)
        {
            // Picking a scene counts as an edit. The scene panel then closes, and btnScene is
            // unchecked here because HideSceneContainer never touches it.
            isSave = false;

            HideSceneContainer();
            btnScene.IsChecked = false;
        }

        /// <summary>
        /// 关闭场景
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSceneClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing from the panel's own button also clears the toggle, so the next toolbar
            // click reopens the panel.
            HideSceneContainer();
            btnScene.IsChecked = false;
        }

        /// <summary>
        /// 打开素材
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMaterial_Click(object sender, RoutedEventArgs e)
        {
            // Follows the same radio pattern. CreateMaterialView builds the view only once and
            // mounts it, and ShowContainer loads the material type list when the slide-in ends.
            if (btnMaterial.IsChecked.Value)
            {
                document.Mode = PresentationMode.Nothing;

                btnBackground.IsChecked = false;
                btnScene.IsChecked = false;
                btnShape.IsChecked = false;
                btnText.IsChecked = false;
                btnPen.IsChecked = false;
                btnSelected.IsChecked = false;

                CreateMaterialView();
                ShowContainer();
            }
            else
            {
                HideContainer();
            }
        }

        /// <summary>
        /// 预选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSelected_Click(object sender, RoutedEventArgs e)
        {
            // The preselection toggle follows the same pattern. Its view is bound to this window,
            // so it lists the three Selected collections rather than document content.
            if (btnSelected.IsChecked.Value)
            {
                document.Mode = PresentationMode.Nothing;

                btnBackground.IsChecked = false;
                btnScene.IsChecked = false;
                btnShape.IsChecked = false;
                btnText.IsChecked = false;
                btnPen.IsChecked = false;
                btnMaterial.IsChecked = false;

                CreatePreselectionView();
                ShowContainer();
            }
            else
            {
                HideContainer();
            }
        }

        /// <summary>
        /// 打开形状
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShape_Click(object sender, RoutedEventArgs e)
        {
            // Shape and text panels have no deferred loading; ShowContainer's completion reloads
            // lists only for background and material.
            if (btnShape.IsChecked.Value)
            {
                document.Mode = PresentationMode.Nothing;

                btnBackground.IsChecked = false;
                btnScene.IsChecked = false;
                btnMaterial.IsChecked = false;
                btnText.IsChecked = false;
                btnPen.IsChecked = false;
                btnSelected.IsChecked = false;

                CreateShapeView();
                ShowContainer();
            }
            else
            {
                HideContainer();
            }
        }

        /// <summary>
        /// 打开文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnText_Click(object sender, RoutedEventArgs e)
        {
            if (btnText.IsChecked.Value)
            {
                document.Mode = PresentationMode.Nothing;

                btnBackground.IsChecked = false;
                btnScene.IsChecked = false;
                btnMaterial.IsChecked = false;
                btnShape.IsChecked = false;
                btnPen.IsChecked = false;
                btnSelected.IsChecked = false;

                CreateTextView();
                ShowContainer();
            }
            else
            {
                HideContainer();
            }
        }

        /// <summary>
        /// 当前组件变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="el"></param>
        private void Document_SelectElementChanged(object sender, IEnumerable<Element> el)
        {
            // Counts the new selection. Several elements or a group show the multi-element panel,
            // one shape or text element shows its panel filled from that element, and a material
            // hides the panel. An empty selection changes no panel, while every non-empty
            // selection clears isSave.
            int count = el.Count();
            if (count >= 1)
            {
                if (count > 1)
                {
                    isSave = false;

                    CreateMultiElementView();
                    ShowContainer();
                }
                else
                {
                    isSave = false;

                    Element element = el.First();
                    switch (element.ElementType)
                    {
                        case ElementTypes.Shape:
                            CreateShapeView();
                            ShapeElement shapeElement = element as ShapeElement;
                            // Fill and Stroke are read as solid colours, so the panel shows the
                            // exact colours, dash pattern and thickness of the selected shape.
                            shapeView.ReverseFill((shapeElement.Fill as SolidColorBrush).Color);
                            shapeView.ReverseStroke((shapeElement.Stroke as SolidColorBrush).Color);
                            shapeView.ReverseStrokeDashArray(shapeElement.StrokeDashArray);
                            shapeView.ReverseStrokeStrokeThickness(shapeElement.StrokeThickness);
                            ShowContainer();
                            break;

                        case ElementTypes.Text:
                            RichTextElement richTextElement = element as RichTextElement;
                            SelectTextChanged(richTextElement);
                            break;

                        case ElementTypes.Group:
                            CreateMultiElementView();
                            ShowContainer();
                            break;

                        case ElementTypes.Material:
                            // Materials have no property panel. Selecting one slides the editing
                            // panel away and unchecks every editing toggle, which also ends pen
                            // mode if it was on.
                            HideContainer();
                            break;

                        default:
                            break;
                    }
                }
            }

            this.Focus();
        }

        #region 文本选择发生变化
        /// <summary>
        /// 文本对象
        /// </summary>
        /// <param name="textElement"></param>
        private void SelectTextChanged(RichTextElement textElement)
        {
            //在当前选择变化为Text时加载
            this.CreateTextView();

            //普通打开
            this.ShowContainer();

            //属性赋值
            if (textView != null)
            {
                // Each panel control is set from the element. Bold and italic are found by
                // comparing with the Bold and Italic constants, so a weight such as SemiBold shows
                // as not bold.
                textView.SetFontFamily(textElement.FontFamily.Source);
                textView.SetFontSize(textElement.FontSize);
                textView.SetFontWeight(textElement.FontWeight == FontWeights.Bold ? true : false);
                textView.SetFontStyle(textElement.FontStyle == FontStyles.Italic ? true : false);

                // Underline and strikethrough are detected by looking for any decoration at that
                // location. When TextDecorations is null, both controls keep their previous state.
                if (textElement.TextDecorations != null)
                {
                    textView.SetUnderline(textElement.TextDecorations.FirstOrDefault(t => t.Location == TextDecorationLocation.Underline) == null ? false : true);
                    textView.SetStrikethrough(textElement.TextDecorations.FirstOrDefault(t => t.Location == TextDecorationLocation.Strikethrough) == null ? false : true);
                }
                textView.SetFontColor((textElement.Foreground as SolidColorBrush).Color);
            }
        }
        #endregion

        /// <summary>
        /// 手绘
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPen_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other panels, the pen toggle switches the document into Ink mode while
            // checked and back to Nothing when unchecked. Strokes are therefore drawn only while
            // the ink panel is open.
            if (btnPen.IsChecked.Value)
            {
                document.Mode = PresentationMode.Ink;

                btnBackground.IsChecked = false;
                btnScene.IsChecked = false;
                btnMaterial.IsChecked = false;
                btnShape.IsChecked = false;
                btnText.IsChecked = false;
                btnSelected.IsChecked = false;


                if (inkView == null)
                {
                    inkView = new UCInkView();
                    inkView.DataContext = document;
                }

                this.bdContainer.Child = inkView;
                ShowContainer();
            }
            else
            {
                document.Mode = PresentationMode.Nothing;
                HideContainer();
            }
        }

        /// <summary>
        /// 关于
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAuthorwareInfo_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 预览文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnResource_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the resource shown by the button. Open players are closed first, then
            // video and Flash open their own windows, and pictures open nothing. Audio opens a
            // player just above PART_Resources: with that element at (200, 700) in window
            // coordinates and a player 120 high, Top is 700 − 120 − 10 = 570.
            ResourceModel r = (sender as Button).Tag as ResourceModel;
            CloseAllPlayerWindow();
            if (r.ResourceType == ResourceTypes.Video)
            {
                videoPlayerWindow = new VideoPlayerWindow();
                videoPlayerWindow.Owner = this;
                videoPlayerWindow.Show();
                videoPlayerWindow.Play(r.Name, r.Url);
                return;
            }

            if (r.ResourceType == ResourceTypes.Flash)
            {
                flashPlayerWindow = new FlashPlayerWindow(r.Name, r.Url);
                flashPlayerWindow.Owner = this;
                flashPlayerWindow.Show();
                return;
            }

            if (r.ResourceType == ResourceTypes.Audio)
            {
                System.Windows.Point p = (this.PART_Resources.TranslatePoint(new Point(0, 0), this));
                audioPlayerWindow = new AudioPlayerWindow();
                audioPlayerWindow.Left = p.X;
                audioPlayerWindow.Top = p.Y - audioPlayerWindow.Height - 10;
                audioPlayerWindow.Owner = this;
                audioPlayerWindow.Show();
                audioPlayerWindow.Play(r.Name, r.Url);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            ResourceModel r = (sender as Button).Tag as ResourceModel;
            // The button's Tag supplies the resource, as in btnResource_Click, and the document
            // removes it.
            document.DeleteResource(r);
        }

        /// <summary>
        /// 导入课件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnImport_Click(object sender, RoutedEventArgs e)
        {
            // A chosen .ga file replaces filePath, so closing later removes the ~$ folder next to
            // this file rather than next to the previous one.
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "多媒体课件 (*.ga)|*.ga";
            if (openFile.ShowDialog() == true)
            {
                filePath = openFile.FileName;
                ImportFile();
            }
        }

        /// <summary>
        /// 导出课件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            // Export needs a current slide. The file name defaults to the document name, and
            // filePath is set to the chosen path, which the closing cleanup also uses. The result
            // of ExportFile is not needed here, because the export window reports success or
            // failure itself.
            if (document.CurrentSlide == null)
            {
                return;
            }

            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = "多媒体课件 (*.ga)|*.ga";
            saveFile.FileName = this.document.Name;
            if (saveFile.ShowDialog() == true)
            {
                filePath = saveFile.FileName;
                ExportFile();
            }
        }

        /// <summary>
        /// 属性变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Closes every media player when another slide becomes current, so no player keeps
            // showing a resource from the previous slide.
            if (document.CurrentSlide != null && e.PropertyName == "CurrentSlide")
            {
                //关闭所有播放器
                CloseAllPlayerWindow();
            }
        }

        #region 复制 粘贴 删除
        /// <summary>
        /// 复制权限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyElement_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Copy and delete are enabled only while something is selected; paste asks the
            // document whether pasting is possible.
            e.CanExecute = document.HasSelectedElement();
        }

        /// <summary>
        /// 执行复制操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyElement_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            document.CopyElement();
        }

        /// <summary>
        /// 粘贴权限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasteElement_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = document.Paste_Enabled();
        }

        /// <summary>
        /// 执行粘贴操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasteElement_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            document.PasteElement();
        }

        /// <summary>
        /// 删除权限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteElement_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = document.HasSelectedElement();
        }

        /// <summary>
        /// 执行删除组件操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteElement_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            document.DeleteCurrentSelection();
        }
        #endregion

        /// <summary>
        /// 导出单页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miExportSlide_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selection is cleared first so selection marks are not captured. The default
                // name is the current time in yyyyMMddHHmmss form, 14 digits, plus .jpg, and
                // CaptureScreen renders the image at 1600 by 900.
                document.CurrentSlide.Part.ClearSelection();

                DateTime time = DateTime.Now;
                //截图文件名称
                string fileName = time.ToString("yyyyMMddHHmmss") + ".jpg";
                //保存文件对话框
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "图片文件(*.jpg)|*.jpg";
                saveFileDialog.FileName = fileName;
                if (saveFileDialog.ShowDialog() == true)
                {
                    CaptureScreen(saveFileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 全选权限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllElement_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Select all is enabled when the document reports any element.
            e.CanExecute = document.HasElement();
        }

        /// <summary>
        /// 执行全选操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllElement_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            document.SelectAll();
        }

        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Undo_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            document.Undo();
        }

        /// <summary>
        /// 撤销权限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Undo_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Undo and redo availability come from the document's own history.
            e.CanExecute = document.CanUndo();
        }

        /// <summary>
        /// 重做权限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Redo_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = document.CanRedo();
        }

        /// <summary>
        /// 重做
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Redo_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            document.Redo();
        }

        /// <summary>
        /// 保存权限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Saving is always offered. The name, page and draft rules are enforced inside
            // InitSave, which shows a message when they fail.
            e.CanExecute = true;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            InitSave();
        }

        /// <summary>
        /// PPT变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Document_BeforeSelectedSlide(object sender, EventArgs e)
        {
            // Runs before another slide is selected. The outgoing slide is captured to its cover
            // file, then the slide refreshes its own cover. Every visited slide therefore has a
            // cover file for Save to upload; slides never shown have none and are uploaded without
            // one.
            CreateSlideCover();
            document.CurrentSlide.UpdateSlideCover();
        }

        /// <summary>
        /// 还原
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMaximum_Unchecked(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// 最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMaximum_Checked(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// 状态变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // Maximized removes the custom border and fills the work area, which excludes the task
            // bar. Restored uses the border and a fixed 1178 by 768 size centred in the work area:
            // on a 1920 by 1040 work area, Left is 371 and Top is 136. The toggle is checked here
            // too, so it matches maximizes not made through it.
            if (this.WindowState == WindowState.Maximized)
            {
                btnMaximum.IsChecked = true;
                this.BorderThickness = new Thickness(0);
                this.Width = SystemParameters.WorkArea.Width;
                this.Height = SystemParameters.WorkArea.Height;
            }
            else
            {
                this.BorderThickness = new Thickness(CUSTOMBORDERTHICKNESS);
                this.Width = 1178;
                this.Height = 768;

                //重设左上角位置
                Left = (SystemParameters.WorkArea.Width - Width) / 2;
                Top = (SystemParameters.WorkArea.Height - Height) / 2;
            }
        }

        /// <summary>
        /// 最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMinimum_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 鼠标左键按下  拖拽窗口移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove must be called while the left button is down, which this handler
            // guarantees.
            this.DragMove();
        }

        /// <summary>
        /// 创建素材视图
        /// </summary>
        private void CreateMaterialView()
        {
            // Builds the view once and hooks its change and preselection events to this window.
            // The view is mounted in bdContainer on every call, replacing whatever panel was
            // there.
            if (materialView == null)
            {
                materialView = new UCMaterialView();
                materialView.CoursewareChanged += new UCMaterialView.CoursewareChangedHandler((o) =>
                {
                    isSave = false;
                });
                materialView.PreselectionMaterial += (sender, e) =>
                {
                    SavePreselectionMaterial(e);
                };
                materialView.DeletePreselectionMaterial += (sender, e) =>
                {
                    DeletePreselectionMaterial(e);
                };
                materialView.DataContext = document;
            }

            this.bdContainer.Child = materialView;
        }

        /// <summary>
        /// 创建预选视图
        /// </summary>
        private void CreatePreselectionView()
        {
            if (preselectionView == null)
            {
                // Besides the delete requests for all three lists, the view's double-click reuses
                // the file browser handler, so a file picked here is inserted on the current
                // slide.
                preselectionView = new UCPreselectionView();
                preselectionView.CoursewareChanged += new UCPreselectionView.CoursewareChangedHandler((o) =>
                {
                    isSave = false;
                });
                preselectionView.DeletePreselectionMaterial += (sender, e) =>
                {
                    DeletePreselectionMaterial(e);
                };
                preselectionView.DeletePreselectionScene += (s, arg) =>
                {
                    DeletePreselectionScene(arg);
                };
                preselectionView.DeletePreselectionFile += (s, arg) =>
                {
                    DeletePreselectionFile(arg);
                };
                preselectionView.DoubleClick += fileSystemView_DoubleClick;
                preselectionView.DataContext = this;
            }

            this.bdContainer.Child = preselectionView;
        }

        /// <summary>
        /// 创建形状视图
        /// </summary>
        private void CreateShapeView()
        {
            if (shapeView == null)
            {
                // Changes made through the shape panel clear isSave. The drop and selection
                // handlers also reach this view through this method.
                shapeView = new UCShapeView();
                shapeView.CoursewareChanged += new UCShapeView.CoursewareChangedHandler((o) =>
                {
                    isSave = false;
                });
                shapeView.DataContext = document;
            }

            this.bdContainer.Child = shapeView;
        }

        /// <summary>
        /// 创建文本视图
        /// </summary>
        private void CreateTextView()
        {
            if (textView == null)
            {
                // textView is used by the drop and selection handlers as well, which is why it is
                // always created through this method.
                textView = new UCTextView();
                textView.CoursewareChanged += new UCTextView.CoursewareChangedHandler((o) =>
                {
                    isSave = false;
                });
                textView.DataContext = document;
            }

            this.bdContainer.Child = textView;
        }

        /// <summary>
        /// 创建组件组视图
        /// </summary>
        private void CreateMultiElementView()
        {
            if (multiView == null)
            {
                // The multi-element view raises no change event here; isSave is cleared by the
                // selection handler instead.
                multiView = new UCMultiElementView();
                multiView.DataContext = document;
            }

            this.bdContainer.Child = multiView;
        }

        /// <summary>
        /// 展开内容
        /// </summary>
        private void ShowContainer()
        {
            //显示编辑菜单则隐藏场景菜单
            HideSceneContainer();

            // The scene panel is hidden first so the two panels never show at once. The show
            // animation is built once and reused. Its Completed handler checks the toggles when
            // the animation ends, so a background or material list loads only if that panel is
            // still selected.
            if (containerShowAnimation == null)
            {
                //创建动画
                containerShowAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(100)));
                containerShowAnimation.Completed += ((object sender, EventArgs e) =>
                {
                    //这句是重点 课件背景视图和素材视图加载过程需要三秒 不能卡在界面展开前，故需要在PPT展开后再延时加载
                    if (btnBackground.IsChecked.Value)
                    {
                        backgroundView.LoadBackgroundList();
                    }

                    if (btnMaterial.IsChecked.Value)
                    {
                        materialView.LoadMaterialTypeList();
                    }
                });
            }

            //开启动画
            tt.BeginAnimation(TranslateTransform.XProperty, containerShowAnimation);
        }

        /// <summary>
        /// 隐藏内容
        /// </summary>
        private void HideContainer()
        {
            // Unchecks every editing toggle except scenes. Leaving pen mode also returns the
            // document to Nothing, so drawing stops along with the panel.
            if (btnBackground.IsChecked.Value)
            {
                btnBackground.IsChecked = false;
            }

            if (btnMaterial.IsChecked.Value)
            {
                btnMaterial.IsChecked = false;
            }

            if (btnShape.IsChecked.Value)
            {
                btnShape.IsChecked = false;
            }

            if (btnText.IsChecked.Value)
            {
                btnText.IsChecked = false;
            }

            if (btnPen.IsChecked.Value)
            {
                btnPen.IsChecked = false;
                document.Mode = PresentationMode.Nothing;
            }

            if (btnSelected.IsChecked.Value)
            {
                btnSelected.IsChecked = false;
            }

            // The hide animation is created once, using the container width at that moment.
            // Setting tt.X to that width moves the panel fully off to the right, and 0 brings it
            // back.
            if (containerHideAnimation == null)
            {
                //创建动画
                containerHideAnimation = new DoubleAnimation(bdContainerBound.Width, new Duration(TimeSpan.FromMilliseconds(100)));
            }
            //开启动画
            tt.BeginAnimation(TranslateTransform.XProperty, containerHideAnimation);
        }

        #region 场景容器显示隐藏
        /// <summary>
        /// 展开场景
        /// </summary>
        private void ShowSceneContainer()
        {
            //隐藏编辑容器
            HideContainer();

            //创建动画
            DoubleAnimation showAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(100)));
            // A new animation is built on each call, and the scene type list loads only if
            // btnScene is still checked when the slide-in ends. The show and hide methods never
            // call each other in a loop, because the hide methods never call a show method.
            showAnimation.Completed += ((object sender, EventArgs e) =>
            {
                if (btnScene.IsChecked.Value)
                {
                    sceneView.LoadSceneTypeList();
                }
            });
            //开启动画
            ttScene.BeginAnimation(TranslateTransform.XProperty, showAnimation);
        }

        /// <summary>
        /// 隐藏场景
        /// </summary>
        private void HideSceneContainer()
        {
            //创建动画
            DoubleAnimation hideAnimation = new DoubleAnimation(bdSceneBound.Width, new Duration(TimeSpan.FromMilliseconds(100)));
            //开启动画
            ttScene.BeginAnimation(TranslateTransform.XProperty, hideAnimation);
        }
        #endregion

        /// <summary>
        /// 初始化保存
        /// </summary>
        private void InitSave()
        {
            // Requires at least one slide and a non-empty name. Drafts are exported locally only
            // when the user type is 草稿箱 and the document is flagged as a draft; every other case
            // goes to the cloud upload in Save.
            if (document.Slides.Count > 0)
            {
                if (string.IsNullOrEmpty(document.Name))
                {
                    GrowingMessageBox.Show(this, Application.Current.Resources["PleaseSetCoursewareName"].ToString());
                }
                else
                {
                    //保存草稿
                    if (ConfigBase.UserType == Growing.AuthorwareCore.Models.UserTypes.草稿箱 && document.IsDrafts)
                    {
                        try
                        {
                            filePath = Path.Combine(ConfigBase.CacheRootDirectory, "Drafts", ConfigBase.UserAccount, document.ID.ToString() + ".ga");
                            //导出本地课件
                            if (ExportFile())
                            {
                                //保存草稿课件信息
                                List<DraftsListModel> models = JsonHelper.ToObject<List<DraftsListModel>>(DataCache.ReadCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "Drafts"), "DraftsList"));
                                DraftsListModel model = null;
                                // The draft index is one JSON list in the Drafts cache. An entry
                                // with this document ID gets its name, cover, update time and file
                                // refreshed. When there is no list or no match, a new entry with
                                // both dates set to now is appended, and the whole list is written
                                // back.
                                if (models != null)
                                {
                                    model = models.FirstOrDefault(p => p.Id == document.ID.ToString());
                                    if (model != null)
                                    {
                                        model.CoursewareName = document.Name;
                                        model.CoursewareCover = document.CoverPath;
                                        model.LastUpdateDate = DateTime.Now;
                                        model.CoursewareFile = filePath;
                                    }
                                }
                                else
                                {
                                    models = new List<DraftsListModel>();
                                }
                                if (model == null)
                                {
                                    model = new DraftsListModel();
                                    model.Id = document.ID.ToString();
                                    model.CoursewareName = document.Name;
                                    model.CoursewareCover = document.CoverPath;
                                    model.AddDate = DateTime.Now;
                                    model.LastUpdateDate = DateTime.Now;
                                    model.CoursewareFile = filePath;
                                    models.Add(model);
                                }
                                string json = JsonHelper.ToJson(models);
                                DataCache.SaveCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "Drafts"), "DraftsList", json);
                                // isSave becomes true only after both the export and the index
                                // write succeed. An exception leaves it unchanged and is only
                                // logged.
                                isSave = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex);
                        }
                    }
                    else//保存云端课件
                    {
                        Save();
                    }
                }
            }
            else
            {
                GrowingMessageBox.Show(this, Application.Current.Resources["NoPage"].ToString());
            }
        }

        /// <summary>
        /// 保存云端课件
        /// </summary>
        private void Save()
        {
            // The save button stays disabled until the upload window closes. The current slide's
            // cover is captured first, so its latest edits are in the uploaded files, and for
            // slide 1 the courseware cover is refreshed as well.
            this.btnSave.IsEnabled = false;
            CreateSlideCover();

            FileUploadWindow fileUploadWindow = new FileUploadWindow();
            fileUploadWindow.UploadError += new EventHandler(FileUploadWindow_UploadError);
            fileUploadWindow.UploadComplated += new FileUploadWindow.UploadComplatedHandler(FileUploadWindow_UploadComplated);
            fileUploadWindow.Closed += (sender, e) =>
            {
                this.btnSave.IsEnabled = true;
            };
            fileUploadWindow.Loaded += ((sender, e) =>
            {
                // The upload list is built once the window has loaded. A courseware cover file is
                // required; without one nothing uploads and only a message shows. coursewareId
                // takes the document ID at this point.
                string cover = document.CoverPath;
                coursewareId = document.ID.ToString();
                if (!string.IsNullOrEmpty(cover) && File.Exists(cover))
                {
                    List<Growing.AuthorwareCenter.Models.FileUploadModel> files = new List<FileUploadModel>();

                    #region 课件封面图片
                    // Each entry pairs a local file with a server path under PathCourseware. The
                    // cover gets a new GUID name with its original extension, such as
                    // Cover/<guid>.jpg, and asks for normal and thumbnail images without cropping.
                    files.Add(new FileUploadModel
                    {
                        Id = document.ID.ToString(),
                        Name = Growing.AuthorwareCenter.Models.UploadTypes.课件封面.ToString(),
                        FileType = FileObjectType.Picture,
                        UploadType = UploadTypes.课件封面,
                        SourceType = Growing.Authorware.Core.SourceTypes.Update,
                        LocalFilePath = cover,
                        ServerFilePath = string.Format("{0}Cover/{1}{2}", ConfigBase.SoftConfigInfo.PathCourseware, Guid.NewGuid().ToString(), Path.GetExtension(cover)),
                        UploadParameter = new UploadParameterModel
                        {
                            IsCreateNormal = true,
                            IsCreateThumbnail = true,
                            IsCropThumbnail = false,
                            IsRetainExtension = true,
                            IsRetainOriginal = false
                        }
                    });
                    #endregion

                    #region 课件背景图片
                    // The shared background is uploaded only when it is an image whose source is
                    // Update. An existing server path is reused; otherwise a new
                    // Background/Teacher/<guid><ext> path is built from the local extension.
                    if (document.CommonBackground.SourceType == Growing.Authorware.Core.SourceTypes.Update && document.CommonBackground.BrushType == Growing.Authorware.Core.BrushTypes.Image)
                    {
                        FileUploadModel model = new FileUploadModel
                        {
                            Id = document.ID.ToString(),
                            Name = Growing.AuthorwareCenter.Models.UploadTypes.课件背景.ToString(),
                            FileType = FileObjectType.Picture,
                            UploadType = UploadTypes.课件背景,
                            SourceType = Growing.Authorware.Core.SourceTypes.Update,
                            LocalFilePath = document.CommonBackground.LocalFilePath
                        };
                        if (string.IsNullOrEmpty(document.CommonBackground.ServerFilePath))
                        {
                            model.ServerFilePath = string.Format("{0}Background/Teacher/{1}{2}", ConfigBase.SoftConfigInfo.PathCourseware, Guid.NewGuid().ToString(), Path.GetExtension(document.CommonBackground.LocalFilePath));
                        }
                        else
                        {
                            model.ServerFilePath = document.CommonBackground.ServerFilePath;
                        }
                        files.Add(model);
                    }
                    #endregion


                    foreach (var slide in document.Slides)
                    {
                        #region 页面封面图片
                        // Slide covers get a new GUID name on every save and, unlike the
                        // courseware cover, cropped thumbnails.
                        if (!string.IsNullOrEmpty(slide.SlideCoverPath) && File.Exists(slide.SlideCoverPath))
                        {
                            string imgName = Guid.NewGuid().ToString() + ".jpg";
                            files.Add(new FileUploadModel
                            {
                                Id = slide.ID.ToString(),
                                Name = string.Format("页面封面{0}", slide.Index),
                                FileType = FileObjectType.Picture,
                                UploadType = UploadTypes.页面封面,
                                SourceType = Growing.Authorware.Core.SourceTypes.Update,
                                LocalFilePath = slide.SlideCoverPath,
                                ServerFilePath = string.Format("{0}SlideCovers/{1}", ConfigBase.SoftConfigInfo.PathCourseware, imgName),
                                UploadParameter = new UploadParameterModel
                                {
                                    IsCreateNormal = true,
                                    IsCreateThumbnail = true,
                                    IsCropThumbnail = true,
                                    IsRetainExtension = true,
                                    IsRetainOriginal = false
                                }
                            });
                        }
                        #endregion

                        #region 页面背景图片
                        // A slide's own image background is uploaded like the shared one. It is
                        // skipped when its Id equals the shared background's Id, so that image is
                        // not listed twice.
                        if (slide.BackgroundBrush.SourceType == Growing.Authorware.Core.SourceTypes.Update && slide.BackgroundBrush.BrushType == Growing.Authorware.Core.BrushTypes.Image && slide.BackgroundBrush.Id != document.CommonBackground.Id)
                        {
                            FileUploadModel model = new FileUploadModel
                            {
                                Id = slide.ID.ToString(),
                                Name = Growing.AuthorwareCenter.Models.UploadTypes.课件背景.ToString(),
                                FileType = FileObjectType.Picture,
                                UploadType = UploadTypes.课件背景,
                                SourceType = Growing.Authorware.Core.SourceTypes.Update,
                                LocalFilePath = slide.BackgroundBrush.LocalFilePath
                            };
                            if (string.IsNullOrEmpty(slide.BackgroundBrush.ServerFilePath))
                            {
                                model.ServerFilePath = string.Format("{0}Background/Teacher/{1}{2}", ConfigBase.SoftConfigInfo.PathCourseware, Guid.NewGuid().ToString(), Path.GetExtension(slide.BackgroundBrush.LocalFilePath));
                            }
                            else
                            {
                                model.ServerFilePath = slide.BackgroundBrush.ServerFilePath;
                            }
                            files.Add(model);
                        }
                        #endregion

                        #region 页面笔迹
                        // Ink is first saved to a new .isf file under Resources\Strokes in the
                        // cache, then uploaded under Strokes/ with the same name. A slide without
                        // strokes adds nothing.
                        if (slide.Strokes.Count > 0)
                        {
                            //UUID.isf
                            string fileName = Guid.NewGuid().ToString() + ".isf";
                            string localPath = Path.Combine(ConfigBase.CacheRootDirectory, string.Format("Resources\\Strokes\\"), fileName);
                            slide.Save(localPath);
                            files.Add(new FileUploadModel
                            {
                                Id = slide.ID.ToString(),
                                Name = string.Format("笔迹{0}", slide.Index),
                                FileType = FileObjectType.Other,
                                UploadType = UploadTypes.课件笔迹,
                                SourceType = Growing.Authorware.Core.SourceTypes.Update,
                                LocalFilePath = localPath,
                                ServerFilePath = string.Format("{0}Strokes/{1}", ConfigBase.SoftConfigInfo.PathCourseware, fileName),
                                UploadParameter = new UploadParameterModel
                                {
                                    IsCreateNormal = false,
                                    IsCreateThumbnail = true,
                                    IsCropThumbnail = false,
                                    IsRetainExtension = true,
                                    IsRetainOriginal = false
                                }
                            });
                        };
                        #endregion

                        #region 素材添加数据 - 图片、音频、视频
                        if (slide.ResourceList.Count() > 0)
                        {
                            foreach (var resource in slide.ResourceList)
                            {
                                // Slide resources keep their own source type. The server path is
                                // reused when set; otherwise it is built from the resource ID and
                                // local extension, for example PageResource/<id>.mp3. Pictures get
                                // no upload parameters, while video, Flash, audio and other types
                                // share the same thumbnail-only set.
                                FileUploadModel model = new FileUploadModel
                                {
                                    Id = resource.Id,
                                    Name = resource.Name,
                                    SlideId = slide.ID.ToString(),
                                    UploadType = UploadTypes.资源,
                                    SourceType = resource.SourceType,
                                    LocalFilePath = resource.Url
                                };
                                if (string.IsNullOrEmpty(resource.ServerFilePath))
                                {
                                    model.ServerFilePath = string.Format("{0}PageResource/{1}{2}", ConfigBase.SoftConfigInfo.PathCourseware, resource.Id, Path.GetExtension(model.LocalFilePath));
                                }
                                else
                                {
                                    model.ServerFilePath = resource.ServerFilePath;
                                }

                                switch (resource.ResourceType)
                                {
                                    case ResourceTypes.Video:
                                        model.FileType = FileObjectType.Video;
                                        model.UploadParameter = new UploadParameterModel
                                        {
                                            IsCreateNormal = false,
                                            IsCreateThumbnail = true,
                                            IsCropThumbnail = false,
                                            IsRetainExtension = true,
                                            IsRetainOriginal = false
                                        };
                                        break;

                                    case ResourceTypes.Flash:
                                        model.FileType = FileObjectType.Flash;
                                        model.UploadParameter = new UploadParameterModel
                                        {
                                            IsCreateNormal = false,
                                            IsCreateThumbnail = true,
                                            IsCropThumbnail = false,
                                            IsRetainExtension = true,
                                            IsRetainOriginal = false
                                        };
                                        break;

                                    case ResourceTypes.Audio:
                                        model.FileType = FileObjectType.Music;
                                        model.UploadParameter = new UploadParameterModel
                                        {
                                            IsCreateNormal = false,
                                            IsCreateThumbnail = true,
                                            IsCropThumbnail = false,
                                            IsRetainExtension = true,
                                            IsRetainOriginal = false
                                        };
                                        break;

                                    case ResourceTypes.Picture:
                                        model.FileType = FileObjectType.Picture;
                                        break;

                                    default:
                                        model.FileType = FileObjectType.Other;
                                        model.UploadParameter = new UploadParameterModel
                                        {
                                            IsCreateNormal = false,
                                            IsCreateThumbnail = true,
                                            IsCropThumbnail = false,
                                            IsRetainExtension = true,
                                            IsRetainOriginal = false
                                        };
                                        break;
                                }
                                files.Add(model);
                            }
                        }
                        #endregion

                        #region 素材添加数据
                        // Materials inside groups are found by walking each top-level group's
                        // children through GetElement, which recurses into nested groups.
                        foreach (var childGroup in slide.Part.Children.OfType<GroupElement>())
                        {
                            foreach (var childElement in childGroup.Content.Children.OfType<Element>())
                            {
                                GetElement(childElement, slide, files);
                            }
                        }

                        // Material images placed directly on the slide go through
                        // GetPageMaterialList, the same method used for grouped ones, which also
                        // adds their voices.
                        var images1 = slide.Part.Children.OfType<ImageElement>().Where(p => p.ElementType == ElementTypes.Material);
                        if (images1.Count() > 0)
                        {
                            foreach (ImageElement image in images1)
                            {
                                GetPageMaterialList(image, slide, files);
                            }
                        }
                        #endregion

                        #region 素材语音
                        // Only Picture-type images with a recording add a voice entry here.
                        // Material-type images had their voices added by GetPageMaterialList under
                        // the 资源语音 type.
                        var images2 = slide.Part.Children.OfType<ImageElement>().Where(p => p.ElementType == ElementTypes.Picture);
                        if (images2.Count() > 0)
                        {
                            foreach (ImageElement image in images2)
                            {
                                if (!string.IsNullOrEmpty(image.AudioFilePath))
                                {
                                    files.Add(new FileUploadModel
                                    {
                                        Id = image.ID,
                                        Name = Growing.AuthorwareCenter.Models.UploadTypes.素材语音.ToString(),
                                        SlideId = slide.ID.ToString(),
                                        FileType = FileObjectType.Music,
                                        UploadType = UploadTypes.素材语音,
                                        SourceType = image.SourceType,
                                        LocalFilePath = image.AudioFilePath,
                                        ServerFilePath = string.Format("{0}SoundRecords/{1}{2}", ConfigBase.SoftConfigInfo.PathCourseware, image.ID, Path.GetExtension(image.AudioFilePath)),
                                        UploadParameter = new UploadParameterModel
                                        {
                                            IsCreateNormal = false,
                                            IsCreateThumbnail = true,
                                            IsCropThumbnail = false,
                                            IsRetainExtension = true,
                                            IsRetainOriginal = false
                                        }
                                    });
                                }
                            }
                        }
                        #endregion

                        #region 文本语音
                        // Text elements placed directly on the slide add a voice entry when they
                        // have a recording, stored as SoundRecords/<element ID><ext>.
                        var richs = slide.Part.Children.OfType<RichTextElement>();
                        if (richs.Count() > 0)
                        {
                            foreach (RichTextElement rich in richs)
                            {
                                if (!string.IsNullOrEmpty(rich.AudioFilePath))
                                {
                                    files.Add(new FileUploadModel
                                    {
                                        Id = rich.ID,
                                        Name = Growing.AuthorwareCenter.Models.UploadTypes.文字语音.ToString(),
                                        SlideId = slide.ID.ToString(),
                                        FileType = FileObjectType.Music,
                                        UploadType = UploadTypes.文字语音,
                                        SourceType = rich.SourceType,
                                        LocalFilePath = rich.AudioFilePath,
                                        ServerFilePath = string.Format("{0}SoundRecords/{1}{2}", ConfigBase.SoftConfigInfo.PathCourseware, rich.ID, Path.GetExtension(rich.AudioFilePath)),
                                        UploadParameter = new UploadParameterModel
                                        {
                                            IsCreateNormal = false,
                                            IsCreateThumbnail = true,
                                            IsCropThumbnail = false,
                                            IsRetainExtension = true,
                                            IsRetainOriginal = false
                                        }
                                    });
                                }
                            }
                        }
                        #endregion
                    }
                    // StartUpload receives the whole list. The window's completion event then
                    // leads to FileUploadWindow_UploadComplated, which posts the courseware.
                    fileUploadWindow.StartUpload(files);
                }
                else
                {
                    GrowingMessageBox.Show(this, Application.Current.Resources["CreateCoursewareCoverFail"].ToString());
                }
            });

            // Owner is set before showing, so the upload window stays above the editor. ShowDialog
            // blocks until it closes, and Activate is called only for a true result.
            fileUploadWindow.Owner = this;
            if (fileUploadWindow.ShowDialog() == true)
            {
                this.Activate();
            }
        }

        /// <summary>
        /// 获取当前页中添加的素材
        /// </summary>
        /// <param name="element"></param>
        /// <param name="slide"></param>
        /// <param name="files"></param>
        private void GetElement(Element element, Growing.Authorware.Slides.Slide slide, List<FileUploadModel> files)
        {
            // Dispatches on the kind of element. Material images are added, groups recurse, and
            // any other element inside a group adds nothing here.
            if (element is ImageElement)
            {
                if ((element as ImageElement).ElementType == ElementTypes.Material)
                {
                    this.GetPageMaterialList(element as ImageElement, slide, files);
                }
            }
            else if (element is GroupElement)
            {
                GetPageGroupList(element as GroupElement, slide, files);
            }
        }

        /// <summary>
        /// 获取当前页中添加的素材列表 —— 组
        /// </summary>
        /// <param name="groupElement"></param>
        /// <param name="slide"></param>
        /// <param name="files"></param>
        private void GetPageGroupList(GroupElement groupElement, Growing.Authorware.Slides.Slide slide, List<FileUploadModel> files)
        {
            // Walks depth-first, so a group nested inside another group is fully visited before
            // the next sibling element.
            foreach (var childElement in groupElement.Content.Children.OfType<Element>())
            {
                GetElement(childElement, slide, files);
            }
        }

        /// <summary>
        /// 获取当前页中添加的素材列表 —— 素材
        /// </summary>
        /// <param name="image"></param>
        /// <param name="slide"></param>
        /// <param name="files"></param>
        private void GetPageMaterialList(ImageElement image, Growing.Authorware.Slides.Slide slide, List<FileUploadModel> files)
        {
            //素材
            FileUploadModel resourceUploadModel = new FileUploadModel
            {
                Id = image.ID,
                Name = Growing.AuthorwareCenter.Models.UploadTypes.资源.ToString(),
                SlideId = slide.ID.ToString(),
                FileType = FileObjectType.Picture,
                SourceType = image.SourceType,
                UploadType = UploadTypes.资源,
                LocalFilePath = image.LocalFilePath,
            };
            // The server path is rebuilt from the element ID when there is none or when the source
            // is Update. Only a material that has a server path and another source type keeps its
            // existing path.
            if (string.IsNullOrEmpty(image.ServerFilePath) || image.SourceType == Growing.Authorware.Core.SourceTypes.Update)
            {
                resourceUploadModel.ServerFilePath = string.Format("{0}PageResource/{1}{2}", ConfigBase.SoftConfigInfo.PathCourseware, image.ID, Path.GetExtension(image.LocalFilePath));
            }
            else
            {
                resourceUploadModel.ServerFilePath = image.ServerFilePath;
            }
            files.Add(resourceUploadModel);

            //素材语音
            if (!string.IsNullOrEmpty(image.AudioFilePath))
            {
                // A recording on the material is uploaded under SoundRecords, named with the
                // element ID and the recording's extension.
                files.Add(new FileUploadModel
                {
                    Id = image.ID,
                    Name = Growing.AuthorwareCenter.Models.UploadTypes.资源语音.ToString(),
                    SlideId = slide.ID.ToString(),
                    FileType = FileObjectType.Music,
                    UploadType = UploadTypes.资源语音,
                    SourceType = image.SourceType,
                    LocalFilePath = image.AudioFilePath,
                    ServerFilePath = string.Format("{0}SoundRecords/{1}{2}", ConfigBase.SoftConfigInfo.PathCourseware, image.ID, Path.GetExtension(image.AudioFilePath)),
                    UploadParameter = new UploadParameterModel
                    {
                        IsCreateNormal = false,
                        IsCreateThumbnail = true,
                        IsCropThumbnail = false,
                        IsRetainExtension = true,
                        IsRetainOriginal = false
                    }
                });
            }
        }

        /// <summary>
        /// 创建课件封面
        /// </summary>
        private void CreateSlideCover()
        {
            try
            {
                string fileName = string.Format("{0}.jpg", document.CurrentSlide.ID);
                string dir = System.IO.Path.Combine(ConfigBase.CacheRootDirectory, "Cover", document.ID.ToString());
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                string filePath = System.IO.Path.Combine(dir, fileName);

                //将当前页的封面路径赋值当前页面
                document.CurrentSlide.SlideCoverPath = filePath;
                //将第一页的封面路径赋值课件封面
                if (document.CurrentSlide.Index == 1)
                {
                    document.CoverPath = filePath;
                }

                CaptureScreen(filePath);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 截图
        /// </summary>
        /// <param name="filePath"></param>
        private void CaptureScreen(string filePath)
        {
            //预选当前现实布局更新
            try
            {
                // Clipping is switched on and the selection cleared before the forced layout, so
                // overflowing elements and selection marks stay out of the image. The finally
                // block turns clipping off again even when the capture fails.
                document.CurrentSlide.SetClipToBounds(true);
                document.CurrentSlide.Part.ClearSelection();
                document.CurrentSlide.Part.UpdateLayout();

                // Create mode makes a new file or truncates an existing one, so a recaptured cover
                // fully replaces the old image.
                using (System.IO.FileStream fs = new FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                {
                    //宽度
                    double width = 1600.0;
                    //高度
                    double height = 900.0;

                    // gridContent is painted through a VisualBrush stretched over a 1600 by 900
                    // rectangle, then rendered at 96 DPI into a bitmap of the same pixel size.
                    // Because gridContent is kept at 16:9, the image is scaled without distortion.
                    DrawingVisual dv = new DrawingVisual();
                    using (DrawingContext dc = dv.RenderOpen())
                    {
                        VisualBrush vb = null;
                        vb = new VisualBrush(this.gridContent);//Page
                        //画出适合指定大小的差异位图
                        if (vb != null)
                        {
                            dc.DrawRectangle(vb, null, new System.Windows.Rect(new Point(), new Size(width, height)));
                        }
                    }
                    RenderTargetBitmap target = new RenderTargetBitmap((int)Math.Round(width), (int)Math.Round(height), 96.0, 96.0, System.Windows.Media.PixelFormats.Default);
                    target.Render(dv);

                    // The bitmap is encoded as a single JPEG frame at quality 100 straight into
                    // the open stream.
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    encoder.QualityLevel = 100;
                    encoder.Frames.Add(BitmapFrame.Create(target));
                    encoder.Save(fs);
                    fs.Close();

                    System.GC.Collect();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            finally
            {
                document.CurrentSlide.SetClipToBounds(false);
            }
        }

        /// <summary>
        /// 加载课件
        /// </summary>
        private void LoadCourseware()
        {
            // The loading layer covers the window while the API call runs on a pool thread. The
            // result carries both the parsed model and the raw JSON text, and a null reply returns
            // null. The continuation moves back to the UI thread with BeginInvoke before it
            // touches any control.
            bdLayer.Visibility = Visibility.Visible;
            Task.Factory.StartNew<ReturnDicModel>(() =>
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("coursewareId", coursewareId);
                object obj = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCoursewareInfo, dic);
                if (obj != null)
                {
                    return new ReturnDicModel(JsonHelper.ToObject<CoursewareModel>(obj.ToString()), obj.ToString(), false);
                }
                return null;
            }
            ).ContinueWith((t) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bdLayer.Visibility = Visibility.Collapsed;
                    // A failed request or a null result means the API gave nothing; the loading
                    // layer is hidden and only an error shows.
                    if (!t.IsFaulted && t.Result != null)
                    {
                        // The parsed model is kept in originalCourseware because the download
                        // window finishes later, and FileDownloadWindow_DownloadComplated1 then
                        // converts this model together with the downloaded files.
                        CoursewareModel model = (CoursewareModel)t.Result.Vaule;
                        originalCourseware = model;
                        List<FileDownloadModel> files = new List<FileDownloadModel>();

                        #region 第一步：课件背景图片
                        // The shared background is downloaded only when BackgroundType is 0, into
                        // Backgrounds under its server file name.
                        if (model.BackgroundType == 0)
                        {
                            files.Add(new FileDownloadModel
                            {
                                Id = model.Id,
                                Name = DownloadTypes.课件背景.ToString(),
                                FileType = FileObjectType.Picture,
                                DownloadType = DownloadTypes.课件背景,
                                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Backgrounds", Path.GetFileName(model.Background)),
                                ServerFilePath = model.Background
                            });
                        }
                        #endregion

                        #region 第二步：页面背景、素材、笔迹
                        //开始加载
                        if (model.PageList != null && model.PageList.Count > 0)
                        {
                            // Each page adds its background, stroke file, cover, files, materials
                            // and text voices to one flat list. Each entry keeps the page ID,
                            // either as Id or as SlideId.
                            foreach (var pageModel in model.PageList)
                            {
                                #region 页面背景图片
                                // Page backgrounds are downloaded for every BackgroundType except
                                // 1, into the same Backgrounds folder as the shared background.
                                if (pageModel.BackgroundType != 1)
                                {
                                    files.Add(new FileDownloadModel
                                    {
                                        Id = pageModel.Id,
                                        Name = DownloadTypes.课件背景.ToString(),
                                        FileType = FileObjectType.Picture,
                                        DownloadType = DownloadTypes.课件背景,
                                        LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Backgrounds", Path.GetFileName(pageModel.Background)),
                                        ServerFilePath = pageModel.Background
                                    });
                                }
                                #endregion

                                #region 页面笔迹图片
                                // Stroke files go to Strokes under the cache root and keep their
                                // server file name.
                                if (!string.IsNullOrEmpty(pageModel.PaintPath))
                                {
                                    files.Add(new FileDownloadModel
                                    {
                                        Id = pageModel.Id,
                                        Name = string.Format("笔迹{0}", pageModel.OrderNum),
                                        FileType = FileObjectType.Other,
                                        DownloadType = DownloadTypes.课件笔迹,
                                        LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Strokes", Path.GetFileName(pageModel.PaintPath)),
                                        ServerFilePath = pageModel.PaintPath
                                    });
                                }
                                #endregion

                                #region 页面截图
                                if (!string.IsNullOrEmpty(pageModel.SlideCoverPath))
                                {
                                    //本地保存的文件名 需要去掉后面参数
                                    string str = pageModel.SlideCoverPath;
                                    // A server cover may carry a query string, which is cut off
                                    // before the local name is taken: a/b/c.jpg?v=2 is saved as
                                    // c.jpg, while the request still uses the full path. The
                                    // folder Cover\<courseware ID> matches the one
                                    // CreateSlideCover writes to.
                                    if (str.Contains("?"))
                                    {
                                        str = str.Substring(0, str.IndexOf("?"));
                                    }

                                    files.Add(new FileDownloadModel
                                    {
                                        Id = pageModel.Id,
                                        Name = string.Format("Slide_{0}", pageModel.OrderNum),
                                        FileType = FileObjectType.Other,
                                        DownloadType = DownloadTypes.页面截图,
                                        LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Cover", model.Id, Path.GetFileName(str)),
                                        ServerFilePath = pageModel.SlideCoverPath
                                    });
                                }
                                #endregion

                                #region 素材
                                if (pageModel.PageFileList != null && pageModel.PageFileList.Count > 0)
                                {
                                    foreach (var fileModel in pageModel.PageFileList)
                                    {
                                        // Video files are not downloaded, but a voice recording
                                        // attached to a video still is.
                                        if (fileModel.FileType != FileObjectType.Video)
                                        {
                                            //视频不下载素材
                                            files.Add(new FileDownloadModel
                                            {
                                                Id = fileModel.FileId,
                                                Name = fileModel.FileName,
                                                SlideId = pageModel.Id,
                                                FileType = fileModel.FileType,
                                                DownloadType = DownloadTypes.资源,
                                                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "PageResource", Path.GetFileName(fileModel.FilePath)),
                                                ServerFilePath = fileModel.FilePath
                                            });
                                        }
                                        if (!string.IsNullOrEmpty(fileModel.VoicePath))
                                        {
                                            //资源语音
                                            files.Add(new FileDownloadModel
                                            {
                                                Id = fileModel.FileId,
                                                Name = Growing.AuthorwareCenter.Models.DownloadTypes.资源语音.ToString(),
                                                SlideId = pageModel.Id,
                                                FileType = FileObjectType.Music,
                                                DownloadType = DownloadTypes.资源语音,
                                                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "SoundRecords", Path.GetFileName(fileModel.VoicePath)),
                                                ServerFilePath = fileModel.VoicePath
                                            });
                                        }
                                    }
                                }
                                #endregion

                                #region 素材图片和语音
                                // Each material always downloads its image into Materials, plus
                                // its voice into SoundRecords when one is present.
                                if (pageModel.MaterialList != null && pageModel.MaterialList.Count > 0)
                                {
                                    foreach (var p in pageModel.MaterialList)
                                    {
                                        files.Add(new FileDownloadModel
                                        {
                                            Id = p.Id,
                                            Name = p.MaterialName,
                                            SlideId = pageModel.Id,
                                            FileType = FileObjectType.Picture,
                                            DownloadType = DownloadTypes.素材,
                                            LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Materials", Path.GetFileName(p.MaterialPath)),
                                            ServerFilePath = p.MaterialPath
                                        });
                                        if (!string.IsNullOrEmpty(p.VoicePath))
                                        {
                                            files.Add(new FileDownloadModel
                                            {
                                                Id = p.Id,
                                                Name = Growing.AuthorwareCenter.Models.DownloadTypes.素材语音.ToString(),
                                                SlideId = pageModel.Id,
                                                FileType = FileObjectType.Music,
                                                DownloadType = DownloadTypes.素材语音,
                                                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "SoundRecords", Path.GetFileName(p.VoicePath)),
                                                ServerFilePath = p.VoicePath
                                            });
                                        }
                                    }
                                }
                                #endregion

                                #region 文本语音
                                // Text voices are the only text-related downloads; each goes to
                                // SoundRecords under its server file name.
                                if (pageModel.TextList != null && pageModel.TextList.Count > 0)
                                {
                                    foreach (var p in pageModel.TextList)
                                    {
                                        if (!string.IsNullOrEmpty(p.VoicePath))
                                        {
                                            files.Add(new FileDownloadModel
                                            {
                                                Id = p.Id,
                                                Name = Growing.AuthorwareCenter.Models.DownloadTypes.文字语音.ToString(),
                                                SlideId = pageModel.Id,
                                                FileType = FileObjectType.Music,
                                                DownloadType = DownloadTypes.文字语音,
                                                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "SoundRecords", Path.GetFileName(p.VoicePath)),
                                                ServerFilePath = p.VoicePath
                                            });
                                        }
                                    }
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            // 编辑态需创建新页 查看态树形列表不需要创建，外层查看组件会创建新页
                            document.CreateNewSlide();
                        }
                        #endregion

                        // The download window is modal and always opens, even for an empty list.
                        // Its three events decide what happens next: completion converts the
                        // courseware, an error shows the sender's text, and cancel closes the
                        // editor without the save prompt.
                        FileDownloadWindow win = new FileDownloadWindow(files);
                        win.DownloadError += new EventHandler(FileDownloadWindow_DownloadError);
                        win.DownloadComplated += new FileDownloadWindow.DownloadComplatedHandler(FileDownloadWindow_DownloadComplated1);
                        win.DownloadCanceled += fileDownloadWindow_DownloadCanceled;
                        win.Owner = this;
                        win.ShowDialog();
                    }
                    else
                    {
                        GrowingMessageBox.Show(this, Application.Current.Resources["LoadCoursewareFail"].ToString());
                    }
                }), null);
            }
            );
        }

        /// <summary>
        /// 下载取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileDownloadWindow_DownloadCanceled(object sender, EventArgs e)
        {
            // Setting isCancelLoad before Close makes MainWindow_Closing skip its save questions,
            // so cancelling the download ends the session at once.
            isCancelLoad = true;
            Close();
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="files"></param>
        private void FileDownloadWindow_DownloadComplated1(object sender, List<FileDownloadModel> files)
        {
            // Fills the existing document from originalCourseware and the downloaded local paths,
            // then loads the drive list. LoadPreselection reads document.ID as its cache key, so
            // it runs after the conversion.
            CoursewareConvert.LoadCourseware(originalCourseware, document, files);
            fileSystemView.GetSystemDrives();

            LoadPreselection();
        }

        /// <summary>
        /// 下载失败
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileDownloadWindow_DownloadError(object sender, EventArgs e)
        {
            // The download window passes its message as the sender, and its ToString is shown as
            // it is.
            GrowingMessageBox.Show(this, sender.ToString());
        }

        /// <summary>
        /// 导入课件
        /// </summary>
        private void ImportFile()
        {
            // The import window runs modally with filePath and the current document. On success it
            // hands back a Presentation that importWindow_ImportComplated assigns to the document
            // field.
            ImportExportViews.ImportWindow win = new ImportExportViews.ImportWindow(filePath, document);
            win.ImportComplated += new ImportExportViews.ImportWindow.ImportComplatedHandler(importWindow_ImportComplated);
            win.ImportError += new EventHandler(importWindow_ImportError);
            win.Owner = this;
            win.ShowDialog();
        }

        /// <summary>
        /// 导入失败
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void importWindow_ImportError(object sender, EventArgs e)
        {
            GrowingMessageBox.Show(this, Application.Current.Resources["ImportFail"].ToString());
        }

        /// <summary>
        /// 导入完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="doc"></param>
        private void importWindow_ImportComplated(object sender, Presentation doc)
        {
            document = doc;
            GrowingMessageBox.Show(this, Application.Current.Resources["ImportSuccess"].ToString());
        }

        /// <summary>
        /// 导出课件
        /// </summary>
        /// <returns></returns>
        private bool ExportFile()
        {
            // Returns the export window's dialog result as a bool. InitSave records a draft entry
            // only when it is true.
            ImportExportViews.ExportWindow win = new ImportExportViews.ExportWindow(filePath, document);
            win.ExportComplated += new ImportExportViews.ExportWindow.ExportComplatedHandler(exportWindow_ExportComplated);
            win.ExportError += new EventHandler(exportWindow_ExportError);
            win.Owner = this;
            return win.ShowDialog().Value;
        }

        /// <summary>
        /// 导出失败
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportWindow_ExportError(object sender, EventArgs e)
        {
            GrowingMessageBox.Show(this, Application.Current.Resources["ExportFail"].ToString());
        }

        /// <summary>
        /// 导出完成
        /// </summary>
        /// <param name="sender"></param>
        private void exportWindow_ExportComplated(object sender)
        {
            GrowingMessageBox.Show(this, Application.Current.Resources["ExportSuccess"].ToString());
        }

        /// <summary>
        /// 关闭所有播放器
        /// </summary>
        private void CloseAllPlayerWindow()
        {
            // Each player field is closed if set. btnResource_Click always creates new players
            // after this call rather than reusing the old ones.
            if (videoPlayerWindow != null)
            {
                videoPlayerWindow.Close();
            }

            if (audioPlayerWindow != null)
            {
                audioPlayerWindow.Close();
            }

            if (flashPlayerWindow != null)
            {
                flashPlayerWindow.Close();
            }
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        private void LoadResource()
        {
            // Configuration is fetched only while SoftConfigInfo is null, so a window opened after
            // a successful fetch skips the log setup, the VLC path and the version check. The VLC
            // folder sits next to the entry assembly and is chosen by pointer size: 4 bytes gives
            // win-x86, otherwise win-x64.
            if (ConfigBase.SoftConfigInfo == null)
            {
                //初始化日志文件
                LogHelper.Open();

                //vlc
                ConfigBase.VlcLibDirectory = new DirectoryInfo(Path.Combine(new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName, "libvlc", IntPtr.Size == 4 ? "win-x86" : "win-x64"));

                //校准系统时间 ★★★★★初始化配置文件之前
                APIHelper.SetTimeOffTicks();

                //校验软件版本号
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // The version check sends the app ID and only the Revision part of this assembly's
                // version. A null reply leaves SoftConfigInfo null, so the next window tries
                // again.
                dic.Add("appId", APIHelper.AppID);
                dic.Add("versionNum", Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString());
                object obj = APIHelper.Get(ConfigBase.SoftAPIWebSite, APIMethod.GetSoftInfo, dic, false);

                if (obj != null)
                {
                    ConfigBase.SoftConfigInfo = JsonHelper.ToObject<SoftInfoModel>(obj.ToString());
                }
            }

            // Language strings and the Generic theme are merged into the application once. The
            // theme dictionary is also stored in AppResourceDic, and its presence marks the merge
            // as done.
            if (ConfigBase.AppResourceDic == null)
            {
                //加载字符串资源
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Growing.AuthorwareCenter;component/lang/zh-CN.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);

                //加载样式资源
                ResourceDictionary MainResource = Application.LoadComponent(new Uri("/Growing.AuthorwareCenter;component/Themes/Generic.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(MainResource);

                ConfigBase.AppResourceDic = MainResource;
            }
        }

        /// <summary>
        /// 删除文件夹及其子目录和文件
        /// </summary>
        /// <param name="path">路径</param>
        private void DelDir(string path)
        {
            // Deletes depth-first: files first, then each subfolder recursively, then the now
            // empty folder, because DirectoryInfo.Delete without recursion fails on a folder that
            // is not empty. IO errors propagate to the caller, which logs them.
            DirectoryInfo file = new DirectoryInfo(path);
            DirectoryInfo[] subdirectory = file.GetDirectories();
            FileInfo[] filename = file.GetFiles();
            if (filename.Length != 0)
            {
                for (int i = 0; i < filename.Length; i++)
                {
                    File.Delete(path + "\\" + filename[i].Name.ToString());
                }
            }
            if (subdirectory.Length != 0)
            {
                for (int i = 0; i < subdirectory.Length; i++)
                {
                    string fileName = path + "\\" + subdirectory[i].Name.ToString();
                    DelDir(fileName);
                }
            }
            file.Delete();
        }

        /// <summary>
        /// 保存预选素材
        /// </summary>
        /// <param name="model"></param>
        private void SavePreselectionMaterial(MaterialListModel model)
        {
            // A material already listed by Id is ignored. A new one is flagged selected and
            // inserted first, so the newest shows at the top, which also raises the badge by one.
            // The whole list is then written as JSON under PreselectionMaterials, keyed by
            // document ID.
            if (this.SelectedMaterialList.Count(p => p.Id == model.Id) > 0)
            {
                return;
            }
            else
            {
                model.IsSelected = true;
                this.SelectedMaterialList.Insert(0, model);
                DataCache.SaveCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionMaterials"), document.ID.ToString(), JsonHelper.ToJson(this.SelectedMaterialList));
            }
        }

        /// <summary>
        /// 保存预选场景
        /// </summary>
        /// <param name="model"></param>
        private void SavePreselectionScene(SceneListModel model)
        {
            // Scenes follow the same rule, matched by Id and cached under PreselectionScenes.
            if (this.SelectedSceneList.Count(p => p.Id == model.Id) > 0)
            {
                return;
            }
            else
            {
                model.IsSelected = true;
                this.SelectedSceneList.Insert(0, model);
                DataCache.SaveCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionScenes"), document.ID.ToString(), JsonHelper.ToJson(this.selectedSceneList));
            }
        }

        /// <summary>
        /// 保存预选文件
        /// </summary>
        /// <param name="model"></param>
        private void SavePreselectionFile(FileSystemObjectModel model)
        {
            // Files are matched by Path, so the same file added from an Explorer drop and from the
            // browser is listed once. The list is cached under PreselectionFiles.
            if (this.SelectedFileList.Count(p => p.Path == model.Path) > 0)
            {
                return;
            }
            else
            {
                model.IsSelected = true;
                this.SelectedFileList.Insert(0, model);
                DataCache.SaveCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionFiles"), document.ID.ToString(), JsonHelper.ToJson(this.selectedFileList));
            }
        }

        /// <summary>
        /// 删除预选素材
        /// </summary>
        /// <param name="model"></param>
        private void DeletePreselectionMaterial(MaterialListModel model)
        {
            // The material panel, if built, clears its own mark first. The list entry is then
            // found by Id; because the save methods never add a duplicate Id, SingleOrDefault
            // finds at most one. When nothing matches, removing null changes nothing, and the list
            // is saved again either way.
            if (materialView != null)
            {
                materialView.RemovePreselection(model);
            }

            this.SelectedMaterialList.Remove(this.SelectedMaterialList.SingleOrDefault(s => s.Id == model.Id));
            DataCache.SaveCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionMaterials"), document.ID.ToString(), JsonHelper.ToJson(this.SelectedMaterialList));
        }

        /// <summary>
        /// 删除预选场景
        /// </summary>
        /// <param name="model"></param>
        private void DeletePreselectionScene(SceneListModel model)
        {
            // The scene panel is told only if it has been built, as with materials.
            if (this.sceneView != null)
            {
                this.sceneView.RemovePreselection(model);
            }

            this.SelectedSceneList.Remove(this.SelectedSceneList.SingleOrDefault(s => s.Id == model.Id));
            DataCache.SaveCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionScenes"), document.ID.ToString(), JsonHelper.ToJson(this.selectedSceneList));
        }

        /// <summary>
        /// 删除预选
        /// </summary>
        /// <param name="model"></param>
        private void DeletePreselectionFile(FileSystemObjectModel model)
        {
            // The file browser is always present, so it is told without a check before the entry
            // is removed by Path.
            fileSystemView.RemovePreselection(model);
            this.SelectedFileList.Remove(this.SelectedFileList.SingleOrDefault(s => s.Path == model.Path));
            DataCache.SaveCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionFiles"), document.ID.ToString(), JsonHelper.ToJson(this.selectedFileList));
        }

        /// <summary>
        /// 加载预选
        /// </summary>
        private void LoadPreselection()
        {
            //素材
            List<MaterialListModel> materialList = JsonHelper.ToObject<List<MaterialListModel>>(DataCache.ReadCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionMaterials"), document.ID.ToString()));
            // Restores the three lists saved for this document ID in their stored order, newest
            // first. Each Add raises the badge by one and replays the count animation.
            if (materialList != null)
            {
                foreach (var model in materialList)
                {
                    this.SelectedMaterialList.Add(model);
                }
            }

            //场景
            List<SceneListModel> sceneList = JsonHelper.ToObject<List<SceneListModel>>(DataCache.ReadCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionScenes"), document.ID.ToString()));
            if (sceneList != null)
            {
                foreach (var model in sceneList)
                {
                    this.SelectedSceneList.Add(model);
                }
            }

            //文件
            List<FileSystemObjectModel> fileList = JsonHelper.ToObject<List<FileSystemObjectModel>>(DataCache.ReadCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionFiles"), document.ID.ToString()));
            if (fileList != null)
            {
                foreach (var model in fileList)
                {
                    // Files missing on disk are dropped. The remaining ones are rebuilt with the
                    // file browser's dispatcher, and their names include the extension.
                    if (File.Exists(model.Path))
                    {
                        FileSystemObjectModel newModel = new FileSystemObjectModel(System.IO.Path.GetFileName(model.Path), model.Path, model.Type, fileSystemView.Dispatcher);
                        this.SelectedFileList.Add(newModel);
                    }
                }
            }
        }

        /// <summary>
        /// 设置选择数量
        /// </summary>
        /// <param name="count"></param>
        private void SetSelectedCount(int count)
        {
            // Keeps the running total in the badge text itself. With 2 shown, adding one gives 3
            // and the badge stays visible; removing two from 2 gives 0, which hides it. The
            // animation plays only on increases.
            int c = int.Parse(txtSelectedCount.Text);
            c += count;
            if (c > 0)
            {
                bdSelectedCount.Visibility = Visibility.Visible;
            }
            else
            {
                bdSelectedCount.Visibility = Visibility.Collapsed;
            }
            txtSelectedCount.Text = c.ToString();

            if (count > 0)
            {
                sb.Begin(this);
            }
        }

        /// <summary>
        /// 是否允许文件格式
        /// </summary>
        /// <param name="FileExtions"></param>
        /// <returns></returns>
        private FileObjectType GetFileType(string FileExtions)
        {
            // Matches extensions regardless of case, because the input is upper-cased again here:
            // .jpeg and .JPG both give Picture, .mp4 gives Video, .swf gives Flash and .wav gives
            // Music. Anything else, including .gif, gives Other, for which the drop handler
            // inserts nothing.
            switch (FileExtions.ToUpper())
            {
                case ".JPG":
                case ".JPEG":
                case ".PNG":
                case ".BMP":
                    return FileObjectType.Picture;

                case ".AVI":
                case ".MPG":
                case ".3GP":
                case ".MOV":
                case ".WMV":
                case ".MP4":
                    return FileObjectType.Video;

                case ".SWF":
                    return FileObjectType.Flash;

                case ".MP3":
                case ".WAV":
                case ".MIDI":
                    return FileObjectType.Music;

                default:
                    return FileObjectType.Other;
            }
        }
    }
}
