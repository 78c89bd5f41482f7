/*
 * Drives the meeting list view with paged loading. The Loaded command caches the progress bar and
 * host window and requests the first page. The scroll command requests the next page whenever the
 * ScrollViewer reaches its bottom. Each request runs on a thread-pool task, and ShowMeetingList
 * merges its result into MeetingList on the dispatcher. startNum and onePageNum hold the shared
 * paging state: the first page replaces the list, and later pages add only items whose Id is new.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using EJiang.SharePluginLibrary.Views;
using Growing.MeetingLivePlugin.Models;
using Growing.MeetingLivePlugin.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;

namespace Growing.MeetingLivePlugin.ViewModels
{
    public class UCMeetingLiveViewModel : ViewModelBase
    {
        private UCMeetingLive ucMeetingLive;
        private ModuleTemplateWindow meetingWindow;
        /// <summary>
        /// Start of the last requested page. The end sent with it is startNum plus onePageNum, so
        /// the first request covers 1 to 31.
        /// </summary>
        private int startNum = 1;
        private int onePageNum = 30;
        private EJiangSprocketProgressBar ejiangProgressBar;
        private ObservableCollection<MeetingListModel> meetingList = new ObservableCollection<MeetingListModel>();

        #region 属性
        public ObservableCollection<MeetingListModel> MeetingList
        {
            get
            {
                if (meetingList == null)
                {
                    meetingList = new ObservableCollection<MeetingListModel>();
                }
                return meetingList;
            }
        }
        #endregion


        #region Commands
        /// <summary>
        /// Expects the UCMeetingLive as parameter, with its host ModuleTemplateWindow in Tag. It
        /// must run before the other commands, which use these fields.
        /// </summary>
        public ICommand UCMeetingLiveLoadCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    ucMeetingLive = (UCMeetingLive)o;
                    ejiangProgressBar = (EJiangSprocketProgressBar)ucMeetingLive.FindName("ejiangProgressBar");
                    meetingWindow = (ModuleTemplateWindow)ucMeetingLive.Tag;
                    LoadMeetingList(startNum, startNum + onePageNum);
                });
            }
        }
        /// <summary>
        /// Each click opens a new detail window titled with the meeting name and built from
        /// model.Id. Closing it reactivates the list window.
        /// </summary>
        public ICommand ShowMeetingInfoCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {

                    MeetingListModel model = (MeetingListModel)x;
                    UCMeetingInfo ucMeetingInfo = new UCMeetingInfo(model.Id);
                    ModuleTemplateWindow w = new ModuleTemplateWindow(model.MeetingName, ucMeetingInfo);
                    w.Closed += (sender, e) => { this.meetingWindow.Activate(); };
                    w.Owner = meetingWindow;
                    w.Show();

                });
            }
        }
        /// <summary>
        /// Expects the ScrollViewer as parameter. Bottom means offset plus viewport exactly equals
        /// extent, as with offset 700, viewport 300 and extent 1000; an offset of 0 never counts.
        /// </summary>
        public ICommand ScrollChangedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    ScrollViewer s = (ScrollViewer)x;
                    bool isScrollToBottom = false;
                    double offsetY = s.VerticalOffset;//获取当前垂直偏移量
                    double viewPortHeight = s.ViewportHeight;//可视区域
                    double extentHeight = s.ExtentHeight;//显示容器高度

                    if (offsetY != 0)
                    {
                        if (offsetY + viewPortHeight == extentHeight)
                        {
                            isScrollToBottom = true;
                        }
                        else
                        {
                            isScrollToBottom = false;
                        }
                    }
                    else
                    {
                        isScrollToBottom = false;//如果垂直滚轴刚好在顶端，就不触发
                    }

                    // When the vertical scroll bar is disabled or hidden, every scroll event
                    // counts as bottom and loads another page.
                    if (s.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || s.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
                    {
                        isScrollToBottom = true;
                    }

                    if (isScrollToBottom)
                    {
                        // startNum advances before the request and is not undone if the request
                        // returns nothing; from 1, the next call asks for 31 to 61.
                        startNum += onePageNum;
                        LoadMeetingList(startNum, startNum + onePageNum);
                    }
                });
            }
        }
        #endregion

        /// <summary>
        /// Sends classId, startNum and endNum to GetMeetingList on a thread-pool task. A null
        /// response leaves the list unchanged but still hides the progress bar.
        /// </summary>
        private void LoadMeetingList(int iStartNum, int iEndNum)
        {
            ejiangProgressBar.Visibility = Visibility.Visible;

            var task = Task.Factory.StartNew<List<MeetingListModel>>(() =>
            {
                Dictionary<string, string> p = new Dictionary<string, string>();
                p.Add("classId", ConfigBase.CurrentClass.ClassId);
                p.Add("startNum", iStartNum.ToString());
                p.Add("endNum", iEndNum.ToString());
                object o = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMeetingList, p);
                if (o != null)
                {
                    List<MeetingListModel> list = JsonHelper.ToObject<List<MeetingListModel>>(o.ToString());
                    return list;
                }
                return null;
            });
            task.ContinueWith(t =>
            {
                ucMeetingLive.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (t.Result != null)
                    {
                        ShowMeetingList(iStartNum, t.Result);
                    }
                    ejiangProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
            
        }


        private void ShowMeetingList(int iStartNum, List<MeetingListModel> list)
        {
            // Only the page starting at 1 clears the list. Each incoming item whose Id is already
            // present is skipped, found by a linear search.
            if (iStartNum == 1)
            {
                meetingList.Clear();
            }
            foreach (MeetingListModel meetingModel in list)
            {
                var result = meetingList.FirstOrDefault(t => t.Id == meetingModel.Id);
                if (result == null) { meetingList.Add(meetingModel); }
            }
        }

        
    }
}
