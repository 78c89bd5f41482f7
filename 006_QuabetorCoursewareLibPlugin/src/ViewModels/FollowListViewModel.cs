/*
 * Backs the follow list window. It loads pages of people from the web API, either recommendations
 * or the teacher's own follows depending on FilterType, and appends them to FollowList. Scrolling
 * to the bottom of the list loads the next page. FollowListWindowLoadedCommand must run first,
 * since it stores the window and progress bar the other members use and hooks up the scroll
 * handler. Loads run on pool tasks and hand results to the window's dispatcher, while startNum and
 * isLoading carry paging state between scroll events. FollowCommand toggles following through the
 * API, updating the item's state and count on success or showing a message otherwise.
 */
using Growing.AuthorwareCore;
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
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    public class FollowListViewModel : ViewModelBase
    {
        /// <summary>
        /// 1-based position of the first item of the current page. Each bottom scroll advances it
        /// by onePageNum, and the value 1 tells the loaders to replace the list rather than append.
        /// </summary>
        int startNum = 1;
        int onePageNum = ConfigBase.OnePageCount;
        /// <summary>
        /// True from the start of a scroll-triggered load until its task finishes, so repeated
        /// bottom scroll events do not request the same page twice.
        /// </summary>
        bool isLoading;

        /// <summary>
        /// 关注列表窗体
        /// </summary>
        FollowListWindow followListWindow;

        /// <summary>
        /// 加载效果控件
        /// </summary>
        EJiangSprocketProgressBar ejiangProgressBar;

        /// <summary>
        /// 筛选条件类型：0表示推荐，1表示我的关注
        /// </summary>
        int filterType = 0;
        /// <summary>
        /// The loaders read this when a load starts; 0 and 1 pick the two API lists, and any other
        /// value loads nothing.
        /// </summary>
        public int FilterType
        {
            get { return filterType; }
            set { filterType = value; RaisePropertyChanged("FilterType"); }
        }

        ObservableCollection<FollowListModel> followList;

        /// <summary>
        /// 关注列表
        /// </summary>
        public ObservableCollection<FollowListModel> FollowList
        {
            get { return followList; }
            set { followList = value; RaisePropertyChanged("FollowList"); }
        }

        /// <summary>
        /// 打开关注列表窗体事件
        /// </summary>
        public ICommand FollowListWindowLoadedCommand
        {
            get
            {
                // The command parameter must be the FollowListWindow itself; the cast fails
                // otherwise.
                return new RelayCommand<object>(x =>
                {
                    followListWindow = (FollowListWindow)x;
                    ejiangProgressBar = (EJiangSprocketProgressBar)followListWindow.FindName("ejiangProgressBar");

                    // Subscribing here lets scrolling to the bottom fetch the next page.
                    followListWindow.scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;

                    Init();
                });
            }
        }

        /// <summary>
        /// 打开链接
        /// </summary>
        public ICommand OpenPageInfoCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Opens the personal home page for the clicked entry, owned by the follow
                    // window.
                    FollowListModel flModel = (FollowListModel)x;

                    PersonalHomeWindow personalHome = new PersonalHomeWindow(flModel.Id, flModel.FollowType);
                    personalHome.Owner = followListWindow;
                    personalHome.Show();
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
                return new RelayCommand<object>(x =>
                {
                    FollowListModel follow = (FollowListModel)x;

                    // The task is created unstarted so its continuation can be attached before
                    // task.Start runs it.
                    Task<bool> task = null;

                    #region 未关注
                    if (follow.IsFollow == 0)
                    {
                        task = new Task<bool>(() =>
                        {
                            // A new follow record uses a fresh Guid as its id, with the current
                            // teacher as adder.
                            AddFollowModel addFollowModel = new AddFollowModel() { Id = Guid.NewGuid().ToString(), AdderId = ConfigBase.TeacherId, FollowId = follow.Id, FollowType = follow.FollowType };
                            object obj = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddFollow, JsonHelper.ToJson(addFollowModel), null);
                            bool result = false;
                            if (obj != null)
                            {
                                // The API reply is converted to bool; no reply counts as failure.
                                result = Convert.ToBoolean(obj);
                            }
                            return result;

                        });
                    }
                    #endregion

                    #region 已关注
                    else
                    {
                        task = new Task<bool>(() =>
                        {
                            // Unfollowing sends only the teacher and the followed id.
                            DelFollowModel delFollowModel = new DelFollowModel() { TeacherId = ConfigBase.TeacherId, FollowId = follow.Id };
                            object obj = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelFollow, JsonHelper.ToJson(delFollowModel), null);
                            bool result = false;
                            if (obj != null)
                            {
                                result = Convert.ToBoolean(obj);
                            }
                            return result;

                        });
                    }
                    #endregion


                    task.ContinueWith(t =>
                        {
                            // The bound item is changed on the window's UI thread, not on the pool
                            // thread the continuation runs on.
                            followListWindow.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // IsFollow has not changed since the request, so it still tells
                                // which call was made. For example, a successful follow of an
                                // entry with IsFollow 0 and FollowNum 5 leaves IsFollow 1 and
                                // FollowNum 6.
                                if (t.Result)
                                {
                                    if (follow.IsFollow == 0)
                                    {
                                        #region 关注
                                        follow.IsFollow = 1;
                                        follow.FollowNum++;
                                        #endregion
                                    }
                                    else
                                    {
                                        #region 取消关注
                                        follow.IsFollow = 0;
                                        follow.FollowNum--;
                                        #endregion
                                    }
                                }
                                else
                                {
                                    // On failure the item is left as it was; the message text
                                    // comes from the application resources FollowFail or
                                    // CancelFollowFail.
                                    if (follow.IsFollow == 0)
                                    {
                                        #region 关注
                                        EJiangMessageBox.Show(Application.Current.Resources["FollowFail"].ToString());
                                        #endregion
                                    }
                                    else
                                    {
                                        #region 取消关注
                                        EJiangMessageBox.Show(Application.Current.Resources["CancelFollowFail"].ToString());
                                        #endregion
                                    }
                                }
                            }));
                        });

                    task.Start();
                });
            }
        }

        /// <summary>
        /// 滚动条滚动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Example: VerticalOffset 400 plus ViewportHeight 300 against ExtentHeight 700 leaves
            // a difference of 0, so the list counts as at the bottom.
            ScrollViewer scrollViewer = (ScrollViewer)sender;

            //是否已经到底标识
            bool isToBottomLine = false;

            //当前垂直移动的距离，如果是 0则表示滚动条没有向下滚动
            double currenVerticalDistance = scrollViewer.VerticalOffset;

            //ScrollViewer 控件的实际可见范围的高度
            double actualVerticalHeight = scrollViewer.ViewportHeight;

            //ScrollViewer 控件的内容的垂直范围
            double extentVerticalHeight = scrollViewer.ExtentHeight;

            //是否已经到达底部 需要同时满足两个条件：
            //1、当前垂直移动的距离不是 0 （表示滚动条不在顶部）
            //2、当前垂直移动的距离 + ScrollViewer 控件的实际可见范围的高度 = ScrollViewer 控件的内容的垂直范围 （表示滚动条在底部）

            if (currenVerticalDistance != 0)
            {
                // A difference of under one unit still counts, so fractional layout sizes reach
                // the bottom too.
                if (Math.Abs(currenVerticalDistance + actualVerticalHeight - extentVerticalHeight) < 1)
                {
                    //标记为是
                    isToBottomLine = true;
                }
                else
                {
                    //标记为不是
                    isToBottomLine = false;
                }
            }
            else
            {
                //标记为不是
                isToBottomLine = false;
            }

            // An ExtentHeightChange of 0 means the event came from scrolling, not from new items
            // growing the list. isLoading blocks a second load while one is in flight.
            if (isToBottomLine && e.ExtentHeightChange == 0 && !isLoading)
            {
                followListWindow.spSprocket.Visibility = Visibility.Visible;
                followListWindow.txtNoData.Visibility = Visibility.Hidden;
                // With onePageNum 20, startNum moves from 1 to 21, so the loader asks for items 21
                // to 40.
                startNum = startNum + onePageNum;
                isLoading = true;
                // The continuation clears isLoading however the task ends. This happens once the
                // loader has queued its UI update, not once the items are added.
                Task.Factory.StartNew(() =>
                {
                    if (FilterType == 0)
                    {
                        LoadRecommandFollowList();
                    }
                    else if (FilterType == 1)
                    {
                        LoadMyFollowList();
                    }
                }, ConfigBase.CancellationToken.Token).ContinueWith(t => isLoading = false);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // ConfigBase.ResetCancellationTokenSource is called before the token below is read and
            // before the loaders check it while adding items.
            ConfigBase.ResetCancellationTokenSource();
            Task.Factory.StartNew(() =>
            {
                if (FilterType == 0)
                {
                    LoadRecommandFollowList();
                }
                else if (FilterType == 1)
                {
                    LoadMyFollowList();
                }
            }, ConfigBase.CancellationToken.Token).ContinueWith((t) =>
            {
                // Queued at Background priority, like the loader's own update on the same UI
                // thread, so the list is filled before the progress bar is hidden. It runs whether
                // or not the load succeeded.
                followListWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                    {
                        ejiangProgressBar.Visibility = Visibility.Hidden;
                    }));
            });
        }

        /// <summary>
        /// 加载推荐关注列表
        /// </summary>
        private void LoadRecommandFollowList()
        {
            // Both ends are included, so the range spans onePageNum numbers.
            int end = startNum + onePageNum - 1;

            // With startNum 21 and onePageNum 20 the request asks for 21 to 40.
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("teacherId", ConfigBase.TeacherId);
            param.Add("startNum", startNum.ToString());
            param.Add("endNum", end.ToString());

            // Runs on the calling task's pool thread; a null reply leaves list null.
            object obj = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetRecommendFollowList, param);
            List<FollowListModel> list = null;
            if (obj != null)
            {
                list = JsonHelper.ToObject<List<FollowListModel>>(obj.ToString());
            }

            // FollowList is bound to the window, so it is only created, cleared or filled on the
            // UI thread.
            followListWindow.lstFollow.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // The first load creates the collection, which raises PropertyChanged for the
                // binding.
                if (FollowList == null)
                {
                    FollowList = new ObservableCollection<FollowListModel>();
                }
                else
                {
                    if (startNum == 1)
                    {
                        //如果pageindex为1的话，则为重载数据，需要把以前FollowList清空
                        FollowList.Clear();
                    }
                    else
                    {
                        // For a later page the scroll spinner is hidden, and an empty page shows
                        // the no-data text, marking the end of the list.
                        followListWindow.spSprocket.Visibility = Visibility.Hidden;
                        if (list == null || list.Count == 0)
                        {
                            followListWindow.txtNoData.Visibility = Visibility.Visible;
                        }
                    }
                }

                if (list != null)
                {
                    foreach (FollowListModel item in list)
                    {
                        // Adding stops as soon as the shared token is cancelled, even partway
                        // through a page.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            FollowList.Add(item);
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
        /// 加载我的关注列表
        /// </summary>
        private void LoadMyFollowList()
        {
            // Same paging and UI handling as LoadRecommandFollowList; only the API method differs.
            int end = startNum + onePageNum - 1;

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("teacherId", ConfigBase.TeacherId);
            param.Add("startNum", startNum.ToString());
            param.Add("endNum", end.ToString());

            // Reads the teacher's own follows for the inclusive range from startNum to end.
            object obj = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMyFollowList, param);
            List<FollowListModel> list = null;
            if (obj != null)
            {
                list = JsonHelper.ToObject<List<FollowListModel>>(obj.ToString());
            }

            followListWindow.lstFollow.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                if (FollowList == null)
                {
                    FollowList = new ObservableCollection<FollowListModel>();
                }
                else
                {
                    //如果pageindex为1的话，则为重载数据，需要把以前FollowList清空
                    if (startNum == 1)
                    {
                        FollowList.Clear();
                    }
                    else
                    {
                        // Later pages hide the scroll spinner and show the no-data text when they
                        // come back empty.
                        followListWindow.spSprocket.Visibility = Visibility.Hidden;
                        if (list == null || list.Count == 0)
                        {
                            followListWindow.txtNoData.Visibility = Visibility.Visible;
                        }
                    }
                }

                if (list != null)
                {
                    foreach (FollowListModel item in list)
                    {
                        // The shared cancellation token can cut a page short, and items added
                        // before the cancel stay in the list.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            FollowList.Add(item);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }));
        }
    }
}
