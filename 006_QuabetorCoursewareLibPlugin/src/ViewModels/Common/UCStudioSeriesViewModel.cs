/*
 * Backs the UCStudioSeries control. It fetches the series list of one studio, identified by the
 * control's StudioId, and opens a series detail window for a clicked item. The Loaded command
 * stores the control and starts the fetch on a worker task. The result is posted back to the
 * control's dispatcher and copied into SeriesList.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;
using Growing.AuthorwareCore.Helpers;
using Quabetor.CoursewareLibPlugin.Models;
using Growing.AuthorwareCore;
using Quabetor.CoursewareLibPlugin.Views;

using EJiang.CustomControlLibrary;
using Quabetor.CoursewareLibPlugin.Views.Common;
using Quabetor.CoursewareLibPlugin.Views.Detail;

namespace Quabetor.CoursewareLibPlugin.ViewModels.Common
{
    public class UCStudioSeriesViewModel
    {
        /// <summary>
        /// Assigned by the Loaded command; the fetch reads StudioId and the dispatcher from it, and
        /// the detail command uses it to find the owner window.
        /// </summary>
        private UCStudioSeries ucStudioSeries;

        #region View交互数据

        private ObservableCollection<CourseSeriesListModel> seriesList;

        public ObservableCollection<CourseSeriesListModel> SeriesList
        {
            get
            {
                if (seriesList == null)
                {
                    seriesList = new ObservableCollection<CourseSeriesListModel>();
                }
                return seriesList;
            }
        } 
        #endregion

        #region Command

        public ICommand UCStudioSeriesLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    ucStudioSeries = (UCStudioSeries)x;
                    Task.Factory.StartNew(LoadSeriesList, ConfigBase.CancellationToken.Token);
                });
            }
        }

        public ICommand OpenSeriesDetailCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    CourseSeriesListModel series = (CourseSeriesListModel)x;
                    SeriesDetailWindow window = new SeriesDetailWindow(series.Id);
                    // Making the control's host window the owner keeps the detail window above it
                    // and closes it along with it.
                    window.Owner = Window.GetWindow(ucStudioSeries);
                    window.Show();
                });
            }
        } 
        #endregion

        #region 方法

        /// <summary>
        /// 加载系列课件
        /// </summary>
        private void LoadSeriesList()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            // StudioId is read when the task runs, so the control must have it set before the
            // Loaded command fires.
            data.Add("studioId", ucStudioSeries.StudioId);
            data.Add("teacherId", ConfigBase.TeacherId);
            // startNum is 0 here, while the hot and recommended loaders send 1.
            data.Add("startNum", "0");
            data.Add("endNum", "5");
            var temp = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetStudioSeriesList, data);
            ucStudioSeries.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (temp != null)
                {
                    List<CourseSeriesListModel> courseList = JsonHelper.ToObject<List<CourseSeriesListModel>>(temp.ToString());
                    // Cleared before refilling so a reload does not duplicate rows; a non-null
                    // reply with no items empties the list.
                    SeriesList.Clear();
                    foreach (var type in courseList)
                    {
                        // Per-item check: a cancellation mid-fill stops adding and keeps whatever
                        // was added so far.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            SeriesList.Add(type);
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
