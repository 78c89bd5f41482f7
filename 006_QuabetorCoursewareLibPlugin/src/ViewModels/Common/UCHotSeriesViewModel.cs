/*
 * Backs the UCHotSeries control. It fetches hot course series with startNum 1 and endNum 5, shows
 * them in HotSeriesList, and opens a series detail window for a clicked item. The Loaded command
 * must run first, because it stores the control that the fetch and the detail command both use.
 * The fetch runs on a worker task and posts the list update to the list control's dispatcher.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.Views.Common;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quabetor.CoursewareLibPlugin.ViewModels.Common
{
    public class UCHotSeriesViewModel
    {
        private UCHotSeries ucHotSeries;

        #region View交互数据

        private ObservableCollection<CourseSeriesListModel> hotSeriesList;

        public ObservableCollection<CourseSeriesListModel> HotSeriesList
        {
            get
            {
                if (hotSeriesList == null)
                {
                    hotSeriesList = new ObservableCollection<CourseSeriesListModel>();
                }
                return hotSeriesList;
            }
        }
        #endregion

        #region Command
        public ICommand UCHotSeriesLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    ucHotSeries = (UCHotSeries)x;
                    // The shared token only stops a task that has not started yet; once the task
                    // is running, the token is checked again only while items are added.
                    Task.Factory.StartNew(LoadHotSeriesList, ConfigBase.CancellationToken.Token);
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
                    window.Owner = Window.GetWindow(ucHotSeries);
                    window.Show();
                });
            }
        }

        #endregion

        #region

        private void LoadHotSeriesList()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("teacherId", ConfigBase.TeacherId);
            data.Add("startNum", "1");
            data.Add("endNum", "5");
            var temp = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetHotCourseSeriesList, data);
            // Dispatching through lsHotSeries runs the update on the UI thread that owns the bound
            // collection, at Background priority.
            ucHotSeries.lsHotSeries.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (temp != null)
                {
                    List<CourseSeriesListModel> modelList = JsonHelper.ToObject<List<CourseSeriesListModel>>(temp.ToString());
                    // A null or empty parsed list leaves the current rows in place rather than
                    // clearing them.
                    if (modelList != null && modelList.Count > 0)
                    {
                        HotSeriesList.Clear();
                        foreach (var model in modelList)
                        {
                            // Checked per item, so a cancellation mid-fill stops further adds and
                            // leaves a partial list.
                            if (!ConfigBase.CancellationToken.IsCancellationRequested)
                            {
                                HotSeriesList.Add(model);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }));
        } 
        #endregion
    }
}
