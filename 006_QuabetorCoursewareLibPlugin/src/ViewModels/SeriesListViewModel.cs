/*
 * Shows a paged, infinitely scrolling list of course series in a WPF window, loaded from a web
 * API. The window's loaded command stores the window, hooks its scroll viewer and calls Init,
 * which fetches the first page on a worker task. Scrolling to the bottom advances startNum by one
 * page and fetches again. FilterType picks the hot or studio loader, and both loaders update
 * SeriesList on the window's dispatcher. isLoading and the shared ConfigBase cancellation token
 * keep overlapping or stale loads from adding rows.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.Views;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    public class SeriesListViewModel : ViewModelBase
    {
        #region 字段
        /// <summary>
        /// Set only by the loaded command; every handler and loader reads the window's controls
        /// through it, so nothing may run before that command.
        /// </summary>
        private SeriesListWindow seriesListWindow;
        private EJiangSprocketProgressBar ejiangProgressBar;
        /// <summary>
        /// 开始数
        /// </summary>
        private int startNum = 0;
        /// <summary>
        /// 页数
        /// </summary>
        private int onePageNum = ConfigBase.OnePageCount;
        /// <summary>
        /// Set just before a scroll-triggered fetch starts and cleared in its continuation, so a
        /// second bottom-hit during a fetch starts no duplicate request.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// 系列课程model
        /// </summary>
        private ObservableCollection<CourseSeriesListModel> seriesList;
        #endregion

        #region 属性
        /// <summary>
        /// 系列课程list
        /// </summary>
        public ObservableCollection<CourseSeriesListModel> SeriesList
        {
            get => seriesList;
            set
            {
                seriesList = value;
                this.RaisePropertyChanged(nameof(SeriesList));
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 系列课程列表窗体加载命令
        /// </summary>
        public ICommand SeriesListWindowLoadedCommand => new RelayCommand<object>(x =>
        {
            // The command parameter must be the SeriesListWindow itself, or the cast throws.
            seriesListWindow = (SeriesListWindow)x;
            ejiangProgressBar = (EJiangSprocketProgressBar)seriesListWindow.FindName("ejiangProgressBar");
            //注册滚轮事件
            seriesListWindow.scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            // The first fetch runs only after the window, progress bar and scroll handler are in
            // place, because the loaders read seriesListWindow.
            Init();
        });

        /// <summary>
        /// 打开系列课程细节界面的命令
        /// </summary>
        public ICommand OpenSeriesDetailCommand => new RelayCommand<object>(x =>
        {
            // The parameter must be a CourseSeriesListModel; only its Id goes to the detail
            // window.
            CourseSeriesListModel selected = (CourseSeriesListModel)x;
            SeriesDetailWindow seriesDetailWindow = new SeriesDetailWindow(selected.Id)
            {
                Owner = seriesListWindow
            };
            // Show opens the detail window without blocking, so several can be open at once, each
            // owned by the list window.
            seriesDetailWindow.Show();
        });
        #endregion

        #region 事件处理
        /// <summary>
        /// 滚轮滚动时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer obj = (ScrollViewer)sender;
            bool isArrivedBottom = false;
            var verticalOffset = obj.VerticalOffset;
            var viewportHeight = obj.ViewportHeight;
            var extentHeight = obj.ExtentHeight;
            //已经到底部了
            if (verticalOffset != 0)
            {
                // The bottom is reached when offset plus viewport equals the full extent, e.g.
                // extent 1000, viewport 400, offset 600. A difference of under one unit still
                // counts, so fractional layout sizes reach the bottom too.
                if (Math.Abs(verticalOffset + viewportHeight - extentHeight) < 1)
                {
                    isArrivedBottom = true;
                }
                else
                {
                    isArrivedBottom = false;
                }
            }
            else
            {
                // An offset of 0 never counts as the bottom, so a list that fits entirely in the
                // viewport does not load more pages.
                isArrivedBottom = false;
            }
            // ExtentHeightChange is non-zero when the scroll event comes from the content growing,
            // such as rows being appended, so those events start no new load.
            if (isArrivedBottom && e.ExtentHeightChange == 0 && !isLoading)
            {
                seriesListWindow.spSprocket.Visibility = Visibility.Visible;
                seriesListWindow.txtNoData.Visibility = Visibility.Hidden;

                // Pages are inclusive index ranges: with a page size of 20, the first page is 0 to
                // 19 and this step makes the next request 20 to 39.
                startNum += onePageNum;
                isLoading = true;
                // FilterType 0 loads hot series and 1 loads studio series; any other value fetches
                // nothing, but startNum has still advanced.
                Task.Factory.StartNew(() =>
                {
                    //热门课程系列，存在则追加
                    if (seriesListWindow.FilterType == 0)
                    {
                        LoadHotSeriesList();
                    }
                    else if (seriesListWindow.FilterType == 1)//工作室课程，存在则追加
                    {
                        LoadStudioSeriesList();
                    }
                }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
                {
                    // Cleared whether the fetch succeeded, failed or was cancelled, so a failed
                    // page does not block later scrolling.
                    isLoading = false;
                    // Only a failed or cancelled fetch hides the spinner here; after a successful
                    // later-page fetch, the loader hides it on the UI thread.
                    if (t.Exception != null || t.IsCanceled)
                    {
                        seriesListWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                        {
                            seriesListWindow.spSprocket.Visibility = Visibility.Hidden;
                        }));
                    }
                });
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Resets the shared token before the first fetch, so a cancellation requested earlier
            // does not stop this window's load.
            ConfigBase.ResetCancellationTokenSource();
            Task.Factory.StartNew(() => {
                //热门课程系列，存在则追加
                if (seriesListWindow.FilterType == 0)
                {
                    LoadHotSeriesList();
                }
                else if (seriesListWindow.FilterType == 1)//工作室课程，存在则追加
                {
                    LoadStudioSeriesList();
                }
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                //中断进度条转动
                seriesListWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    // Runs after the first fetch whatever its outcome, so the initial progress bar
                    // stops even on error or cancellation.
                    ejiangProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// 载入热门课程系列
        /// </summary>
        private void LoadHotSeriesList()
        {
            // startNum and onePageNum define an inclusive range, e.g. 0 + 20 - 1 = 19.
            int endNum = startNum + onePageNum - 1;
            var param = new Dictionary<string, string>();
            param.Add("teacherId", ConfigBase.TeacherId);
            param.Add("startNum", startNum.ToString());
            param.Add("endNum", endNum.ToString());
            // A null response leaves courseSeriesList null, so no rows are added; on a later page,
            // the no-data text is shown.
            object json = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetHotCourseSeriesList, param);
            List<CourseSeriesListModel> courseSeriesList = null;
            if (json != null)
            {
                courseSeriesList = JsonHelper.ToObject<List<CourseSeriesListModel>>(json.ToString());
            }
            // Invoke blocks the worker until the UI update finishes, so the task's continuation
            // runs only after the rows are added.
            seriesListWindow.lstSeries.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                // The first page creates the collection. A later page leaves the rows in place and
                // appends to them.
                if (SeriesList == null)
                {
                    SeriesList = new ObservableCollection<CourseSeriesListModel>();
                }
                else if(startNum == 1)
                {
                    // The list is cleared only when startNum is exactly 1; other start values keep
                    // the existing rows.
                    SeriesList.Clear();
                }
                else
                {
                    // Reached for pages after the first: the spinner is hidden, and an empty or
                    // missing page shows the no-data text instead of adding rows.
                    seriesListWindow.spSprocket.Visibility = Visibility.Hidden;
                    //载入最后一页，没有数据，直接显示无数据提示
                    if (courseSeriesList == null || courseSeriesList.Count == 0)
                    {
                        seriesListWindow.txtNoData.Visibility = Visibility.Visible;
                    }
                }
                if (courseSeriesList != null)
                {
                    foreach (var seriesSeriesListModel in courseSeriesList)
                    {
                        // The cancellation token is checked before each row, so a cancel requested
                        // mid-page stops adding at once and keeps the rows already added.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            SeriesList.Add(seriesSeriesListModel);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// 载入工作室课程系列
        /// </summary>
        private void LoadStudioSeriesList()
        {
            int endNum = startNum + onePageNum - 1;
            var param = new Dictionary<string, string>();
            // Same paging as the hot loader, plus the window's StudioId to limit the results to
            // one studio.
            param.Add("studioId", seriesListWindow.StudioId);
            param.Add("teacherId", ConfigBase.TeacherId);
            param.Add("startNum", startNum.ToString());
            param.Add("endNum", endNum.ToString());
            object json = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetStudioSeriesList, param);
            List<CourseSeriesListModel> courseSeriesList = null;
            if (json != null)
            {
                courseSeriesList = JsonHelper.ToObject<List<CourseSeriesListModel>>(json.ToString());
            }
            // BeginInvoke only queues the update and returns, so the task's continuation can clear
            // isLoading before these rows are added.
            seriesListWindow.lstSeries.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (SeriesList == null)
                {
                    SeriesList = new ObservableCollection<CourseSeriesListModel>();
                }
                else if (startNum == 1)
                {
                    SeriesList.Clear();
                }
                else
                {
                    seriesListWindow.spSprocket.Visibility = Visibility.Hidden;
                    //载入最后一页，没有数据，直接显示无数据提示
                    if (courseSeriesList == null || courseSeriesList.Count == 0)
                    {
                        seriesListWindow.txtNoData.Visibility = Visibility.Visible;
                    }
                }

                if (courseSeriesList != null)
                {
                    foreach (var seriesSeriesListModel in courseSeriesList)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            SeriesList.Add(seriesSeriesListModel);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }
        #endregion
    }
}
