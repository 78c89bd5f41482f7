/*
 * Drives a personal home page window: it loads the page's profile and the two sort options in
 * parallel, then fetches the page's courseware list one page at a time from the web API. Grade and
 * subject filters, the sort drop-down and scrolling to the bottom all feed the same loader,
 * LoadCoursewareList. lastId is the shared paging cursor: empty means "replace the list from the
 * start", and a course Id means "append the page after that item". The loaded command must run
 * first, because every other command and handler reads the window and progress bar it stores.
 * Background work is done on tasks, and bound properties and controls are touched through the
 * window's Dispatcher.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.Models.Detail;
using Quabetor.CoursewareLibPlugin.Views;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;

namespace Quabetor.CoursewareLibPlugin.ViewModels.Detail
{
    /// <summary>
    /// 个人主页ViewModel
    /// </summary>
    public class PersonalHomeViewModel : ViewModelBase
    {
        /// <summary>
        /// 当前页面的窗口控件
        /// </summary>
        private PersonalHomeWindow personalHomeWindow;
        /// <summary>
        /// 加载转圈窗口控件
        /// </summary>
        private EJiangSprocketProgressBar ejiangProgressBar;
        /// <summary>
        /// 页面信息
        /// </summary>
        private PageInfoModel pageInfo;
        /// <summary>
        /// 课件列表
        /// </summary>
        private ObservableCollection<CourseListModel> coursewareList;
        /// <summary>
        /// 页面信息
        /// </summary>
        public PageInfoModel PageInfo
        {
            get { return pageInfo; }
            set
            {
                pageInfo = value;
                RaisePropertyChanged("PageInfo");
            }
        }
        /// <summary>
        /// 课件列表
        /// </summary>
        public ObservableCollection<CourseListModel> CoursewareList
        {
            get { return coursewareList; }
            set
            {
                coursewareList = value;
                RaisePropertyChanged("CoursewareList");
            }
        }
        /// <summary>
        /// 上次下标Id
        /// </summary>
        private string lastId = string.Empty;
        /// <summary>
        /// Set while a scroll-triggered page load is running, so repeated scroll events at the
        /// bottom do not start overlapping requests; it is cleared by the load task's continuation.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// 一页加载的数量
        /// </summary>
        private int onePageNum = ConfigBase.OnePageCount;
        /// <summary>
        /// 年级
        /// </summary>
        private DicModel grade = null;
        /// <summary>
        /// 选中年级
        /// </summary>
        public DicModel SelectedGrade
        {
            // Read by LoadCoursewareList to build the gradeId parameter; a null selection is sent
            // as an empty string.
            get { return grade; }
            set
            {
                grade = value;
                RaisePropertyChanged("SelectedGrade");
            }
        }
        /// <summary>
        /// 学科
        /// </summary>
        private DicModel subject = null;
        /// <summary>
        /// 选中学科
        /// </summary>
        public DicModel SelectedSubject
        {
            // Read by LoadCoursewareList to build the subjectId parameter; a null selection is
            // sent as an empty string.
            get { return subject; }
            set
            {
                subject = value;
                RaisePropertyChanged("SelectedSubject");
            }
        }
        /// <summary>
        /// 排序类型
        /// </summary>
        private List<DicModel> orderTypeList;
        /// <summary>
        /// 选中对应排序方式
        /// </summary>
        private DicModel selectedOrderType;
        /// <summary>
        /// 排序方式
        /// </summary>
        public List<DicModel> OrderTypeList
        {
            get { return orderTypeList; }
            set
            {
                orderTypeList = value;
                RaisePropertyChanged("OrderTypeList");
                // Assigning a non-null list also selects its first entry, so a non-null list must
                // hold at least one item, since index 0 is read.
                if (orderTypeList != null)
                {
                    SelectedOrderType = orderTypeList[0];
                }
            }
        }
        /// <summary>
        /// 选中对应排序方式
        /// </summary>
        public DicModel SelectedOrderType
        {
            get { return selectedOrderType; }
            set
            {
                selectedOrderType = value;
                RaisePropertyChanged("SelectedOrderType");
            }
        }
        /// <summary>
        /// 最后选中的排序方式
        /// </summary>
        private DicModel order;
        /// <summary>
        /// 窗口加载命令
        /// </summary>
        public ICommand PersonalHomeWindowLoadedCommand
        {
            get
            {
                // The command parameter must be the PersonalHomeWindow itself; the handlers wired
                // here and Init all depend on the window reference stored first.
                return new RelayCommand<object>(x =>
                {
                    this.personalHomeWindow = (PersonalHomeWindow)x;
                    ejiangProgressBar = (EJiangSprocketProgressBar)personalHomeWindow.FindName("ejiangProgressBar");
                    personalHomeWindow.scrollViewer.ScrollChanged += new ScrollChangedEventHandler(ScrollViewer_ScrollChanged);
                    personalHomeWindow.cBoxOrderType.DropDownClosed += new EventHandler(CBoxOrderType_DropDownClosed);
                    personalHomeWindow.cBoxOrderType.DropDownOpened += new EventHandler(CBoxOrderType_DropDownOpened);
                    Init();
                });
            }
        }
        /// <summary>
        /// 筛选列表项切换命令
        /// </summary>
        public ICommand SwitchFilterCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Marks the clicked filter item as selected, shows the spinner, hides the
                    // bottom loader and the no-data text, and clears lastId so the reload replaces
                    // the list rather than appending to it.
                    DicModel dicModel = (DicModel)x;
                    dicModel.IsSelected = true;
                    ejiangProgressBar.Visibility = Visibility.Visible;
                    personalHomeWindow.spSprocket.Visibility = Visibility.Hidden;
                    personalHomeWindow.txtNoData.Visibility = Visibility.Hidden;
                    lastId = string.Empty;
                    // The spinner is hidden through BeginInvoke because the continuation runs on a
                    // pool thread, not the UI thread.
                    Task.Factory.StartNew(LoadCoursewareList, ConfigBase.CancellationToken.Token).ContinueWith(t =>
                    {
                        personalHomeWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ejiangProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
                });
            }
        }
        /// <summary>
        /// 关注或取消关注命令
        /// </summary>
        public ICommand FollowCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Task task = null;
                    // IsFollow 0 means not followed yet, so this branch adds a follow; any other
                    // value removes it. The task is built in either branch and started once
                    // afterwards.
                    if (PageInfo.IsFollow == 0)
                    {
                        task = new Task(() =>
                        {
                            AddFollowModel model = new AddFollowModel()
                            {
                                Id = Guid.NewGuid().ToString(),
                                AdderId = ConfigBase.TeacherId,
                                FollowId = personalHomeWindow.Id,
                                FollowType = personalHomeWindow.PageType
                            };
                            // The response is converted with Convert.ToBoolean; a null response
                            // counts as failure.
                            var data = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddFollow, JsonHelper.ToJson(model));
                            bool isSuccess = false;
                            if (data != null)
                            {
                                isSuccess = Convert.ToBoolean(data);
                            }
                            // UI and PageInfo changes are marshalled back to the dispatcher; the
                            // fan count and follow flag change only on success, and otherwise a
                            // failure message box is shown.
                            personalHomeWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    PageInfo.FansNum++;
                                    PageInfo.IsFollow = 1;
                                    personalHomeWindow.btnFollow.Content = Application.Current.Resources["CancelFollow"];
                                    // The same background color LoadPageInfo applies when a page
                                    // is already followed.
                                    personalHomeWindow.btnFollow.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#bfbfbf"));
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["FollowFail"].ToString());
                                }
                            }));
                        });
                    }
                    else
                    {
                        task = new Task(() =>
                        {
                            DelFollowModel model = new DelFollowModel()
                            {
                                TeacherId = ConfigBase.TeacherId,
                                FollowId = personalHomeWindow.Id
                            };
                            // Removing a follow sends only the teacher and the followed page Id,
                            // unlike the add request, which also carries a new Guid and the page
                            // type.
                            var data = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelFollow, JsonHelper.ToJson(model));
                            bool isSuccess = false;
                            if (data != null)
                            {
                                isSuccess = Convert.ToBoolean(data);
                            }
                            personalHomeWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    PageInfo.FansNum--;
                                    PageInfo.IsFollow = 0;
                                    personalHomeWindow.btnFollow.Content = Application.Current.Resources["Follow"];
                                    personalHomeWindow.btnFollow.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#8ac33c"));
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["CancelFollowFail"].ToString());
                                }
                            }));
                        });
                    }
                    task.Start();
                });
            }
        }
        /// <summary>
        /// 查看更多合辑命令
        /// </summary>
        public ICommand MoreSerisCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SeriesListWindow win = null;
                    // PageType 0 opens the series list without an Id; any other page type passes
                    // this page's Id to the series list.
                    if (personalHomeWindow.PageType == 0)
                    {
                        win = new SeriesListWindow();
                    }
                    else
                    {
                        win = new SeriesListWindow(personalHomeWindow.Id);
                    }
                    win.Owner = personalHomeWindow;
                    win.Show();
                });
            }
        }
        /// <summary>
        /// 查看更多关注命令
        /// </summary>
        public ICommand MoreFollowCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Opened as an owned, non-modal child of this window, like the other "more"
                    // windows.
                    var win = new FollowListWindow(0);
                    win.Owner = personalHomeWindow;
                    win.Show();
                });
            }
        }
        /// <summary>
        /// 滚动加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Called for every scroll change, including changes caused by the list growing, so the
            // checks below filter out everything but a user reaching the bottom.
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            bool isEnd = false;
            double verticalOffset = scrollViewer.VerticalOffset;
            double viewportHeight = scrollViewer.ViewportHeight;
            double extentHeight = scrollViewer.ExtentHeight;
            // An offset of 0 is treated as "not at the end", so content shorter than the viewport
            // does not trigger paging.
            if (verticalOffset != 0)
            {
                // The end is detected when the bottom of the viewport lines up with the bottom of
                // the content, within less than one unit to allow for fractional layout sizes.
                if (Math.Abs(extentHeight - (verticalOffset + viewportHeight)) < 1)
                {
                    isEnd = true;
                }
                else
                {
                    isEnd = false;
                }
            }
            else
            {
                isEnd = false;
            }
            if (isEnd)
            {
                // ExtentHeightChange is non-zero when the event comes from items being added, so
                // only real scrolling starts a load; isLoading blocks a second request while one
                // is in flight.
                if (e.ExtentHeightChange == 0 && !isLoading)
                {
                    if (this.CoursewareList != null && this.CoursewareList.Count > 0)
                    {
                        personalHomeWindow.spSprocket.Visibility = Visibility.Visible;
                        personalHomeWindow.txtNoData.Visibility = Visibility.Hidden;
                        // The Id of the last loaded course becomes the cursor, so the server
                        // returns the page after it and LoadCoursewareList appends instead of
                        // clearing.
                        lastId = CoursewareList.Last().Id;
                        isLoading = true;
                        Task.Factory.StartNew(LoadCoursewareList, ConfigBase.CancellationToken.Token).ContinueWith(t => isLoading = false);
                    }
                }
            }
        }

        /// <summary>
        /// 查看更多课件命令
        /// </summary>
        public ICommand OpenCourseDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    CourseListModel model = (CourseListModel)x;
                    // Opens the detail window for the clicked course, passing its Id.
                    CourseDetailWindow win = new CourseDetailWindow(model.Id);
                    win.Owner = personalHomeWindow;
                    win.Show();
                });
            }
        }
        /// <summary>
        /// 打开排序下拉框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CBoxOrderType_DropDownOpened(object sender, EventArgs e)
        {
            // Remembers the selection at the moment the drop-down opens, so closing it can tell
            // whether the user picked a different sort.
            this.order = selectedOrderType;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CBoxOrderType_DropDownClosed(object sender, EventArgs e)
        {
            // Reloads only when the selection changed (compared with Equals), resetting lastId so
            // the list is replaced in the new order.
            if (!selectedOrderType.Equals(order))
            {
                ejiangProgressBar.Visibility = Visibility.Visible;
                lastId = string.Empty;
                Task.Factory.StartNew(LoadCoursewareList).ContinueWith(t =>
                {
                    // Uses synchronous Invoke from the pool thread to hide the spinner once the
                    // reload task finishes.
                    personalHomeWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        ejiangProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        void Init()
        {
            // The shared cancellation source is reset before any load starts; every later load and
            // the add loop in LoadCoursewareList check this source.
            ConfigBase.ResetCancellationTokenSource();
            Task.Factory.StartNew(() =>
            {
                // The page-info and sort-list loads run as attached child tasks on the default
                // scheduler, and both use the shared cancellation token.
                TaskFactory taskFactory = new TaskFactory(ConfigBase.CancellationToken.Token,
                TaskCreationOptions.AttachedToParent, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                Task pageInfoTask = taskFactory.StartNew(LoadPageInfo);
                Task orderTask = taskFactory.StartNew(LoadOrderTypeList);
                // The course list waits for both loads because it reads SelectedGrade,
                // SelectedSubject and SelectedOrderType, which those two loads set through
                // synchronous dispatcher calls.
                taskFactory.ContinueWhenAll(new Task[] { pageInfoTask, orderTask }, t => LoadCoursewareList());
            }).ContinueWith(t =>
            {
                // Once the outer task completes, the spinner is hidden on the UI thread.
                personalHomeWindow.Dispatcher.Invoke(new Action(() =>
                {
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 加载排序类型
        /// </summary>
        void LoadOrderTypeList()
        {
            List<DicModel> list = new List<DicModel>();
            // The sort options are fixed locally, not fetched: Id "0" and Id "1" become the
            // orderType parameter sent with each list request.
            list.Add(new DicModel() { Id = "0", DisplayName = "时间倒序" });
            list.Add(new DicModel() { Id = "1", DisplayName = "时间正序" });
            // Assigning OrderTypeList on the UI thread also selects the first option through the
            // property setter.
            personalHomeWindow.cBoxOrderType.Dispatcher.Invoke(new Action(() =>
            {
                OrderTypeList = list;
            }));
        }
        /// <summary>
        /// 加载页面信息
        /// </summary>
        void LoadPageInfo()
        {
            Dictionary<string, string> paramList = new Dictionary<string, string>();
            paramList.Add("teacherId", ConfigBase.TeacherId);
            paramList.Add("pageId", personalHomeWindow.Id);
            paramList.Add("pageType", personalHomeWindow.PageType.ToString());
            // The request identifies the current teacher and the page by Id and type; a null
            // response leaves model null and no UI is changed.
            var data = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetPageInfo, paramList);
            PageInfoModel model = null;
            if (data != null)
            {
                model = JsonHelper.ToObject<PageInfoModel>(data.ToString());
            }
            // Invoke is synchronous, so the selections below are in place before this task ends,
            // which Init's ContinueWhenAll relies on.
            personalHomeWindow.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                if (model != null)
                {
                    PageInfo = model;
                    // IsVerify 1 shows the verification image and any other value collapses it.
                    if (model.IsVerify == 1)
                    {
                        personalHomeWindow.imgVerify.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        personalHomeWindow.imgVerify.Visibility = Visibility.Collapsed;
                    }
                    // Only the followed state updates the button; otherwise the button keeps its
                    // default content and color.
                    if (model.IsFollow == 1)
                    {
                        personalHomeWindow.btnFollow.Content = Application.Current.Resources["CancelFollow"];
                        personalHomeWindow.btnFollow.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#bfbfbf"));
                    }
                    // The first grade and the first subject become the initial filters and are
                    // marked selected so the filter lists show them.
                    if (model.GradeList != null && model.GradeList.Count > 0)
                    {
                        SelectedGrade = model.GradeList[0];
                        SelectedGrade.IsSelected = true;
                    }
                    if (model.SubjectList != null && model.SubjectList.Count > 0)
                    {
                        SelectedSubject = model.SubjectList[0];
                        SelectedSubject.IsSelected = true;
                    }
                }
            }));
        }
        /// <summary>
        /// 加载课件列表
        /// </summary>
        void LoadCoursewareList()
        {
            Dictionary<string, string> paramList = new Dictionary<string, string>();
            paramList.Add("pageId", personalHomeWindow.Id);
            paramList.Add("pageType", personalHomeWindow.PageType.ToString());
            paramList.Add("teacherId", ConfigBase.TeacherId);
            // Missing selections are sent as empty strings rather than being left out, so each
            // request carries the same set of keys.
            paramList.Add("gradeId", SelectedGrade == null ? string.Empty : SelectedGrade.Id);
            paramList.Add("subjectId", SelectedSubject == null ? string.Empty : SelectedSubject.Id);
            paramList.Add("orderType", SelectedOrderType == null ? string.Empty : SelectedOrderType.Id);
            // An empty lastId asks for the first page; otherwise the server is asked for the
            // onePageNum items after that Id.
            paramList.Add("lastId", lastId);
            paramList.Add("onePageNum", onePageNum.ToString());
            var data = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetPageCourseList, paramList);
            List<CourseListModel> list = null;
            if (data != null)
            {
                list = JsonHelper.ToObject<List<CourseListModel>>(data.ToString());
            }
            // The request runs on the calling pool thread; only the collection update is queued to
            // the list's dispatcher at Background priority.
            personalHomeWindow.lsCourseware.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // On the first load the collection is created here, so neither the clearing nor
                // the bottom-loader handling below applies to it.
                if (CoursewareList == null)
                {
                    CoursewareList = new ObservableCollection<CourseListModel>();
                }
                else
                {
                    // lastId is read again here on the UI thread: empty means a fresh load, so old
                    // items are cleared before the new page is added.
                    if (String.IsNullOrEmpty(lastId))
                    {
                        CoursewareList.Clear();
                    }
                    else
                    {
                        // For an appended page the bottom loader is hidden, and an empty or failed
                        // page shows the no-data text to mark the end of the list.
                        personalHomeWindow.spSprocket.Visibility = Visibility.Hidden;
                        if (list == null || list.Count == 0)
                        {
                            personalHomeWindow.txtNoData.Visibility = Visibility.Visible;
                        }
                    }
                }
                if (list != null)
                {
                    foreach (CourseListModel model in list)
                    {
                        // Adding stops as soon as the shared source is cancelled, so a cancelled
                        // view is not filled with the rest of the page.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            CoursewareList.Add(model);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }
    }
}
