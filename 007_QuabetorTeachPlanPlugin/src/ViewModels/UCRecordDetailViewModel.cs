/*
 * Shows the records of one activity as a list that grows by one page each time the user scrolls to
 * the bottom. The Loaded command captures the view and its progress bar, hooks the scroll viewer
 * and starts the first load. Each later page comes from ScrollViewer_ScrollChanged moving startNum
 * forward and calling LoadData. LoadData runs LoadRecordList on a worker task and keeps isLoading
 * set until that task ends, so scroll events during a load start nothing. Other commands open a
 * record's evaluation list, a photo or a video in windows owned by the view's window.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using EJiang.SharePluginLibrary.Views;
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
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.TeachPlanPlugin.ViewModels
{
    public class UCRecordDetailViewModel:ViewModelBase
    {
        private UCRecordDetail ucRecordDetail;
        private EJiangSprocketProgressBar ejiangProgressBar;
        private ModuleTemplateWindow templateWindow;
        private ObservableCollection<RecordListModel> recordList;
        public ObservableCollection<RecordListModel> RecordList
        {
            get
            {
                if(recordList==null)
                {
                    recordList = new ObservableCollection<RecordListModel>();
                }
                return recordList;
            }
        }
        /// <summary>
        /// 1-based index of the first record in the page most recently requested. Only
        /// ScrollChanged changes it in this class, raising it by one page.
        /// </summary>
        private int startNum = 1;
        private bool isLoading;
        /// <summary>
        /// Page size, read from ConfigBase once when the view model is created.
        /// </summary>
        private int onePageNum = ConfigBase.OnePageCount;
        /// <summary>
        /// Expects the UCRecordDetail view as its parameter. It must run before the other members
        /// here, because LoadData and the popup commands all use the view and progress bar captured
        /// here.
        /// </summary>
        public ICommand UCRecordDetailLoadedCommand => new RelayCommand<object>(x=> {
            ucRecordDetail = x as UCRecordDetail;
            ejiangProgressBar = ucRecordDetail.FindName("ejiangProgressBar") as EJiangSprocketProgressBar;
            ucRecordDetail.scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            LoadData();
        });

        /// <summary>
        /// Opens the evaluation list for the clicked record's Id in a modeless window, titled from
        /// the "StudentAppraise" application resource. Each call replaces the window held in
        /// templateWindow.
        /// </summary>
        public ICommand OpenAppraiseDetailCommand => new RelayCommand<RecordListModel>(x=> 
        {
            var record = x as RecordListModel;
            var studentAppraise = new UCStudentAppraiseList(record.Id);
            templateWindow = new ModuleTemplateWindow(Application.Current.Resources["StudentAppraise"].ToString(), studentAppraise);
            templateWindow.Owner = Window.GetWindow(ucRecordDetail);
            templateWindow.Show();
        });

        /// <summary>
        /// Shows the photo at PhotoPath in a modal picture player. The call blocks until that
        /// player is closed.
        /// </summary>
        public ICommand ShowImageDetailCommand => new RelayCommand<object>(x => 
        {
            var photo = x as PhotoModel;
            var photoPlayer = new Growing.AuthorwareCenter.Views.Player.PicturePlayerWindow();
            photoPlayer.Owner = Window.GetWindow(ucRecordDetail);
            photoPlayer.PlayImage(photo.PhotoPath);
            photoPlayer.ShowDialog();
        });

        public ICommand ShowVideoDetailCommand => new RelayCommand<object>(x => 
        {
            var model = x as VideoModel;
            Growing.AuthorwareCenter.VideoPlayerWindow videoPlayerWindow = new Growing.AuthorwareCenter.VideoPlayerWindow();
            // Playback of the model's Mp4Url waits for the window's Loaded event, so it starts
            // only after the window has been created. The first argument passed to Play is empty.
            videoPlayerWindow.Loaded += (sender, e) =>
            {
                videoPlayerWindow.Play(string.Empty, model.Mp4Url);
            };
            videoPlayerWindow.Owner = Window.GetWindow(ucRecordDetail);
            videoPlayerWindow.ShowDialog();
        });

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            //是否到达底部
            var isLoadNewData = false;
            var offset = scrollViewer.VerticalOffset;
            var viewportH = scrollViewer.ViewportHeight;
            var extentH = scrollViewer.ExtentHeight;
            // A zero offset counts as not at the bottom. So a list shorter than the viewport never
            // pages: with extent 500 and viewport 600, the offset stays 0 and nothing more loads.
            if (offset != 0)
            {
                // A bottom position that differs by under one unit still counts as reaching the
                // end.
                if (Math.Abs(offset + viewportH - extentH) < 1)
                {
                    isLoadNewData = true;
                }
                else
                {
                    isLoadNewData = false;
                }
            }
            else
            {
                isLoadNewData = false;
            }
            // ExtentHeightChange is nonzero when the event comes from the content growing, for
            // example after a page is appended. Those events are skipped, so only a scroll by the
            // user can request the next page.
            if (isLoadNewData && e.ExtentHeightChange == 0 && !isLoading)
            {
                // Example: with a page size of 10, startNum goes 1, 11, 21; the request range is
                // then 11..20.
                startNum += onePageNum;
                LoadData();
            }
        }

        private void LoadData()
        {
            // The flag is set before the task starts. The continuation clears it whether
            // LoadRecordList finishes or faults, because ContinueWith runs here without options.
            isLoading = true;
            ejiangProgressBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(LoadRecordList).ContinueWith(t =>
            {
                // Invoke is needed because the continuation runs off the UI thread, and the
                // progress bar may only be touched on the UI thread.
                ucRecordDetail.Dispatcher.Invoke(new Action(() => {
                    ejiangProgressBar.Visibility = Visibility.Hidden;
                    isLoading = false;
                }));
            });
        }

        /// <summary>
        /// Runs on a worker thread and reads startNum when it starts. A null API response leaves
        /// list null, so nothing is appended.
        /// </summary>
        private void LoadRecordList()
        {
            // Both ends are included, so each request covers one page.
            var endNum = startNum + onePageNum - 1;
            var dicQs = new Dictionary<string, string>();
            dicQs.Add("activityId", ucRecordDetail.ActivityId);
            dicQs.Add("classId", ConfigBase.CurrentClass.ClassId);
            dicQs.Add("teacherId", ConfigBase.TeacherId);
            dicQs.Add("startNum", startNum.ToString());
            dicQs.Add("endNum", endNum.ToString());
            var apiObj = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetRecordList, dicQs);
            List<RecordListModel> list = null;
            if(apiObj!=null)
            {
                list = JsonHelper.ToObject<List<RecordListModel>>(apiObj.ToString());
            }
            // Invoke blocks the worker until the UI thread has applied the page at Background
            // priority.
            ucRecordDetail.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,new Action(()=> {
                // startNum 1 means the first page, so the old contents are replaced instead of
                // appended to.
                if(startNum==1)
                {
                    RecordList.Clear();
                }
                if(list!=null)
                {
                    foreach (var item in list)
                    {
                        // Records with a count of 0 keep their AppraiseCountStr unchanged.
                        // Otherwise the first format is used when the photo list covers the count
                        // and the second when it does not. Example: count 3 with 3 photos gives
                        // the first; count 5 with 3 photos gives the second.
                        if(item.AppraiseStudentNum>0)
                        {
                            if(item.AppraiseStudentNum <= item.AppraiseStudentPhotoList.Count)
                            {
                                item.AppraiseCountStr = $"共{item.AppraiseStudentNum}人";
                            }
                            else
                            {
                                item.AppraiseCountStr = $"等{item.AppraiseStudentNum}人";
                            }
                        }
                        RecordList.Add(item);
                    }
                }
            }));
        }
    }
}
