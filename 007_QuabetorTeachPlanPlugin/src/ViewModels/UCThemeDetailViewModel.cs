/*
 * Loads one teaching theme's details from the web API and shows them through bindable properties
 * on a theme detail view. The loaded command, fired with the view as its parameter, stores the
 * view and its progress bar, then runs LoadThemeDetail on a background task. When that task ends,
 * the progress bar is collapsed on the UI thread. LoadThemeDetail reads the theme ID from the
 * stored view, calls the API, and passes the parsed result to the dispatcher, so property-change
 * notifications and goal list edits happen on the UI thread. The command must run before
 * LoadThemeDetail, because LoadThemeDetail relies on the view reference the command stores.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.TeachPlanPlugin.Models;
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
    /// 主题详情 ViewModel类
    /// </summary>
    public class UCThemeDetailViewModel : ViewModelBase
    {
        #region Field
        /// <summary>
        /// 当前试图界面类
        /// </summary>
        UCThemeDetail ucThemeDetail;

        /// <summary>
        /// 等待提示组件
        /// </summary>
        EJiangSprocketProgressBar ejiangProgressBar;

        /// <summary>
        /// 主题名称
        /// </summary>
        string themeName;

        /// <summary>
        /// 年级名称
        /// </summary>
        string gradeName;

        /// <summary>
        /// 主题时间段
        /// </summary>
        string themeTime;

        /// <summary>
        /// 主题目标列表
        /// </summary>
        ObservableCollection<GoalModel> goalList;

        /// <summary>
        /// 主题内容
        /// </summary>
        string themeContent;
        #endregion

        #region Property
        /// <summary>
        /// 主题名称
        /// </summary>
        public string ThemeName
        {
            get { return themeName; }
            set { themeName = value; RaisePropertyChanged("ThemeName"); }
        }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName
        {
            get { return gradeName; }
            set { gradeName = value; RaisePropertyChanged("GradeName"); }
        }

        /// <summary>
        /// 主题时间段
        /// </summary>
        public string ThemeTime
        {
            get { return themeTime; }
            set { themeTime = value; RaisePropertyChanged("ThemeTime"); }
        }

        /// <summary>
        /// 主题目标列表
        /// </summary>
        public ObservableCollection<GoalModel> GoalList
        {
            // Creates the collection on first read and offers no setter, so bindings always see
            // one instance; each load refills it instead of replacing it.
            get
            {
                if (goalList == null)
                    goalList = new ObservableCollection<GoalModel>();
                return goalList;
            }
        }

        /// <summary>
        /// 主题内容
        /// </summary>
        public string ThemeContent
        {
            get { return themeContent; }
            set { themeContent = value; RaisePropertyChanged("ThemeContent"); }
        }
        #endregion

        #region Command
        /// <summary>
        /// 当前主题详情界面载入成功Command
        /// </summary>
        public ICommand UCThemeDetailLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on each read; the parameter is cast straight to
                // UCThemeDetail, so any other argument throws here.
                return new RelayCommand<Object>(x =>
                {
                    ucThemeDetail = (UCThemeDetail)x;
                    // The progress bar is looked up by its element name so the continuation below
                    // can hide it when loading ends.
                    ejiangProgressBar = (EJiangSprocketProgressBar)ucThemeDetail.FindName("ejiangProgressBar");
                    //载入主题详情
                    Task.Factory.StartNew(new Action(LoadThemeDetail)).ContinueWith(t =>
                    {
                        // ContinueWith runs whether LoadThemeDetail completed or threw, so the bar
                        // is hidden either way; Invoke is needed because the continuation runs on
                        // a pool thread.
                        ucThemeDetail.Dispatcher.Invoke(new Action(() => { ejiangProgressBar.Visibility = Visibility.Collapsed; }));
                    });
                });
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// 载入当前主题详情
        /// </summary>
        private void LoadThemeDetail()
        {
            Dictionary<string, string> param = new Dictionary<string, string>();

            //主题ID
            param.Add("themeId", ucThemeDetail.ThemeId);
            object JsonInfo = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetTeachThemeInfo, param);
            // A null response skips every update, and the properties keep whatever values they
            // held before.
            if (JsonInfo != null)
            {
                //成功之后开始填充数据
                ucThemeDetail.Dispatcher.Invoke(new Action(() => {
                    // Parsing runs inside the dispatcher call, so errors are caught and logged
                    // here and never reach the background task.
                    try
                    {
                        ThemeInfoModel themeInfo = JsonHelper.ToObject<ThemeInfoModel>(JsonInfo.ToString());
                        this.ThemeName = themeInfo.ThemeName;
                        this.GradeName = themeInfo.GradeName;
                        // Both dates are written as year-month-day and joined by a tilde into one
                        // display string.
                        this.ThemeTime = string.Format("{0}~{1}", themeInfo.StartDate.ToString("yyyy-MM-dd"), themeInfo.EndDate.ToString("yyyy-MM-dd"));
                        this.ThemeContent = themeInfo.Intro;

                        //判断是否为空
                        if (themeInfo.GoalList != null && themeInfo.GoalList.Count > 0)
                        {
                            // The list is cleared only when the response has goals, so a response
                            // with no goals leaves the earlier goals on screen.
                            GoalList.Clear();
                            foreach (GoalModel item in themeInfo.GoalList)
                            {
                                GoalList.Add(item);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged, and properties set before the failing step keep
                        // their new values.
                        LogHelper.Error(ex);
                    }
                }));
            }
        }
        #endregion
    }
}
