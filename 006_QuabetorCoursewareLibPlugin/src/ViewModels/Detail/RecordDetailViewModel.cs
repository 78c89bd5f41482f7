/*
 * Drives the class-record detail window. Its Loaded command stores the window and loads the record
 * through the shared detail loader, using the window's record id and the configured teacher id.
 * The share command flips the shared state on the server in the background; on success it updates
 * the bound flag, the record model and the window. The play and share commands use the stored
 * window as owner and dispatcher, so they depend on Loaded having run first.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Growing.AuthorwareCenter;
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.Models.Detail;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.CoursewareLibPlugin.ViewModels.Detail
{
    /// <summary>
    /// 上课记录详情VM
    /// </summary>
    public class RecordDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by the Loaded command. It becomes the owner of the video player and supplies
        /// the dispatcher the share request returns on.
        /// </summary>
        private RecordDetailWindow recordDetailWindow;

        private CourseRecordInfoModel recordInfo;
        /// <summary>
        /// 记录详情
        /// </summary>
        public CourseRecordInfoModel RecordInfo
        {
            get { return recordInfo; }
            set { recordInfo = value; RaisePropertyChanged("RecordInfo"); }
        }

        /// <summary>
        /// Bound bool copy of RecordInfo.IsShare. The record stores the flag as an integer where 1
        /// means shared, and the share command keeps both in step.
        /// </summary>
        private bool isShare;
        /// <summary>
        /// 是否已分享
        /// </summary>
        public bool IsShare
        {
            get { return isShare; }
            set { isShare = value; RaisePropertyChanged("IsShare"); }
        }

        /// <summary>
        /// 窗口加载命令
        /// </summary>
        public ICommand RecordDetailWindowLoadedCommand => new RelayCommand<object>(x =>
        {
            // The command parameter must be the RecordDetailWindow itself; any other object makes
            // this cast throw.
            recordDetailWindow = (RecordDetailWindow)x;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("recordId", recordDetailWindow.RecordId);
            dic.Add("teacherId", ConfigBase.TeacherId);
            DetailInfoLoader.Load<CourseRecordInfoModel>(recordDetailWindow, recordDetailWindow.ejiangProgressBar, APIMethod.GetCourseRecordInfo, dic, model =>
            {
                RecordInfo = model;
                // Any stored value other than 1, for example 0, reads as not shared.
                IsShare = model.IsShare == 1;
            });
        });

        /// <summary>
        /// 播放记录中的视频
        /// </summary>
        public ICommand PlayVideoCommand => new RelayCommand<object>(x =>
        {
            PubFileModel model = (PubFileModel)x;
            VideoPlayerWindow player = new VideoPlayerWindow();
            // Playback starts from Loaded so that the player window exists before Play is called;
            // ShowDialog then blocks until the player closes.
            player.Loaded += (sender, e) => player.Play(model.FileName, model.FilePath);
            player.Owner = recordDetailWindow;
            player.ShowDialog();
        });

        /// <summary>
        /// 分享或取消分享记录
        /// </summary>
        public ICommand ShareCommand => new RelayCommand(() =>
        {
            // RecordInfo is null until the load callback has run, or when the reply was null, so
            // in those cases the command does nothing.
            if (RecordInfo == null) return;
            bool share = !IsShare;
            // Only cancelling asks for confirmation. Example: IsShare false gives share = true,
            // and the add method is posted without a prompt.
            if (!share && EJiangMessageBox.Show(Application.Current.Resources["IsCancelShare"].ToString(), string.Empty, EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Question) != EJiangMessageBoxResult.Yes)
            {
                return;
            }
            // Read on the UI thread before the task starts, so the background request never
            // touches the bound model.
            string recordId = RecordInfo.RecordId;
            Task.Factory.StartNew(() =>
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("recordId", recordId);
                object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, share ? APIMethod.AddCourseRecordShare : APIMethod.DelCourseRecordShare, null, dic);
                bool isSuccess = result != null && Convert.ToBoolean(result);
                recordDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (isSuccess)
                    {
                        IsShare = share;
                        RecordInfo.IsShare = share ? 1 : 0;
                        recordDetailWindow.OnChangedShareStatus(share);
                        EJiangMessageBox.Show(Application.Current.Resources[share ? "ShareSuccess" : "CancelShareSuccess"].ToString());
                    }
                    else
                    {
                        EJiangMessageBox.Show(Application.Current.Resources[share ? "ShareFail" : "CancelShareFail"].ToString());
                    }
                }));
            });
        });
    }
}
