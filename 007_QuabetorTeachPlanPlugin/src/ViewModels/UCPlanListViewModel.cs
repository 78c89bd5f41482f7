/*
 * Drives a weekly teaching-plan page. It builds a Monday-to-Sunday week list for the current
 * semester and loads the selected week's data from a web API. It also opens popup editors for
 * activities and moves activities between day cells by drag and drop. Work starts when
 * UCPlanListLoadedCommand stores the view and its progress bar and calls Init, so that command
 * must run before any other member that touches ucPlanList or ejiangProgressBar. API calls run on
 * thread-pool tasks and hand results to the view's Dispatcher before touching bound collections.
 * The fields weekInfo, selectedWeek and templateWindow are shared by most commands and methods.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using EJiang.SharePluginLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GongSolutions.Wpf.DragDrop;
using Quabetor.TeachPlanPlugin.Models;
using Quabetor.TeachPlanPlugin.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Quabetor.TeachPlanPlugin.ViewModels
{
    /// <summary>
    /// 教案管理
    /// </summary>
    public class UCPlanListViewModel : ViewModelBase, IDropTarget
    {
        /// <summary>
        /// 中文的星期
        /// </summary>
        string[] chineseWeeks = new string[] { "星期一", "星期二", "星期三", "星期四", "星期五", "星期六", "星期日" };
        /// <summary>
        /// Set only by the loaded command; its Dispatcher marshals every background result, and it
        /// is the owner window of every popup.
        /// </summary>
        UCPlanList ucPlanList = null; //教案管理页面
        /// <summary>
        /// Looked up by name in the view on load; it is shown before a week loads and collapsed by
        /// the continuation afterwards.
        /// </summary>
        EJiangSprocketProgressBar ejiangProgressBar = null; //加载框
        ObservableCollection<TeachWeekListModel> weekList = null; //周列表
        /// <summary>
        /// LoadWeekInfo reads this field directly, so it must be set before a week load starts.
        /// </summary>
        TeachWeekListModel selectedWeek = null; //选择的周
        string weekName = null; //周名称
        string gradeName = null; //年级名称
        string planTime = null; //计划时间
        DicModel theme = null; //本周主题
        ObservableCollection<GoalModel> goalList = null; //本周目标列表
        /// <summary>
        /// Toggled only by ChangeLayout; true means the week-list panel is the visible layer.
        /// </summary>
        bool isWeekShow = false; //周次面板是否显示
        /// <summary>
        /// Holds the last loaded week and is replaced on the UI thread in LoadWeekInfo. It stays
        /// null until the first load succeeds, and the activity commands read its StartDate and Id
        /// without a null check.
        /// </summary>
        TeachWeekInfoModel weekInfo = null; //周信息存储
        ObservableCollection<ActivityTypeModel> morningTypeList = null; //上午活动类型
        ObservableCollection<ActivityTypeModel> afternoonTypeList = null; //下午活动类型
        /// <summary>
        /// One field serves every popup. The Closed handlers read it when they fire, so they close
        /// whichever window was assigned here most recently.
        /// </summary>
        ModuleTemplateWindow templateWindow = null; //弹出窗口
        /// <summary>
        /// Both flags start true and are recomputed by the SelectedWeek setter.
        /// </summary>
        bool canPreviousWeek = true; //是否可点击上一周
        bool canNextWeek = true; //是否可点击下一周
        bool isEditMode = false; //是否处于编辑模式

        #region 周列表选择
        /// <summary>
        /// 周列表
        /// </summary>
        public ObservableCollection<TeachWeekListModel> WeekList
        {
            get
            {
                // Created on first access, so bindings and methods never see a null collection;
                // LoadWeekList clears and refills this same instance.
                if (weekList == null)
                {
                    weekList = new ObservableCollection<TeachWeekListModel>();
                }

                return weekList;
            }
        }

        /// <summary>
        /// 选中的周
        /// </summary>
        public TeachWeekListModel SelectedWeek
        {
            get { return selectedWeek; }
            set
            {
                // No equality check, so assigning the same week still raises the change and
                // recomputes the navigation flags.
                selectedWeek = value;
                RaisePropertyChanged("SelectedWeek");

                // With 20 weeks, index 0 gives previous off and next on, and index 19 gives
                // previous on and next off. Any other index gives both on, including -1 when the
                // value is not in the list.
                if (WeekList.Count > 1)
                {
                    int index = WeekList.IndexOf(selectedWeek);
                    if (index == 0)
                    {
                        CanPreviousWeek = false;
                        CanNextWeek = true;
                    }
                    else if (index == WeekList.Count - 1)
                    {
                        CanPreviousWeek = true;
                        CanNextWeek = false;
                    }
                    else
                    {
                        CanPreviousWeek = true;
                        CanNextWeek = true;
                    }
                }
                else
                {
                    // Zero or one week leaves nowhere to move, so both buttons are disabled.
                    CanPreviousWeek = false;
                    CanNextWeek = false;
                }
            }
        }

        /// <summary>
        /// 周名称
        /// </summary>
        public string WeekName
        {
            get { return weekName; }
            set
            {
                weekName = value;
                // Raised on every set, even when the value is unchanged; the same pattern holds
                // for the other simple properties.
                RaisePropertyChanged("WeekName");
            }
        }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName
        {
            get { return gradeName; }
            set
            {
                gradeName = value;
                RaisePropertyChanged("GradeName");
            }
        }

        /// <summary>
        /// 计划时间
        /// </summary>
        public string PlanTime
        {
            get { return planTime; }
            set
            {
                planTime = value;
                RaisePropertyChanged("PlanTime");
            }
        }

        /// <summary>
        /// 本周主题
        /// </summary>
        public DicModel Theme
        {
            get { return theme; }
            set
            {
                theme = value;
                RaisePropertyChanged("Theme");
            }
        }

        /// <summary>
        /// 本周目标
        /// </summary>
        public ObservableCollection<GoalModel> GoalList
        {
            get
            {
                // Lazily created and cleared and refilled in place by LoadWeekInfo, so the bound
                // instance never changes.
                if (goalList == null)
                {
                    goalList = new ObservableCollection<GoalModel>();
                }

                return goalList;
            }
        }

        /// <summary>
        /// 是否可点击上一周
        /// </summary>
        public bool CanPreviousWeek
        {
            get { return canPreviousWeek; }
            set
            {
                canPreviousWeek = value;
                RaisePropertyChanged("CanPreviousWeek");
            }
        }

        /// <summary>
        /// 是否可点击下一周
        /// </summary>
        public bool CanNextWeek
        {
            get { return canNextWeek; }
            set
            {
                canNextWeek = value;
                RaisePropertyChanged("CanNextWeek");
            }
        }

        /// <summary>
        /// 上午活动类型
        /// </summary>
        public ObservableCollection<ActivityTypeModel> MorningTypeList
        {
            get
            {
                // Holds the week's activity types whose TimePeriod is 0; LoadWeekInfo fills it and
                // LoadActivityList resets each entry's day plans.
                if (morningTypeList == null)
                {
                    morningTypeList = new ObservableCollection<ActivityTypeModel>();
                }

                return morningTypeList;
            }
        }

        /// <summary>
        /// 下午活动类型
        /// </summary>
        public ObservableCollection<ActivityTypeModel> AfternoonTypeList
        {
            get
            {
                // Holds the types whose TimePeriod is 1; types with any other period appear in
                // neither list.
                if (afternoonTypeList == null)
                {
                    afternoonTypeList = new ObservableCollection<ActivityTypeModel>();
                }

                return afternoonTypeList;
            }
        }

        /// <summary>
        /// 是否处于编辑状态
        /// </summary>
        public bool IsEditMode
        {
            get { return isEditMode; }
            set
            {
                // Set true by EditWeekCommand and false by EditWeekComplatedCommand.
                // ShowActivityDetailCommand reads it to pick the editor or the read-only detail
                // view.
                isEditMode = value;
                RaisePropertyChanged("IsEditMode");
            }
        }

        /// <summary>
        /// UC加载事件
        /// </summary>
        public ICommand UCPlanListLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on each getter call. The parameter must be the
                // UCPlanList view; with any other object the as-cast yields null and FindName
                // throws.
                return new RelayCommand<object>(x =>
                {
                    ucPlanList = x as UCPlanList;
                    ejiangProgressBar = ucPlanList.FindName("ejiangProgressBar") as EJiangSprocketProgressBar; //加载框
                    // Starts the background chain that fills the week list and then loads the
                    // selected week.
                    Init();
                });
            }
        }

        /// <summary>
        /// 上一周命令
        /// </summary>
        public ICommand PreviousWeekCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Requires an index of at least 1, because index 0 would make the indexer
                    // throw; CanPreviousWeek is false exactly in that case.
                    int index = WeekList.IndexOf(selectedWeek);
                    SelectedWeek = WeekList[index - 1];
                    // Called after the selection changes because LoadWeekInfo builds its query
                    // from the selectedWeek field.
                    LoadWeekInfoAsync();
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
                    // Mirror of the previous-week command: it needs an index below Count - 1,
                    // which is when CanNextWeek is true.
                    int index = WeekList.IndexOf(selectedWeek);
                    SelectedWeek = WeekList[index + 1];
                    LoadWeekInfoAsync();
                });
            }
        }

        /// <summary>
        /// 切换周列表面板命令
        /// </summary>
        public ICommand ChangeLayoutCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Toggles between the week grid and the plan view.
                    ChangeLayout();
                });
            }
        }

        /// <summary>
        /// 选择周
        /// </summary>
        public ICommand SelectWeekCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Selection comes from the visible week panel, so the ChangeLayout call that
                    // follows the reload hides that panel again.
                    SelectedWeek = x as TeachWeekListModel;
                    LoadWeekInfoAsync();
                    ChangeLayout();
                });
            }
        }

        /// <summary>
        /// 编辑周命令
        /// </summary>
        public ICommand EditWeekCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    //添加这周对应的数据
                    if (weekInfo != null && !weekInfo.IsExist)
                    {
                        // The server has no record for this week yet, so one is created
                        // synchronously on the UI thread before editing. On failure a message is
                        // shown and edit mode is not entered. A null weekInfo skips this block and
                        // enters edit mode directly.
                        if (!AddWeek())
                        {
                            EJiangMessageBox.Show(Application.Current.Resources["GetWeekFail"].ToString());
                            return;
                        }
                        // Marked locally so entering edit mode again for the same loaded week does
                        // not post a second creation.
                        weekInfo.IsExist = true;
                    }

                    IsEditMode = true;
                });
            }
        }

        /// <summary>
        /// 编辑周完成命令
        /// </summary>
        public ICommand EditWeekComplatedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Only leaves edit mode; nothing is saved here, since each activity is saved
                    // by its own editor.
                    IsEditMode = false;
                });
            }
        }

        /// <summary>
        /// 添加活动的命令
        /// </summary>
        public ICommand AddActivityCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter is a day cell, which pairs one activity type with one date.
                    DayPlanModel act = x as DayPlanModel;

                    // Morning types come first, then afternoon, giving the editor every type of
                    // the week to choose from.
                    List<ActivityTypeModel> typeList = new List<ActivityTypeModel>();
                    if (MorningTypeList.Count > 0)
                    {
                        foreach (ActivityTypeModel item in MorningTypeList)
                        {
                            typeList.Add(item);
                        }
                    }
                    if (AfternoonTypeList.Count > 0)
                    {
                        foreach (ActivityTypeModel item in AfternoonTypeList)
                        {
                            typeList.Add(item);
                        }
                    }

                    //周通知数据
                    List<DicModel> weekList = new List<DicModel>();
                    // Builds seven date choices starting at weekInfo.StartDate. For i = 2 the
                    // entry's Id is StartDate plus two days as yyyy-MM-dd, and its label uses
                    // chineseWeeks[2]. The weekday labels start at Monday, so they line up only
                    // when StartDate is a Monday.
                    for (int i = 0; i < 7; i++)
                    {
                        DateTime current = weekInfo.StartDate.AddDays(i);
                        DicModel item = new DicModel()
                        {
                            Id = current.ToString("yyyy-MM-dd"),
                            DisplayName = string.Format("{0} {1}", chineseWeeks[i], current.ToString("yyyy-MM-dd")),
                        };
                        weekList.Add(item);
                    }

                    // The new activity is prefilled with the cell's type and the cell's date.
                    UCEditActivity uc = new UCEditActivity(weekInfo.Id, act.TypeId, typeList, act.Date.ToString("yyyy-MM-dd"), weekList);
                    // The saved activity is appended to the cell's list locally with no reload,
                    // then the popup is closed and a success message shown. The handler is
                    // attached before Show.
                    uc.Closed += (object sender, ActivityListModel e) =>
                    {
                        act.ActivityList.Add(e);

                        templateWindow.Close();

                        EJiangMessageBox.Show(Application.Current.Resources["SaveSuccess"].ToString());
                    };
                    templateWindow = new ModuleTemplateWindow(Application.Current.Resources["AddActivity"].ToString(), uc);
                    templateWindow.Owner = Window.GetWindow(ucPlanList);
                    templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 查看活动的详情
        /// </summary>
        public ICommand ShowActivityDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    ActivityListModel act = x as ActivityListModel;

                    // Builds the same combined type list and seven-day date choices as
                    // AddActivityCommand.
                    List<ActivityTypeModel> typeList = new List<ActivityTypeModel>();
                    if (MorningTypeList.Count > 0)
                    {
                        foreach (ActivityTypeModel item in MorningTypeList)
                        {
                            typeList.Add(item);
                        }
                    }
                    if (AfternoonTypeList.Count > 0)
                    {
                        foreach (ActivityTypeModel item in AfternoonTypeList)
                        {
                            typeList.Add(item);
                        }
                    }

                    //周通知数据
                    List<DicModel> weekList = new List<DicModel>();
                    for (int i = 0; i < 7; i++)
                    {
                        DateTime current = weekInfo.StartDate.AddDays(i);
                        DicModel item = new DicModel()
                        {
                            Id = current.ToString("yyyy-MM-dd"),
                            DisplayName = string.Format("{0} {1}", chineseWeeks[i], current.ToString("yyyy-MM-dd")),
                        };
                        weekList.Add(item);
                    }

                    // Edit mode opens the editor; otherwise the read-only detail view opens.
                    if (isEditMode)
                    {
                        bool isopen = false;
                        // IsClass 0 asks for confirmation before opening the editor, and Cancel
                        // leaves everything unchanged; any other IsClass value opens the editor
                        // directly.
                        if (act.IsClass == 0)
                        {
                            if (EJiangMessageBox.Show("确认要在集体教研的基础上进行修改？修改后，可通过还原功能查看原版！", string.Empty, EJiangMessageBoxButton.OKCancel, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.OK)
                            {
                                isopen = true;
                            }
                        }
                        else
                        {
                            isopen = true;
                        }

                        if (isopen)
                        {
                            // Whole-week activities pass an empty date instead of their
                            // ActivityDate. Unlike adding, saving here reloads the week's full
                            // activity list rather than patching one cell.
                            UCEditActivity uc = new UCEditActivity(weekInfo.Id, act.TypeId, typeList, act.IsWholeWeek ? string.Empty : act.ActivityDate.ToString("yyyy-MM-dd"), weekList, act.Id, act.IsClass);
                            templateWindow = new ModuleTemplateWindow(Application.Current.Resources["EditActivity"].ToString(), uc);
                            templateWindow.Owner = Window.GetWindow(ucPlanList);
                            templateWindow.Show();
                            uc.Closed += (object sender, ActivityListModel e) =>
                            {
                                // LoadActivityList calls the API on a pool thread and applies
                                // results through the Dispatcher, so the popup closes without
                                // waiting for the reload.
                                Task.Factory.StartNew(LoadActivityList);
                                templateWindow.Close();
                            };
                        }
                    }
                    else
                    {
                        UCActivityDetail uc = new UCActivityDetail(act.Id, typeList, weekList, false);
                        templateWindow = new ModuleTemplateWindow(Application.Current.Resources["ActivityDetail"].ToString(), uc);
                        templateWindow.Owner = Window.GetWindow(ucPlanList);
                        templateWindow.Show();
                        uc.DeleteActivityComplated += (object sender) =>
                        {
                            Task.Factory.StartNew(LoadActivityList);
                            templateWindow.Close();
                        };
                        // The detail view reports note changes: 0 sets IsExistNote to 1 and 1 sets
                        // it to 0, and any other value is ignored. IsExistNote also decides in
                        // DragOver whether the activity may be moved.
                        uc.TeachNoteChanged += (object sender, int e) =>
                        {
                            if (e == 0)
                            {
                                act.IsExistNote = 1;
                            }
                            else if (e == 1)
                            {
                                act.IsExistNote = 0;
                            }
                        };

                        // Closing the detail view also reloads the activity list, so changes made
                        // inside it show up in the cells.
                        uc.Closed += (object sender) =>
                        {
                            Task.Factory.StartNew(LoadActivityList);
                            templateWindow.Close();
                        };
                    }
                });
            }
        }

        /// <summary>
        /// 打开活动主题详情命令
        /// </summary>
        public ICommand OpenThemeDetailCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Theme is null when the loaded week has no ThemeId, and then nothing opens.
                    if (Theme == null)
                    {
                        return;
                    }
                    UCThemeDetail uc = new UCThemeDetail(Theme.Id);
                    templateWindow = new ModuleTemplateWindow(Application.Current.Resources["ActivityTheme"].ToString(), uc);
                    templateWindow.Owner = Window.GetWindow(ucPlanList);
                    templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 打开活动记录详情命令
        /// </summary>
        public ICommand OpenRecordDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter must be an ActivityListModel; only its Id is passed to the
                    // record view.
                    ActivityListModel act = x as ActivityListModel;
                    UCRecordDetail uc = new UCRecordDetail(act.Id);
                    templateWindow = new ModuleTemplateWindow(Application.Current.Resources["RecordDetail"].ToString(), uc);
                    templateWindow.Owner = Window.GetWindow(ucPlanList);
                    templateWindow.Show();
                });
            }
        }

        #endregion
        /// <summary>
        /// Allows a move only onto a Border whose DataContext is a day cell, and only for an
        /// activity that lands in a different cell, has no teaching note and has no records. In
        /// every other case no effect or adorner is set here.
        /// </summary>
        void IDropTarget.DragOver(DropInfo dropInfo)
        {
            if (dropInfo.Data is ActivityListModel && dropInfo.VisualTarget is Border && (dropInfo.VisualTarget as Border).DataContext is DayPlanModel)
            {
                DayPlanModel day = (dropInfo.VisualTarget as Border).DataContext as DayPlanModel;
                ActivityListModel activity = dropInfo.Data as ActivityListModel;
                // "Different cell" means a different type or a different calendar date. Same type
                // and same day is rejected; same type on the next day is allowed.
                if (day != null && activity != null && (day.TypeId != activity.TypeId || day.Date.Date != activity.ActivityDate.Date) && activity.IsExistNote == 0 && activity.RecordNum == 0)
                {
                    dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                    dropInfo.Effects = DragDropEffects.Move;
                }
            }
        }

        void IDropTarget.Drop(DropInfo dropInfo)
        {
            // Only the data and target shapes are checked again here, plus a non-null DragInfo,
            // which is needed to reach the source collection.
            if (dropInfo.Data is ActivityListModel && dropInfo.VisualTarget is Border && (dropInfo.VisualTarget as Border).DataContext is DayPlanModel && dropInfo.DragInfo != null)
            {
                DayPlanModel day = (dropInfo.VisualTarget as Border).DataContext as DayPlanModel;
                ActivityListModel activity = (ActivityListModel)dropInfo.Data;
                // The server update carries the target cell's date, type and whole-week and
                // home-task flags, with the current class and teacher.
                UpdateActivityModel model = new UpdateActivityModel()
                {
                    ActivityDate = day.Date,
                    ActivityTypeId = day.TypeId,
                    Id = activity.Id,
                    IsWholeWeek = day.IsWholeWeek,
                    IsHomeTask = day.IsHomeTask,
                    ClassId = ConfigBase.CurrentClass.ClassId,
                    LastModifierId = ConfigBase.TeacherId
                };

                // The post runs on a pool thread, and the local collections change only after the
                // result returns to the UI thread.
                Task.Factory.StartNew(() =>
                {
                    object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.UpdateActivityTime, JsonHelper.ToJson(model));

                    ucPlanList.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (result != null)
                        {
                            // A null result or one that converts to false shows the failure
                            // message and leaves both cells as they were.
                            bool isOk = Convert.ToBoolean(result);
                            if (isOk)
                            {
                                // The activity joins the target cell first and takes on the
                                // target's fields, then leaves the source collection taken from
                                // DragInfo. IsClass becomes 1 and IsOriginal becomes 0.
                                day.ActivityList.Add(activity);

                                activity.ActivityDate = day.Date;
                                activity.TypeId = day.TypeId;
                                activity.IsWholeWeek = day.IsWholeWeek;
                                activity.IsHomeTask = day.IsHomeTask;
                                activity.IsClass = 1;
                                activity.IsOriginal = 0;
                                (dropInfo.DragInfo.SourceCollection as IList).Remove(activity);
                            }
                            else
                            {
                                EJiangMessageBox.Show(Application.Current.Resources["ChangeActivityTimeFail"].ToString());
                            }
                        }
                        else
                        {
                            EJiangMessageBox.Show(Application.Current.Resources["ChangeActivityTimeFail"].ToString());
                        }
                    }));
                });
            }
        }

        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Each ContinueWith step runs once the previous task ends, whatever its outcome.
            // Dispatcher.Invoke in LoadWeekList blocks until the selection is made, so
            // selectedWeek is set when LoadWeekInfo starts, as long as the semester yields at
            // least one week.
            Task.Factory.StartNew(LoadWeekList).ContinueWith(t => LoadWeekInfo()).ContinueWith(t =>
            {
                // Called from a pool thread, so the visibility change is marshalled to the UI
                // thread.
                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 加载周列表
        /// </summary>
        private void LoadWeekList()
        {
            // Computed locally from the semester dates with no API call, on the calling background
            // thread.
            List<TeachWeekListModel> list = GetWeekList(ConfigBase.CurrentSemester.StartDate, ConfigBase.CurrentSemester.EndDate);

            // Invoke blocks the background task until the collection is refilled and a week
            // selected.
            ucPlanList.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    //统计周次
                    WeekList.Clear();
                    foreach (TeachWeekListModel item in list)
                    {
                        WeekList.Add(item);
                    }

                    //加载成功之后，显示当前周信息
                    if (WeekList.Count > 0)
                    {
                        // Prefers the week containing today and falls back to the first week of
                        // the semester.
                        TeachWeekListModel week = WeekList.FirstOrDefault(p => p.IsCurrent);
                        if (week != null)
                        {
                            SelectedWeek = week;
                        }
                        else
                        {
                            SelectedWeek = WeekList[0];
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors while filling the list are logged, and the chain continues with
                    // whatever selection exists.
                    LogHelper.Error(ex);
                }
            }));
        }

        /// <summary>
        /// 异步加载周信息
        /// </summary>
        private void LoadWeekInfoAsync()
        {
            // Shown on the UI thread before the task starts, and collapsed by the continuation
            // whether or not the load succeeded.
            ejiangProgressBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(LoadWeekInfo).ContinueWith(t =>
            {
                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 加载周信息
        /// </summary>
        private void LoadWeekInfo()
        {
            // Runs on a background thread. startDate and endDate use DateTime.ToString() with no
            // format, so their text follows the current culture.
            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("semesterId", ConfigBase.CurrentSemester.SemesterId);
            parms.Add("classId", ConfigBase.CurrentClass.ClassId);
            parms.Add("teacherId", ConfigBase.TeacherId);
            parms.Add("startDate", selectedWeek.StartDate.ToString());
            parms.Add("endDate", selectedWeek.EndDate.ToString());

            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetTeachWeekInfo, parms);
            // A null result changes nothing, and the previous week's data stays on screen.
            if (result != null)
            {
                TeachWeekInfoModel model = JsonHelper.ToObject<TeachWeekInfoModel>(result.ToString());

                //将周计划放到7天里面
                if (model.ActivityTypeList != null && model.ActivityTypeList.Count > 0)
                {
                    // Each type gets only the activities whose TypeId equals its Id, spread over
                    // the seven days from StartDate. A week with no activities passes null so
                    // every type still gets its day slots. This work happens before the Dispatcher
                    // call.
                    foreach (ActivityTypeModel item in model.ActivityTypeList)
                    {
                        if (model.ActivityList != null && model.ActivityList.Count > 0)
                        {
                            item.SetDayPlan(model.ActivityList.Where(p => p.TypeId == item.Id).ToList(), model.StartDate);
                        }
                        else
                        {
                            item.SetDayPlan(null, model.StartDate);
                        }
                    }
                }

                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    // weekInfo and all displayed values are replaced together on the UI thread, so
                    // commands never see a new weekInfo beside old lists.
                    weekInfo = model;

                    WeekName = model.WeekName;
                    GradeName = model.GradeName;
                    // Example output shape: start and end dates joined by a tilde, each written as
                    // four-digit year, two-digit month and two-digit day with the Chinese unit
                    // characters.
                    PlanTime = string.Format("{0}~{1}", model.StartDate.ToString("yyyy年MM月dd日"), model.EndDate.ToString("yyyy年MM月dd日"));
                    // An empty or null ThemeId gives a null Theme, which makes
                    // OpenThemeDetailCommand do nothing.
                    Theme = !string.IsNullOrEmpty(model.ThemeId) ? new DicModel() { Id = model.ThemeId, DisplayName = model.ThemeName } : null;
                    GoalList.Clear();
                    if (model.GoalList != null && model.GoalList.Count > 0)
                    {
                        foreach (GoalModel item in model.GoalList)
                        {
                            GoalList.Add(item);
                        }
                    }

                    // Both lists are cleared even when the new week has no types, so no types from
                    // an earlier week remain.
                    MorningTypeList.Clear();
                    AfternoonTypeList.Clear();
                    if (model.ActivityTypeList != null && model.ActivityTypeList.Count > 0)
                    {
                        foreach (ActivityTypeModel item in model.ActivityTypeList.Where(p => p.TimePeriod == 0))
                        {
                            MorningTypeList.Add(item);
                        }
                        foreach (ActivityTypeModel item in model.ActivityTypeList.Where(p => p.TimePeriod == 1))
                        {
                            AfternoonTypeList.Add(item);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 添加一周
        /// </summary>
        /// <returns></returns>
        private bool AddWeek()
        {
            // Runs synchronously on the caller's thread. It returns true only when the server
            // result converts to true; a null result, or an exception, which is logged, returns
            // false.
            try
            {
                AddTeachWeekModel model = new AddTeachWeekModel()
                {
                    EndDate = weekInfo.EndDate,
                    GradeId = weekInfo.GradeId,
                    Id = weekInfo.Id,
                    OrderNum = WeekList.IndexOf(SelectedWeek),
                    ActivityTypeList = new List<ActivityTypeModel>(),
                    SemesterId = weekInfo.SemesterId,
                    StartDate = weekInfo.StartDate,
                    WeekName = weekInfo.WeekName
                };
                // The new week record carries every currently loaded type, morning first and then
                // afternoon.
                if (MorningTypeList.Count > 0)
                {
                    foreach (ActivityTypeModel item in MorningTypeList)
                    {
                        model.ActivityTypeList.Add(item);
                    }
                }
                if (AfternoonTypeList.Count > 0)
                {
                    foreach (ActivityTypeModel item in AfternoonTypeList)
                    {
                        model.ActivityTypeList.Add(item);
                    }
                }

                object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddTeachWeek, JsonHelper.ToJson(model));
                if (result != null)
                {
                    return Convert.ToBoolean(result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// 加载周活动列表
        /// </summary>
        private void LoadActivityList()
        {
            // Reloads only the activities of weekInfo.Id and redistributes them into the existing
            // type objects, so the type lists themselves are not rebuilt.
            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("weekId", weekInfo.Id);
            parms.Add("classId", ConfigBase.CurrentClass.ClassId);
            parms.Add("teacherId", ConfigBase.TeacherId);

            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetActivityList, parms);
            if (result != null)
            {
                List<ActivityListModel> list = JsonHelper.ToObject<List<ActivityListModel>>(result.ToString());

                // ResetDayPlan runs inside Invoke on the UI thread, while the API call and JSON
                // parsing stay on the pool thread.
                ucPlanList.Dispatcher.Invoke(new Action(() =>
                {
                    if (MorningTypeList.Count > 0)
                    {
                        foreach (ActivityTypeModel item in MorningTypeList)
                        {
                            // An empty or null list resets each type with null, which clears
                            // activities removed on the server.
                            if (list != null && list.Count > 0)
                            {
                                item.ResetDayPlan(list.Where(p => p.TypeId == item.Id).ToList());
                            }
                            else
                            {
                                item.ResetDayPlan(null);
                            }
                        }
                    }
                    if (AfternoonTypeList.Count > 0)
                    {
                        foreach (ActivityTypeModel item in AfternoonTypeList)
                        {
                            if (list != null && list.Count > 0)
                            {
                                item.ResetDayPlan(list.Where(p => p.TypeId == item.Id).ToList());
                            }
                            else
                            {
                                item.ResetDayPlan(null);
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 通过开学和放假时间获取周统计列表
        /// </summary>
        /// <param name="startDate">开学时间</param>
        /// <param name="endDate">假期时间</param>
        private List<TeachWeekListModel> GetWeekList(DateTime startDate, DateTime endDate)
        {
            // Steps seven days at a time from the Monday on or before startDate while that Monday
            // is no later than endDate. A semester that starts on a Wednesday gets a first week
            // beginning two days earlier, and the last week may run past endDate.
            List<TeachWeekListModel> list = new List<TeachWeekListModel>();
            for (DateTime date = GetBeginDate(startDate); date <= endDate;)
            {
                TeachWeekListModel model = new TeachWeekListModel()
                {
                    EndDate = date.AddDays(6),
                    StartDate = date,
                    WeekId = string.Empty, //id是每次保存时才去获取，否则会存在很多空记录
                    WeekName = string.Format("{0}月第{1}周", date.Month, GetWeekNumInMonth(date)),
                    IsCurrent = date.Date <= DateTime.Now.Date && DateTime.Now.Date <= date.AddDays(6).Date
                };

                // The name uses the Monday's month, so a week spanning two months is named after
                // the month it starts in.
                list.Add(model);

                date = date.AddDays(7);//读取下一周
            }

            return list;
        }

        /// <summary>
        /// 计算几月第几周
        /// </summary>
        /// <param name="daytime"></param>
        /// <remarks>mscorlib计算系统周次，从周日为第一天开始</remarks>
        private int GetWeekNumInMonth(DateTime daytime)
        {
            //几号星期几
            int DayOfMonth = daytime.Day;

            //当前月的第一天
            DateTime FirstWeekday = daytime.AddDays(1 - daytime.Day);

            //当前月第一天为周几
            int firstDayOfWeek = FirstWeekday.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)FirstWeekday.DayOfWeek;

            //当前月的第一周有几天
            int firstWeekEndDay = 7 - (firstDayOfWeek - 1);

            //去除当前周剩余时间
            int res = DayOfMonth - firstWeekEndDay;
            // For the Mondays from GetWeekList: if the month starts on a Wednesday, days 1 to 5
            // form a partial first week, so firstWeekEndDay is 5. Monday the 6th gives res 1.
            res = res > 0 ? res : 1;

            //计算几月第几周
            int WeekNumOfMonth = res % 7 == 0 ? res / 7 - 1 : res / 7;
            // Continuing that example: res 1 gives 0, plus 0 because the month does not start on a
            // Monday, plus 1 because 6 > 5, so the result is 1. Monday the 13th gives res 8, then
            // 1 + 0 + 1 = 2. In a month starting on Monday, the 1st gives 0 + 1 + 0 = 1 and the
            // 8th gives 0 + 1 + 1 = 2.
            WeekNumOfMonth = WeekNumOfMonth + (firstDayOfWeek == 1 ? 1 : 0) + (DayOfMonth > firstWeekEndDay ? 1 : 0);

            return WeekNumOfMonth;
        }

        /// <summary>
        /// 获取开学时间星期一日期
        /// </summary>
        /// <param name="iBegin"></param>
        /// <returns></returns>
        private DateTime GetBeginDate(DateTime iBegin)
        {
            // The initial value is replaced in every case; the default branch can only run for
            // values outside the seven named days.
            DateTime iReturn = DateTime.Now;

            switch (iBegin.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    iReturn = iBegin;
                    break;
                case DayOfWeek.Tuesday:
                    iReturn = iBegin.AddDays(-1);
                    break;
                case DayOfWeek.Wednesday:
                    iReturn = iBegin.AddDays(-2);
                    break;
                case DayOfWeek.Thursday:
                    iReturn = iBegin.AddDays(-3);
                    break;
                case DayOfWeek.Friday:
                    iReturn = iBegin.AddDays(-4);
                    break;
                case DayOfWeek.Saturday:
                    iReturn = iBegin.AddDays(-5);
                    break;
                // Sunday counts as the last day of the week, so it steps back six days to the
                // previous Monday rather than forward one day.
                case DayOfWeek.Sunday:
                    iReturn = iBegin.AddDays(-6);
                    break;
                default:
                    iReturn = iBegin;
                    break;
            }

            return iReturn;
        }

        /// <summary>
        /// 切换布局
        /// </summary>
        private void ChangeLayout()
        {
            // The panel flag flips at once, not when the animation ends. Both animations assume
            // csWeekList.RenderTransform is a ScaleTransform, since they animate its ScaleX and
            // ScaleY.
            if (isWeekShow)
            {
                // Hiding grows the panel from scale 1 to 2 over 200 ms, and the layers swap only
                // when the animation completes.
                DoubleAnimation anmScaleY = new DoubleAnimation(1, 2, TimeSpan.FromMilliseconds(200));
                anmScaleY.Completed += (s, ee) =>
                {
                    ucPlanList.csWeekList.Visibility = Visibility.Hidden; //停止拦截周次列表的鼠标点击事件
                    ucPlanList.scrollViewer.Visibility = Visibility.Visible;
                };
                ucPlanList.csWeekList.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, anmScaleY);
                ucPlanList.csWeekList.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, anmScaleY);

                isWeekShow = false;
            }
            else
            {
                // Showing swaps the layers first, so the panel is visible while it shrinks from
                // scale 2 to 1 over 200 ms.
                ucPlanList.scrollViewer.Visibility = Visibility.Hidden;
                ucPlanList.csWeekList.Visibility = Visibility.Visible;
                DoubleAnimation anmScaleY = new DoubleAnimation(2, 1, TimeSpan.FromMilliseconds(200));
                ucPlanList.csWeekList.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, anmScaleY);
                ucPlanList.csWeekList.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, anmScaleY);

                isWeekShow = true;
            }
        }
        #endregion
    }
}
