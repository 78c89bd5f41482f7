/*
 * Backs the UCRecommandFollow control. It loads recommended people to follow, opens a person's
 * home window, and toggles follow state through the API. The Loaded command must run first,
 * because it stores the control that every other path uses as dispatcher and window owner. Network
 * calls run on worker tasks, and their results are posted back to the control's dispatcher, where
 * the bound collection and each item's IsFollow are changed.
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
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quabetor.CoursewareLibPlugin.ViewModels.Common
{
    public class UCRecommandFollowViewModel
    {
        /// <summary>
        /// Set only by the Loaded command; the open, follow and load paths all read it, so the
        /// control must have loaded first.
        /// </summary>
        private UCRecommandFollow ucRecommandFollow;
        #region View交互数据
        private ObservableCollection<FollowListModel> followList;
        /// <summary>
        /// 推荐关注列表
        /// </summary>
        public ObservableCollection<FollowListModel> FollowList
        {
            get
            {
                if (followList == null)
                {
                    followList = new ObservableCollection<FollowListModel>();
                }
                return followList;
            }
        }

        #endregion

        #region Command
        public ICommand UCRecommandFollowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    ucRecommandFollow = (UCRecommandFollow)x;

                    // Passing the shared token only stops a task that has not started yet; after
                    // that, the load watches the token only while adding items.
                    Task.Factory.StartNew(LoadRecommandFollowList, ConfigBase.CancellationToken.Token);

                });
            }
        }

        public ICommand OpenPageInfoCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    FollowListModel follow = (FollowListModel)x;
                    // The home window takes both Id and FollowType; the same pair is sent when
                    // following.
                    PersonalHomeWindow personal = new PersonalHomeWindow(follow.Id, follow.FollowType);
                    personal.Owner = Window.GetWindow(ucRecommandFollow);
                    personal.Show();
                });
            }
        }

        public ICommand FollowCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    FollowListModel follow = (FollowListModel)x;

                    // Built but not started, so the continuation below is attached before the work
                    // runs; Start comes last.
                    Task<bool> task = null;

                    // IsFollow 0 means the person is not followed yet, so the click follows; any
                    // other value takes the unfollow path.
                    if (follow.IsFollow == 0)
                    {
                        task = new Task<bool>(() =>
                        {
                            // Each follow request gets a fresh Guid as its record Id, so repeated
                            // clicks send distinct records.
                            AddFollowModel model = new AddFollowModel()
                            {
                                Id = Guid.NewGuid().ToString(),
                                AdderId = ConfigBase.TeacherId,
                                FollowId = follow.Id,
                                FollowType = follow.FollowType
                            };
                            var result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddFollow, JsonHelper.ToJson(model));

                            bool isSuccess = false;

                            // A null reply counts as failure; any other reply goes through
                            // Convert.ToBoolean, so a boolean or a "True"/"False" string both
                            // work.
                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }
                            return isSuccess;
                        });
                    }
                    else
                    {
                        task = new Task<bool>(() =>
                        {
                            var model = new DelFollowModel()
                            {
                                TeacherId = ConfigBase.TeacherId,
                                FollowId = follow.Id
                            };
                            var result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelFollow, JsonHelper.ToJson(model));

                            bool isSuccess = false;

                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }
                            return isSuccess;
                        });
                    }

                    // The continuation runs off the UI thread, so it switches to the control's
                    // dispatcher before touching the item or showing a message.
                    task.ContinueWith((t) =>
                    {
                        ucRecommandFollow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // IsFollow is read again here rather than captured; it still matches
                            // the request that was sent, because in this class only this
                            // continuation changes it.
                            if (follow.IsFollow == 0)
                            {
                                if (t.Result)
                                {
                                    // Flipped only on success; a failed call leaves the item as it
                                    // was and shows the matching resource text in a message box.
                                    follow.IsFollow = 1;
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["FollowFail"].ToString());
                                }
                            }
                            else
                            {
                                if (t.Result)
                                {
                                    follow.IsFollow = 0;
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["CancelFollowFail"].ToString());
                                }
                            }
                        }));
                    });

                    task.Start();

                });
            }
        }

        #endregion
        #region 方法
        /// <summary>
        /// 加载推荐关注列表
        /// </summary>
        private void LoadRecommandFollowList()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("teacherId", ConfigBase.TeacherId);
            data.Add("startNum", "1");
            data.Add("endNum", "10");
            var temp = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetRecommendFollowList, data);
            // The HTTP call completes on the worker first; only the collection update is queued on
            // the UI thread at Background priority.
            ucRecommandFollow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (temp != null)
                {
                    List<FollowListModel> followList1 = JsonHelper.ToObject<List<FollowListModel>>(temp.ToString());
                    // Clearing first keeps repeated loads from duplicating rows. A non-null reply
                    // with no items empties the list, whereas the hot series loader keeps its old
                    // rows in that case.
                    FollowList.Clear();
                    foreach (var model in followList1)
                    {
                        // Checked per item, so a cancellation during the fill stops further adds
                        // and leaves a partial list.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            FollowList.Add(model);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

            }));
        }

        #endregion
    }
}
