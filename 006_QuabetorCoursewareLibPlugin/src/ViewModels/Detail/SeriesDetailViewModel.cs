/*
 * Drives the courseware-series detail window. Its Loaded command stores the window and loads the
 * series through the shared detail loader, using the window's series id and the configured teacher
 * id. A second command opens the author's home page, owned by that window.
 */
using Growing.AuthorwareCore;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.CoursewareLibPlugin.Models.Detail;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quabetor.CoursewareLibPlugin.ViewModels.Detail
{
    /// <summary>
    /// 课件系列详情VM
    /// </summary>
    public class SeriesDetailViewModel : ViewModelBase
    {
        private SeriesDetailWindow seriesDetailWindow;

        private CourseSeriesInfoModel seriesInfo;
        /// <summary>
        /// 系列详情
        /// </summary>
        public CourseSeriesInfoModel SeriesInfo
        {
            get { return seriesInfo; }
            set { seriesInfo = value; RaisePropertyChanged("SeriesInfo"); }
        }

        /// <summary>
        /// 窗口加载命令
        /// </summary>
        public ICommand SeriesDetailWindowLoadedCommand => new RelayCommand<object>(x =>
        {
            // The parameter must be the SeriesDetailWindow. The stored reference later becomes the
            // owner of the author page.
            seriesDetailWindow = (SeriesDetailWindow)x;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("seriesId", seriesDetailWindow.SeriesId);
            dic.Add("teacherId", ConfigBase.TeacherId);
            DetailInfoLoader.Load<CourseSeriesInfoModel>(seriesDetailWindow, seriesDetailWindow.ejiangProgressBar, APIMethod.GetCourseSeriesInfo, dic, model => SeriesInfo = model);
        });

        /// <summary>
        /// 打开作者主页
        /// </summary>
        public ICommand OpenPageInfoCommand => new RelayCommand(() =>
        {
            // SeriesInfo stays null until the load callback has run, and it may have no author; in
            // either case the command does nothing.
            if (SeriesInfo == null || SeriesInfo.Author == null) return;
            PersonalHomeWindow window = new PersonalHomeWindow(SeriesInfo.Author.AuthorId, SeriesInfo.Author.AuthorType);
            window.Owner = seriesDetailWindow;
            // Uses Show rather than ShowDialog, so the detail window stays usable while the author
            // page is open.
            window.Show();
        });
    }
}
