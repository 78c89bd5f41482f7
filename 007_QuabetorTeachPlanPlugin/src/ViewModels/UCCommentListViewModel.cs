/*
 * Drives the comment list for an activity. The Loaded command captures the control and its
 * progress bar, then loads the comment count and the comment list one after the other on
 * background tasks. Publishing, replying and deleting each post one request. On success, each
 * reruns the same count-then-list chain and then tells the control through OnChangedComment what
 * kind of change happened. The captured control supplies the ActivityId and TeacherId used in the
 * requests and the Dispatcher through which every bound property and the collection are updated,
 * so Loaded must have run before any other command.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.TeachPlanPlugin.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.TeachPlanPlugin.ViewModels
{
    /// <summary>
    /// 评论列表-视图模型
    /// </summary>
    public class UCCommentListViewModel : ViewModelBase
    {
        #region 私有成员

        /// <summary>
        /// 评论列表界面用户控件
        /// </summary>
        private UCCommentList ucCommentList = null;

        /// <summary>
        /// 界面是否已加载完成
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// 进度条
        /// </summary>
        private EJiangSprocketProgressBar ejiangProgressBar = null;

        /// <summary>
        /// 评论数量
        /// </summary>
        private int commentNum = 0;

        #endregion 私有成员

        #region 公有属性

        /// <summary>
        /// 评论数量
        /// </summary>
        public int CommentNum
        {
            // Written only by LoadCommentNum, on the UI thread, from the server's count rather
            // than from CommentList, so the two can differ when one of the two requests fails.
            get
            {
                return commentNum;
            }

            set
            {
                commentNum = value;
                RaisePropertyChanged("CommentNum");
            }
        }

        /// <summary>
        /// 评论列表
        /// </summary>
        private ObservableCollection<CommentModel> commentList;

        /// <summary>
        /// 评论列表
        /// </summary>
        public ObservableCollection<CommentModel> CommentList
        {
            // Created once, then only cleared and refilled by LoadCommentList, so bindings keep
            // one instance.
            get
            {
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
        private string commentContent;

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

        #endregion 公有属性

        #region 命令绑定

        #region 界面加载命令绑定

        /// <summary>
        /// 界面加载命令绑定
        /// </summary>
        public ICommand UCCommentListLoaded
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // Once LoadData's chain has finished, isLoaded is true and later Loaded events
                    // are ignored, keeping the existing data.
                    if (!isLoaded)
                    {
                        ucCommentList = (UCCommentList)x;
                        // The progress bar is looked up by name in the control's namescope;
                        // LoadData collapses it after the first load.
                        ejiangProgressBar = (EJiangSprocketProgressBar)ucCommentList.FindName("ejiangProgressBar");
                        LoadData();
                    }
                });
            }
        }

        #endregion 界面加载命令绑定

        #region 发布评论命令

        /// <summary>
        /// 发布评论命令
        /// </summary>
        public ICommand PublishCommentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (string.IsNullOrWhiteSpace(CommentContent))
                    {
                        EJiangMessageBox.Show(Application.Current.Resources["InputComment"].ToString());
                        return;
                    }
                    // A top-level comment: ParentId, ReplyId and ReplyUserName are empty, which
                    // sets it apart from a reply built by ReplyCommand. ObjectSenderId is the
                    // control's TeacherId, and the comment id is generated locally.
                    AddCommentModel commentModel = new Growing.AuthorwareCore.Models.AddCommentModel
                    {
                        CommentId = Guid.NewGuid().ToString(),
                        ObjectId = ucCommentList.ActivityId,
                        Content = CommentContent,
                        ObjectSenderId = ucCommentList.TeacherId,
                        ParentId = string.Empty,
                        UserId = ConfigBase.TeacherId,
                        ReplyId = string.Empty,
                        ReplyUserName = string.Empty
                    };
                    // The post runs on the calling thread. A null result and a false result both
                    // end in the same failure message.
                    object result = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddComment, JsonHelper.ToJson(commentModel));
                    if (result != null)
                    {
                        bool isSuccess = Convert.ToBoolean(result);
                        if (isSuccess)
                        {
                            // The input is cleared only after a successful post, so a failed post
                            // keeps the text for another try.
                            CommentContent = string.Empty;
                            // Each ContinueWith with default options runs once the task before it
                            // finishes, whether that task succeeded or faulted. The list reload
                            // and the Add notification therefore happen even if the count request
                            // throws.
                            Task.Factory.StartNew(LoadCommentNum).ContinueWith(t => LoadCommentList()).ContinueWith(t =>
                            {
                                // Dispatcher.Invoke runs the notification on the UI thread and
                                // waits for it, after both the count and the list have been
                                // applied.
                                ucCommentList.Dispatcher.Invoke(new Action(() =>
                                {
                                    ucCommentList.OnChangedComment(CommentChangedType.Add);
                                }), null);
                            });
                        }
                        else
                        {
                            EJiangMessageBox.Show(Application.Current.Resources["CommentFail"].ToString() + "！");
                        }
                    }
                    else
                    {
                        EJiangMessageBox.Show(Application.Current.Resources["CommentFail"].ToString() + "！");
                    }
                });
            }
        }

        #endregion 发布评论命令

        #region 回复命令

        /// <summary>
        /// 回复命令
        /// </summary>
        public ICommand ReplyCommand
        {
            get
            {
                // The parameter is the CommentModel being answered; it is read only after the
                // reply dialog is confirmed.
                return new RelayCommand<object>((x) =>
                {
                    UCAddReply uc = new UCAddReply();
                    EJiang.SharePluginLibrary.Views.TemplateView.ChildTemplateWindow window =
                        new EJiang.SharePluginLibrary.Views.TemplateView.ChildTemplateWindow(uc, Application.Current.Resources["Reply"].ToString());
                    window.Owner = Window.GetWindow(ucCommentList);
                    window.Show();
                    // On confirm, the window closes only after a successful post, so a failed post
                    // leaves the dialog open with its text; on cancel, the window simply closes.
                    uc.Closed += (sender, isOk) =>
                    {
                        if (isOk)
                        {
                            CommentModel comment = (CommentModel)x;
                            // ParentId always points at a top-level comment. Replying to top-level
                            // comment C1 gives ParentId C1, and replying to a reply whose ParentId
                            // is C1 also gives C1. ReplyId and ReplyUserName identify the sender
                            // of the comment being answered.
                            Growing.AuthorwareCore.Models.AddCommentModel commentModel = new Growing.AuthorwareCore.Models.AddCommentModel
                            {
                                CommentId = Guid.NewGuid().ToString(),
                                ObjectId = ucCommentList.ActivityId,
                                Content = uc.ReplyContent,
                                ObjectSenderId = ucCommentList.TeacherId,
                                ParentId = string.IsNullOrEmpty(comment.ParentId) ? comment.CommentId : comment.ParentId,
                                UserId = ConfigBase.TeacherId,
                                ReplyId = comment.SenderId,
                                ReplyUserName = comment.SenderName
                            };
                            object result = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddComment, JsonHelper.ToJson(commentModel));
                            if (result != null)
                            {
                                bool isSuccess = Convert.ToBoolean(result);
                                if (isSuccess)
                                {
                                    window.Close();
                                    // Same reload chain as publishing, ending with an AddChild
                                    // notification instead of Add.
                                    Task.Factory.StartNew(LoadCommentNum).ContinueWith(t => LoadCommentList()).ContinueWith(t =>
                                    {
                                        ucCommentList.Dispatcher.Invoke(new Action(() =>
                                        {
                                            ucCommentList.OnChangedComment(CommentChangedType.AddChild);
                                        }), null);
                                    });
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["CommentFail"].ToString() + "！");
                                }
                            }
                            else
                            {
                                EJiangMessageBox.Show(Application.Current.Resources["CommentFail"].ToString() + "！");
                            }
                        }
                        else
                        {
                            window.Close();
                        }
                    };
                });
            }
        }

        #endregion 回复命令

        #region 删除评论命令

        /// <summary>
        /// 删除评论命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // Nothing is deleted unless the user answers Yes in the confirmation box.
                    if (EJiangMessageBox.Show(Application.Current.Resources["IsDelete"].ToString() + "？",
                        "提示", EJiang.CustomControlLibrary.EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Information) == EJiangMessageBoxResult.Yes)
                    {
                        CommentModel model = (CommentModel)x;
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        parameters.Add("commentId", model.CommentId);
                        parameters.Add("userId", ConfigBase.TeacherId);
                        // The comment id and the current teacher's id go as parameters, with a
                        // null body.
                        object result = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelComment, null, parameters);
                        // isSuccess stays false for a null response, so a missing response and a
                        // false one both show the delete error.
                        bool isSuccess = false;
                        if (result != null)
                        {
                            isSuccess = Convert.ToBoolean(result);
                        }
                        if (isSuccess)
                        {
                            Task.Factory.StartNew(LoadCommentNum).ContinueWith(t => LoadCommentList()).ContinueWith(t =>
                            {
                                ucCommentList.Dispatcher.Invoke(new Action(() =>
                                {
                                    // The kind of change comes from the deleted comment: an empty
                                    // ParentId marks a top-level comment and gives DeleteParnet;
                                    // otherwise it is DeleteChild.
                                    ucCommentList.OnChangedComment(string.IsNullOrEmpty(model.ParentId) ? CommentChangedType.DeleteParnet : CommentChangedType.DeleteChild);
                                }), null);
                            });
                        }
                        else
                        {
                            EJiangMessageBox.Show(Application.Current.Resources["DeleteError"].ToString() + "！");
                        }
                    }
                });
            }
        }

        #endregion 删除评论命令

        #endregion 命令绑定

        #region 方法

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // The chain loads the count first, then the list, then runs the UI step. The progress
            // bar is hidden and isLoaded is set only after both loads have finished, whether they
            // succeeded or faulted.
            Task.Factory.StartNew(LoadCommentNum).ContinueWith(t => LoadCommentList()).ContinueWith(t =>
            {
                ucCommentList.Dispatcher.Invoke(new Action(() =>
                {
                    isLoaded = true;
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }), null);
            });
        }

        /// <summary>
        /// 加载评论数量
        /// </summary>
        private void LoadCommentNum()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("objectId", ucCommentList.ActivityId);
            // Runs on a background thread; only the property assignment is passed to the UI
            // thread. Invoke waits for it, so the count is set before LoadCommentList starts. A
            // null result leaves CommentNum unchanged.
            object result = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCommentNum, parameters);
            if (result != null)
            {
                ucCommentList.Dispatcher.Invoke(new Action(() =>
                {
                    CommentNum = Convert.ToInt32(result);
                }), null);
            }
        }

        /// <summary>
        /// 加载评论列表
        /// </summary>
        private void LoadCommentList()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("objectId", ucCommentList.ActivityId);
            parameters.Add("visitorId", ConfigBase.TeacherId);
            // The current teacher goes as visitorId together with the activity id.
            object result = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCommentList, parameters);
            if (result != null)
            {
                // Deserialising, clearing and refilling all happen in one UI-thread call, so the
                // collection is touched only on the UI thread. A null result keeps the previous
                // items.
                ucCommentList.Dispatcher.Invoke(new Action(() =>
                {
                    List<CommentModel> list = JsonHelper.ToObject<List<CommentModel>>(result.ToString());
                    CommentList.Clear();
                    foreach (var item in list)
                    {
                        CommentList.Add(item);
                    }
                }), null);
            }
        }

        #endregion 方法
    }
}
