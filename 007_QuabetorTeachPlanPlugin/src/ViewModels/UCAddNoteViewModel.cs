/*
 * Backs the control for adding or editing a note for an activity. The Loaded command stores the
 * control and fetches its target-status list on a background task. The save command checks the
 * bound title, content and time, then posts an add request when the control has no note id and an
 * update request otherwise. The stored control is shared state that every other member reads
 * (NoteId, ActivityId, IsWholeWeek, ActivityDate, Dispatcher), so the Loaded command must run
 * before Save or the detail command. On a successful save, the control's OnClosed receives a
 * locally built TeachNoteModel and a copy of the target-status list.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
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
    /// 添加、编辑寄语界面-视图模型
    /// </summary>
    public class UCAddNoteViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region 私有成员

        /// <summary>
        /// 添加、编辑寄语界面用户控件
        /// </summary>
        private UCAddNote ucAddNote = null;

        #endregion 私有成员

        #region 公有属性

        /// <summary>
        /// 目标达成状态
        /// </summary>
        private ObservableCollection<TargetStatusModel> targetStatusList;

        /// <summary>
        /// 目标达成状态
        /// </summary>
        public ObservableCollection<TargetStatusModel> TargetStatusList
        {
            // Created the first time it is read and never replaced afterwards, so bindings keep
            // the same instance; LoadTargetStatusList only clears and refills it.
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
        /// 寄语标题
        /// </summary>
        private string noteTitle;

        /// <summary>
        /// 寄语标题
        /// </summary>
        public string NoteTitle
        {
            get
            {
                return noteTitle;
            }

            set
            {
                noteTitle = value;
                RaisePropertyChanged(() => NoteTitle);
            }
        }

        /// <summary>
        /// 寄语内容
        /// </summary>
        private string noteContent;

        /// <summary>
        /// 寄语内容
        /// </summary>
        public string NoteContent
        {
            get
            {
                return noteContent;
            }

            set
            {
                noteContent = value;
                RaisePropertyChanged(() => NoteContent);
            }
        }

        /// <summary>
        /// 活动时间数据源
        /// </summary>
        private List<DicModel> timeList;

        /// <summary>
        /// 活动时间数据源
        /// </summary>
        public List<DicModel> TimeList
        {
            // Nothing in this class assigns it, so it stays null until it is set from outside.
            get { return timeList; }
            set
            {
                timeList = value;
                RaisePropertyChanged("TimeList");
            }
        }

        /// <summary>
        /// 选择的活动时间
        /// </summary>
        private DicModel selectedTime;

        /// <summary>
        /// 选择的活动时间
        /// </summary>
        public DicModel SelectedTime
        {
            // Read only when the control's IsWholeWeek is true; the save command then parses its
            // Id as the activity date.
            get { return selectedTime; }
            set
            {
                selectedTime = value;
                RaisePropertyChanged("SelectedTime");
            }
        }

        #endregion 公有属性

        #region 命令绑定

        /// <summary>
        /// 界面Loaded命令绑定
        /// </summary>
        public ICommand UCAddNoteLoadedCommand
        {
            get
            {
                // Each read of the property builds a new command. The parameter must be the
                // UCAddNote itself, or the cast throws. The target-status request runs on a
                // thread-pool task rather than on the calling thread.
                return new GalaSoft.MvvmLight.Command.RelayCommand<object>((x) =>
                {
                    ucAddNote = (UCAddNote)x;
                    Task.Factory.StartNew(LoadTargetStatusList);
                });
            }
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                {
                    // The checks run in the order title, content, activity time; the first failure
                    // shows its message and stops the save. Text that is only whitespace counts as
                    // empty.
                    if (string.IsNullOrWhiteSpace(NoteTitle))
                    {
                        EJiang.CustomControlLibrary.EJiangMessageBox.Show(Application.Current.Resources["InputNoteTitle"].ToString() + "！");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(NoteContent))
                    {
                        EJiang.CustomControlLibrary.EJiangMessageBox.Show(Application.Current.Resources["InputNoteContent"].ToString() + "！");
                        return;
                    }
                    // A time is required only when IsWholeWeek is set, because only then is
                    // ActivityDate taken from SelectedTime instead of from the control.
                    if (ucAddNote.IsWholeWeek && SelectedTime == null)
                    {
                        EJiang.CustomControlLibrary.EJiangMessageBox.Show("请选择活动时间！");
                        return;
                    }
                    object result = null;
                    bool isSuccess = false;
                    TeachNoteModel model = null;
                    // A null or empty NoteId means a new note, so an add request is built;
                    // otherwise the existing note is updated under that id.
                    if (string.IsNullOrEmpty(ucAddNote.NoteId))
                    {
                        // The id is generated here rather than by the server, so the local
                        // TeachNoteModel below can carry the same id. When IsWholeWeek is set,
                        // ActivityDate comes from DateTime.Parse on the selected entry's Id, which
                        // throws if that Id is not a date string.
                        AddTeachNoteModel addModel = new AddTeachNoteModel
                        {
                            ActivityId = ucAddNote.ActivityId,
                            Id = Guid.NewGuid().ToString(),
                            AdderId = ConfigBase.TeacherId,
                            ClassId = ConfigBase.CurrentClass.ClassId,
                            NoteContent = NoteContent,
                            NoteTitle = NoteTitle,
                            TargetStatusList = TargetStatusList.ToList(),
                            ActivityDate = ucAddNote.IsWholeWeek ? DateTime.Parse(SelectedTime.Id) : ucAddNote.ActivityDate
                        };
                        result = Growing.AuthorwareCore.Helpers.APIHelper.PostWithJWT(Growing.AuthorwareCore.ConfigBase.SoftConfigInfo.ApiUrl
                            , Growing.AuthorwareCore.APIMethod.AddTeachNote, Growing.AuthorwareCore.Helpers.JsonHelper.ToJson(addModel));
                        // Built locally for the caller rather than read back from the server: it
                        // is stamped with the current time and the current teacher and class, and
                        // it starts with a comment count of zero.
                        model = new TeachNoteModel()
                        {
                            AddDate = DateTime.Now,
                            ClassName = ConfigBase.CurrentClass.ClassName,
                            CommentNum = 0,
                            Id = addModel.Id,
                            Note = addModel.NoteContent,
                            TeacherId = ConfigBase.TeacherId,
                            TeacherName = ConfigBase.TeacherName,
                            Title = addModel.NoteTitle,
                            ActivityDate = addModel.ActivityDate
                        };
                    }
                    else
                    {
                        UpdateTeachNoteModel updateModel = new UpdateTeachNoteModel
                        {
                            Id = ucAddNote.NoteId,
                            NoteContent = NoteContent,
                            NoteTitle = NoteTitle,
                            TargetStatusList = TargetStatusList.ToList(),
                            ActivityDate = ucAddNote.IsWholeWeek ? DateTime.Parse(SelectedTime.Id) : ucAddNote.ActivityDate
                        };
                        result = Growing.AuthorwareCore.Helpers.APIHelper.PostWithJWT(Growing.AuthorwareCore.ConfigBase.SoftConfigInfo.ApiUrl
                            , Growing.AuthorwareCore.APIMethod.UpdateTeachNote, Growing.AuthorwareCore.Helpers.JsonHelper.ToJson(updateModel));
                        // Only the fields the update sends are filled here; every other property
                        // keeps its default value.
                        model = new TeachNoteModel()
                        {
                            Id = updateModel.Id,
                            Note = updateModel.NoteContent,
                            Title = updateModel.NoteTitle,
                            ActivityDate = updateModel.ActivityDate
                        };
                    }
                    // The response is read as a boolean. A null response leaves isSuccess false,
                    // so it ends in the same save-error message as a false one.
                    if (result != null)
                    {
                        isSuccess = Convert.ToBoolean(result);
                    }
                    if (isSuccess)
                    {
                        // ToList hands the receiver a separate list of the same target-status
                        // items rather than the bound collection itself.
                        ucAddNote.OnClosed(true, model, TargetStatusList.ToList());
                    }
                    else
                    {
                        EJiang.CustomControlLibrary.EJiangMessageBox.Show(Application.Current.Resources["SaveError"].ToString() + "！");
                    }
                });
            }
        }

        /// <summary>
        /// 查看详情命令
        /// </summary>
        public ICommand OpenRecordCommand
        {
            get
            {
                // The parameter is the TargetStatusModel for the clicked row; the selection window
                // opens preloaded with that item's completed students.
                return new GalaSoft.MvvmLight.Command.RelayCommand<object>((x) =>
                {
                    TargetStatusModel model = (TargetStatusModel)x;
                    UCSelectStudent uc = new UCSelectStudent(model.ComplatedStudentList);
                    EJiang.SharePluginLibrary.Views.TemplateView.ChildTemplateWindow temolateWindow = new EJiang.SharePluginLibrary.Views.TemplateView.ChildTemplateWindow(
                    uc, Application.Current.Resources["StudentInfoList"].ToString());
                    temolateWindow.Owner = Window.GetWindow(ucAddNote);
                    temolateWindow.Show();
                    // On confirm, the item is rewritten in place from the returned list: the full
                    // list of ids, its count, and a preview of at most six students ordered by
                    // StudentNo, with StudentHeader as the display name. For example, nine
                    // selected students give ComplatedNum 9 and a six-entry preview. The window is
                    // closed whether or not the user confirmed.
                    uc.Closed += (sender, isOk, list) =>
                    {
                        if (isOk)
                        {
                            model.ComplatedStudentList = list.Select(p => new DicModel() { Id = p.StudentId }).ToList();
                            model.ComplatedNum = list.Count;
                            model.PartCompatedStudentList = list.OrderBy(p => p.StudentNo).Take(6).Select(p => new DicModel() { Id = p.StudentId, DisplayName = p.StudentHeader }).ToList();
                        }
                        temolateWindow.Close();
                    };
                });
            }
        }

        #endregion 命令绑定

        #region 方法

        /// <summary>
        /// 加载目标达成列表
        /// </summary>
        private void LoadTargetStatusList()
        {
            // Both ids are sent even when NoteId is empty for a new note. The request runs on the
            // background thread that called this method. Only the collection update is queued on
            // the control's Dispatcher with BeginInvoke, so this method returns without waiting
            // for it.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("teachNoteId", ucAddNote.NoteId);
            parameters.Add("activityId", ucAddNote.ActivityId);
            object result = Growing.AuthorwareCore.Helpers.APIHelper.GetWithJWT(Growing.AuthorwareCore.ConfigBase.SoftConfigInfo.ApiUrl, Growing.AuthorwareCore.APIMethod.GetTargetStatusList, parameters);
            if (result != null)
            {
                List<TargetStatusModel> data = Growing.AuthorwareCore.Helpers.JsonHelper.ToObject<List<TargetStatusModel>>(result.ToString());
                ucAddNote.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A null or empty response leaves the current items untouched instead of
                    // clearing them.
                    if (data != null && data.Count > 0)
                    {
                        TargetStatusList.Clear();
                        foreach (var item in data)
                        {
                            TargetStatusList.Add(item);
                        }
                    }
                }), null);
            }
        }

        #endregion 方法
    }
}
