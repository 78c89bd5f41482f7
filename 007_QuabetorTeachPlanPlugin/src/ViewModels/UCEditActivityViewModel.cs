/*
 * Backs an activity editing control: after the control's loaded command runs, it fetches the
 * current class's activity list and, when editing, that activity's detail, then fills the name,
 * plan and goals. Typing a name filters the cached list into a popup of similar activities, and
 * picking one copies that activity's detail into the form. Goals can be added, deleted (renumbered
 * and remembered in a removed list) and given guide targets through a child window. Saving checks
 * the form, posts an add or update request, then reports the outcome on the UI thread and closes
 * the control with a summary model. Loading runs on background tasks and reaches the control only
 * through its Dispatcher.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using EJiang.SharePluginLibrary.Views.TemplateView;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.TeachPlanPlugin.Models;
using Quabetor.TeachPlanPlugin.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.TeachPlanPlugin.ViewModels
{
    /// <summary>
    /// 添加活动视图模型
    /// </summary>
    public class UCEditActivityViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the loaded command; every other command and loader dereferences it, so that
        /// command must run before any of them.
        /// </summary>
        UCEditActivity ucEditActivity;
        EJiangSprocketProgressBar ejiangProgressBar;

        /// <summary>
        /// Stays false until the last step of Init, so names assigned while the form is first
        /// filled do not start a similar-name search.
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// These two are sent with every save; LoadActivityDetail sets them depending on whether
        /// the detail was picked from the popup or is the activity being edited.
        /// </summary>
        bool isOrginal = true;
        string orginalId = string.Empty;
        /// <summary>
        /// 活动别名
        /// </summary>
        string activityName;
        public string ActivityName
        {
            get
            {
                return activityName;
            }
            set
            {
                activityName = value;
                RaisePropertyChanged("ActivityName");
                // Each edit after loading starts its own background filter, so several filters can
                // be running at once.
                if (isLoaded)
                {
                    Task.Factory.StartNew(LoadSimilarActivityList);
                }

            }
        }
        /// <summary>
        /// 类似活动名称
        /// </summary>
        ObservableCollection<DicModel> similarActivityList;
        /// <summary>
        /// Created lazily and never replaced, so bindings keep the same instance; it starts with
        /// the full activity list and is then refilled with the filtered matches.
        /// </summary>
        public ObservableCollection<DicModel> SimilarActivityList
        {
            get
            {
                if (similarActivityList == null)
                {
                    // The collection is cleared and refilled on the UI thread through BeginInvoke
                    // calls.
                    similarActivityList = new ObservableCollection<DicModel>();
                }
                return similarActivityList;
            }
        }
        /// <summary>
        /// 所有活动列表
        /// </summary>
        List<DicModel> allActivityList;
        /// <summary>
        /// 活动类型列表
        /// </summary>
        List<ActivityTypeModel> typeList;
        public List<ActivityTypeModel> TypeList
        {
            get
            {
                return typeList;
            }
            set
            {
                typeList = value;
                RaisePropertyChanged("TypeList");
            }
        }


        /// <summary>
        /// 选择的选项
        /// </summary>
        ActivityTypeModel selectedType;
        public ActivityTypeModel SelectedType
        {
            get
            {
                return selectedType;
            }
            set
            {
                selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }
        /// <summary>
        /// 活动时间列表
        /// </summary>
        List<DicModel> timeList;
        public List<DicModel> TimeList
        {
            get
            {
                return timeList;
            }
            set
            {
                timeList = value;
                RaisePropertyChanged("TimeList");
            }
        }
        /// <summary>
        /// 选择的时间
        /// </summary>
        DicModel selectedTime;
        public DicModel SelectedTime
        {
            get
            {
                return selectedTime;
            }
            set
            {
                selectedTime = value;
                RaisePropertyChanged("SelectedTime");
            }
        }
        /// <summary>
        /// 目标列表
        /// </summary>
        ObservableCollection<GoalModel> goalList;
        public ObservableCollection<GoalModel> GoalList
        {
            get
            {
                if (goalList == null)
                {
                    goalList = new ObservableCollection<GoalModel>();
                }
                return goalList;
            }
        }

        /// <summary>
        /// 活动计划
        /// </summary>
        string activityPlan;
        public string ActivityPlan
        {
            get
            {
                return activityPlan;
            }
            set
            {
                activityPlan = value;
                RaisePropertyChanged("ActivityPlan");
            }
        }
        /// <summary>
        /// 删除的目标列表
        /// </summary>
        List<GoalModel> removedGoalList = new List<GoalModel>();

        /// <summary>
        /// 界面加载时
        /// </summary>
        public ICommand UCEditActivityLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Throws InvalidCastException if the command parameter is not the control
                    // itself.
                    ucEditActivity = (UCEditActivity)x;
                    // The progress bar is looked up by element name and hidden again once Init
                    // finishes.
                    ejiangProgressBar = (EJiangSprocketProgressBar)ucEditActivity.FindName("ejiangProgressBar");
                    Init();

                });
            }
        }
        /// <summary>
        /// 保存方法
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Checks run in order and only the first failure is shown: name, then type,
                    // then time.
                    if (string.IsNullOrWhiteSpace(ActivityName))
                    {
                        EJiangMessageBox.Show(Application.Current.Resources["InputActivityName"].ToString());
                    }
                    else if (SelectedType == null)
                    {
                        EJiangMessageBox.Show(Application.Current.Resources["SelectActivityType"].ToString());
                    }
                    else if (SelectedType.IsMerge != 1 && SelectedTime == null)
                    {
                        // A time is required only when the type's IsMerge is not 1; a merged type
                        // makes the activity whole-week.
                        EJiangMessageBox.Show("请选择活动时间！");
                    }
                    else
                    {
                        // Goals with a blank Intro are dropped, so empty goal rows added by the
                        // user are never sent.
                        AddActivityModel model = new AddActivityModel()
                        {
                            ActivityTypeId = SelectedType.Id,
                            ActivityName = ActivityName,
                            GoalList = GoalList.Where(p => !string.IsNullOrWhiteSpace(p.Intro)).ToList(),
                            RemovedGoalList = removedGoalList,
                            GradeId = string.Empty,
                            ClassId = ConfigBase.CurrentClass.ClassId,
                            Intro = ActivityPlan,
                            IsOrginal = isOrginal,
                            OrginalId = orginalId,
                            WeekId = ucEditActivity.WeekId,
                            IsWholeWeek = SelectedType.IsMerge == 1,
                            IsHomeTask = SelectedType.IsHomeTask
                        };
                        // Renumbers the kept goals from 1; for example goals numbered 1, 2, 3
                        // where goal 2 is blank become 1, 2. The items are the same objects held
                        // in GoalList, so the shown numbering changes too.
                        if (model.GoalList != null && model.GoalList.Count > 0)
                        {
                            int orderNum = 1;
                            foreach (var item in model.GoalList)
                            {
                                item.OrderNum = orderNum;
                                orderNum++;
                            }
                        }
                        // Whole-week activities leave ActivityDate at its default value.
                        if (!model.IsWholeWeek)
                        {
                            // The selected time's Id must be a date string; DateTime.Parse throws
                            // FormatException otherwise.
                            model.ActivityDate = DateTime.Parse(SelectedTime.Id);
                        }
                        object result;
                        // A control that is not a class activity, or one with no id, always
                        // creates a new activity with a new Guid, so editing such an activity
                        // saves a copy tied to its source through OrginalId.
                        if (!ucEditActivity.IsClass || string.IsNullOrEmpty(ucEditActivity.ActivityId))
                        {
                            model.Id = Guid.NewGuid().ToString();
                            model.AdderId = ConfigBase.TeacherId;
                            // The request runs synchronously inside the command, so the UI thread
                            // waits for it.
                            result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddActivity, JsonHelper.ToJson(model), null);
                        }
                        else
                        {
                            model.Id = ucEditActivity.ActivityId;
                            model.LastModifier = ConfigBase.TeacherId;
                            result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.UpdateActivity, JsonHelper.ToJson(model), null);
                        }
                        // Result handling is queued on the control's dispatcher and runs after
                        // this command returns.
                        ucEditActivity.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (result != null)
                            {
                                // A null result and a false result both show the same error
                                // message.
                                bool flag = Convert.ToBoolean(result);
                                if (flag)
                                {
                                    //需要返回的结果
                                    ActivityListModel resultModel = new ActivityListModel()
                                    {
                                        ActivityDate = model.ActivityDate,
                                        ActivityName = model.ActivityName,
                                        Id = model.Id,
                                        IsWholeWeek = model.IsWholeWeek,
                                        TypeId = model.ActivityTypeId,
                                        WeekId = model.WeekId,
                                        IsClass = 1,
                                        IsExistNote = 0,
                                        IsOriginal = 1,
                                        RecordNum = 0
                                    };
                                    // The summary handed to OnClosed always marks the activity as
                                    // a class, original activity with no notes and no records.
                                    EJiangMessageBox.Show(Application.Current.Resources["SaveSuccess"].ToString());
                                    ucEditActivity.OnClosed(resultModel);
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["SaveError"].ToString());
                                }
                            }
                            else
                            {
                                EJiangMessageBox.Show(Application.Current.Resources["SaveError"].ToString());
                            }
                        }));
                    }
                });
            }
        }

        /// <summary>
        /// 添加目标方法
        /// </summary>
        public ICommand AddGoalCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // New goals are numbered one past the current count, so they go at the end of
                    // the order.
                    GoalList.Add(new GoalModel() { Id = Guid.NewGuid().ToString(), OrderNum = GoalList.Count + 1 });
                });
            }
        }
        /// <summary>
        /// 删除目标方法
        /// </summary>
        public ICommand DeleteGoalCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Nothing changes unless the user confirms with Yes.
                    if (EJiangMessageBox.Show("您确定要删除此目标吗？", string.Empty, EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.Yes)
                    {
                        GoalModel model = (GoalModel)x;

                        // Goals after the deleted one move up by one before it is removed;
                        // deleting goal 2 of 1 to 4 turns goals 3 and 4 into 2 and 3.
                        foreach (var item in GoalList)
                        {
                            if (item.OrderNum > model.OrderNum)
                            {
                                item.OrderNum = item.OrderNum - 1;
                            }
                        }

                        GoalList.Remove(model);

                        // Every deleted goal is kept for the save request, including goals added
                        // in this session and never saved.
                        removedGoalList.Add(model);
                    }

                });
            }
        }

        /// <summary>
        /// 选择领域
        /// </summary>
        public ICommand SelectFieldCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    GoalModel model = (GoalModel)x;
                    // The picker starts from the goal's current targets; the goal is updated only
                    // when the picker closes with isOk true.
                    UCSelectField addNote = new UCSelectField(model.GuideTargetList);
                    ChildTemplateWindow childWindow = new ChildTemplateWindow(addNote, "选择领域");
                    // Owning the child window by the window that hosts the control keeps it tied
                    // to that window.
                    childWindow.Owner = Window.GetWindow(ucEditActivity);
                    childWindow.Show();
                    // The child window is shown without blocking, so subscribing after Show still
                    // catches the close.
                    addNote.Closed += ((sender, isOk) =>
                    {
                        if (isOk)
                        {
                            model.GuideTargetList = addNote.GuideTargetList;
                        }
                        childWindow.Close();
                    });
                });
            }
        }

        /// <summary>
        /// 删除领域
        /// </summary>
        public ICommand DeleteFieldCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    GuideTargetModel model = (GuideTargetModel)x;

                    // The target is removed by Id from every goal that contains it, and each list
                    // is replaced with a new filtered list instead of being edited in place.
                    foreach (var item in GoalList)
                    {
                        if (item.GuideTargetList != null && item.GuideTargetList.Count > 0)
                        {
                            if (item.GuideTargetList.Any(p => p.Id == model.Id))
                            {
                                List<GuideTargetModel> dd = item.GuideTargetList.Where(p => p.Id != model.Id).ToList();
                                item.GuideTargetList = dd;
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 使用活动方法
        /// </summary>
        public ICommand UseActivityCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    DicModel model = (DicModel)x;

                    // Passing true loads the picked activity as a source to copy from; the popup
                    // is closed after the load ends, whether or not it succeeded.
                    Task.Factory.StartNew(() => LoadActivityDetail(model.Id, true)).ContinueWith(t =>
                    {
                        ucEditActivity.Dispatcher.Invoke(new Action(() =>
                        {
                            ucEditActivity.popupName.IsOpen = false;
                        }));
                    });


                });
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void Init()
        {
            // Three steps run in sequence: load the class list, then load the edited activity or
            // add one blank goal, then mark loading finished and hide the progress bar.
            // ContinueWith runs each step even if the previous one failed.
            Task.Factory.StartNew(LoadAllActivityList).ContinueWith(t =>
            {
                if (!string.IsNullOrWhiteSpace(ucEditActivity.ActivityId))
                {
                    // Passing false loads the activity being edited, which sets the name lock and
                    // the original flags.
                    LoadActivityDetail(ucEditActivity.ActivityId, false);
                }
                else
                {
                    ucEditActivity.Dispatcher.Invoke(new Action(() =>
                    {
                        // A new activity starts with a single empty goal row.
                        GoalList.Add(new GoalModel() { Id = Guid.NewGuid().ToString(), OrderNum = GoalList.Count + 1 });
                    }));
                }

            }
            ).ContinueWith(t =>
            {
                ucEditActivity.Dispatcher.Invoke(new Action(() =>
                {
                    // Set only here, after the initial name has been filled, so from now on each
                    // name change triggers a similar-name search.
                    isLoaded = true;
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }
        
        /// <summary>
        /// 加载当前班级所有活动
        /// </summary>
        void LoadAllActivityList()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("classId", ConfigBase.CurrentClass.ClassId);
            // If the request returns null, allActivityList stays as it was (null at first), and
            // later name filtering does nothing.
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetActivityListForSelect, dic);
            if (result != null)
            {
                allActivityList = JsonHelper.ToObject<List<DicModel>>(result.ToString());
                // The popup list first shows every activity of the class, with no filtering.
                ucEditActivity.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (allActivityList != null)
                    {

                        SimilarActivityList.Clear();
                        if (allActivityList != null && allActivityList.Count > 0)
                        {

                            foreach (var item in allActivityList)
                            {
                                SimilarActivityList.Add(item);
                            }
                        }
                    }
                }));
            }
        }
        /// <summary>
        /// 加载相似活动列表
        /// </summary>
        void LoadSimilarActivityList()
        {
            // Without a cached list the popup and its items are left untouched.
            if (allActivityList != null && allActivityList.Count > 0)
            {
                List<DicModel> tt;
                if (!string.IsNullOrWhiteSpace(ActivityName))
                {
                    // String.Contains is an ordinal, case-sensitive match; for example the name
                    // "art" matches "Smart play" but not "Art".
                    tt = allActivityList.Where(p => p.DisplayName.Contains(ActivityName)).ToList();
                }
                else
                {
                    // A blank name shows the whole list again.
                    tt = allActivityList;
                }
                // The list is filled through the dispatcher because this runs on a background
                // task.
                ucEditActivity.lsSimilarName.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SimilarActivityList.Clear();
                    if (tt != null && tt.Count > 0)
                    {
                        foreach (var item in tt)
                        {
                            SimilarActivityList.Add(item);
                        }
                        // The popup opens only when at least one activity matches and closes when
                        // none do.
                        ucEditActivity.popupName.IsOpen = true;
                    }
                    else
                    {
                        ucEditActivity.popupName.IsOpen = false;
                    }

                }));
            }
            
        }

        /// <summary>
        /// 加载活动详情
        /// </summary>
        /// <param name="activityId">活动参数</param>
        void LoadActivityDetail(string activityId, bool flag)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("activityId", activityId);
            // A null result leaves the form unchanged.
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetActivityForUpdate, dic);
            if (result != null)
            {

                AddActivityModel model = JsonHelper.ToObject<AddActivityModel>(result.ToString());
                // Invoke blocks the background task until the form has been filled, so the steps
                // that follow in Init run only after it.
                ucEditActivity.Dispatcher.Invoke(new Action(() =>
                {
                    if (model != null)
                    {
                        if (flag)
                        {
                            isOrginal = true;
                            // A picked activity counts as original; its id is kept as the source
                            // only when the detail carries a ClassId.
                            orginalId = string.IsNullOrEmpty(model.ClassId) ? string.Empty : activityId;
                        }
                        else
                        {
                            // When editing, a non-class activity locks the name box and is saved
                            // as a copy pointing at its source, while a class activity takes its
                            // lock state and original flags from the server.
                            if (!ucEditActivity.IsClass)
                            {
                                ucEditActivity.bdName.IsEnabled = false;
                                isOrginal = false;
                                orginalId = activityId;
                            }
                            else
                            {
                                ucEditActivity.bdName.IsEnabled = model.IsOrginal;
                                orginalId = model.OrginalId;
                                isOrginal = model.IsOrginal;
                            }
                        }
                        // Once loading has finished, this assignment also starts a similar-name
                        // search.
                        ActivityName = model.ActivityName;
                        ActivityPlan = model.Intro;
                        // Goals are replaced only when the detail has at least one goal; otherwise
                        // the existing goal rows stay.
                        if (model.GoalList != null && model.GoalList.Count > 0)
                        {
                            GoalList.Clear();
                            foreach (var item in model.GoalList)
                            {
                                GoalList.Add(item);
                            }
                        }
                    }
                }));

            }
        }
    }
}
