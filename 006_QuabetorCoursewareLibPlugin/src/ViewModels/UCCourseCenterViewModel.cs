/*
 * Drives a WPF courseware center page: its Loaded command captures the view, hooks unload and
 * scroll events, and starts background loads of the grade and subject filters, then the first
 * course page, alongside the user's follow list. Course pages use keyset paging: an empty lastId
 * means a fresh first page that clears the list, and any other value appends the page after that
 * item. Network calls run on thread-pool tasks, and their results are applied on the UI thread
 * through the view's Dispatcher. One shared token from ConfigBase is reset before each Init or
 * reload and cancelled on Unload, and the item-adding loops stop once it is cancelled.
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
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    /// <summary>
    /// View model bound to UCCourseCenter; most members need the ucCourseCenter field, which is set
    /// only by UCCourseCenterLoadedCommand, so that command must run before any other command or
    /// load.
    /// </summary>
    public class UCCourseCenterViewModel : ViewModelBase
    {

        /// <summary>
        /// 当前页面实例
        /// </summary>
        private UCCourseCenter ucCourseCenter;

        /// <summary>
        /// 加载进度条
        /// </summary>
        private EJiangSprocketProgressBar ejiangProgressBar;

        /// <summary>
        /// 返回最多记录数
        /// </summary>
        private int onePageNum = ConfigBase.OnePageCount;


        /// <summary>
        /// 记录当前页最后一条Id，首次加载为空
        /// </summary>
        private string lastId = string.Empty;
        /// <summary>
        /// Set true just before a scroll-triggered page load and reset in that task's continuation;
        /// only the scroll handler checks it, and ReLoadCoursewareList neither reads nor sets it.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// 课件列表
        /// </summary>
        private ObservableCollection<CourseListModel> coursewareList;
        /// <summary>
        /// The load methods mostly add to or clear the existing collection; this setter runs only
        /// when the collection is first created.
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
        /// 当前年级
        /// </summary>
        private DicModel grade = null;


        /// <summary>
        /// Read by both course-load methods, whose gradeId is this item's Id, or empty when nothing
        /// is selected.
        /// </summary>
        public DicModel SelectedGrade
        {
            get { return grade; }
            set
            {
                grade = value;
                RaisePropertyChanged("SelectedGrade");
            }
        }

        /// <summary>
        /// 当前科目
        /// </summary>
        private DicModel subject = null;

        public DicModel SelectedSubject
        {
            get { return subject; }
            set
            {
                subject = value;
                RaisePropertyChanged("SelectedSubject");
            }
        }

        /// <summary>
        /// 右侧筛选区年级列表
        /// </summary>
        private List<DicModel> gradeList;

        /// <summary>
        /// Assigning a non-null list selects its first entry and flags it IsSelected, so a non-null
        /// list must hold at least one item.
        /// </summary>
        public List<DicModel> GradeList
        {
            get { return gradeList; }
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


        /// <summary>
        /// 右侧筛选区科目列表
        /// </summary>
        private List<DicModel> subjectList;

        /// <summary>
        /// Like GradeList: a non-null list must be non-empty, because its first entry becomes
        /// SelectedSubject.
        /// </summary>
        public List<DicModel> SubjectList
        {
            get { return subjectList; }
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

        /// <summary>
        /// 关注列表
        /// </summary>
        private ObservableCollection<FollowListModel> myFollowList;

        /// <summary>
        /// Filled by LoadMyFollowList on the UI thread; SwitchCoursewareListCommand checks its
        /// count to decide which radio button to check.
        /// </summary>
        public ObservableCollection<FollowListModel> MyFollowList
        {
            get { return myFollowList; }
            set
            {
                myFollowList = value;
                RaisePropertyChanged("MyFollowList");
            }
        }

        /// <summary>
        /// 课件列表排序方式
        /// </summary>
        private bool isOrderByHot = true;

        /// <summary>
        /// Both load methods send orderType "0" when this is true and "1" when it is false.
        /// </summary>
        public bool IsOrderByHot
        {
            get { return isOrderByHot; }
            set
            {
                isOrderByHot = value;
                RaisePropertyChanged("IsOrderByHot");
            }
        }

        /// <summary>
        /// 课件中心Loaded事件
        /// </summary>
        public ICommand UCCourseCenterLoadedCommand
        {
            get
            {
                // Expects the command parameter to be the UCCourseCenter itself; handlers are
                // removed before being added, so a second Loaded event never attaches them twice.
                return new RelayCommand<object>((x) =>
                {
                    ucCourseCenter = (UCCourseCenter)x;
                    ucCourseCenter.Unloaded -= UCCourseCenter_Unloaded;
                    ucCourseCenter.Unloaded += UCCourseCenter_Unloaded;
                    // The progress bar is looked up by name, and Init and the reloads show and
                    // hide it.
                    ejiangProgressBar = (EJiangSprocketProgressBar)ucCourseCenter.FindName("ejiangProgressBar");
                    ucCourseCenter.scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
                    ucCourseCenter.scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                    Init();
                });
            }
        }

        /// <summary>
        /// 课件排序方式切换
        /// </summary>
        public ICommand SwitchCoursewareListCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsOrderByHot = true;
                    // Always switches ordering to hot, and when at least one follow exists it also
                    // checks the my-follow radio button, before reloading from the first page.
                    if (MyFollowList != null && MyFollowList.Count>0)
                    {
                        ucCourseCenter.rBtnMyFollow.IsChecked = true;
                    }
                    ReLoadCoursewareList();
                });
            }
        }

        /// <summary>
        /// 切换年级科目筛选条件
        /// </summary>
        public ICommand SwitchFilterCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter is the clicked grade or subject item; this command marks it
                    // IsSelected but does not assign SelectedGrade or SelectedSubject, which the
                    // reload reads as they stand.
                    DicModel d = (DicModel)x;
                    d.IsSelected = true;
                    ReLoadCoursewareList();
                });
            }
        }

        /// <summary>
        /// 查看更多专辑
        /// </summary>
        public ICommand MoreSerisCommand
        {
            get
            {
                return new RelayCommand(() =>
               {
                   // Opens a modeless window owned by the window that hosts this page.
                   SeriesListWindow window = new SeriesListWindow();
                   window.Owner = Window.GetWindow(ucCourseCenter);
                         window.Show();
               });
            }
        }

        /// <summary>
        /// 打开课件详情
        /// </summary>
        public ICommand OpenCourseDetailCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    CourseListModel course = (CourseListModel)x;
                    CourseDetailWindow window = new CourseDetailWindow(course.Id);
                    window.Owner = Window.GetWindow(ucCourseCenter);
                    // Modal; the course list reloads from its first page only when the dialog
                    // returns true.
                    var b = window.ShowDialog();
                    if (b.Value)
                    {
                        ReLoadCoursewareList();
                    }
                });
            }
        }

        /// <summary>
        /// 打开课件作者主页或专辑主页
        /// </summary>
        public ICommand OpenPageInfoCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    PersonalHomeWindow pw = null;
                    string authorId = string.Empty;
                    int authorType = 0;
                    // The parameter may be an author or a follow entry; any other type leaves
                    // authorId empty and authorType 0, and the window still opens with those
                    // values.
                    if (x is AuthorModel)
                    {
                        AuthorModel author = (AuthorModel)x;
                        authorId = author.AuthorId;
                        authorType = author.AuthorType;
                    }
                    else if (x is FollowListModel)
                    {

                        FollowListModel follow = (FollowListModel)x;
                        authorId = follow.Id;
                        authorType = follow.FollowType;
                    }

                    pw = new PersonalHomeWindow(authorId, authorType);
                    pw.Owner = Window.GetWindow(ucCourseCenter);
                    pw.Show();
                });
            }
        }

        /// <summary>
        /// 关注
        /// </summary>
        public ICommand FollowCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    FollowListModel follow = (FollowListModel)x;
                    // IsFollow 0 means not yet followed, so this branch adds a follow; any other
                    // value takes the unfollow branch, which asks for confirmation first.
                    if (follow.IsFollow == 0)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            // Each add request gets a fresh Guid id, and the current teacher is
                            // the adder.
                            AddFollowModel model = new AddFollowModel { Id = Guid.NewGuid().ToString(), AdderId = ConfigBase.TeacherId, FollowId = follow.Id, FollowType = follow.FollowType };
                            var res = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddFollow, JsonHelper.ToJson(model), null);
                            bool b = false;
                            // A null response counts as failure; otherwise the response is
                            // converted to bool.
                            if (res != null)
                            {
                                b = Convert.ToBoolean(res);
                            }
                            return b;
                        }).ContinueWith((t) =>
                        {
                            // The continuation runs off the UI thread, so the IsFollow change and
                            // the failure message are posted to the view's Dispatcher.
                            ucCourseCenter.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (t.Result)
                                {
                                    follow.IsFollow = 1;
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
                        // Only unfollowing asks for confirmation; choosing cancel leaves
                        // everything unchanged.
                        if (EJiangMessageBox.Show(Application.Current.Resources["IsCancelFollow"].ToString(), string.Empty, EJiangMessageBoxButton.OKCancel, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.OK)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                // The delete request names the teacher and the followed id; no
                                // generated id is sent, unlike the add request.
                                DelFollowModel model = new DelFollowModel { TeacherId = ConfigBase.TeacherId, FollowId = follow.Id };
                                var res = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelFollow, JsonHelper.ToJson(model), null);
                                bool b = false;
                                if (res != null)
                                {
                                    b = Convert.ToBoolean(res);
                                }
                                return b;
                            }).ContinueWith((t) =>
                            {
                                ucCourseCenter.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // On success IsFollow returns to 0, so the next invocation
                                    // takes the follow branch again.
                                    if (t.Result)
                                    {
                                        follow.IsFollow = 0;
                                    }
                                    else
                                    {
                                        EJiangMessageBox.Show(Application.Current.Resources["CancelFollowFail"].ToString());
                                    }
                                }));
                            });

                        }
                    }
                });
            }
        }

        /// <summary>
        /// 查看更多关注
        /// </summary>
        public ICommand MoreFollowCommand { get
            {
                // Reads the radio buttons directly: when neither is checked, no window opens.
                return new RelayCommand(()=> {
                    //type0=推荐关注，1=我的关注
                    if (ucCourseCenter.rBtnRecommandFollow.IsChecked.Value)
                    {
                        FollowListWindow window = new FollowListWindow(0);
                        window.Owner = Window.GetWindow(ucCourseCenter);
                        window.Show();
                    }
                    else if (ucCourseCenter.rBtnMyFollow.IsChecked.Value)
                    {
                        FollowListWindow window = new FollowListWindow(1);
                        window.Owner = Window.GetWindow(ucCourseCenter);
                        window.Show();
                    }

                });
            } }
        /// <summary>
        /// 页面Unloaded事件
        /// </summary>
        private void UCCourseCenter_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cancels the shared token, so dispatcher loops still adding items stop, and tasks
            // queued with this token but not yet started do not run.
            ConfigBase.CancellationToken.Cancel();
        }

        /// <summary>
        /// 滚动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // sender is the page's scroll viewer whose ScrollChanged event the Loaded command
            // hooked.
            ScrollViewer scrollViewer = (ScrollViewer)sender;

            //控制是否加载下一页
            bool isLoadNext = false;

            //当前偏差
            double offsetY = scrollViewer.VerticalOffset;

            //滚动条高度
            double viewHeight = scrollViewer.ViewportHeight;

            //滚动条最大值
            double maxY = scrollViewer.ExtentHeight;
            //判断是否为顶部
            if (offsetY != 0)
            {
                // Only a scroll that lands on the bottom edge, within under one unit, loads more.
                // For example, offset 600 plus viewport 400 must equal extent 1000.
                if (Math.Abs(offsetY + viewHeight - maxY) < 1)
                {
                    isLoadNext = true;
                }
                else
                {
                    isLoadNext = false;
                }
            }
            else
            {
                // At offset 0 nothing loads, so content that fits within the viewport never
                // triggers paging by scrolling.
                isLoadNext = false;
            }
            // ExtentHeightChange == 0 ignores scroll events caused by the list growing as a page
            // is appended, so an append does not trigger another load; isLoading blocks a second
            // load while one is in flight.
            if (isLoadNext && e.ExtentHeightChange == 0 && !isLoading)
            {
                ucCourseCenter.spSprocket.Visibility = Visibility.Visible;
                ucCourseCenter.txtNoData.Visibility = Visibility.Collapsed;
                // The last loaded item's Id becomes the paging key; with an empty list lastId is
                // empty, and the load then clears the list and fetches the first page.
                if (CoursewareList != null && CoursewareList.Count > 0)
                    lastId = CoursewareList.Last().Id;
                else
                    lastId = string.Empty;
                isLoading = true;
                // rbtnAll checked pages through all courses; otherwise the followed-courses
                // endpoint is used.
                if (ucCourseCenter.rbtnAll.IsChecked == true)
                {
                    // The continuation runs whether the task finished, faulted or was cancelled,
                    // so isLoading is always reset; it resets once the fetch returns and the UI
                    // update is queued, not once the items are shown.
                    Task.Factory.StartNew(LoadCoursewareList, ConfigBase.CancellationToken.Token).ContinueWith(t => isLoading = false);
                }
                else
                {
                    Task.Factory.StartNew(LoadFollowCoursewareList, ConfigBase.CancellationToken.Token).ContinueWith(t => isLoading = false);
                }

            }
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        private void Init()
        {
            // The token is read only after ResetCancellationTokenSource, so these tasks carry the
            // token that is current after the reset.
            ConfigBase.ResetCancellationTokenSource();

            TaskFactory taskFactory = new TaskFactory(ConfigBase.CancellationToken.Token);
            Task t1 = taskFactory.StartNew(() =>
            {
                // Children are AttachedToParent, so t1 completes only after both the grade and the
                // subject loads finish.
                TaskFactory tf = new TaskFactory(ConfigBase.CancellationToken.Token, TaskCreationOptions.AttachedToParent, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                var t2 = tf.StartNew(LoadGradeList);
                var t3 = tf.StartNew(LoadSubjectList);
                // The first course page is requested only after both filter loads return; they use
                // Dispatcher.Invoke, so SelectedGrade and SelectedSubject are already set when
                // LoadCoursewareList reads them.
                tf.ContinueWhenAll(new Task[] { t2, t3 }, (t) =>
                {
                    LoadCoursewareList();
                });
            });

            // The follow list loads in parallel with the filters and does not wait for them.
            Task t4 = taskFactory.StartNew(() =>
            {
                TaskFactory tf = new TaskFactory(ConfigBase.CancellationToken.Token, TaskCreationOptions.AttachedToParent, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                tf.StartNew(LoadMyFollowList);
            });
            // Hides the initial progress bar once t1 and t4 finish; LoadMyFollowList posts its UI
            // update with BeginInvoke, so the follow list may still be filling at that point.
            taskFactory.ContinueWhenAll(new Task[] { t1, t4 }, (t) =>
            {
                ucCourseCenter.Dispatcher.Invoke(new Action(() =>
                {
                    ejiangProgressBar.Visibility = System.Windows.Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// 重新加载课件列表
        /// </summary>
        private void ReLoadCoursewareList()
        {
            //显示加载进度条
            ejiangProgressBar.Visibility = Visibility.Visible;
            //隐藏精灵Loading
            ucCourseCenter.spSprocket.Visibility = Visibility.Collapsed;
            //隐藏暂无数据条目
            ucCourseCenter.txtNoData.Visibility = Visibility.Collapsed;
            //重新生成CancellationTokenSource
            ConfigBase.ResetCancellationTokenSource();
            //清空课件列表中的最后一条id
            Task t = null;
            // An empty lastId makes the load clear CoursewareList and start again from the first
            // page.
            lastId = string.Empty;
            // The same radio button as in the scroll handler chooses between all courses and
            // followed courses.
            if (ucCourseCenter.rbtnAll.IsChecked == true)
                t = new Task(LoadCoursewareList, ConfigBase.CancellationToken.Token);
            else
            {
                t = new Task(LoadFollowCoursewareList, ConfigBase.CancellationToken.Token);
            }
            // With default options the continuation runs on success, fault or cancellation, so the
            // progress bar is always hidden again.
            t.ContinueWith((t1) =>
            {
                ucCourseCenter.Dispatcher.Invoke(new Action(() =>
                {
                    //隐藏加载进度条
                    ejiangProgressBar.Visibility = Visibility.Hidden;
                }));
            });
            // The task is built and given its continuation before being started.
            t.Start();
        }


        /// <summary>
        /// 加载关注列表
        /// </summary>
        private void LoadMyFollowList()
        {
            // Requests only follow entries 1 through 10; MoreFollowCommand opens a separate window
            // for the rest.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("teacherId", ConfigBase.TeacherId);
            parameters.Add("startNum", "1");
            parameters.Add("endNum", "10");
            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMyFollowList, parameters);
            // The collection is created on first use or cleared, then refilled; a null result
            // leaves it empty, and adding stops as soon as cancellation is requested.
            ucCourseCenter.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (MyFollowList == null)
                    MyFollowList = new ObservableCollection<FollowListModel>();
                else
                    MyFollowList.Clear();
                if (result != null)
                {
                    List<FollowListModel> lists = JsonHelper.ToObject<List<FollowListModel>>(result.ToString());
                    foreach (var list in lists)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                            MyFollowList.Add(list);
                        else
                            break;
                    }
                }
            }));
        }

        /// <summary>
        /// 加载年级列表
        /// </summary>
        private void LoadGradeList()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("teacherId", ConfigBase.TeacherId);
            parameters.Add("isContainAll", "true");
            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetGradeListForSelect, parameters);
            // Synchronous Invoke, unlike the other loads, so GradeList and its first-item
            // selection are set before this method returns and Init's continuation runs.
            ucCourseCenter.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                if (result != null)
                {
                    GradeList = JsonHelper.ToObject<List<DicModel>>(result.ToString());
                }
            }));
        }

        /// <summary>
        /// 加载科目列表
        /// </summary>
        private void LoadSubjectList()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("teacherId", ConfigBase.TeacherId);
            parameters.Add("isContainAll", "true");
            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSubjectListForSelect, parameters);
            // Synchronous for the same reason as LoadGradeList: SelectedSubject must be set before
            // the first course page is requested.
            ucCourseCenter.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                if (result != null)
                {
                    SubjectList = JsonHelper.ToObject<List<DicModel>>(result.ToString());
                }
            }));
        }

        /// <summary>
        /// 加载课件中心中的课件列表
        /// </summary>
        private void LoadCoursewareList()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("teacherId", ConfigBase.TeacherId);
            // A missing selection sends an empty id for that filter.
            parameters.Add("gradeId", SelectedGrade == null ? string.Empty : SelectedGrade.Id);
            parameters.Add("subjectId", SelectedSubject == null ? string.Empty : SelectedSubject.Id);
            parameters.Add("orderType", IsOrderByHot ? "0" : "1");
            // lastId is empty for a first page; otherwise it holds the Id of the last item already
            // shown, and the server returns up to onePageNum items after it.
            parameters.Add("lastId", lastId);
            parameters.Add("onePageNum", onePageNum.ToString());
            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCourseList, parameters);
            List<CourseListModel> list = null;
            if (result != null)
            {
                list = JsonHelper.ToObject<List<CourseListModel>>(result.ToString());
            }
            // Three cases: a null collection is created; an empty lastId clears the list for a
            // fresh page; any other lastId is a next page, which hides the spinner and shows the
            // no-data text when the page is empty, e.g. after 20 items a scroll with lastId set to
            // the 20th Id that returns 0 rows.
            ucCourseCenter.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (CoursewareList == null)
                    CoursewareList = new ObservableCollection<CourseListModel>();
                else if (string.IsNullOrEmpty(lastId))
                {
                    CoursewareList.Clear();
                }
                else
                {
                    ucCourseCenter.spSprocket.Visibility = Visibility.Collapsed;
                    if (list == null || list.Count == 0)
                    {
                        ucCourseCenter.txtNoData.Visibility = Visibility.Visible;
                    }
                }
                // New items are appended one by one and stop as soon as the shared token reports
                // cancellation, so a page that was unloaded or reloaded stops filling.
                if (list != null)
                {
                    foreach (var course in list)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                            CoursewareList.Add(course);
                        else
                            break;
                    }
                }
            }));
        }

        /// <summary>
        /// 加载关注课件列表
        /// </summary>
        private void LoadFollowCoursewareList()
        {
            // Mirrors LoadCoursewareList, with the same parameters and paging rules; changes to
            // one usually need the same change in the other.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("teacherId", ConfigBase.TeacherId);
            parameters.Add("gradeId", SelectedGrade == null ? string.Empty : SelectedGrade.Id);
            parameters.Add("subjectId", SelectedSubject == null ? string.Empty : SelectedSubject.Id);
            parameters.Add("orderType", IsOrderByHot ? "0" : "1");
            parameters.Add("lastId", lastId);
            parameters.Add("onePageNum", onePageNum.ToString());
            // Only the endpoint differs from LoadCoursewareList: this one returns courses from
            // followed authors.
            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetFollowCourseList, parameters);
            List<CourseListModel> list = null;
            if (result != null)
            {
                list = JsonHelper.ToObject<List<CourseListModel>>(result.ToString());
            }
            // Same three-case update as LoadCoursewareList: create, clear on an empty lastId, or
            // append a next page and show the no-data text when that page is empty.
            ucCourseCenter.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (CoursewareList == null)
                    CoursewareList = new ObservableCollection<CourseListModel>();
                else if (string.IsNullOrEmpty(lastId))
                {
                    CoursewareList.Clear();
                }
                else
                {
                    ucCourseCenter.spSprocket.Visibility = Visibility.Collapsed;
                    if (list == null || list.Count == 0)
                    {
                        ucCourseCenter.txtNoData.Visibility = Visibility.Visible;
                    }
                }
                if (list != null)
                {
                    foreach (var course in list)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                            CoursewareList.Add(course);
                        else
                            break;
                    }
                }
            }));
        }
    }
}
