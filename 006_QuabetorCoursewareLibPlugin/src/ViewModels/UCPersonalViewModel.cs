/*
 * View model for a personal page: it loads a teacher's week-by-week course plan, top courses,
 * recent comments, two title counts and four paged course lists, then handles commands on their
 * items. UCPersonalLoadedCommand stores the view and calls Init, which starts the loaders on
 * background tasks. Each loader calls the web API through APIHelper and then fills its
 * ObservableCollection on the view's dispatcher. Every loader shares the token source in
 * ConfigBase: it is reset before each batch of loads and cancelled when the view unloads, and each
 * loader stops adding items once cancellation is requested. The four paged lists share one cursor,
 * startNum: reloads and messages set it back to 1, and scrolling to the bottom moves it forward.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.Views;
using Quabetor.CoursewareLibPlugin.Views.Common;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using EJiang.SharePluginLibrary.Views.TemplateView;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    public class UCPersonalViewModel : ViewModelBase
    {
        /// <summary>
        /// The view, set by UCPersonalLoadedCommand; the message handler and every loader read its
        /// radio buttons, lists and dispatcher, so they need that command to have run first.
        /// </summary>
        UCPersonal ucPersonal;
        /// <summary>
        /// Full-page progress indicator found by name in the view; Init and ReloadCoursewareList
        /// hide it once their loads finish.
        /// </summary>
        EJiangSprocketProgressBar ejiangProgressBar;
        /// <summary>
        /// Weeks of the current semester built by LoadWeekList, where each WeekIndex equals the
        /// week's position in this list; the week commands rely on that to step with weekList[index
        /// ± 1].
        /// </summary>
        List<WeekModel> weekList;
        WeekModel currentWeek;
        /// <summary>
        /// 当前周
        /// </summary>
        public WeekModel CurrentWeek
        {
            get { return currentWeek; }
            set
            {
                currentWeek = value;
                this.RaisePropertyChanged("CurrentWeek");
                // Recomputes the navigation flags on every set: index 0 disables "previous", and
                // the last index (weekList.Count - 1) disables "next". With 18 weeks, index 17
                // gives CanPreWeek true and CanNextWeek false.
                CanPreWeek = currentWeek != null && currentWeek.WeekIndex != 0;
                CanNextWeek = currentWeek != null && weekList != null && currentWeek.WeekIndex != weekList.Count - 1;
            }
        }

        ObservableCollection<CourseListModel> hotList;
        /// <summary>
        /// 热门课件
        /// </summary>
        public ObservableCollection<CourseListModel> HotList
        {
            get { return hotList; }
            set
            {
                hotList = value;
                this.RaisePropertyChanged("HotList");
            }
        }

        ObservableCollection<CourseCommentListModel> commentList;
        /// <summary>
        /// 课件评论
        /// </summary>
        public ObservableCollection<CourseCommentListModel> CommentList
        {
            get { return commentList; }
            set
            {
                commentList = value;
                this.RaisePropertyChanged("CommentList");
            }
        }

        ObservableCollection<WeekCourseListModel> weekPlanList;
        /// <summary>
        /// 课程安排
        /// </summary>
        public ObservableCollection<WeekCourseListModel> WeekPlanList
        {
            get { return weekPlanList; }
            set
            {
                weekPlanList = value;
                this.RaisePropertyChanged("WeekPlanList");
            }
        }

        ObservableCollection<CourseListModel> myCoursewareList;
        /// <summary>
        /// 我的课件
        /// </summary>
        public ObservableCollection<CourseListModel> MyCoursewareList
        {
            get { return myCoursewareList; }
            set
            {
                myCoursewareList = value;
                this.RaisePropertyChanged("MyCoursewareList");
            }
        }

        ObservableCollection<CourseListModel> myCollectList;
        /// <summary>
        /// 我的收藏
        /// </summary>
        public ObservableCollection<CourseListModel> MyCollectList
        {
            get { return myCollectList; }
            set
            {
                myCollectList = value;
                this.RaisePropertyChanged("MyCollectList");
            }
        }

        ObservableCollection<CourseRecordListModel> courseRecordList;
        /// <summary>
        /// 我的开课记录
        /// </summary>
        public ObservableCollection<CourseRecordListModel> CourseRecordList
        {
            get { return courseRecordList; }
            set
            {
                courseRecordList = value;
                this.RaisePropertyChanged("CourseRecordList");
            }
        }

        ObservableCollection<CourseListModel> viewList;
        /// <summary>
        /// 我的查看记录
        /// </summary>
        public ObservableCollection<CourseListModel> ViewList
        {
            get { return viewList; }
            set
            {
                viewList = value;
                this.RaisePropertyChanged("ViewList");
            }
        }

        /// <summary>
        /// 1-based start of the next page to request, shared by all four paged lists, so changing
        /// tabs or getting a message that resets it affects whichever list loads next.
        /// </summary>
        int startNum = 1;
        /// <summary>
        /// Page size read once from configuration; each paged request asks for startNum through
        /// startNum + onePageNum - 1.
        /// </summary>
        int onePageNum = ConfigBase.OnePageCount;
        /// <summary>
        /// Set by LoadCoursewareList while a scroll-triggered page is in flight, so further
        /// bottom-of-scroll events do not request another page at the same time.
        /// </summary>
        bool isLoading;
        bool canPreWeek = false;
        /// <summary>
        /// 是否可切换到上一周
        /// </summary>
        public bool CanPreWeek
        {
            get { return canPreWeek; }
            set
            {
                canPreWeek = value;
                this.RaisePropertyChanged("CanPreWeek");
            }
        }

        bool canNextWeek = false;
        /// <summary>
        /// 是否可切换到下一周
        /// </summary>
        public bool CanNextWeek
        {
            get { return canNextWeek; }
            set
            {
                canNextWeek = value;
                this.RaisePropertyChanged("CanNextWeek");
            }
        }

        /// <summary>
        /// Starts as the plain title; LoadMyCoursewareCount replaces it with the title and count
        /// only when the count is positive.
        /// </summary>
        string myCoursewareCount = "我的课件";
        /// <summary>
        /// 我的课件标题（含数量）
        /// </summary>
        public string MyCoursewareCount
        {
            get { return myCoursewareCount; }
            set
            {
                myCoursewareCount = value;
                this.RaisePropertyChanged("MyCoursewareCount");
            }
        }

        string myCollectCount = "我的收藏";
        /// <summary>
        /// 我的收藏标题（含数量）
        /// </summary>
        public string MyCollectCount
        {
            get { return myCollectCount; }
            set
            {
                myCollectCount = value;
                this.RaisePropertyChanged("MyCollectCount");
            }
        }

        public UCPersonalViewModel()
        {
            // Listens app-wide for courseware messages. A collect or un-collect message always
            // refreshes the collect count, and it also reloads the collect list from page 1 when
            // that tab is selected, since the list content has changed. Add and delete messages do
            // the same for the courseware tab. When the list is reloaded, the count and list loads
            // run one after the other inside one task.
            Messenger.Default.Register<E_MessageType>(this, m =>
            {
                switch (m)
                {
                    case E_MessageType.收藏课件:
                    case E_MessageType.取消收藏课件:
                        if (ucPersonal.rBtnMyCollect.IsChecked.Value)
                        {
                            startNum = 1;
                            Task.Factory.StartNew(() =>
                            {
                                LoadMyCollectCount();
                                LoadMyCollectList();
                            }, ConfigBase.CancellationToken.Token);
                        }
                        else
                        {
                            Task.Factory.StartNew(() => LoadMyCollectCount(), ConfigBase.CancellationToken.Token);
                        }
                        break;
                    case E_MessageType.新增课件:
                    case E_MessageType.删除课件:
                        if (ucPersonal.rBtnMyCourseware.IsChecked.Value)
                        {
                            startNum = 1;
                            Task.Factory.StartNew(() =>
                            {
                                LoadMyCoursewareCount();
                                LoadMyCoursewareList();
                            }, ConfigBase.CancellationToken.Token);
                        }
                        else
                        {
                            Task.Factory.StartNew(() => LoadMyCoursewareCount(), ConfigBase.CancellationToken.Token);
                        }
                        break;
                }
            });
        }

        #region 命令
        /// <summary>
        /// 加载完成命令
        /// </summary>
        public ICommand UCPersonalLoadedCommand
        {
            get
            {
                // Each read of this property builds a new RelayCommand; the view passes itself as
                // the parameter.
                return new RelayCommand<object>(x =>
                {
                    ucPersonal = (UCPersonal)x;
                    // Cancelling the shared token on unload makes any loader still filling a
                    // collection stop adding items.
                    ucPersonal.Unloaded += (sender, e) => ConfigBase.CancellationToken.Cancel();

                    ejiangProgressBar = (EJiangSprocketProgressBar)ucPersonal.FindName("ejiangProgressBar");

                    // Removing the handler before adding it keeps a single scroll subscription if
                    // Loaded fires more than once for the same view.
                    ucPersonal.scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
                    ucPersonal.scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
                    Init();
                });
            }
        }

        /// <summary>
        /// 上一周命令
        /// </summary>
        public ICommand PreWeekCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // No bounds check here: index - 1 exists only while CanPreWeek is true, as
                    // computed by the CurrentWeek setter. Setting CurrentWeek first means
                    // LoadWeekPlan reads the new week's dates.
                    var index = currentWeek.WeekIndex;
                    CurrentWeek = weekList[index - 1];
                    Task.Factory.StartNew(() => LoadWeekPlan(), ConfigBase.CancellationToken.Token);
                });
            }
        }

        /// <summary>
        /// 下一周命令
        /// </summary>
        public ICommand NextWeekCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Mirrors PreWeekCommand; index + 1 exists only while CanNextWeek is true.
                    var index = currentWeek.WeekIndex;
                    CurrentWeek = weekList[index + 1];
                    Task.Factory.StartNew(() => LoadWeekPlan(), ConfigBase.CancellationToken.Token);
                });
            }
        }

        /// <summary>
        /// 新建课件命令
        /// </summary>
        public ICommand MakeNewCourserwareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Opens the authoring tool with these fixed arguments, owned by the window
                    // that hosts this view.
                    ConfigBase.StartAuthorware(2, "0", Window.GetWindow(ucPersonal), null);
                });
            }
        }

        /// <summary>
        /// 课件列表切换命令
        /// </summary>
        public ICommand SwitchCoursewareListCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter is ignored; the selected radio button decides which list
                    // reloads.
                    ReloadCoursewareList();
                });
            }
        }

        /// <summary>
        /// 查看课件详情
        /// </summary>
        public ICommand OpenCourseDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Works out the course id from the type of the clicked item: a weekly-plan
                    // entry, a course, a teaching record, or a raw id string. Any other type
                    // leaves the id empty.
                    var courseId = string.Empty;
                    if (x is WeekCourseListModel)
                    {
                        var model = (WeekCourseListModel)x;
                        courseId = model.CoursewareId;
                    }
                    else if (x is CourseListModel)
                    {
                        var model = (CourseListModel)x;
                        courseId = model.Id;
                        // A series opens its own window and returns early, so none of the
                        // detail-window event hookups below apply to series.
                        if (model.IsSeries == 1)
                        {
                            SeriesDetailWindow win = new SeriesDetailWindow(model.Id);
                            win.Owner = Window.GetWindow(ucPersonal);
                            win.Show();
                            return;
                        }
                    }
                    else if (x is CourseRecordListModel)
                    {
                        var model = (CourseRecordListModel)x;
                        courseId = model.CourseId;
                    }
                    else if (x is string)
                    {
                        courseId = x.ToString();
                    }
                    var window = new CourseDetailWindow(courseId);
                    // When the course is arranged into the timetable from the detail window, the
                    // week plan is reloaded so the new entry appears.
                    window.ArrangeCourseTable += (sender) =>
                    {
                        Task.Factory.StartNew(() => LoadWeekPlan());
                    };

                    if (x is CourseRecordListModel)
                    {
                        // Updates the clicked record in place so its share state shown in the list
                        // follows changes made in the detail window.
                        window.ChangedShareStatus += (sender, e) =>
                        {
                            CourseRecordListModel model = (CourseRecordListModel)x;
                            model.IsShare = e ? 1 : 0;
                        };
                    }
                    else if (x is CourseListModel)
                    {
                        CourseListModel course = (CourseListModel)x;
                        // The closure captures this specific list item, so publish changes made in
                        // the detail window update that row directly.
                        window.ChangedPublishStatus += (sender, isPublish, publishType) =>
                        {
                            if (isPublish)
                            {
                                course.IsPublish = 1;
                                // publishType 0 is 公开, any other value 订阅可见, the same mapping
                                // PublishCommand and the course detail use.
                                course.LimitType = publishType == 0 ? E_LimitType.公开 : E_LimitType.订阅可见;
                            }
                            else
                            {
                                course.IsPublish = 0;
                            }
                        };
                    }
                    window.Owner = Window.GetWindow(ucPersonal);
                    window.Show();
                });
            }
        }

        /// <summary>
        /// 查看页面信息命令
        /// </summary>
        public ICommand OpenPageInfoCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter must be an AuthorModel; its author id and type pick the home
                    // page to open.
                    var model = (AuthorModel)x;
                    var win = new PersonalHomeWindow(model.AuthorId, model.AuthorType);
                    win.Owner = Window.GetWindow(ucPersonal);
                    win.Show();
                });
            }
        }

        /// <summary>
        /// 删除计划命令
        /// </summary>
        public ICommand DelPlanCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (WeekCourseListModel)x;
                    // Deletes only after the user confirms. The request runs off the UI thread
                    // with the plan id as its single argument.
                    if (EJiangMessageBox.Show(Application.Current.Resources["IsDeleteCoursePlan"].ToString(), string.Empty, EJiangMessageBoxButton.OKCancel, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.OK)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            Dictionary<string, string> argDic = new Dictionary<string, string>();
                            argDic.Add("planId", model.PlanId);
                            var result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelCourseArrange, null, argDic);
                            bool isSuccess = false;
                            if (result != null)
                            {
                                // A null response counts as failure; otherwise the result is
                                // converted to bool, and only true removes the plan.
                                isSuccess = Convert.ToBoolean(result);
                            }
                            // The removal goes through the dispatcher because WeekPlanList is
                            // bound to the UI and this code runs on a pool thread.
                            ucPersonal.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    WeekPlanList.Remove(model);
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["DeleteCoursePlanFail"].ToString());
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 发布命令
        /// </summary>
        public ICommand PublishCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (CourseListModel)x;

                    // Shows the publish dialog modelessly. Its Closed event reports whether the
                    // user confirmed, the chosen publish type and, for type 2, an issue id.
                    UCPublish content = new UCPublish(model.CoursewareName);
                    ChildTemplateWindow templateWindow = new ChildTemplateWindow(content, Application.Current.Resources["Issuance"].ToString());
                    templateWindow.Owner = Window.GetWindow(ucPersonal);
                    templateWindow.Show();

                    content.Closed += (sender, isOk, publishType, issueId) =>
                    {
                        if (isOk)
                        {
                            // For publishType 2, the issue id is sent and the publisher is the
                            // current class's school; for any other type, the issue id is empty
                            // and the publisher is the teacher.
                            AddPublishModel publishModel = new AddPublishModel()
                            {
                                CourseId = model.Id,
                                IssueId = publishType == 2 ? issueId : string.Empty,
                                PublishDate = DateTime.Now,
                                PublisherId = publishType == 2 ? ConfigBase.CurrentClass.SchoolId : ConfigBase.TeacherId,
                                PublishType = publishType
                            };
                            var result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCoursePublish, JsonHelper.ToJson(publishModel), null);
                            bool isSuccess = false;
                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }
                            ucPersonal.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    // The dialog closes only on success or on cancel; after a
                                    // failed request it stays open and the user sees an error.
                                    templateWindow.Close();
                                    model.IsPublish = 1;
                                    model.LimitType = publishType == 0 ? E_LimitType.公开 : E_LimitType.订阅可见;
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["PublishFail"].ToString());
                                }
                            }));
                        }
                        else
                        {
                            templateWindow.Close();
                        }
                    };
                });
            }
        }

        /// <summary>
        /// 分享命令
        /// </summary>
        public ICommand ShareCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var recordModel = (CourseRecordListModel)x;
                    // Acts as a toggle. An unshared record (IsShare 0) is shared without
                    // confirmation; any other value asks the user before removing the share.
                    if (recordModel.IsShare == 0)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            Dictionary<string, string> argDic = new Dictionary<string, string>();
                            argDic.Add("recordId", recordModel.RecordId);
                            var result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCourseRecordShare, null, argDic);
                            bool isSuccess = false;
                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }
                            ucPersonal.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    // The local flag changes only after the server reports
                                    // success, so the row never shows a share state the server
                                    // rejected.
                                    recordModel.IsShare = 1;
                                    EJiangMessageBox.Show(Application.Current.Resources["ShareSuccess"].ToString());
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["ShareFail"].ToString());
                                }
                            }));
                        });
                    }
                    else
                    {
                        if (EJiangMessageBox.Show(Application.Current.Resources["IsCancelShare"].ToString(), string.Empty, EJiangMessageBoxButton.OKCancel, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.OK)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                Dictionary<string, string> argDic = new Dictionary<string, string>();
                                argDic.Add("recordId", recordModel.RecordId);
                                var result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelCourseRecordShare, null, argDic);
                                bool isSuccess = false;
                                if (result != null)
                                {
                                    isSuccess = Convert.ToBoolean(result);
                                }
                                ucPersonal.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (isSuccess)
                                    {
                                        // Resets the flag to 0 so the next click on this record
                                        // shares it again.
                                        recordModel.IsShare = 0;
                                        EJiangMessageBox.Show(Application.Current.Resources["CancelShareSuccess"].ToString());
                                    }
                                    else
                                    {
                                        EJiangMessageBox.Show(Application.Current.Resources["CancelShareFail"].ToString());
                                    }
                                }));
                            });
                        }
                    }
                });
            }
        }
        #endregion

        void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Detects reaching the bottom. With extent 1000 and viewport 400, offset 600 gives
            // |600 + 400 - 1000| = 0 < 1, which counts as the bottom. The 1-pixel tolerance
            // absorbs fractional layout sizes, and an offset of 0 never counts, so a list too
            // short to scroll does not page.
            var scrollViewer = (ScrollViewer)sender;
            bool isScrollBottom = false;
            var offset = scrollViewer.VerticalOffset;
            var viewport = scrollViewer.ViewportHeight;
            var extent = scrollViewer.ExtentHeight;
            if (offset != 0)
            {
                if (Math.Abs(offset + viewport - extent) < 1)
                {
                    isScrollBottom = true;
                }
                else
                {
                    isScrollBottom = false;
                }
            }
            else
            {
                isScrollBottom = false;
            }
            // ExtentHeightChange == 0 skips scroll events caused by appended items growing the
            // content; only a user scroll at the bottom requests the next page.
            if (isScrollBottom && e.ExtentHeightChange == 0 && !isLoading)
            {
                // Shows the small footer spinner and hides the no-data text; the paged loader
                // hides the spinner again or shows no-data when the page comes back empty.
                ucPersonal.spSprocket.Visibility = Visibility.Visible;
                ucPersonal.txtNoData.Visibility = Visibility.Collapsed;

                // Advances the shared paging cursor before loading. With onePageNum 10, startNum
                // goes 1 → 11 → 21, and each load asks for startNum..startNum+9.
                startNum = startNum + onePageNum;
                LoadCoursewareList();
            }
        }

        void Init()
        {
            // A new token source is needed here, because an earlier unload may have cancelled the
            // shared one and that would stop the new loads from adding items.
            ConfigBase.ResetCancellationTokenSource();
            // The children are created with AttachedToParent inside a Task built with its
            // constructor, so mainTask, and the continuation that hides the progress bar, wait for
            // those child tasks.
            Task mainTask = new Task(() =>
            {
                TaskFactory taskFactory = new TaskFactory(ConfigBase.CancellationToken.Token, TaskCreationOptions.AttachedToParent, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                // The week plan needs weekList and CurrentWeek, which LoadWeekList sets, so it
                // runs as a continuation instead of in parallel.
                taskFactory.StartNew(() => LoadWeekList()).ContinueWith(t => LoadWeekPlan());
                taskFactory.StartNew(() => LoadMyCoursewareCount());
                taskFactory.StartNew(() => LoadMyCollectCount());
                taskFactory.StartNew(() => LoadMyCoursewareList());
                taskFactory.StartNew(() => LoadHotRecommand());
                taskFactory.StartNew(() => LoadCommentList());
            });
            mainTask.ContinueWith(t =>
            {
                // The continuation runs on a pool thread, so the progress bar is hidden through
                // the dispatcher.
                ucPersonal.Dispatcher.Invoke(new Action(() =>
                {
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
            mainTask.Start();
        }

        void LoadWeekList()
        {
            // Without a current semester, weekList and CurrentWeek stay unset, the navigation
            // flags keep their last values, and LoadWeekPlan falls back to today's date.
            if (ConfigBase.CurrentSemester == null)
                return;

            var startDate = ConfigBase.CurrentSemester.StartDate;
            var endDate = ConfigBase.CurrentSemester.EndDate;
            weekList = new List<WeekModel>();
            // Moves back to the Monday of the start date's week, since DayOfWeek counts Sunday as
            // 0. A Wednesday start (3) goes back 2 days; a Monday start stays put; a Sunday start
            // (0) moves forward 1 day to the following Monday.
            DateTime firstDayOfWeek = startDate.AddDays(-(int)startDate.DayOfWeek + 1);
            int i = 1;
            DateTime today = DateTime.Now.Date;
            // Adds one 7-day week for each Monday up to the end date. For a semester starting on a
            // Monday and ending 14 days later, Mondays at day 0, 7 and 14 give three weeks named
            // 第1周 to 第3周 with indices 0 to 2.
            while (firstDayOfWeek <= endDate)
            {
                WeekModel model = new WeekModel();
                model.WeekIndex = i - 1;
                model.StartDate = firstDayOfWeek;
                model.EndDate = firstDayOfWeek.AddDays(6);
                model.WeekName = string.Format("第{0}周", i);
                weekList.Add(model);
                firstDayOfWeek = firstDayOfWeek.AddDays(7);
                i++;
            }

            SetCurrentWeekIndex();
        }

        /// <summary>
        /// 设置当前周索引
        /// </summary>
        void SetCurrentWeekIndex()
        {
            var today = DateTime.Now.Date;
            var count = weekList.Count;

            // Finds the week whose inclusive start-to-end range contains today.
            int currentIndex = weekList.FindIndex(s =>
            {
                if (today <= s.EndDate && today >= s.StartDate)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });
            if (count > 0)
            {
                // When today falls in no week (before the semester or after it), the last week is
                // selected.
                if (currentIndex == -1)
                {
                    currentIndex = count - 1;
                }
            }
            else
            {
                currentIndex = 0;
            }
            CurrentWeek = weekList[currentIndex];
        }

        void LoadWeekPlan()
        {
            Dictionary<string, string> argDic = new Dictionary<string, string>();
            argDic.Add("classId", ConfigBase.CurrentClass.ClassId);
            argDic.Add("teacherId", ConfigBase.TeacherId);
            // With no current week, both ends of the range are the current time. Dates are sent as
            // DateTime.ToString() text, which uses the current culture's default format.
            argDic.Add("startDate", CurrentWeek == null ? DateTime.Now.ToString() : CurrentWeek.StartDate.ToString());
            argDic.Add("endDate", CurrentWeek == null ? DateTime.Now.ToString() : CurrentWeek.EndDate.ToString());
            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetWeekCourseList, argDic);
            List<WeekCourseListModel> model = null;
            if (result != null)
            {
                model = JsonHelper.ToObject<List<WeekCourseListModel>>(result.ToString());
            }

            // The list is cleared and refilled in the same UI callback, so a reload replaces the
            // plan instead of appending to it.
            ucPersonal.lsWeekPlan.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (WeekPlanList == null)
                {
                    WeekPlanList = new ObservableCollection<WeekCourseListModel>();
                }
                else
                {
                    WeekPlanList.Clear();
                }
                if (model != null)
                {
                    foreach (var m in model)
                    {
                        // This check lets an unload or a newer reset-and-cancel stop the fill
                        // partway; items already added stay in the list.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            WeekPlanList.Add(m);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }

        void LoadHotRecommand()
        {
            Dictionary<string, string> argExtDic = new Dictionary<string, string>();
            argExtDic.Add("teacherId", ConfigBase.TeacherId);
            // Always asks for the first five hot courses, with no paging.
            argExtDic.Add("startNum", "1");
            argExtDic.Add("endNum", "5");

            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetHotCourseList, argExtDic);
            ucPersonal.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (HotList == null)
                {
                    HotList = new ObservableCollection<CourseListModel>();
                }
                else
                {
                    HotList.Clear();
                }
                if (result != null)
                {
                    List<CourseListModel> model = JsonHelper.ToObject<List<CourseListModel>>(result.ToString());
                    foreach (var m in model)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            HotList.Add(m);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }

        void LoadCommentList()
        {
            Dictionary<string, string> argExtDic = new Dictionary<string, string>();
            argExtDic.Add("teacherId", ConfigBase.TeacherId);
            argExtDic.Add("startNum", "1");
            // Always asks for the first ten comments, with no paging.
            argExtDic.Add("endNum", "10");

            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMyCourseCommentList, argExtDic);
            ucPersonal.lsComment.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (CommentList == null)
                {
                    CommentList = new ObservableCollection<CourseCommentListModel>();
                }
                else
                {
                    CommentList.Clear();
                }
                if (result != null)
                {
                    List<CourseCommentListModel> model = JsonHelper.ToObject<List<CourseCommentListModel>>(result.ToString());
                    foreach (var m in model)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            CommentList.Add(m);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }

        void LoadMyCoursewareCount()
        {
            Dictionary<string, string> argDic = new Dictionary<string, string>();
            argDic.Add("teacherId", ConfigBase.TeacherId);
            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMyCourseNum, argDic);
            if (result != null)
            {
                // Converts the server result to an int. A count of 0 leaves the title unchanged,
                // so it keeps its default text or the last positive count.
                int count = Convert.ToInt32(result);
                if (count > 0)
                {
                    ucPersonal.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        MyCoursewareCount = string.Format("{0}({1})", Application.Current.Resources["MyCourseware"], count);
                    }));
                }
            }
        }

        /// <summary>
        /// Requests items startNum..startNum+onePageNum-1 from the server. The range width comes from
        /// the configured page size.
        /// </summary>
        void LoadMyCoursewareList()
        {
            var endNum = startNum + onePageNum - 1;
            Dictionary<string, string> argExtDic = new Dictionary<string, string>();
            argExtDic.Add("teacherId", ConfigBase.TeacherId);
            argExtDic.Add("startNum", startNum.ToString());
            argExtDic.Add("endNum", endNum.ToString());

            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMyCourseList, argExtDic);
            List<CourseListModel> model = null;
            if (result != null)
            {
                model = JsonHelper.ToObject<List<CourseListModel>>(result.ToString());
            }
            ucPersonal.lsMyCourseware.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // The first call creates the collection. When startNum is 1, the list is cleared
                // before refilling. A later page appends instead, and only that path hides the
                // footer spinner and shows the no-data text if the page is null or empty.
                if (MyCoursewareList == null)
                {
                    MyCoursewareList = new ObservableCollection<CourseListModel>();
                }
                else if (startNum == 1)
                {
                    MyCoursewareList.Clear();
                }
                else
                {
                    ucPersonal.spSprocket.Visibility = Visibility.Collapsed;
                    if (model == null || model.Count == 0)
                    {
                        ucPersonal.txtNoData.Visibility = Visibility.Visible;
                    }
                }
                if (model != null)
                {
                    foreach (var m in model)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            MyCoursewareList.Add(m);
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
        /// Same flow as LoadMyCoursewareCount, using the collect-count endpoint and the MyCollect
        /// title resource.
        /// </summary>
        void LoadMyCollectCount()
        {
            Dictionary<string, string> argDic = new Dictionary<string, string>();
            argDic.Add("teacherId", ConfigBase.TeacherId);
            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMyCollectCourseNum, argDic);
            if (result != null)
            {
                int count = Convert.ToInt32(result);
                if (count > 0)
                {
                    ucPersonal.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        MyCollectCount = string.Format("{0}({1})", Application.Current.Resources["MyCollect"], count);
                    }));
                }
            }
        }

        void LoadMyCollectList()
        {
            // Same page range as the courseware list; with startNum 11 and onePageNum 10 it
            // requests items 11 to 20.
            var endNum = startNum + onePageNum - 1;
            Dictionary<string, string> argExtDic = new Dictionary<string, string>();
            argExtDic.Add("teacherId", ConfigBase.TeacherId);
            argExtDic.Add("startNum", startNum.ToString());
            argExtDic.Add("endNum", endNum.ToString());

            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMyCollectCourseList, argExtDic);
            List<CourseListModel> model = null;
            if (result != null)
            {
                model = JsonHelper.ToObject<List<CourseListModel>>(result.ToString());
            }
            // Follows the same create, clear-on-page-1 or append-with-footer-state rules as
            // LoadMyCoursewareList.
            ucPersonal.lsMyCollect.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (MyCollectList == null)
                {
                    MyCollectList = new ObservableCollection<CourseListModel>();
                }
                else if (startNum == 1)
                {
                    MyCollectList.Clear();
                }
                else
                {
                    ucPersonal.spSprocket.Visibility = Visibility.Collapsed;
                    if (model == null || model.Count == 0)
                    {
                        ucPersonal.txtNoData.Visibility = Visibility.Visible;
                    }
                }
                if (model != null)
                {
                    foreach (var m in model)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            MyCollectList.Add(m);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }

        void LoadCourseRecordList()
        {
            // Pages teaching records with the shared startNum cursor, so a scroll on this tab
            // continues from wherever the cursor currently stands.
            var endNum = startNum + onePageNum - 1;
            Dictionary<string, string> argExtDic = new Dictionary<string, string>();
            argExtDic.Add("teacherId", ConfigBase.TeacherId);
            argExtDic.Add("startNum", startNum.ToString());
            argExtDic.Add("endNum", endNum.ToString());

            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMyCourseRecordList, argExtDic);
            List<CourseRecordListModel> model = null;
            if (result != null)
            {
                model = JsonHelper.ToObject<List<CourseRecordListModel>>(result.ToString());
            }
            // Page 1 clears the list, and later pages append and update the footer spinner and
            // no-data text, as in the other paged loaders.
            ucPersonal.lsCourseRecord.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (CourseRecordList == null)
                {
                    CourseRecordList = new ObservableCollection<CourseRecordListModel>();
                }
                else if (startNum == 1)
                {
                    CourseRecordList.Clear();
                }
                else
                {
                    ucPersonal.spSprocket.Visibility = Visibility.Collapsed;
                    if (model == null || model.Count == 0)
                    {
                        ucPersonal.txtNoData.Visibility = Visibility.Visible;
                    }
                }
                if (model != null)
                {
                    foreach (var m in model)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            CourseRecordList.Add(m);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }

        void LoadViewRecordList()
        {
            // Pages the viewing history with the same shared cursor and range rule as the other
            // three lists.
            var endNum = startNum + onePageNum - 1;
            Dictionary<string, string> argExtDic = new Dictionary<string, string>();
            argExtDic.Add("teacherId", ConfigBase.TeacherId);
            argExtDic.Add("startNum", startNum.ToString());
            argExtDic.Add("endNum", endNum.ToString());

            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMyCourseViewList, argExtDic);
            List<CourseListModel> model = null;
            if (result != null)
            {
                model = JsonHelper.ToObject<List<CourseListModel>>(result.ToString());
            }
            // Same create, clear or append-and-update-footer handling as the other paged loaders.
            ucPersonal.lsView.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (ViewList == null)
                {
                    ViewList = new ObservableCollection<CourseListModel>();
                }
                else if (startNum == 1)
                {
                    ViewList.Clear();
                }
                else
                {
                    ucPersonal.spSprocket.Visibility = Visibility.Collapsed;
                    if (model == null || model.Count == 0)
                    {
                        ucPersonal.txtNoData.Visibility = Visibility.Visible;
                    }
                }
                if (model != null)
                {
                    foreach (var m in model)
                    {
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            ViewList.Add(m);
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
        /// Loads the next page for whichever list tab is checked; startNum has already been
        /// advanced by the scroll handler. Resetting the token source first gives this load a token
        /// that has not been cancelled.
        /// </summary>
        void LoadCoursewareList()
        {
            ConfigBase.ResetCancellationTokenSource();
            Task task = null;
            if (ucPersonal.rBtnMyCourseware.IsChecked.Value)
            {
                task = new Task(() => LoadMyCoursewareList(), ConfigBase.CancellationToken.Token);
            }
            else if (ucPersonal.rBtnMyCollect.IsChecked.Value)
            {
                task = new Task(() => LoadMyCollectList(), ConfigBase.CancellationToken.Token);
            }
            else if (ucPersonal.rBtnCourseRecord.IsChecked.Value)
            {
                task = new Task(() => LoadCourseRecordList(), ConfigBase.CancellationToken.Token);
            }
            else if (ucPersonal.rBtnViewRecord.IsChecked.Value)
            {
                task = new Task(() => LoadViewRecordList(), ConfigBase.CancellationToken.Token);
            }
            // The flag is set before the task starts and cleared by its continuation, which runs
            // once the background request returns and its UI update has been queued.
            isLoading = true;
            task.ContinueWith(t => isLoading = false);
            task.Start();
        }

        /// <summary>
        /// Starts the selected list over from page 1: the full-page progress bar shows and the
        /// footer spinner and no-data text hide. Unlike LoadCoursewareList, this does not set
        /// isLoading.
        /// </summary>
        void ReloadCoursewareList()
        {
            startNum = 1;
            ejiangProgressBar.Visibility = Visibility.Visible;
            ucPersonal.spSprocket.Visibility = Visibility.Collapsed;
            ucPersonal.txtNoData.Visibility = Visibility.Collapsed;
            ConfigBase.ResetCancellationTokenSource();
            Task task = null;
            if (ucPersonal.rBtnMyCourseware.IsChecked.Value)
            {
                task = new Task(() => LoadMyCoursewareList(), ConfigBase.CancellationToken.Token);
            }
            else if (ucPersonal.rBtnMyCollect.IsChecked.Value)
            {
                task = new Task(() => LoadMyCollectList(), ConfigBase.CancellationToken.Token);
            }
            else if (ucPersonal.rBtnCourseRecord.IsChecked.Value)
            {
                task = new Task(() => LoadCourseRecordList(), ConfigBase.CancellationToken.Token);
            }
            else if (ucPersonal.rBtnViewRecord.IsChecked.Value)
            {
                task = new Task(() => LoadViewRecordList(), ConfigBase.CancellationToken.Token);
            }
            // The continuation runs when the load task ends, and the dispatcher call hides the
            // progress bar on the UI thread.
            task.ContinueWith(t =>
            {
                ucPersonal.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
            task.Start();
        }
    }
}
