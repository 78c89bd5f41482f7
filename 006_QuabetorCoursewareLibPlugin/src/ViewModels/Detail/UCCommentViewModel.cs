/*
 * Backs a comment panel for one courseware item: it loads comments page by page from the web API,
 * posts new comments and replies, deletes either kind, and tracks which entry is selected. The
 * loaded command stores the UCComment control, hooks its scroll viewer and starts the first load
 * on a worker task. When the user scrolls to the bottom, the next page is requested after the last
 * loaded comment's id. The shared lastId field drives LoadCommentList: empty means clear and load
 * from the start, non-empty means append. List changes are posted to the UI dispatcher, while the
 * post and delete calls inside the commands block the thread that runs the command.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf; // WPF RelayCommand: re-queries CanExecute, so the comment button enables when text is typed
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quabetor.CoursewareLibPlugin.ViewModels.Detail
{
    /// <summary>
    /// “评论”视图模型
    /// </summary>
    public class UCCommentViewModel : ViewModelBase
    {
        /// <summary>
        /// 评论界面
        /// </summary>
        private UCComment ucComment;

        /// <summary>
        /// 每页显示数量
        /// </summary>
        private readonly int onePageNum = ConfigBase.OnePageCount;

        /// <summary>
        /// 最后一个评论的id
        /// </summary>
        private string lastId = string.Empty;
        /// <summary>
        /// Set before a scroll-triggered load and cleared in that task's continuation, which runs
        /// however the task ends, so repeated scroll events at the bottom do not start overlapping
        /// page requests.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// 评论内容
        /// </summary>
        private string commentContent = string.Empty;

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
        /// 回复内容
        /// </summary>
        private string replyContent = string.Empty;

        /// <summary>
        /// 回复内容
        /// </summary>
        public string ReplyContent
        {
            get { return replyContent; }
            set
            {
                replyContent = value;
                RaisePropertyChanged("ReplyContent");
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
            get
            {
                return commentList;
            }
            set
            {
                commentList = value;
                RaisePropertyChanged("CommentList");
            }
        }

        /// <summary>
        /// “评论”控件加载完成命令
        /// </summary>
        public ICommand UCCommentLoadedCommand
        {
            get
            {
                // A new RelayCommand is built each time the getter is read. The parameter must be
                // the UCComment control itself, or the cast throws.
                return new RelayCommand<object>(x =>
                {
                    ucComment = (UCComment)x;
                    ucComment.scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;

                    // At this point lastId is still empty and CommentList is null, so
                    // LoadCommentList creates the collection and fills it with the first page.
                    Task.Factory.StartNew(LoadCommentList, ConfigBase.CancellationToken.Token);
                });
            }
        }

        /// <summary>
        /// 发布评论命令
        /// </summary>
        public ICommand CommentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The comment id is a GUID made here on the client; IsSeries is sent as 0, and
                    // the object id, sender and type all come from the control.
                    CommentModel commentModel = null;
                    AddCourseCommentModel courseCommentModel = new AddCourseCommentModel();
                    courseCommentModel.CommentId = Guid.NewGuid().ToString();
                    courseCommentModel.Content = commentContent;
                    courseCommentModel.IsSeries = 0;
                    courseCommentModel.ObjectId = ucComment.Id;
                    courseCommentModel.AdderId = ConfigBase.TeacherId;
                    courseCommentModel.ObjectSenderId = ucComment.ObjectSenderId;
                    courseCommentModel.ObjectType = ucComment.Type;
                    // The request is synchronous. A null response or one that does not parse
                    // leaves commentModel null, which shows the CommentFail message.
                    object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCommentInCourseLib, JsonHelper.ToJson(courseCommentModel), null);
                    if (result != null)
                    {
                        commentModel = JsonHelper.ToObject<CommentModel>(result.ToString());
                    }
                    if (commentModel != null)
                    {
                        // A new comment goes to index 0 so the newest is shown first, without
                        // reloading the list. Code 1 is reported to the control here; code 2 is
                        // used after a comment is deleted.
                        CommentList.Insert(0, commentModel);
                        CommentContent = string.Empty;
                        ucComment.OnChangedComment(1);
                    }
                    else
                    {
                        EJiangMessageBox.Show(System.Windows.Application.Current.Resources["CommentFail"].ToString() + "！");
                    }
                }, () =>
                {
                    // Blank or whitespace-only text keeps the command from executing.
                    return !string.IsNullOrWhiteSpace(CommentContent);
                });
            }
        }

        /// <summary>
        /// 回复命令
        /// </summary>
        public ICommand ReplyCommand => new RelayCommand<object>(x =>
        {
            AddReplyModel replyModel = new AddReplyModel();
            replyModel.AdderId = ConfigBase.TeacherId;
            replyModel.Content = ReplyContent;
            replyModel.Id = Guid.NewGuid().ToString();
            CommentModel commentModel = null;
            ReplyModel replyM = null;
            // The parameter is either the comment being answered or a reply inside it. For a
            // reply, the new reply records that reply's id and sender, and the owning comment is
            // found by searching every comment's Replys for the same id.
            if (x is CommentModel)
            {
                commentModel = (CommentModel)x;
            }
            else if (x is ReplyModel)
            {
                replyM = (ReplyModel)x;
                replyModel.ReplyId = replyM.Id;
                replyModel.ReplyUserId = replyM.SenderId;
                commentModel = CommentList.FirstOrDefault(p => p.Replys.Any(s => s.Id == replyM.Id));
            }
            replyModel.CommentId = commentModel.CommentId;
            ReplyModel retModel = null;
            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddReply, JsonHelper.ToJson(replyModel), null);
            if (result != null)
            {
                retModel = JsonHelper.ToObject<ReplyModel>(result.ToString());
            }
            // On success both selection flags are cleared and the server's returned reply, not the
            // locally built one, goes to the front of the comment's Replys.
            if (commentModel != null && retModel != null)
            {
                commentModel.IsSelected = false;
                if (replyM != null)
                {
                    replyM.IsSelected = false;
                }
                commentModel.Replys.Insert(0, retModel);
                ReplyContent = string.Empty;
            }
            else
            {
                EJiangMessageBox.Show(System.Windows.Application.Current.Resources["ReplyError"].ToString() + "！");
            }
        }, (x) =>
        {
            return !string.IsNullOrWhiteSpace(ReplyContent);
        });

        /// <summary>
        /// 删除评论命令
        /// </summary>
        public ICommand DeleteCommentCommand => new RelayCommand<object>(x =>
        {
            // Stays false for a parameter of any other type or a null response, which leads to the
            // DeleteError message.
            bool result = false;
            if (x is CommentModel)
            {//删除的是评论
                CommentModel commentModel = (CommentModel)x;
                var para = new System.Collections.Generic.Dictionary<string, string>();
                para.Add("id", commentModel.CommentId);
                object retObj = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelCommentInCourseLib, null, para);
                if (retObj != null)
                {
                    result = Convert.ToBoolean(retObj);
                }
            }
            else if (x is ReplyModel)
            {//删除的是回复
                ReplyModel replyModel = (ReplyModel)x;
                var para = new System.Collections.Generic.Dictionary<string, string>();
                para.Add("id", replyModel.Id);
                object retObj = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelReplyInCourseLib, null, para);
                if (retObj != null)
                {
                    result = Convert.ToBoolean(retObj);
                }
            }
            if (result)
            {
                // Instead of removing the item locally, lastId is reset so LoadCommentList clears
                // the collection and reloads the first page. Only a deleted comment, not a reply,
                // is reported to the control with code 2.
                lastId = string.Empty;
                Task.Factory.StartNew(LoadCommentList);
                if (x is CommentModel)
                {
                    ucComment.OnChangedComment(2);
                }
            }
            else
            {
                EJiangMessageBox.Show(System.Windows.Application.Current.Resources["DeleteError"].ToString() + "！");
            }
        });
        /// <summary>
        /// 选中评论的命令
        /// </summary>
        public ICommand SelectCommentCommand => new RelayCommand<object>(x =>
        {
            // Every comment and reply is deselected first, so only the passed entry is selected
            // afterward.
            if (CommentList != null && CommentList.Count > 0)
            {
                foreach (CommentModel item in CommentList)
                {
                    item.IsSelected = false;
                    if (item.Replys.Count > 0)
                    {
                        foreach (ReplyModel item1 in item.Replys)
                        {
                            item1.IsSelected = false;
                        }
                    }
                }
            }
            if (x is CommentModel)
            {//选中的是评论
                CommentModel commentModel = (CommentModel)x;
                commentModel.IsSelected = true;
            }
            else if (x is ReplyModel)
            {//选中的是回复
                ReplyModel replyModel = (ReplyModel)x;
                replyModel.IsSelected = true;
            }
        });


        /// <summary>
        /// 打开个人主页的命令
        /// </summary>
        public ICommand OpenPageInfoCommand => new RelayCommand<object>(x =>
        {
            // The parameter may be a comment, whose SenderId is used, or a user id string. For any
            // other type, userId stays empty.
            var userId = string.Empty;
            if (x is CommentModel)
            {
                CommentModel commentModel = (CommentModel)x;
                userId = commentModel.SenderId;
            }
            else if (x is string)
            {
                userId = x.ToString();
            }
            var win = new PersonalHomeWindow(userId, 0);
            // The owner is the window that hosts the comment control.
            win.Owner = Window.GetWindow(ucComment);
            win.Show();
        });

        /// <summary>
        /// 评论列表滚动条方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            bool status = false;
            //滚动条当前位置
            double dVer = scrollViewer.VerticalOffset;
            //可视区域高度
            double viewport = scrollViewer.ViewportHeight;
            //滚动条高度
            double extent = scrollViewer.ExtentHeight;
            // Bottom test. With extent 1000 and viewport 400, an offset of 600 counts as the
            // bottom. Offset 0 is excluded, so a list shorter than the viewport never triggers a
            // load. The comparison allows a difference of under one unit.
            if (dVer != 0)
            {
                if (Math.Abs(dVer + viewport - extent) < 1)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }
            }
            else
            {
                status = false;
            }

            //如果是拉内容变大的话不起作用，因为默认一启动就是这样，只有内容变大的时候为0

            if (status && e.ExtentHeightChange == 0 && !isLoading)
            {
                // The spinner is shown and the no-data text hidden before the request starts;
                // LoadCommentList hides the spinner again when it appends.
                ucComment.spSprocket.Visibility = Visibility.Visible;
                ucComment.txtNoData.Visibility = Visibility.Hidden;
                if (CommentList != null && CommentList.Count > 0)
                {
                    // The server is asked for the page after this id. With an empty list, lastId
                    // becomes empty, which makes LoadCommentList clear and start over.
                    lastId = CommentList.Last().CommentId;
                }
                else
                {
                    lastId = string.Empty;
                }
                isLoading = true;
                Task.Factory.StartNew(LoadCommentList, ConfigBase.CancellationToken.Token).ContinueWith(t => isLoading = false);
            }
        }

        /// <summary>
        /// 加载评论列表
        /// </summary>
        private void LoadCommentList()
        {
            // Runs on a worker thread. The page size sent is onePageNum, taken from
            // ConfigBase.OnePageCount when the view model is built.
            var para = new System.Collections.Generic.Dictionary<string, string>();
            para.Add("id", ucComment.Id);
            para.Add("teacherId", ConfigBase.TeacherId);
            para.Add("lastId", lastId);
            para.Add("onePageNum", onePageNum.ToString());
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCommentListInCourseLib, para);
            System.Collections.Generic.List<CommentModel> lsResult = null;
            if (result != null)
            {
                lsResult = (System.Collections.Generic.List<CommentModel>)JsonHelper.ToObject<System.Collections.Generic.List<CommentModel>>(result.ToString());
            }
            // Collection and control changes are queued on the list's dispatcher at Background
            // priority, so this method returns before they are applied. lastId is read again when
            // the queued action runs.
            ucComment.lsComment.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // Only the first load creates the collection; after that, an empty lastId means a
                // fresh first page, so old items are cleared.
                if (CommentList == null)
                {
                    CommentList = new ObservableCollection<CommentModel>();
                }
                else
                {
                    if (string.IsNullOrEmpty(lastId))
                    {
                        CommentList.Clear();
                    }
                    else
                    {
                        //设置为隐藏
                        ucComment.spSprocket.Visibility = Visibility.Hidden;
                        // A paging request that returns nothing shows the no-data text, which
                        // marks the end of the list.
                        if (lsResult == null || lsResult.Count == 0)
                        {
                            ucComment.txtNoData.Visibility = Visibility.Visible;
                        }
                    }
                }
                if (lsResult != null)
                {
                    foreach (CommentModel item in lsResult)
                    {
                        // Once the shared cancellation token is cancelled, adding stops; items
                        // added before that stay in the list.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            // The server's ReplyList is copied into Replys, the collection that
                            // ReplyCommand searches and inserts into.
                            if (item.ReplyList != null && item.ReplyList.Count > 0)
                            {
                                foreach (ReplyModel item1 in item.ReplyList)
                                {
                                    item.Replys.Add(item1);
                                }
                            }
                            CommentList.Add(item);
                        }
                        else
                        {//如果线程停止
                            break;
                        }
                    }
                }
            }));
        }
    }
}
