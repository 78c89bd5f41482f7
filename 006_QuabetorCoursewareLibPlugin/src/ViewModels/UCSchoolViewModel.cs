/*
 * Backs a school courseware page: it loads filter options, a paged course list, a course count,
 * recommendations and teacher contributions from the API, and binds them to a WPF view. The Loaded
 * command stores the view, hooks its scroll and sort-dropdown events, and calls Init, which
 * fetches the filter lists before the first page because the page request reads the selected
 * filters. Background tasks do the requests, and results are marshalled to the view's dispatcher.
 * ConfigBase.CancellationToken is shared by every load: it is reset before a fresh load and
 * cancelled when the view unloads. The fields startNum and isLoading carry the paging state
 * between scroll events.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.Views;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    public class UCSchoolViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by UCSchoolLoadedCommand; every loader and event handler uses it for its
        /// dispatcher and named child controls, so none may run before the view has loaded.
        /// </summary>
        private Quabetor.CoursewareLibPlugin.Views.UCSchool ucSchool;
        private EJiang.CustomControlLibrary.EJiangSprocketProgressBar ejiangProgressBar;

        /// <summary>
        /// One-based index of the first row of the page to request next; it is reset to 1 for a
        /// fresh load and advanced by one page per scroll to the bottom.
        /// </summary>
        int startNum = 1;
        /// <summary>
        /// Page size, read once when the view model is built.
        /// </summary>
        int onePageNum = ConfigBase.OnePageCount;
        /// <summary>
        /// Set when a scroll-triggered page request starts and cleared when its task ends, so
        /// repeated scroll events at the bottom start only one request.
        /// </summary>
        bool isLoading;

        #region 属性

        #region 学校推荐

        private ObservableCollection<CourseListModel> recommandList;

        /// <summary>
        /// 学校推荐
        /// </summary>
        public ObservableCollection<CourseListModel> RecommandList
        {
            get { return recommandList; }
            set { recommandList = value; RaisePropertyChanged("RecommandList"); }
        }

        #endregion 学校推荐

        #region 教师贡献

        private ObservableCollection<TeacherContributionModel> contributionList;

        /// <summary>
        /// 教师贡献
        /// </summary>
        public ObservableCollection<TeacherContributionModel> ContributionList
        {
            get { return contributionList; }
            set { contributionList = value; RaisePropertyChanged("ContributionList"); }
        }

        #endregion 教师贡献

        #region 课件列表

        private ObservableCollection<CourseListModel> coursewareList;

        /// <summary>
        /// 课件列表
        /// </summary>
        public ObservableCollection<CourseListModel> CoursewareList
        {
            get { return coursewareList; }
            set { coursewareList = value; RaisePropertyChanged("CoursewareList"); }
        }

        #endregion 课件列表

        #region 学段列表

        private List<DicModel> seriesList;

        /// <summary>
        /// 学段列表
        /// </summary>
        public List<DicModel> SeriesList
        {
            get { return seriesList; }
            // Assigning a non-null list also makes its first item the selection and marks it
            // selected, so the list is expected to hold at least one item.
            set
            {
                seriesList = value;
                RaisePropertyChanged("SeriesList");
                if (seriesList != null)
                {
                    SelectedSeries = seriesList[0];
                    SelectedSeries.IsSelected = true;
                }
            }
        }

        #endregion 学段列表

        #region 年级列表

        private List<DicModel> gradeList;

        /// <summary>
        /// 年级列表
        /// </summary>
        public List<DicModel> GradeList
        {
            get { return gradeList; }
            // Same pattern as SeriesList: the first grade becomes the selection, so a course
            // request made after this setter runs has a grade id to send.
            set
            {
                gradeList = value;
                RaisePropertyChanged("GradeList");
                if (gradeList != null)
                {
                    SelectedGrade = gradeList[0];
                    SelectedGrade.IsSelected = true;
                }
            }
        }

        #endregion 年级列表

        #region 学科列表

        private List<DicModel> subjectList;

        /// <summary>
        /// 学科列表
        /// </summary>
        public List<DicModel> SubjectList
        {
            get { return subjectList; }
            // Same pattern as SeriesList: the first subject becomes the selection and is marked
            // selected.
            set
            {
                subjectList = value;
                RaisePropertyChanged("SubjectList");
                if (subjectList != null)
                {
                    SelectedSubject = subjectList[0];
                    SelectedSubject.IsSelected = true;
                }
            }
        }

        #endregion 学科列表

        #region 排序方式列表

        private List<DicModel> orderTypeList;

        /// <summary>
        /// 排序方式列表
        /// </summary>
        public List<DicModel> OrderTypeList
        {
            get { return orderTypeList; }
            // The first sort option becomes SelectedOrderType, but unlike the other filter lists
            // its IsSelected flag is not set here.
            set
            {
                orderTypeList = value;
                RaisePropertyChanged("OrderTypeList");
                if (orderTypeList != null)
                {
                    SelectedOrderType = orderTypeList[0];
                }
            }
        }

        #endregion 排序方式列表

        #region 选中的排序方式

        private DicModel selectedOrderType;

        /// <summary>
        /// 选中的排序方式
        /// </summary>
        public DicModel SelectedOrderType
        {
            get { return selectedOrderType; }
            set { selectedOrderType = value; RaisePropertyChanged("SelectedOrderType"); }
        }

        #endregion 选中的排序方式

        #region 选中的学段

        private DicModel series = null;

        /// <summary>
        /// 选中的学段
        /// </summary>
        public DicModel SelectedSeries
        {
            get { return series; }
            set { series = value; RaisePropertyChanged("SelectedSeries"); }
        }

        #endregion 选中的学段

        #region 选中的年级

        private DicModel grade = null;

        /// <summary>
        /// 选中的年级
        /// </summary>
        public DicModel SelectedGrade
        {
            get { return grade; }
            set { grade = value; RaisePropertyChanged("SelectedGrade"); }
        }

        #endregion 选中的年级

        #region 选中的学科

        private DicModel subject = null;

        /// <summary>
        /// 选中的学科
        /// </summary>
        public DicModel SelectedSubject
        {
            get { return subject; }
            set { subject = value; RaisePropertyChanged("SelectedSubject"); }
        }

        #endregion 选中的学科

        #region 教师班级

        private TeacherClassModel currentClass;

        /// <summary>
        /// 教师班级
        /// </summary>
        public TeacherClassModel CurrentClass
        {
            get { return currentClass; }
            set { currentClass = value; RaisePropertyChanged("CurrentClass"); }
        }

        #endregion 教师班级

        #region 课件数量

        private int totalCount = 0;

        /// <summary>
        /// 课件数量
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set { totalCount = value; RaisePropertyChanged("TotalCount"); }
        }

        #endregion 课件数量

        #endregion 属性

        #region 命令

        #region 窗口加载命令

        /// <summary>
        /// 窗口加载命令
        /// </summary>
        public ICommand UCSchoolLoadedCommand
        {
            get
            {
                // Runs with the view passed as the parameter. Handlers are removed before they are
                // added, so a repeated Loaded event leaves each handler attached once.
                return new RelayCommand<Object>(x =>
                {
                    ucSchool = x as Quabetor.CoursewareLibPlugin.Views.UCSchool;
                    ucSchool.Unloaded += (sender, e) =>
                    {
                        // Cancelling the shared source stops the item-adding loops in the loaders,
                        // which check IsCancellationRequested before each Add.
                        ConfigBase.CancellationToken.Cancel();
                    };
                    ejiangProgressBar = (EJiang.CustomControlLibrary.EJiangSprocketProgressBar)ucSchool.FindName("ejiangProgressBar");

                    ucSchool.scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
                    ucSchool.cBoxOrderType.DropDownClosed -= CBoxOrderType_DropDownClosed;
                    ucSchool.cBoxOrderType.DropDownOpened -= CBoxOrderType_DropDownOpened;
                    ucSchool.scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                    ucSchool.cBoxOrderType.DropDownClosed += CBoxOrderType_DropDownClosed;
                    ucSchool.cBoxOrderType.DropDownOpened += CBoxOrderType_DropDownOpened;

                    Init();
                });
            }
        }

        #endregion 窗口加载命令

        #region 切换筛选条件命令

        /// <summary>
        /// 切换筛选条件命令
        /// </summary>
        public ICommand SwitchFilterCommand
        {
            get
            {
                // Marks the clicked filter item as selected, then reloads from the first page; the
                // ids sent come from SelectedSeries, SelectedGrade and SelectedSubject when the
                // request is built.
                return new RelayCommand<Object>(x =>
                {
                    DicModel d = x as DicModel;
                    d.IsSelected = true;
                    ReloadCoursewareList();
                });
            }
        }

        #endregion 切换筛选条件命令

        #region 打开课件详情命令

        /// <summary>
        /// 打开课件详情命令
        /// </summary>
        public ICommand OpenCourseDetailCommand
        {
            get
            {
                // The detail window is modal and owned by the window that hosts this view; the
                // list reloads only when ShowDialog returns true, and false or null leaves it as
                // it is.
                return new RelayCommand<Object>(x =>
                {
                    CourseListModel courseModel = x as CourseListModel;
                    CourseDetailWindow coursewareDetailsWindow =
                        new CourseDetailWindow(courseModel.Id);
                    coursewareDetailsWindow.Owner = Window.GetWindow(ucSchool);
                    if ((bool)coursewareDetailsWindow.ShowDialog())
                    {
                        ReloadCoursewareList();
                    }
                });
            }
        }

        #endregion 打开课件详情命令

        #region 打开个人主页命令

        /// <summary>
        /// 打开个人主页命令
        /// </summary>
        public ICommand OpenPageInfoCommand
        {
            get
            {
                // An AuthorModel supplies both the id and the user type; a
                // TeacherContributionModel supplies its id with user type 0; any other parameter
                // opens the window with an empty id and type 0. This window is shown modeless.
                return new RelayCommand<Object>(x =>
                {
                    string id = string.Empty;
                    int userType = 0;
                    if (x is AuthorModel)
                    {
                        AuthorModel author = x as AuthorModel;
                        id = author.AuthorId;
                        userType = author.AuthorType;
                    }
                    else if (x is TeacherContributionModel)
                    {
                        TeacherContributionModel contribution
                            = x as TeacherContributionModel;
                        id = contribution.Id;
                        userType = 0;
                    }
                    PersonalHomeWindow personalHomeWindow =
                        new PersonalHomeWindow(id, userType);
                    personalHomeWindow.Owner = Window.GetWindow(ucSchool);
                    personalHomeWindow.Show();
                });
            }
        }

        #endregion 打开个人主页命令

        #endregion 命令

        #region 滚动条滚动触发加载事件
        /// <summary>
        /// 滚动条滚动触发加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            Boolean flag = false;
            //可垂直滚动的偏移量
            var offset = scrollViewer.VerticalOffset;
            //可视的高度
            var viewheigth = scrollViewer.ViewportHeight;
            //总共的高度
            var extenheigth = scrollViewer.ExtentHeight;
            // A zero offset means the view is at the top, which is also the case when all content
            // fits without scrolling, so no page is requested then.
            if (offset != 0)
            {
                // Offset plus viewport is matched against extent within under one unit, so
                // fractional layout sizes reach the end too.
                if (Math.Abs(offset + viewheigth - extenheigth) < 1) //下滑为最底端
                {
                    // For example, offset 600.4, viewport 400 and extent 1000.6 give a gap of 0.2,
                    // which counts as the bottom.
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            else
            {
                flag = false;
            }
            // A non-zero ExtentHeightChange means the event came from the content growing, such as
            // appended items, not from the user scrolling, so it does not start a request.
            if (flag && e.ExtentHeightChange == 0 && !isLoading) //到底部
            {
                // Shows the footer loading indicator and hides the no-data text;
                // LoadCoursewareList hides the indicator again when the appended page arrives.
                ucSchool.spSprocket.Visibility = Visibility.Visible;
                ucSchool.txtNoData.Visibility = Visibility.Hidden;
                // With a page size of 10, the first scroll to the bottom moves startNum from 1 to
                // 11.
                startNum = startNum + onePageNum;
                isLoading = true;
                // ContinueWith runs even if the task is cancelled before it starts, so isLoading
                // is always cleared.
                Task.Factory.StartNew(LoadCoursewareList, ConfigBase.CancellationToken.Token).ContinueWith(t => isLoading = false);
            }
        }
        #endregion

        #region 排序方式改变事件

        /// <summary>
        /// Holds the sort option that was selected when the dropdown opened, for comparison when it
        /// closes.
        /// </summary>
        private DicModel order = null;

        private void CBoxOrderType_DropDownOpened(object sender, EventArgs e)
        {
            order = selectedOrderType;
        }

        private void CBoxOrderType_DropDownClosed(object sender, EventArgs e)
        {
            // A reload runs only when the selection differs from the one recorded on opening, so
            // closing the dropdown without a change sends no request.
            if (!selectedOrderType.Equals(order))
            {
                ejiangProgressBar.Visibility = Visibility.Visible;
                // This load starts again from the first page with a new token.
                ConfigBase.ResetCancellationTokenSource();
                startNum = 1;
                Task.Factory.StartNew(LoadCoursewareList).ContinueWith(t =>
                {
                    // The continuation runs on a worker thread, so the progress bar is hidden
                    // through the view's dispatcher.
                    ucSchool.Dispatcher.Invoke(new Action(() =>
                    {
                        ejiangProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
            }
        }

        #endregion 排序方式改变事件

        #region 方法

        #region 初始化

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // CurrentClass is copied from ConfigBase here; it is not loaded from the API.
            CurrentClass = ConfigBase.CurrentClass;
            // The token is reset first so that both the factory and every loader that reads
            // ConfigBase.CancellationToken use the same new source.
            ConfigBase.ResetCancellationTokenSource();
            TaskFactory taskFactory = new TaskFactory(ConfigBase.CancellationToken.Token);
            //等待前提任务完成开始
            Task prev1 = taskFactory.StartNew(() =>
            {
                // Child tasks are attached to prev1, so prev1 completes only once all four filter
                // loads have finished.
                TaskFactory prev = new TaskFactory(ConfigBase.CancellationToken.Token,
                    TaskCreationOptions.AttachedToParent, TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Default);
                Task a = prev.StartNew(LoadSeriesList);
                Task b = prev.StartNew(LoadGradeList);
                Task c = prev.StartNew(LoadSubjectList);
                Task d = prev.StartNew(LoadOrderTypeList);
                // The course list is requested after all four filter loads, because each filter
                // loader applies its list through a synchronous Dispatcher.Invoke, so the default
                // selections are set before the request reads them.
                prev.ContinueWhenAll(new[] { a, b, c, d }, t => LoadCoursewareList());
            });
            //不需要前提任务完成开始
            Task prev2 = taskFactory.StartNew(() =>
            {
                // These three loads do not depend on the filters, so they run alongside prev1;
                // they post their results with BeginInvoke, so their tasks may finish before the
                // view shows the data.
                TaskFactory nextChild = new TaskFactory(ConfigBase.CancellationToken.Token,
                    TaskCreationOptions.AttachedToParent, TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Default);
                nextChild.StartNew(LoadCoursewareCount);
                nextChild.StartNew(LoadRecommendList);
                nextChild.StartNew(LoadContributionList);
            });
            // Hides the full-view progress bar once both parent tasks have finished; this is
            // marshalled to the UI thread because the continuation runs on a worker thread.
            taskFactory.ContinueWhenAll(new[] { prev1, prev2 }, t =>
            {
                ucSchool.Dispatcher.Invoke(new Action(() =>
                {
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        #endregion 初始化

        #region 加载学段列表

        /// <summary>
        /// 加载学段列表
        /// </summary>
        private void LoadSeriesList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("teacherId", ConfigBase.TeacherId);
            Object data = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSchoolSeriesListForSelect, d);
            // The HTTP request runs on the worker thread, and only the list assignment runs on the
            // UI thread, because the setter raises PropertyChanged and picks the default
            // selection. A null response leaves the current list and selection unchanged.
            ucSchool.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                if (data != null)
                {
                    SeriesList = data.ToString().ToObject<List<DicModel>>();
                }
            }));
        }

        #endregion 加载学段列表

        #region 加载年级列表

        /// <summary>
        /// 加载年级列表
        /// </summary>
        private void LoadGradeList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("teacherId", ConfigBase.TeacherId);
            // isContainAll is sent as "true" for grades and subjects but not for series.
            d.Add("isContainAll", "true");
            Object data = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetGradeListForSelect, d);
            ucSchool.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                if (data != null)
                {
                    GradeList = data.ToString().ToObject<List<DicModel>>();
                }
            }));
        }

        #endregion 加载年级列表

        #region 加载学科列表

        /// <summary>
        /// 加载学科列表
        /// </summary>
        private void LoadSubjectList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("teacherId", ConfigBase.TeacherId);
            d.Add("isContainAll", "true");
            Object data = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSubjectListForSelect, d);
            ucSchool.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                if (data != null)
                {
                    SubjectList = data.ToString().ToObject<List<DicModel>>();
                }
            }));
        }

        #endregion 加载学科列表

        #region 加载排序方式列表

        /// <summary>
        /// 加载排序方式列表
        /// </summary>
        private void LoadOrderTypeList()
        {
            // Built locally with no request. The ids "0" and "1" are sent as orderType by
            // LoadCoursewareList, and the first option is the default.
            List<DicModel> list = new List<DicModel>();
            list.Add(new DicModel { Id = "0", DisplayName = "时间倒序" });
            list.Add(new DicModel { Id = "1", DisplayName = "时间正序" });
            ucSchool.Dispatcher.Invoke(new Action(() =>
            {
                OrderTypeList = list;
            }));
        }

        #endregion 加载排序方式列表

        #region 加载推荐

        /// <summary>
        /// 加载推荐
        /// </summary>
        private void LoadRecommendList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("teacherId", ConfigBase.TeacherId);
            // Only rows 1 to 5 are requested, so the recommendation panel is not paged.
            d.Add("startNum", "1");
            d.Add("endNum", "5");
            Object data = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSchoolCourseRecommendList, d);
            ucSchool.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // The collection is created on first use and cleared on later loads. This runs
                // before the data check, so a null response leaves the panel empty.
                if (RecommandList == null)
                {
                    RecommandList = new ObservableCollection<CourseListModel>();
                }
                else
                {
                    RecommandList.Clear();
                }
                if (data != null)
                {
                    List<CourseListModel> courseList =
                        data.ToString().ToObject<List<CourseListModel>>();
                    foreach (var item in courseList)
                    {
                        // Adding stops at the first item after cancellation, so an unloaded view
                        // stops filling the list.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            RecommandList.Add(item);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }

        #endregion 加载推荐

        #region 加载教师贡献

        /// <summary>
        /// 加载教师贡献
        /// </summary>
        private void LoadContributionList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("teacherId", ConfigBase.TeacherId);
            d.Add("startNum", "1");
            d.Add("endNum", "5");
            Object data = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetTeacherContributionList, d);
            ucSchool.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // Same flow as LoadRecommendList: the collection is created or cleared, then
                // filled with up to five rows until cancellation.
                if (ContributionList == null)
                {
                    ContributionList = new ObservableCollection<TeacherContributionModel>();
                }
                else
                {
                    ContributionList.Clear();
                }
                if (data != null)
                {
                    List<TeacherContributionModel> contributionlist =
                        data.ToString().ToObject<List<TeacherContributionModel>>();
                    foreach (var item in contributionlist)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            ContributionList.Add(item);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }

        #endregion 加载教师贡献

        #region 加载课件数量

        /// <summary>
        /// 加载课件数量
        /// </summary>
        private void LoadCoursewareCount()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("teacherId", ConfigBase.TeacherId);
            Object data = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSchoolCourseCount, d);
            ucSchool.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (data != null)
                {
                    // The response is converted directly to an int; a null response leaves the
                    // previous count.
                    TotalCount = Convert.ToInt32(data);
                }
            }));
        }

        #endregion 加载课件数量

        #region 加载课件列表

        /// <summary>
        /// 加载课件列表
        /// </summary>
        private void LoadCoursewareList()
        {
            // Both ends of the range are included, so with a page size of 10 the first request is
            // 1..10 and the next 11..20.
            int endNum = startNum + onePageNum - 1;
            // The source is captured when the request starts, so the UI callback can tell whether
            // a reset happened while the request was in flight.
            var tokenSource = ConfigBase.CancellationToken;
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("teacherId", ConfigBase.TeacherId);
            d.Add("seriesId", SelectedSeries == null ? string.Empty : SelectedSeries.Id);
            d.Add("gradeId", SelectedGrade == null ? string.Empty : SelectedGrade.Id);
            d.Add("subjectId", SelectedSubject == null ? string.Empty : SelectedSubject.Id);
            d.Add("orderType", SelectedOrderType == null ? string.Empty : SelectedOrderType.Id);
            d.Add("startNum", startNum.ToString());
            d.Add("endNum", endNum.ToString());
            Object data = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSchoolCourseList, d);
            List<CourseListModel> courseList = null;
            // The response is parsed on the worker thread; a null response leaves courseList null,
            // and the UI step treats that the same as an empty page.
            if (data != null) courseList = data.ToString().ToObject<List<CourseListModel>>();
            ucSchool.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // If ConfigBase.CancellationToken no longer refers to the captured source, a newer
                // load has started, so this result is dropped rather than mixed into the new list.
                if (!ReferenceEquals(tokenSource, ConfigBase.CancellationToken)) return;
                // Three cases: the first load creates the collection; a fresh load (startNum 1)
                // clears it; an appended page hides the footer indicator and shows the no-data
                // text when the page came back empty. startNum is read at this point, not when the
                // request was sent.
                if (CoursewareList == null)
                {
                    CoursewareList = new ObservableCollection<CourseListModel>();
                }
                else if (startNum == 1)
                {
                    CoursewareList.Clear();
                }
                else
                {
                    ucSchool.spSprocket.Visibility = Visibility.Hidden;
                    if (courseList == null || courseList.Count == 0)
                    {
                        ucSchool.txtNoData.Visibility = Visibility.Visible;
                    }
                }
                if (courseList != null)
                {
                    foreach (var item in courseList)
                    {
                        // The loop ends at the first item after cancellation, so the items added
                        // before it stay in the list.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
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

        #endregion 加载课件列表

        #region 重新加载课件列表

        /// <summary>
        /// 重新加载课件列表
        /// </summary>
        private void ReloadCoursewareList()
        {
            // Shows the full-view progress bar and hides both footer indicators, so no paging
            // state from a previous scroll is left on screen.
            ejiangProgressBar.Visibility = Visibility.Visible;
            ucSchool.spSprocket.Visibility = Visibility.Hidden;
            ucSchool.txtNoData.Visibility = Visibility.Hidden;
            // The reset makes any page request still in flight fail the ReferenceEquals check in
            // LoadCoursewareList, so its rows are not appended to the reloaded list.
            ConfigBase.ResetCancellationTokenSource();
            startNum = 1;
            // The continuation hides the progress bar whether the load finished, failed or was
            // cancelled before it started.
            Task.Factory.StartNew(LoadCoursewareList, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                ucSchool.Dispatcher.Invoke(new Action(() =>
                {
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        #endregion 重新加载课件列表

        #endregion 方法
    }
}
