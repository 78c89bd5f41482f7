/*
 * Lets the user set the current slide's background in the bound presentation, either from a color
 * picker or by double-clicking an entry in a server-supplied list. The Loaded handler takes the
 * presentation from DataContext and wires the picker and list handlers there. LoadBackgroundList
 * first shows the cached list, then fetches a fresh one and replaces the shown list only if its
 * JSON text differs from the cached text. Choosing a list entry other than the "0" placeholder
 * opens a download window, and its completion handler applies the downloaded file.
 * CoursewareChanged is raised after a color pick and after a finished download.
 */
using Growing.Authorware;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// BackgroundView.xaml 的交互逻辑
    /// </summary>
    public partial class BackgroundView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// 当前操作文档
        /// </summary>
        private Growing.Authorware.Presentation document;

        /// <summary>
        /// 构造函数
        /// </summary>
        public BackgroundView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(BackgroundView_Loaded);
        }

        /// <summary>
        /// 使用颜色选择器选取颜色时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // Changes are ignored while no slide is selected; document is assigned in Loaded, so
            // this handler relies on Loaded having run first.
            if (document.CurrentSlide != null)
            {
                // Each change reported by the picker produces its own background update and its
                // own CoursewareChanged notification.
                document.SetSlideBackground(new Authorware.Models.BrushModel(new SolidColorBrush(e.NewValue)));
                OnCoursewareChanged();
            }
        }

        /// <summary>
        /// 双击背景列表中选项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lboxBackground_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.CaptureMouse();
            if (lboxBackground.SelectedItem != null && document.CurrentSlide != null)
            {
                BackgroundListModel background = lboxBackground.SelectedItem as BackgroundListModel;
                // Id "0" is the "无" placeholder that LoadBackgroundList puts at the top of the
                // list; it resets the slide to plain white and needs no download.
                if (background.Id == "0")
                {
                    document.SetSlideBackground(new Authorware.Models.BrushModel(System.Windows.Media.Brushes.White));
                }
                else
                {
                    string serverFileName = background.Background;
                    string fileName = System.IO.Path.GetFileName(background.Background);
                    // The local cache path keeps only the file name of the server path, so
                    // "x/bg/sea.jpg" becomes CacheRootDirectory\Backgrounds\sea.jpg, and entries
                    // with the same file name share one local file.
                    string localFileName = System.IO.Path.Combine(ConfigBase.CacheRootDirectory, "Backgrounds", fileName);
                    FileDownloadModel fdm = new FileDownloadModel()
                    {
                        Id = background.Id,
                        Name = background.BackgroundName,
                        LocalFilePath = localFileName,
                        ServerFilePath = serverFileName
                    };
                    // The window is shown modelessly, so this handler returns at once and the
                    // background is applied later in FileDownloadWindow_DownloadComplated or
                    // reported in FileDownloadWindow_DownloadError.
                    FileDownloadWindow win = new FileDownloadWindow(fdm);
                    win.DownloadComplated += new FileDownloadWindow.DownloadComplatedHandler(FileDownloadWindow_DownloadComplated);
                    win.DownloadError += new EventHandler(FileDownloadWindow_DownloadError);
                    win.Owner = Window.GetWindow(this);
                    win.Show();
                }
            }
            this.ReleaseMouseCapture();
        }

        /// <summary>
        /// 下载错误
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileDownloadWindow_DownloadError(object sender, EventArgs e)
        {
            // A failed download leaves the slide background unchanged and only shows the
            // "LoadError" text from the application resources.
            GrowingMessageBox.Show(Window.GetWindow(this), App.Current.Resources["LoadError"].ToString());
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileDownloadWindow_DownloadComplated(object sender, List<FileDownloadModel> files)
        {
            // Only files[0] is used, since the window was created for a single model; the brush
            // keeps the id, both paths and the FromNet source type.
            document.SetSlideBackground(new Authorware.Models.BrushModel(files[0].Id, files[0].LocalFilePath, files[0].ServerFilePath, Authorware.Core.SourceTypes.FromNet));
            OnCoursewareChanged();
        }

        #region 触屏事件处理

        private void lBoxItem_TouchDown(object sender, TouchEventArgs e)
        {
            this.CaptureTouch(e.TouchDevice);
        }

        private void lBoxItem_TouchUp(object sender, TouchEventArgs e)
        {
            this.ReleaseTouchCapture(e.TouchDevice);
        }

        #endregion

        #region 事件处理

        private void BackgroundView_Loaded(object sender, RoutedEventArgs e)
        {
            // A precondition: DataContext must hold a Presentation when the view loads, because
            // every handler below dereferences document.
            document = this.DataContext as Authorware.Presentation;

            colorPicker.SelectedColorChanged += new RoutedPropertyChangedEventHandler<Color>(colorPicker_SelectedColorChanged);
            lboxBackground.MouseDoubleClick += new MouseButtonEventHandler(lboxBackground_MouseDoubleClick);
        }

        #endregion

        #region 加载背景列表

        /// <summary>
        /// 加载课件背景列表
        /// </summary>
        public void LoadBackgroundList()
        {
            // The overlay stays visible across the whole chain and is hidden only by its last
            // step.
            bdLayer.Visibility = Visibility.Visible;
            // The chain reads the cache, shows the cached list, requests the server, then shows
            // the server list if it changed; continuations run off the UI thread, so each UI
            // update goes through Dispatcher.BeginInvoke.
            Task.Factory.StartNew<ReturnDicModel>(() =>
            {
                string result = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetBackgroundList, null);
                List<BackgroundListModel> backgroundList = new List<BackgroundListModel>();
                if (!string.IsNullOrEmpty(result))
                {
                    backgroundList = JsonHelper.ToObject<List<BackgroundListModel>>(result);
                }

                // The placeholder is inserted even when the cache is empty, so the list always has
                // at least the "无" entry.
                backgroundList.Insert(0, new BackgroundListModel() { Id = "0", BackgroundName = "无" });
                return new ReturnDicModel(backgroundList, result, false);
            }).ContinueWith((t) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (t.Exception == null && t.Result != null)
                        lboxBackground.ItemsSource = t.Result.Vaule as List<BackgroundListModel>;
                }));
                // If the cache step faulted, reading t.Result throws and faults this step; the
                // next step checks t.Exception before touching t.Result, so it still runs.
                return t.Result;
            }).ContinueWith<ReturnDicModel>((t) =>
            {
                // This call goes to the server, unlike GetCache above, and its result is used as
                // JSON text through ToString.
                object imageList = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetBackgroundList, null);
                List<BackgroundListModel> backgroundList = new List<BackgroundListModel>();
                backgroundList.Insert(0, new BackgroundListModel() { Id = "0", BackgroundName = "无" });
                if (imageList != null)
                {
                    // IsSameWithCache compares raw JSON strings, so any textual difference, such
                    // as whitespace, counts as a change. This list keeps the "无" entry at the top.
                    backgroundList.AddRange(JsonHelper.ToObject<List<BackgroundListModel>>(imageList.ToString()));
                    // IsSameWithCache is true only when the cache step succeeded and its JSON text
                    // equals the server text.
                    return new ReturnDicModel(backgroundList, imageList.ToString(), t.Exception == null && t.Result != null && imageList.ToString() == t.Result.JsonValue ? true : false);
                }
                else
                {
                    // A null result makes the final step show the load error, even if the cached
                    // list is already on screen.
                    return null;
                }
            }).ContinueWith((t) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bdLayer.Visibility = Visibility.Collapsed;
                    if (t.Exception == null && t.Result != null)
                    {
                        // When the server list matches the cache, ItemsSource is left as it is, so
                        // the list bound from the cache and its selection stay put.
                        if (!t.Result.IsSameWithCache)
                        {
                            List<BackgroundListModel> backgroundList = t.Result.Vaule as List<BackgroundListModel>;
                            lboxBackground.ItemsSource = backgroundList;
                        }
                    }
                    else
                    {
                        GrowingMessageBox.Show(Window.GetWindow(this), App.Current.Resources["LoadError"].ToString());
                    }
                }));
            });
        }

        #endregion

        #region 背景文档已经变化

        /// <summary>
        /// 课件已经改变的委托
        /// </summary>
        /// <param name="sender"></param>
        public delegate void CoursewareChangedHandler(object sender);

        /// <summary>
        /// 课件已经改变的事件
        /// </summary>
        public event CoursewareChangedHandler CoursewareChanged;

        public void OnCoursewareChanged()
        {
            // The null check lets the view raise the event when nothing is subscribed; subscribers
            // receive this view as sender.
            if (CoursewareChanged != null)
                CoursewareChanged(this);
        }

        #endregion

    }
}
