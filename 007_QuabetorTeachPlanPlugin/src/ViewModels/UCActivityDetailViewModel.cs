/*
 * Backs the activity detail view. Once the view's loaded command hands over the view instance, the
 * model fetches the activity from the web API on a background task. It then fills bound properties
 * and switches named controls on the view directly, loads either the home-task student list or the
 * latest comments, and finally hides the progress bar. Commands open child windows for editing,
 * the original version, note details, adding a note, the full comment list and home-task records,
 * and react to those windows' events by reloading data or adjusting local collections and
 * counters. Network results are marshalled back through the view's Dispatcher before bound state
 * changes, and the view reference stored by the loaded command is used by the commands and
 * loaders, so that command has to run first.
 */
using System;
using Growing.AuthorwareCore.Models;
using GalaSoft.MvvmLight;
using Quabetor.TeachPlanPlugin.Models;
using System.Collections.ObjectModel;
using EJiang.SharePluginLibrary.Views.TemplateView;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Growing.AuthorwareCore.Helpers;
using System.Collections.Generic;
using Growing.AuthorwareCore;
using EJiang.CustomControlLibrary;
using Quabetor.TeachPlanPlugin.Views;
using GalaSoft.MvvmLight.CommandWpf;
using System.Threading.Tasks;
using System.Linq;
using EJiang.SharePluginLibrary.Views;
using System.Windows.Controls;

namespace Quabetor.TeachPlanPlugin.ViewModels
{
    /// <summary>
    /// 活动详情
    /// </summary>
    public class UCActivityDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// 详情
        /// </summary>
        private UCActivityDetail ucActivityDetail;
        /// <summary>
        /// 模板视图
        /// </summary>
        private ModuleTemplateWindow templateWindow;
        /// <summary>
        /// 进度条
        /// </summary>
        private EJiangSprocketProgressBar ejiangProgressBar;
        /// <summary>
        /// 中文星期
        /// </summary>
        private string[] chineseWeeks = new string[] { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
        /// <summary>
        /// 活动实体
        /// </summary>
        private ActivityInfoModel activity;
        /// <summary>
        /// 记录制作过程集合
        /// </summary>
        private ObservableCollection<TeachNoteModel> teachNoteList;
        /// <summary>
        /// 活动时间
        /// </summary>
        private string activityTime;
        /// <summary>
        /// 评论列表
        /// </summary>
        private ObservableCollection<CommentModel> commentList;
        /// <summary>
        /// 评论内容
        /// </summary>
        private string commentContent;
        /// <summary>
        /// 家庭作业学生列表
        /// </summary>
        private ObservableCollection<HomeTaskStudentModel> homeTaskStudentList;
        /// <summary>
        /// 完成情况
        /// </summary>
        private string complatedStatus = "0/0";
        /// <summary>
        /// 选择时间列表
        /// </summary>
        private List<DicModel> timeList;
        /// <summary>
        /// 选中时间
        /// </summary>
        private DicModel selectedTime;
        /// <summary>
        /// 选择的日期
        /// </summary>
        private DicModel selectedDate;

        /// <summary>
        /// 活动实体
        /// </summary>
        public ActivityInfoModel Activity
        {
            get { return activity; }
            // Replaced as a whole only by LoadActivityDetail, which raises the change so every
            // binding on the activity refreshes; LoadActivityDetail and LoadHomeTaskStudentList
            // also read the backing field activity directly.
            set
            {
                activity = value;
                RaisePropertyChanged("Activity");
            }
        }


        /// <summary>
        /// 记录制作过程集合
        /// </summary>
        public ObservableCollection<TeachNoteModel> TeachNoteList
        {
            get
            {
                // Created lazily on first read and never replaced, since there is no setter;
                // bindings therefore keep one instance and every update goes through Clear, Add
                // and Remove.
                if (teachNoteList == null)
                {
                    teachNoteList = new ObservableCollection<TeachNoteModel>();
                }
                return teachNoteList;
            }
        }

        /// <summary>
        /// 活动时间
        /// </summary>
        public string ActivityTime
        {
            get { return activityTime; }
            set
            {
                activityTime = value;
                RaisePropertyChanged("ActivityTime");
            }
        }

        /// <summary>
        /// 评论列表
        /// </summary>
        public ObservableCollection<CommentModel> CommentList
        {
            get
            {
                // Same lazy pattern: the instance is kept for the view's lifetime, and
                // LoadCommentList refreshes it by clearing and re-adding rather than assigning a
                // new collection.
                if (commentList == null)
                {
                    commentList = new ObservableCollection<CommentModel>();
                }
                return commentList;
            }
        }

        /// <summary>
        /// 评论内容
        /// </summary>
        public string CommentContent
        {
            get { return commentContent; }
            set
            {
                commentContent = value;
                RaisePropertyChanged("CommentContent");
            }
        }

        /// <summary>
        /// 家庭作业学生列表
        /// </summary>
        public ObservableCollection<HomeTaskStudentModel> HomeTaskStudentList
        {
            get
            {
                // Also kept as one instance; LoadHomeTaskStudentList clears and refills it, and
                // HomeTaskDetailCommentCommand's CanExecute reads it.
                if (homeTaskStudentList == null)
                {
                    homeTaskStudentList = new ObservableCollection<HomeTaskStudentModel>();
                }
                return homeTaskStudentList;
            }
        }

        /// <summary>
        /// 完成情况
        /// </summary>
        public string ComplatedStatus
        {
            get { return complatedStatus; }
            // Holds "completed/total" as built by LoadHomeTaskStudentList, starting at "0/0"
            // before the first load; the expression overload of RaisePropertyChanged names the
            // property without a string literal.
            set
            {
                complatedStatus = value;
                RaisePropertyChanged(() => this.ComplatedStatus);
            }
        }

        /// <summary>
        /// 选择时间列表
        /// </summary>
        public List<DicModel> TimeList
        {
            get { return timeList; }
            // Its entries' Id values are compared with dates in yyyy-MM-dd form in
            // LoadActivityDetail, and the list is handed on unchanged to the edit,
            // original-version and note windows.
            set
            {
                timeList = value;
                RaisePropertyChanged("TimeList");
            }
        }

        /// <summary>
        /// 选中时间
        /// </summary>
        public DicModel SelectedTime
        {
            get { return selectedTime; }
            // Its Id is the date parameter of the home-task student request, and the combo box
            // handlers compare it before and after the drop-down to decide whether to reload.
            set
            {
                selectedTime = value;
                RaisePropertyChanged("SelectedTime");
            }
        }

        /// <summary>
        /// 详情页面加载完成命令
        /// </summary>
        public ICommand UCActivityDetailLoadedCommand
        {
            get
            {
                // A new command object is returned on every read; the parameter must be the
                // UCActivityDetail itself, or the cast throws.
                return new RelayCommand<object>(x =>
                {
                    this.ucActivityDetail = (UCActivityDetail)x;
                    // The progress bar is found by name in the view's namescope; Init hides it
                    // once loading finishes.
                    this.ejiangProgressBar = (EJiangSprocketProgressBar)ucActivityDetail.FindName("ejiangProgressBar");                 
                    // The open and close handlers together detect whether the date choice changed
                    // while the drop-down was showing.
                    this.ucActivityDetail.cBoxTime.DropDownOpened += CBoxTime_DropDownOpened;
                    this.ucActivityDetail.cBoxTime.DropDownClosed += CBoxTime_DropDownClosed;
                    // Init is called last because LoadActivityDetail reads the stored view's
                    // ActivityId and Dispatcher.
                    this.Init();
                });
            }
        }

        /// <summary>
        /// 编辑活动
        /// </summary>
        public ICommand UpdateActivityCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Collective activities (IsClassActivity == 0) need the user's confirmation
                    // before editing, while class activities go straight to the editor.
                    bool isEdit = false;
                    //判断是不是班级活动
                    if (Activity.IsClassActivity == 0)//集体备课
                    {
                        if (EJiangMessageBox.Show("确认要在集体教研的基础上进行修改？修改后，可通过还原功能查看原版！", string.Empty, EJiangMessageBoxButton.OKCancel, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.OK)
                        {
                            isEdit = true;
                        }
                    }
                    else
                    {
                        isEdit = true;
                    }
                    if (isEdit)
                    {

                        // Whole-week activities pass an empty date string; single-day activities
                        // pass their date formatted as yyyy-MM-dd.
                        UCEditActivity ucEditActivity = new UCEditActivity(Activity.WeekId, Activity.ActivityTypeId, this.ucActivityDetail.TypeList, Activity.IsWholeWeek ? string.Empty : Activity.ActivityDate.ToString("yyyy-MM-dd"), TimeList, Activity.Id, Activity.IsClassActivity);
                        // The handler reads the templateWindow field when the event fires, so it
                        // closes whichever module window was assigned there last.
                        ucEditActivity.Closed += (sender, e) =>
                        {
                            // LoadActivityDetail runs on a pool thread and marshals its UI work
                            // itself through Dispatcher.Invoke, so the reload does not block the
                            // close.
                            Task.Factory.StartNew(LoadActivityDetail);
                            this.templateWindow.Close();
                            this.ucActivityDetail.OnClosed();
                        };

                        this.templateWindow = new ModuleTemplateWindow(Application.Current.Resources["EditActivity"].ToString(), ucEditActivity);
                        this.templateWindow.Owner = Window.GetWindow(this.ucActivityDetail);
                        this.templateWindow.Show();
                    }

                });
            }
        }

        /// <summary>
        /// 删除班级活动
        /// </summary>
        public ICommand DeleteActivityCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // One DelActivity call serves both cases: IsOriginal == 1 asks to delete the
                    // activity, any other value asks to restore the original.
                    if (EJiangMessageBox.Show(Activity.IsOriginal == 1 ? Application.Current.Resources["IsDelActivity"].ToString() : Application.Current.Resources["IsRestoreActivity"].ToString(), string.Empty, EJiangMessageBoxButton.OKCancel, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.OK)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            Dictionary<string, string> parm = new Dictionary<string, string>();
                            parm.Add("activityId", Activity.Id);
                            // A null response counts as failure; otherwise the response is
                            // converted with Convert.ToBoolean and becomes the task's result.
                            var result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelActivity, null, parm);
                            if (result != null)
                            {
                                return Convert.ToBoolean(result);
                            }
                            return false;
                        }).ContinueWith(t =>
                        {
                            // The continuation runs on a pool thread, so the message boxes and the
                            // view notification are posted to the view's Dispatcher.
                            this.ucActivityDetail.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (t.Result)//成功
                                    {
                                        if (Activity.IsOriginal == 1)
                                        {
                                            EJiangMessageBox.Show(Application.Current.Resources["DeleteSuccess"].ToString());
                                        }
                                        else
                                        {
                                            EJiangMessageBox.Show(Application.Current.Resources["RestoreSuccess"].ToString());
                                        }
                                        // The view is told only after a successful delete or
                                        // restore; on failure it stays as it is and only a message
                                        // is shown.
                                        this.ucActivityDetail.OnDeleteActivityComplated();
                                    }
                                    else
                                    {
                                        if (Activity.IsOriginal == 1)
                                        {
                                            EJiangMessageBox.Show(Application.Current.Resources["DeleteError"].ToString());
                                        }
                                        else
                                        {
                                            EJiangMessageBox.Show(Application.Current.Resources["RestoreFail"].ToString());
                                        }
                                    }

                                }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 发表评论
        /// </summary>
        public ICommand PublishCommentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // This branch is reached only if the command executes while the text is blank,
                    // since the CanExecute predicate below also rejects blank text.
                    if (string.IsNullOrWhiteSpace(this.CommentContent))
                    {
                        EJiangMessageBox.Show(Application.Current.Resources["InputComment"].ToString());
                    }
                    else
                    {
                        // A new GUID identifies the comment, and empty ParentId, ReplyId and
                        // ReplyUserName mark it as a top-level comment, not a reply.
                        AddCommentModel model = new AddCommentModel()
                        {
                            CommentId = Guid.NewGuid().ToString(),
                            ObjectId = Activity.Id,
                            Content = this.CommentContent,
                            ObjectSenderId = Activity.TeacherId,
                            ParentId = string.Empty,
                            UserId = ConfigBase.TeacherId,
                            ReplyId = string.Empty,
                            ReplyUserName = string.Empty
                        };
                        // The post runs on the thread that executed the command. A null result
                        // shows the failure message, while a false result shows nothing and keeps
                        // the typed text.
                        var result = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddComment, JsonHelper.ToJson(model), null, null);
                        if (result != null)
                        {
                            bool isSuccess = Convert.ToBoolean(result);
                            if (isSuccess)
                            {
                                this.CommentContent = string.Empty;
                                // The local count is raised at once, without waiting for the
                                // server; the latest-comment list then reloads on a background
                                // task.
                                this.Activity.CommentNum++;
                                Task.Factory.StartNew(LoadCommentList);
                            }
                        }
                        else
                        {
                            EJiangMessageBox.Show(Application.Current.Resources["CommentFail"].ToString() + "！");
                        }
                    }
                }, () =>
                {
                    // CanExecute predicate: the publish command is disabled while the comment box
                    // is empty or whitespace.
                    return !string.IsNullOrWhiteSpace(this.CommentContent);
                });
            }
        }

        /// <summary>
        /// 回复评论
        /// </summary>
        public ICommand ReplyCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        // The reply window is shown before Closed is subscribed; the handler sees
                        // the reply text through uc.ReplyContent.
                        UCAddReply uc = new UCAddReply();
                        ChildTemplateWindow templateWindow = new ChildTemplateWindow(uc, Application.Current.Resources["Reply"].ToString());
                        templateWindow.Owner = Window.GetWindow(this.ucActivityDetail);
                        templateWindow.Show();
                        uc.Closed += (sender, isOk) =>
                        {
                            // isOk comes from the reply window's Closed event; on cancel the
                            // window is just closed.
                            if (isOk)//OK
                            {
                                var model = (CommentModel)x;
                                // Threads stay one level deep. Replying to a top-level comment
                                // (empty ParentId) uses its CommentId as the parent, and replying
                                // to a reply reuses that reply's ParentId. For example, comment A
                                // has ParentId "", so a reply to A gets ParentId A; B has ParentId
                                // A, so a reply to B also gets ParentId A. ReplyId and
                                // ReplyUserName name the sender of the clicked comment.
                                AddCommentModel newModel = new AddCommentModel()
                                {
                                    CommentId = Guid.NewGuid().ToString(),
                                    ObjectId = Activity.Id,
                                    Content = uc.ReplyContent,
                                    ObjectSenderId = Activity.TeacherId,
                                    ParentId = string.IsNullOrEmpty(model.ParentId) ? model.CommentId : model.ParentId,
                                    UserId = ConfigBase.TeacherId,
                                    ReplyId = model.SenderId,
                                    ReplyUserName = model.SenderName
                                };
                                var result = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddComment, JsonHelper.ToJson(newModel), null, null);
                                if (result != null)
                                {
                                    bool isSuccess = Convert.ToBoolean(result);
                                    if (isSuccess)
                                    {
                                        // The window closes only after a successful post. On a
                                        // false result it stays open with no message, and on a
                                        // null result the failure message is shown.
                                        templateWindow.Close();
                                        // Replies do not change CommentNum, which matches
                                        // DeleteCommentCommand decrementing it only for comments
                                        // without a ParentId.
                                        Task.Factory.StartNew(LoadCommentList);
                                    }
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["CommentFail"].ToString() + "！");
                                }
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
        /// 删除评论
        /// </summary>
        public ICommand DeleteCommentCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    if (EJiangMessageBox.Show(Application.Current.Resources["IsDelete"].ToString() + "？", "提示", EJiangMessageBoxButton.OKCancel, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.OK)
                    {
                        // The task is created cold so the continuation can be attached before
                        // task.Start() runs it.
                        Task<bool> task = new Task<bool>(() =>
                         {
                             var model = (CommentModel)x;
                             Dictionary<string, string> parm = new Dictionary<string, string>();
                             parm.Add("commentId", model.CommentId);
                             parm.Add("userId", ConfigBase.TeacherId);
                             var result = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelComment, null, parm, null);
                             bool isSuccess = false;
                             if (result != null)
                             {
                                 isSuccess = Convert.ToBoolean(result);
                                 // The count goes down only when the server confirms the delete
                                 // and the comment is top-level (empty ParentId), mirroring how
                                 // publishing raises it only for top-level comments.
                                 this.ucActivityDetail.Dispatcher.BeginInvoke(new Action(() =>
                                 {
                                     if (isSuccess && string.IsNullOrEmpty(model.ParentId))
                                     {
                                         this.Activity.CommentNum--;
                                     }
                                 }));
                             }
                             // A null response leaves isSuccess false, so the continuation shows
                             // the delete error.
                             return isSuccess;
                         });
                        task.ContinueWith(t =>
                            {
                                this.ucActivityDetail.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (t.Result)
                                    {
                                        // Called inside the dispatcher action, LoadCommentList
                                        // makes its request on the UI thread here, and its own
                                        // Dispatcher.Invoke then runs directly on that same
                                        // thread.
                                        LoadCommentList();
                                    }
                                    else
                                    {
                                        EJiangMessageBox.Show(Application.Current.Resources["DeleteError"].ToString() + "！");
                                    }
                                }));
                            });
                        task.Start();
                    }
                });
            }
        }

        /// <summary>
        /// 查看原版
        /// </summary>
        public ICommand SeeOriginalCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    //打开原教研详情
                    UCActivityDetail ucActivityDetail = new UCActivityDetail(Activity.OriginalId, this.ucActivityDetail.TypeList, TimeList, true);
                    // The new detail view, held in a local that shadows the field, loads the
                    // activity's OriginalId with the flag true; the field keeps pointing at the
                    // current view.
                    this.templateWindow = new ModuleTemplateWindow(Application.Current.Resources["ActivityDetail"].ToString(), ucActivityDetail);
                    this.templateWindow.Owner = Window.GetWindow(this.ucActivityDetail);
                    this.templateWindow.Show();
                });
            }
        }

        /// <summary>
        ///修改记录制作过程
        /// </summary>
        public ICommand ShowNoteDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter is the clicked note; whole-week activities pass today's date
                    // and single-day activities pass their own ActivityDate.
                    TeachNoteModel noteModel = (TeachNoteModel)x;
                    // Whole-week activities pass today, and other activities pass their own date.
                    // AddNoteCommand uses the same rule.
                    UCNoteDetail ucNoteDetail = new UCNoteDetail(noteModel, this.Activity.IsWholeWeek, TimeList, this.Activity.IsWholeWeek ? System.DateTime.Now : Activity.ActivityDate);
                    // Edits are written back into the same note instance held in TeachNoteList, so
                    // no reload is needed.
                    ucNoteDetail.UpdateNoteComplated += (sender, title, content, activityDate) =>
                                 {
                                     noteModel.Title = title;
                                     noteModel.Note = content;
                                     noteModel.ActivityDate = activityDate;
                                 };
                    // After a delete, the note is removed locally. When the list becomes empty,
                    // the view switches back to the add-note layout and receives
                    // OnTeachNoteChanged(1), while AddNoteCommand sends 0.
                    ucNoteDetail.DeleteNoteComplated += (sender, arg) =>
                        {
                            // templateWindow is read when the event fires, closing the window last
                            // assigned to the field.
                            this.templateWindow.Close();
                            this.TeachNoteList.Remove(noteModel);//删除成功，移除集合
                            if (TeachNoteList.Count == 0)//说明里边没有元素，可以重新添加
                            {
                                this.ucActivityDetail.btnAddNote.Visibility = Visibility.Collapsed;
                                this.ucActivityDetail.gridAddNote.Visibility = Visibility.Visible;
                                this.ucActivityDetail.gridNote.Visibility = Visibility.Collapsed;
                                this.ucActivityDetail.OnTeachNoteChanged(1);
                            }
                        };
                    this.templateWindow = new ModuleTemplateWindow(Application.Current.Resources["TeachNote"].ToString(), ucNoteDetail);
                    this.templateWindow.Owner = Window.GetWindow(this.ucActivityDetail);
                    this.templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 查看更多评论
        /// </summary>
        public ICommand MoreCommentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    UCCommentList ucCommentList = new UCCommentList(Activity.TeacherId, Activity.Id);
                    // type 1 raises CommentNum and type 2 lowers it; every change, including other
                    // types, reloads the latest comments in the background.
                    ucCommentList.ChangedComment += (sender, type) =>
                        {
                            Task.Factory.StartNew(LoadCommentList);
                            if (type == 1)
                            {
                                this.Activity.CommentNum++;
                            }
                            else if (type == 2)
                            {
                                this.Activity.CommentNum--;
                            }
                        };
                    this.templateWindow = new ModuleTemplateWindow(Application.Current.Resources["CommentList"].ToString(), ucCommentList);
                    this.templateWindow.Owner = Window.GetWindow(this.ucActivityDetail);
                    this.templateWindow.Show();

                });
            }
        }

        /// <summary>
        /// 添加记录制作过程
        /// </summary>
        public ICommand AddNoteCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // The title is built as ActivityName, a hyphen, TeacherName and the
                        // TeachNote resource text. For example, activity "Art" and teacher "T1"
                        // give "Art-T1" followed by that resource.
                        var ucAddNote = new UCAddNote(Activity.Id, string.Format("{0}-{1}{2}", Activity.ActivityName, Activity.TeacherName, Application.Current.Resources["TeachNote"]), Activity.IsWholeWeek, TimeList, Activity.IsWholeWeek ? System.DateTime.Now : Activity.ActivityDate);
                        // The side window is a local, not templateWindow, so opening it does not
                        // replace the window the other commands close.
                        var childWindow = new SideTemplateWindow();
                        childWindow.Owner = Window.GetWindow(this.ucActivityDetail);
                        childWindow.Title = Application.Current.Resources["AddTeachNote"].ToString();
                        childWindow.AddChild(ucAddNote);
                        childWindow.Show();
                        // The handler is attached after Show; only a confirmed close adds the note
                        // and closes the window.
                        ucAddNote.Closed += (sender, isOk, noteModel, subjectTaskList) =>
                          {
                              if (isOk)
                              {
                                  this.TeachNoteList.Add(noteModel);
                                  // Matches LoadActivityDetail: the extra add button appears only
                                  // for whole-week activities, while the notes grid replaces the
                                  // add-note grid in both cases.
                                  if (this.Activity.IsWholeWeek)
                                  {
                                      this.ucActivityDetail.btnAddNote.Visibility = Visibility.Visible;
                                  }
                                  this.ucActivityDetail.gridNote.Visibility = Visibility.Visible;
                                  this.ucActivityDetail.gridAddNote.Visibility = Visibility.Collapsed;
                                  this.ucActivityDetail.OnTeachNoteChanged(0);
                                  childWindow.CloseWindow();
                              }
                          };
                    });
            }
        }

        /// <summary>
        /// 查看家庭作业详情
        /// </summary>
        public ICommand HomeTaskDetailCommentCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Opens the record detail for this activity in the shared templateWindow
                        // field.
                        UCRecordDetail uc = new UCRecordDetail(Activity.Id);
                        this.templateWindow = new ModuleTemplateWindow(Application.Current.Resources["RecordDetail"].ToString(), uc);
                        this.templateWindow.Owner = Window.GetWindow(ucActivityDetail);
                        this.templateWindow.Show();
                    }, () =>
                    {
                        // CanExecute is true only if at least one loaded student has completed the
                        // task; an empty list gives false.
                        return this.HomeTaskStudentList.Any(p => p.IsComplated);
                    });
            }
        }

        /// <summary>
        /// 时间选择下拉框关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CBoxTime_DropDownClosed(object sender, EventArgs e)
        {
            // selectedDate is the snapshot taken when the drop-down opened; the student list
            // reloads only if Equals reports that the choice differs.
            if (!selectedDate.Equals(this.SelectedTime))
            {
                Task.Factory.StartNew(LoadHomeTaskStudentList);
            }
        }

        /// <summary>
        /// 时间选择下拉框打开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CBoxTime_DropDownOpened(object sender, EventArgs e)
        {
            // Records the selection before the user changes it so the close handler can compare.
            selectedDate = this.SelectedTime;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // The chain runs in order: the detail first, then one list, then the progress bar is
            // hidden. Activity is already set when the first continuation reads it, because
            // LoadActivityDetail's Dispatcher.Invoke completes before that method returns.
            Task.Factory.StartNew(LoadActivityDetail).ContinueWith(t =>
            {
                if (Activity.IsHomeTask)
                {
                    // Home tasks load the student list for SelectedTime, which LoadActivityDetail
                    // has just chosen; other activities load comments instead.
                    LoadHomeTaskStudentList();
                }
                else
                {
                    LoadCommentList();
                }
            }).ContinueWith(t =>
            {
                // The last continuation runs on a pool thread, so the progress bar is hidden
                // through the view's Dispatcher.
                this.ucActivityDetail.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ejiangProgressBar.Visibility = Visibility.Collapsed;
                    }));

            });

        }

        /// <summary>
        /// 加载活动详情
        /// </summary>
        private void LoadActivityDetail()
        {
            Dictionary<string, string> parm = new Dictionary<string, string>();
            // The request is scoped by the view's activity id, the current class and the signed-in
            // teacher, and is sent with JWT.
            parm.Add("activityId", ucActivityDetail.ActivityId);
            parm.Add("classId", ConfigBase.CurrentClass.ClassId);
            parm.Add("teacherId", ConfigBase.TeacherId);
            var result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetActivityInfo, parm);
            if (result != null)
            {
                this.ucActivityDetail.Dispatcher.Invoke(new Action(() =>
                {
                    // Deserialization and all control changes run on the UI thread; when the
                    // result deserializes to null, the view is left unchanged.
                    this.Activity = JsonHelper.ToObject<ActivityInfoModel>(result.ToString());
                    if (this.Activity != null)
                    {
                        //时间赋值
                        if (this.Activity.IsWholeWeek)
                        {
                            this.ActivityTime = "整周活动";
                        }
                        else
                        {
                            // chineseWeeks is indexed by DayOfWeek, where Sunday is 0. A Wednesday
                            // gives index 3, "星期三", followed by the date as yyyy-MM-dd and the
                            // activity type's start time, separated by spaces.
                            this.ActivityTime = string.Format("{0} {1} {2}", chineseWeeks[(int)activity.ActivityDate.DayOfWeek], activity.ActivityDate.ToString("yyyy-MM-dd"), activity.ActivityTypeStartTime);
                        }
                        // Clearing first keeps reloads after an edit from duplicating notes; an
                        // empty or null note list leads to the add-note grid.
                        this.TeachNoteList.Clear();
                        //是否含有记录制作过程
                        if (Activity.TeachNoteList != null && Activity.TeachNoteList.Count > 0)
                        {
                            this.TeachNoteList.Clear();
                            foreach (var item in Activity.TeachNoteList)
                            {
                                this.TeachNoteList.Add(item);
                            }
                            // Existing notes show the notes grid, and whole-week activities also
                            // get the extra add-note button.
                            this.ucActivityDetail.gridNote.Visibility = Visibility.Visible;
                            if (this.Activity.IsWholeWeek)
                            {
                                this.ucActivityDetail.btnAddNote.Visibility = Visibility.Visible;
                            }

                        }
                        else//没有记录，显示添加记录
                        {
                            this.ucActivityDetail.gridAddNote.Visibility = Visibility.Visible;
                        }
                        //判断是集体
                        if (Activity.IsClassActivity == 0)//集体备课
                        {
                            // Collective activities show the grade label and grade name, while
                            // class activities show the class name and the delete button.
                            this.ucActivityDetail.txtGradeTitle.Text = Application.Current.Resources["Grade"].ToString();
                            this.ucActivityDetail.txtGradeContent.Text = Activity.GradeName;

                        }
                        else//班级活动
                        {
                            this.ucActivityDetail.txtGradeTitle.Text = Application.Current.Resources["ClassName"].ToString();
                            this.ucActivityDetail.txtGradeContent.Text = Activity.ClassName;
                            this.ucActivityDetail.btnDelete.Visibility = Visibility.Visible;
                            // A class activity with IsOriginal == 0 gets the See Original button,
                            // and its delete button reads Restore, matching
                            // DeleteActivityCommand's IsOriginal branches.
                            if (Activity.IsOriginal == 0)
                            {
                                this.ucActivityDetail.btnSeeOriginal.Visibility = Visibility.Visible;
                                this.ucActivityDetail.btnDelete.Content = Application.Current.Resources["Restore"].ToString();
                            }
                        }
                        //查看原版时，隐藏编辑按钮
                        if (this.ucActivityDetail.IsSeeOrginal)
                        {
                            // When the view is showing an original version, editing is hidden
                            // regardless of the activity type.
                            this.ucActivityDetail.btnEdit.Visibility = Visibility.Collapsed;
                        }
                        //家庭作业
                        if (Activity.IsHomeTask)
                        {
                            this.ucActivityDetail.gridComment.Visibility = Visibility.Collapsed;
                            this.ucActivityDetail.gridRecord.Visibility = Visibility.Visible;
                            // The default date is today. Whole-week home tasks show the time
                            // picker and start from today, while single-day ones hide the picker
                            // and use the activity's own date.
                            DateTime date = System.DateTime.Now;
                            if (Activity.IsWholeWeek)
                            {
                                this.ucActivityDetail.spTime.Visibility = Visibility.Visible;

                            }
                            else
                            {
                                this.ucActivityDetail.spTime.Visibility = Visibility.Collapsed;
                                date = Activity.ActivityDate;
                            }
                            //选择的时间
                            var selectedTime = this.TimeList.FirstOrDefault(p => p.Id == date.ToString("yyyy-MM-dd"));
                            // TimeList is searched for the date as yyyy-MM-dd through a local that
                            // shadows the selectedTime field; without a match the first entry is
                            // used, and First() throws if TimeList is empty.
                            if (selectedTime == null)
                            {
                                this.SelectedTime = this.TimeList.First();
                            }
                            else
                            {
                                this.SelectedTime = selectedTime;
                            }


                        }
                        else//评论
                        {
                            // Non-home-task activities show the comment area instead of the record
                            // area.
                            this.ucActivityDetail.gridComment.Visibility = Visibility.Visible;
                            this.ucActivityDetail.gridRecord.Visibility = Visibility.Collapsed;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载评论列表
        /// </summary>
        private void LoadCommentList()
        {
            Dictionary<string, string> parm = new Dictionary<string, string>();
            parm.Add("objectId", ucActivityDetail.ActivityId);
            parm.Add("userId", ConfigBase.TeacherId);
            // count is sent as "10"; the result replaces CommentList whole rather than appending.
            parm.Add("count", "10");
            var result = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetLastestCommentList, parm);
            if (result != null)
            {
                this.ucActivityDetail.Dispatcher.Invoke(new Action(() =>
                {
                    var commentList = JsonHelper.ToObject<List<CommentModel>>(result.ToString());
                    // Clear and refill run inside one dispatcher call, so the bound list changes
                    // only on the UI thread.
                    this.CommentList.Clear();
                    foreach (var item in commentList)
                    {
                        this.CommentList.Add(item);
                    }
                }));
            }
        }

        /// <summary>
        /// 加载家庭作业学生列表
        /// </summary>
        private void LoadHomeTaskStudentList()
        {
            Dictionary<string, string> parm = new Dictionary<string, string>();
            parm.Add("classId", ConfigBase.CurrentClass.ClassId);
            // The request pairs the current class and this activity with SelectedTime.Id, the
            // yyyy-MM-dd date chosen in the combo box.
            parm.Add("weekPlanActivityId", activity.Id);
            parm.Add("date", this.SelectedTime.Id);
            var result = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetHomeTaskStudentList, parm);
            if (result != null)
            {
                this.ucActivityDetail.Dispatcher.Invoke(new Action(() =>
                {
                    var studentList = JsonHelper.ToObject<List<HomeTaskStudentModel>>(result.ToString());
                    // A null deserialized list keeps the previous students and status; a non-null
                    // one replaces them.
                    if (studentList != null)
                    {
                        this.HomeTaskStudentList.Clear();
                        foreach (var item in studentList)
                        {
                            if (!string.IsNullOrWhiteSpace(item.HeadPhoto))
                            {
                                // Students without a HeadPhoto are added with HeadPhotoSource left
                                // unset.
                                BitmapImage imgSource = new BitmapImage(new Uri(item.HeadPhoto));
                                if (item.IsComplated)
                                {
                                    item.HeadPhotoSource = imgSource;
                                }
                                else
                                {
                                    // Students who have not completed the task get a Gray8
                                    // grayscale copy of their photo, while completed students keep
                                    // the colour original.
                                    FormatConvertedBitmap formatConvertedBitmap = new FormatConvertedBitmap();
                                    formatConvertedBitmap.BeginInit();
                                    formatConvertedBitmap.Source = imgSource;
                                    formatConvertedBitmap.DestinationFormat = System.Windows.Media.PixelFormats.Gray8;
                                    formatConvertedBitmap.EndInit();
                                    item.HeadPhotoSource = formatConvertedBitmap;
                                }
                            }
                            this.HomeTaskStudentList.Add(item);
                        }
                        // The status counts completed students over all returned students; for
                        // example, 5 students with 3 completed give "3/5".
                        this.ComplatedStatus = string.Format("{0}/{1}", studentList.Count(p => p.IsComplated), studentList.Count);
                    }
                }));
            }
        }
    }
}
