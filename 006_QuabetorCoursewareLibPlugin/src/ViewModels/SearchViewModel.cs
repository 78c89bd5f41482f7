/*
 * Drives a search window: a keyword search first fetches filter options (source, grade, subject),
 * then a paged course list that grows as the user scrolls to the bottom. The loaded command must
 * run first, because it stores the window and progress bar that every later step dereferences.
 * Fresh loads restart paging at row 1 and replace ConfigBase's cancellation token source before
 * starting background work. A load still running from an older request compares its captured token
 * source with the current one and stops adding rows once they differ. Other commands open detail
 * or homepage windows and toggle a follow through the API, updating counts on the UI thread.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.Views;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    /// <summary>
    /// Holds the paging counter and selected filters that are shared between UI-thread commands and
    /// the background loading tasks.
    /// </summary>
    public class SearchViewModel : ViewModelBase
    {
        #region 变量
        /// <summary>
        /// Assigned only by SearchWindowLoadedCommand; the loaders and most commands use it without
        /// a null check.
        /// </summary>
        private SearchWindow searchWindow;
        private EJiangSprocketProgressBar ejiangProgressBar;
        /// <summary>
        /// 1-based row number where the next requested page starts. Fresh loads set it to 1, and
        /// each scroll-triggered page adds onePageNum to it.
        /// </summary>
        private int startNum = 1;
        private int onePageNum = ConfigBase.OnePageCount;
        /// <summary>
        /// Set to true before a scroll-triggered page load starts and back to false in that task's
        /// continuation, so only one such load runs at a time.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// LoadCoursewareList sends no request while any of these three selections is null.
        /// </summary>
        private DicModel selectedSource = null;
        private DicModel grade = null;
        private DicModel subject = null;
        #endregion

        #region 属性
        public DicModel SelectedSource
        {
            get { return selectedSource; }
            set { selectedSource = value; RaisePropertyChanged("SelectedSource"); }
        }
        public DicModel SelectedGrade
        {
            get { return grade; }
            set { grade = value; RaisePropertyChanged("SelectedGrade"); }
        }
        public DicModel SelectedSubject
        {
            get { return subject; }
            set { subject = value; RaisePropertyChanged("SelectedSubject"); }
        }

        private SearchResultModel searchResult;
        /// <summary>
        /// 搜索结果
        /// 资源
        /// 年级
        /// 课程
        /// </summary>
        public SearchResultModel SearchResult
        {
            get { return searchResult; }
            set { searchResult = value; RaisePropertyChanged("SearchResult"); }
        }



        private ObservableCollection<CourseListModel> coursewareList;
        /// <summary>
        /// 推荐课件列表
        /// </summary>
        public ObservableCollection<CourseListModel> CoursewareList
        {
            get { return coursewareList; }
            set { coursewareList = value;RaisePropertyChanged("CoursewareList"); }
        }

        private string searchContent;
        /// <summary>
        /// 搜索内容
        /// </summary>
        public string SearchContent
        {
            get { return searchContent; }
            set { searchContent = value; RaisePropertyChanged("SearchContent"); }
        }
        #endregion

        #region Command
        /// <summary>
        /// 页面Loaded事件
        /// </summary>
        public ICommand SearchWindowLoadedCommand
        {
            // Each get creates a new RelayCommand, and its parameter must be the SearchWindow
            // itself or the cast throws.
            get { return new RelayCommand<object>(x =>
            {
                searchWindow = (SearchWindow)x;
                ejiangProgressBar = (EJiangSprocketProgressBar)searchWindow.FindName("ejiangProgressBar");
                searchWindow.scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                //页面初始化
                Init();
            }); }
        }
        /// <summary>
        /// 搜索按钮
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Blank or whitespace-only text does nothing. Otherwise paging restarts at row
                    // 1, and Init reloads both the filter options and the list, which resets each
                    // filter to its first option.
                    if (!string.IsNullOrWhiteSpace(SearchContent))
                    {
                        startNum = 1;
                        Init();
                    }
                });
            }
        }
        /// <summary>
        /// 切换筛选条件
        /// </summary>
        public ICommand SwitchFilterCommand { get { return new RelayCommand<object>(x =>
        {
            // Only IsSelected is set on the clicked option; SelectedSource, SelectedGrade and
            // SelectedSubject are not assigned here, so the reload uses whatever values they
            // currently hold.
            DicModel model = (DicModel)x;
            model.IsSelected = true;
            startNum = 1;
            // A new token source makes any earlier LoadCoursewareList still running see a
            // different ConfigBase.CancellationToken and stop adding items. The new load starts at
            // row 1, so it clears the list first.
            ConfigBase.ResetCancellationTokenSource();
            Task.Factory.StartNew(LoadCoursewareList,ConfigBase.CancellationToken.Token);

        }); }
        }

        /// <summary>
        /// 打开详细框
        /// </summary>
        public ICommand OpenDetailCommand { get { return new RelayCommand<object>(x =>
        {
            //如果是系列
            CourseListModel course = (CourseListModel)x;
            // An IsSeries value of 1 opens a non-modal series window; any other value opens the
            // course detail window modally.
            if (course.IsSeries == 1)
            {
                SeriesDetailWindow seriesDetailWindow = new SeriesDetailWindow(course.Id);
                seriesDetailWindow.Owner = searchWindow;
                seriesDetailWindow.Show();
            }
            else {
                //打开详细框
                CourseDetailWindow courseDetailWindow = new CourseDetailWindow(course.Id);
                courseDetailWindow.Owner = searchWindow;
                // The list reloads from row 1 under a fresh token source only when the dialog
                // returns true.
                if (courseDetailWindow.ShowDialog().Value)
                {
                    //刷新页面
                    startNum = 1;
                    ConfigBase.ResetCancellationTokenSource();
                    Task.Factory.StartNew(LoadCoursewareList, ConfigBase.CancellationToken.Token);
                }
            }
        }); }

        }

        /// <summary>
        /// 打开作者个人主页
        /// </summary>
        public ICommand OpenPageInfoCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    //判断是单位还是老师
                    string id = string.Empty;
                    // When the parameter is neither model type, id stays empty and type stays 0,
                    // and the homepage window still opens with those values.
                    int type = 0;
                    if (x is AuthorModel)
                    {
                        AuthorModel authorModel = (AuthorModel)x;
                        id = authorModel.AuthorId;
                        type = authorModel.AuthorType;
                    }
                    else if (x is FollowListModel) {
                        FollowListModel follow = (FollowListModel)x;
                        id = follow.Id;
                        type = follow.FollowType;
                    }
                    PersonalHomeWindow personalHomeWindow = new PersonalHomeWindow(id, type);
                    personalHomeWindow.Owner = searchWindow;
                    personalHomeWindow.Show();
                });
            }
        }


        /// <summary>
        /// 关注
        /// </summary>
        public ICommand FollowCommand { get {

                return new RelayCommand<object>(x =>
                {
                    //判断该老师是否已关注，未关注关注，已关注取消
                    FollowListModel follow = (FollowListModel)x;
                    // The task is built unstarted so that the continuation can be attached before
                    // task.Start runs it.
                    Task<bool> task = null;
                    // An IsFollow of 0 means not followed, so a follow request is built; any other
                    // value sends an unfollow request.
                    if (follow.IsFollow == 0)
                    {
                        task = new Task<bool>(() =>
                        {
                            AddFollowModel model = new AddFollowModel
                        {
                            Id = Guid.NewGuid().ToString(),
                            AdderId = ConfigBase.TeacherId,
                            FollowId = follow.Id,
                            FollowType = follow.FollowType
                        };
                            object obj = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddFollow, JsonHelper.ToJson(model), null);
                            bool result = false;
                            // A null response counts as failure; otherwise the response goes
                            // through Convert.ToBoolean to give the result.
                            if (obj != null)
                            {
                                result = Convert.ToBoolean(obj);
                            }
                            return result;
                        });
                                               
                    }
                    else {
                        task = new Task<bool>(() =>
                        {
                            DelFollowModel model = new DelFollowModel
                            {
                                TeacherId = ConfigBase.TeacherId,
                                FollowId = follow.Id
                            };
                            object obj = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelFollow, JsonHelper.ToJson(model), null);
                            bool result = false;
                            if (obj != null)
                            {
                                result = Convert.ToBoolean(obj);
                            }
                            return result;
                        });


                    }

                    // The continuation runs off the UI thread, so follow state and message boxes
                    // are updated through the window's Dispatcher. IsFollow still holds its
                    // pre-request value here, because it changes only below on success.
                    task.ContinueWith(t =>
                    {
                        searchWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (t.Result)
                            {
                                // On success the flag flips and FollowNum moves by one. For
                                // example, not followed with 10 followers becomes followed with
                                // 11.
                                if (follow.IsFollow == 0)
                                {
                                    follow.IsFollow = 1;
                                    follow.FollowNum++;
                                }
                                else
                                {
                                    follow.IsFollow = 0;
                                    follow.FollowNum--;
                                }
                            }
                            else
                            {
                                // On failure the follow state is left unchanged, and the message
                                // shown depends on which action was attempted.
                                if (follow.IsFollow == 0)
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["FollowFail"].ToString());
                                }
                                else {
                                    EJiangMessageBox.Show(Application.Current.Resources["CancelFollowFail"].ToString());
                                }
                            }
                        }));
                    });

                    task.Start();

                });
            } }
        #endregion

        #region 方法
        /// <summary>
        /// 滚动条滚动事件
        /// </summary>
        void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollviewer = (ScrollViewer)sender;
            Boolean b = false;
            var offset = scrollviewer.VerticalOffset;
            var viewport = scrollviewer.ViewportHeight;
            var extent = scrollviewer.ExtentHeight;

            if (offset != 0)
            {
                // "At the bottom" means the offset plus the viewport height equals the extent
                // height within under one unit. The offset != 0 check above keeps a list that fits
                // without scrolling, or sits at the top, from counting as the bottom.
                if (Math.Abs(offset + viewport - extent) < 1)
                {
                    //这个表示滚动条到了底部
                    b = true;
                }
                else
                {
                    b = false;
                }
            }
            else
            {
                b = false;
            }

            //判断滚动到底
            if (b && e.ExtentHeightChange == 0 && !isLoading)
            {
                searchWindow.spSprocket.Visibility = Visibility.Visible;
                searchWindow.txtNoData.Visibility = Visibility.Hidden;
                // Moves to the next page. For example, with OnePageCount 20, startNum goes from 1
                // to 21.
                startNum += onePageNum;
                isLoading = true;
                // Reuses the current token source instead of replacing it, so the appended page
                // still counts as current. The continuation clears isLoading however the load
                // ended.
                Task.Factory.StartNew(LoadCoursewareList, ConfigBase.CancellationToken.Token).ContinueWith(t => isLoading = false);
            }
        }

        /// <summary>
        /// 初始化窗口
        /// </summary>
        private void Init()
        {
            // Shown here and hidden by the last continuation. The chain runs in order: filter
            // options, then the list, then hiding the bar.
            ejiangProgressBar.Visibility = Visibility.Visible;
            // The last continuation takes no token, so it runs however the earlier steps ended and
            // the bar is hidden even when the list load is cancelled.
            ConfigBase.ResetCancellationTokenSource();
            Task.Factory.StartNew(LoadSearchResult, ConfigBase.CancellationToken.Token)
                .ContinueWith(t => LoadCoursewareList(), ConfigBase.CancellationToken.Token)
                .ContinueWith(t => {
                    searchWindow.Dispatcher.Invoke(new Action(() => {
                        ejiangProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
        }


        /// <summary>
        /// 加载搜索结果
        /// </summary>
        private void LoadSearchResult()
        {
            // Runs on a background thread and sends the search text and the teacher id.
            Dictionary<string, string> searchDic = new Dictionary<string, string>();
            searchDic.Add("searchContent", SearchContent);
            searchDic.Add("teacherId", ConfigBase.TeacherId);
            object obj = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSearchResult, searchDic);
            // A null response leaves model null, and then nothing in the view model changes.
            SearchResultModel model = null;
            if (obj != null)
            {
                model = JsonHelper.ToObject<SearchResultModel>(obj.ToString());
            }

            // Invoke blocks until the UI thread has applied the result, so the LoadCoursewareList
            // continuation that follows sees the new filter selections.
            searchWindow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => {
                if (model != null)
                {
                    SearchResult = model;

                    // Each filter defaults to the first entry of its list and is marked selected.
                    // A missing or empty list keeps the previous selection, which can still be
                    // null and then blocks the list load.
                    if (model.CourseSourceList != null && model.CourseSourceList.Count > 0)
                    {
                        SelectedSource = model.CourseSourceList[0];
                        SelectedSource.IsSelected = true;
                    }

                    if (model.CourseGradeList != null && model.CourseGradeList.Count > 0)
                    {
                        SelectedGrade = model.CourseGradeList[0];
                        SelectedGrade.IsSelected = true;
                    }

                    if (model.CourseSubjectList != null && model.CourseSubjectList.Count > 0)
                    {
                        SelectedSubject = model.CourseSubjectList[0];
                        SelectedSubject.IsSelected = true;
                    }
                }
            }));
            
        }

        /// <summary>
        /// 加载课件列表
        /// </summary>
        private void LoadCoursewareList() {
            // endNum is the last row of the requested range under the same 1-based numbering.
            // For example, startNum 21 with a page size of 20 gives endNum 40.
            int requestStartNum = startNum;
            // The start row and token source are captured up front because startNum and
            // ConfigBase's token source can change while the request is in flight.
            var requestTokenSource = ConfigBase.CancellationToken;
            // With a filter missing, nothing is fetched and neither the list nor the indicators
            // change.
            if (SelectedSource == null || SelectedGrade == null || SelectedSubject == null)
            {
                return;
            }
            int endNum = requestStartNum + onePageNum - 1;
            Dictionary<string, string> courseHomeDic = new Dictionary<string, string>();
            courseHomeDic.Add("searchContent", SearchContent);
            courseHomeDic.Add("teacherId", ConfigBase.TeacherId);
            courseHomeDic.Add("sourceType", SelectedSource.Id);
            courseHomeDic.Add("gradeId", SelectedGrade.Id);
            courseHomeDic.Add("subjectId", SelectedSubject.Id);
            courseHomeDic.Add("startNum", requestStartNum.ToString());
            courseHomeDic.Add("endNum", endNum.ToString());
            // The request asks for the captured row range with the current search text and filter
            // ids. A null response leaves list null.
            object obj = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSearchCourseList, courseHomeDic);
            List<CourseListModel> list = null;
            if (obj != null)
            {
                list = JsonHelper.ToObject<List<CourseListModel>>(obj.ToString());
            }

            // Collection changes must happen on the UI thread, so the result is applied through
            // the list control's dispatcher.
            searchWindow.lsCourseware.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                // The very first load creates the collection and simply appends the rows.
                if (CoursewareList == null)
                {
                    CoursewareList = new ObservableCollection<CourseListModel>();
                }
                else
                {
                    // The list is cleared only for a first-page request whose token source is
                    // still current. Scroll pages, and first-page requests that have been
                    // superseded, take the else branch.
                    if (requestStartNum == 1 && requestTokenSource == ConfigBase.CancellationToken)
                    {
                        CoursewareList.Clear();
                    }
                    else
                    {
                        // This branch hides the paging spinner and shows the no-data text when the
                        // page came back null or empty.
                        searchWindow.spSprocket.Visibility = Visibility.Hidden;
                        if (list == null || list.Count == 0)
                        {
                            searchWindow.txtNoData.Visibility = Visibility.Visible;
                        }
                    }
                }

                if (list != null)
                {
                    foreach (var item in list)
                    {
                        // Adding stops as soon as the token source this request started with
                        // reports cancellation or has been replaced, so a page from an older
                        // request stops filling the list.
                        if (requestTokenSource == ConfigBase.CancellationToken && !requestTokenSource.IsCancellationRequested)
                        {
                            CoursewareList.Add(item);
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
