/*
 * View model behind the note detail control: shows one teaching note with its comments and
 * per-goal target status, and handles replies, comment deletion, note editing and deletion, and
 * recording which students met each goal. The loaded command must run first, because it stores the
 * control, its progress bar and the note that every other command and loader reads. Server calls
 * go through APIHelper against the configured API URL. Results come back as objects that are
 * parsed or converted to booleans, and background results are moved onto the control's Dispatcher
 * before bound collections change.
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
    public class UCNoteDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// The hosting control, set only by UCNoteDetailLoadedCommand; the commands use it as
        /// window owner, as Dispatcher and for its completion callbacks.
        /// </summary>
        private UCNoteDetail ucNoteDetail;

        /// <summary>
        /// Found by name in the control on load; LoadCommentList shows it while comments are
        /// fetched.
        /// </summary>
        private EJiangSprocketProgressBar ejiangProgressBar;

        private TeachNoteModel teachNote;

        /// <summary>
        /// Created lazily and never replaced, only cleared and refilled, so bindings to CommentList
        /// keep seeing the same instance.
        /// </summary>
        private ObservableCollection<CommentModel> commentList;

        /// <summary>
        /// Like commentList, created once and refilled in place by LoadTargetStatusList and by
        /// UpdateNoteCommand.
        /// </summary>
        private ObservableCollection<TargetStatusModel> targetStatusList;

        public TeachNoteModel TeachNote
        {
            get
            {
                return teachNote;
            }
            set
            {
                teachNote = value;
                // Raised so bindings on the note re-read it once the loaded command copies it from
                // the control.
                RaisePropertyChanged("TeachNote");
            }
        }

        public ObservableCollection<CommentModel> CommentList
        {
            get
            {
                if (commentList == null)
                {
                    commentList = new ObservableCollection<CommentModel>();
                }
                return commentList;
            }
        }

        public ObservableCollection<TargetStatusModel> TargetStatusList
        {
            get
            {
                if (targetStatusList == null)
                {
                    targetStatusList = new ObservableCollection<TargetStatusModel>();
                }
                return targetStatusList;
            }
        }

        /// <summary>
        /// 控件加载之后
        /// </summary>
        public ICommand UCNoteDetailLoadedCommand
        {
            get
            {
                // Each read of this property builds a new RelayCommand; the parameter must be the
                // UCNoteDetail itself, as it is cast without a check.
                return new RelayCommand<object>((x) =>
                {
                    ucNoteDetail = (UCNoteDetail)x;
                    ejiangProgressBar = (EJiangSprocketProgressBar)ucNoteDetail.FindName("ejiangProgressBar");
                    // The note comes from the control, so the control must have its TeachNote set
                    // before it raises Loaded.
                    TeachNote = ucNoteDetail.TeachNote;
                    // A score of 0 is treated as unscored: the score text is replaced with
                    // placeholder text drawn in the #999 colour.
                    if (TeachNote.Score == 0)
                    {
                        ucNoteDetail.txtNoteScore.Text = "未评分";
                        ucNoteDetail.txtNoteScore.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#999"));
                    }
                    // Comments load with the progress bar; target statuses load on a pool thread,
                    // and both marshal their results back through the control's Dispatcher.
                    LoadCommentList();
                    Task.Factory.StartNew(LoadTargetStatusList);
                });

            }
        }

        /// <summary>
        /// 回复
        /// </summary>
        public ICommand ReplyCommand
        {
            get
            {
                // The parameter is the CommentModel being replied to; the request is built only
                // after the reply dialog closes with isOk true.
                return new RelayCommand<object>((x) =>
                {
                    var ucAddReply = new UCAddReply();
                    var templateWindow = new ChildTemplateWindow(ucAddReply, Application.Current.Resources["Reply"].ToString());
                    templateWindow.Owner = Window.GetWindow(ucNoteDetail);
                    templateWindow.Show();
                    // Subscribed after Show; a cancelled dialog only closes the window, while a
                    // confirmed one posts the reply.
                    ucAddReply.Closed += (sender,isOk) =>
                    {
                        if (isOk)
                        {
                            // ParentId keeps threads two levels deep: replying to top-level
                            // comment A (ParentId empty, CommentId A) gives ParentId A, and
                            // replying to a reply B whose ParentId is A also gives A.
                            var comment = (CommentModel)x;
                            AddCommentModel model = new AddCommentModel()
                            {
                                CommentId = System.Guid.NewGuid().ToString(),
                                ObjectId = TeachNote.Id,
                                Content = ucAddReply.ReplyContent,
                                ObjectSenderId = TeachNote.TeacherId,
                                ParentId = string.IsNullOrEmpty(comment.ParentId) ? comment.CommentId : comment.ParentId,
                                UserId = ConfigBase.TeacherId,
                                ReplyId = comment.SenderId,
                                ReplyUserName = comment.SenderName
                            };
                            // This post runs on the UI thread inside the Closed handler, so the
                            // dialog waits for the server answer.
                            object result = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddComment, JsonHelper.ToJson(model));
                            if (result != null)
                            {
                                // The window closes and comments reload only when the server
                                // result converts to true; a null result shows the failure message
                                // instead.
                                bool isSuccess = Convert.ToBoolean(result);
                                if (isSuccess)
                                {
                                    templateWindow.Close();
                                    LoadCommentList();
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
                return new RelayCommand<object>((x) =>
                {
                    if (EJiangMessageBox.Show(Application.Current.Resources["IsDelete"].ToString() + "？", "提示", EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.Yes)
                    {
                        // Created cold so the continuation can be attached before Start, keeping
                        // the delete request off the UI thread.
                        Task<bool> taskResult = new Task<bool>(() =>
                        {
                            var comment = (CommentModel)x;
                            Dictionary<string, string> param = new Dictionary<string, string>();
                            param.Add("commentId", comment.CommentId);
                            param.Add("userId", ConfigBase.TeacherId);
                            // The comment id and the current teacher id are sent as form
                            // parameters with no body.
                            object result = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelComment, null, param);
                            bool flag = false;
                            if (result != null)
                            {
                                flag = Convert.ToBoolean(result);
                            }
                            return flag;
                        });
                        taskResult.ContinueWith((t) =>
                        {
                            // The continuation runs on a pool thread, so the list reload and the
                            // count change are posted to the control's Dispatcher.
                            ucNoteDetail.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (t.Result)
                                {
                                    LoadCommentList();
                                    // The comment count is decremented locally instead of being
                                    // refetched, so the note's count changes in step with the
                                    // reloaded list.
                                    TeachNote.CommentNum--;
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["DeleteError"].ToString() + "！");
                                }
                            }));
                        });
                        taskResult.Start();
                    }
                });
            }
        }

        /// <summary>
        /// 编辑备注
        /// </summary>
        public ICommand UpdateNoteCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // For a whole-week note the note's own ActivityDate is passed; otherwise the
                    // control's ActivityDate is used. The note id is passed so the dialog edits
                    // this note.
                    var ucAddNote = new UCAddNote(string.Empty, TeachNote.Title, ucNoteDetail.IsWholeWeek, ucNoteDetail.TimeList, ucNoteDetail.IsWholeWeek ? TeachNote.ActivityDate : ucNoteDetail.ActivityDate, TeachNote.Note,TeachNote.Id);
                    var childWindow = new SideTemplateWindow();
                    childWindow.Owner = Window.GetWindow(ucNoteDetail);
                    childWindow.Title = Application.Current.Resources["EditTeachNote"].ToString();
                    childWindow.AddChild(ucAddNote);
                    childWindow.Show();
                    // On isOk the edited title, note text and date are copied onto TeachNote; a
                    // cancelled dialog leaves everything unchanged and this handler does not close
                    // the window.
                    ucAddNote.Closed += (sender, isOk,model,list) =>
                    {
                        if (isOk)
                        {
                            TeachNote.Note = model.Note;
                            TeachNote.Title = model.Title;
                            TeachNote.ActivityDate = model.ActivityDate;
                            // A null or empty returned list leaves the current target statuses in
                            // place; only a non-empty list replaces them.
                            if (list != null && list.Count > 0)
                            {
                                TargetStatusList.Clear();
                                foreach (var item in list)
                                {
                                    TargetStatusList.Add(item);
                                }
                            }
                            // Tells the control the new title, note and date so it can update
                            // whatever it shows outside this view model.
                            ucNoteDetail.OnUpdateNoteComplated(model.Title, model.Note, model.ActivityDate);
                            childWindow.CloseWindow();
                        }
                    };
                });
            }
        }

        /// <summary>
        /// 删除备注
        /// </summary>
        public ICommand DeleteNoteCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (EJiangMessageBox.Show(Application.Current.Resources["IsDelete"].ToString() + "？", "提示", EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.Yes)
                    {
                        Dictionary<string, string> param = new Dictionary<string, string>();
                        param.Add("noteId", TeachNote.Id);
                        // Unlike the comment calls, this uses the JWT variant and runs
                        // synchronously on the UI thread after confirmation.
                        object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelTeachNote, null, param);
                        bool flag = false;
                        if (result != null)
                        {
                            flag = Convert.ToBoolean(result);
                        }
                        if (flag)
                        {
                            EJiangMessageBox.Show(Application.Current.Resources["DeleteSuccess"].ToString() + "！");
                            // On success the control is notified so it can react to the note's
                            // removal; this view model does not clear its own state.
                            ucNoteDetail.OnDeleteNoteComplated();
                        }
                        else
                        {
                            EJiangMessageBox.Show(Application.Current.Resources["DeleteError"].ToString() + "！");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 查看已达成学生列表
        /// </summary>
        public ICommand OpenRecordDetailCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter is the TargetStatusModel of one goal; its current completed
                    // students are passed to the detail dialog.
                    var model = (TargetStatusModel)x;
                    var ucStudentStatus = new UCStudentStatus(model.ComplatedStudentList, model.ActivityGoal,TeachNote.Id);
                    var childWindow = new SideTemplateWindow();
                    childWindow.Owner = Window.GetWindow(ucNoteDetail);
                    childWindow.Title = "目标达成度详情";
                    childWindow.AddChild(ucStudentStatus);
                    childWindow.Show();
                    ucStudentStatus.Closed += (sender, isOk, list) =>
                    {
                        if (isOk)
                        {
                            // The goal is updated in place from the dialog's list. For 10 returned
                            // students ComplatedNum becomes 10 and the preview list holds the 6
                            // with the lowest StudentNo, with their header images.
                            if (list != null && list.Count > 0)
                            {
                                model.ComplatedStudentList = list.Select(p => new DicModel() { Id=p.StudentId}).ToList();
                                model.ComplatedNum = list.Count;
                                model.PartCompatedStudentList = list.OrderBy(p => p.StudentNo).Take(6).Select(p => new DicModel() { Id = p.StudentId,DisplayName=p.StudentHeader }).ToList();
                            }
                            else
                            {
                                // An empty or null list resets the goal to no completed students,
                                // with both lists null and the count 0.
                                model.ComplatedStudentList = null;
                                model.ComplatedNum = 0;
                                model.PartCompatedStudentList = null;
                            }
                        }
                    };
                });
            }
        }

        /// <summary>
        /// 打开
        /// </summary>
        public ICommand OpenRecordCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // Opens student selection preloaded with the students already recorded for
                    // this goal.
                    var model = (TargetStatusModel)x;
                    var ucSelectStudent = new UCSelectStudent(model.ComplatedStudentList);
                    var templateWindow = new ChildTemplateWindow(ucSelectStudent, Application.Current.Resources["StudentInfoList"].ToString());
                    templateWindow.Owner = Window.GetWindow(ucNoteDetail);
                    templateWindow.Show();
                    ucSelectStudent.Closed += (sender, isOk, list) =>
                    {
                        if (isOk)
                        {
                            //保存活动与目标达成情况
                            TargetStatusModel tsModel = new TargetStatusModel()
                            {
                                ActivityGoal = model.ActivityGoal,
                                TeachNoteId = TeachNote.Id,
                                ComplatedStudentList = list.Select(p => new DicModel()
                                {
                                    Id = p.StudentId
                                }).ToList()
                            };
                            // The selection is saved first; the local goal is updated only when
                            // the server result converts to true, so a failed save leaves the
                            // shown data unchanged.
                            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.UpdateTargetStatus, JsonHelper.ToJson(tsModel), null);
                            bool flag = false;
                            if (result != null)
                            {
                                flag = Convert.ToBoolean(result);
                            }
                            if (flag)
                            {
                                model.ComplatedStudentList = list.Select(p => new DicModel() {Id=p.StudentId }).ToList();
                                model.ComplatedNum = list.Count;
                                // Same preview rule as in OpenRecordDetailCommand: ordered by
                                // StudentNo and cut to 6 entries.
                                model.PartCompatedStudentList = list.OrderBy(p => p.StudentNo).Take(6).Select(p => new DicModel() { Id = p.StudentId,DisplayName=p.StudentHeader }).ToList();
                            }
                            else
                            {
                                EJiangMessageBox.Show(Application.Current.Resources["SaveError"].ToString() + "！");
                            }
                        }
                        // The selection window closes whether the dialog was confirmed or
                        // cancelled and whether the save succeeded.
                        templateWindow.Close();
                    };
                });
            }
        }

        /// <summary>
        /// 加载评论集合
        /// </summary>
        private void LoadCommentList()
        {
            // Shown on the calling thread before the fetch starts, which is the UI thread for
            // every caller here.
            ejiangProgressBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                // Comments are requested for this note, with the current teacher sent as the
                // visitor.
                param.Add("objectId", TeachNote.Id);
                param.Add("visitorId", ConfigBase.TeacherId);
                object result = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCommentList, param);
                if (result != null)
                {
                    ucNoteDetail.Dispatcher.Invoke(new Action(() =>
                    {
                        // Parsing and refilling both run on the Dispatcher, so the bound
                        // collection is only changed on the UI thread.
                        var list = JsonHelper.ToObject<List<CommentModel>>(result.ToString());
                        CommentList.Clear();
                        foreach (var item in list)
                        {
                            CommentList.Add(item);
                        }
                        ejiangProgressBar.Visibility = Visibility.Hidden;
                    }));
                }
            }).ContinueWith(t =>
            {
                // Hidden as well when the request fails, returns nothing or cannot be read.
                ucNoteDetail.Dispatcher.Invoke(new Action(() => { ejiangProgressBar.Visibility = Visibility.Hidden; }));
            });
        }

        /// <summary>
        /// Runs on a pool thread, started from the loaded command; only the collection update is
        /// marshalled to the UI thread.
        /// </summary>
        private void LoadTargetStatusList()
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("teachNoteId", TeachNote.Id);
            // The activity id is sent empty, so the request is keyed on the teaching note id.
            param.Add("activityId", string.Empty);
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetTargetStatusList, param);
            if (result != null)
            {
                // Deserialized off the UI thread; only mutating the bound collection needs the
                // Dispatcher.
                var list = JsonHelper.ToObject<List<TargetStatusModel>>(result.ToString());
                ucNoteDetail.Dispatcher.Invoke(new Action(() =>
                {
                    // A null or empty result keeps whatever statuses are already shown rather than
                    // clearing them.
                    if (list != null && list.Count > 0)
                    {
                        TargetStatusList.Clear();
                        foreach (var item in list)
                        {
                            TargetStatusList.Add(item);
                        }
                    }
                }));
            }
        }
    }
}
