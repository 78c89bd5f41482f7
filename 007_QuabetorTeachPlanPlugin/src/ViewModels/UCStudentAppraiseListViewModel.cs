/*
 * Lists the students evaluated for one record. Loaded captures the view and its progress bar, then
 * LoadData shows the bar. LoadData runs LoadStudentAppraiseList on a worker task and hides the bar
 * again on the UI thread when that task ends. The loader queries by the view's RecordId and the
 * current class, then replaces the whole contents of StudentAppraiseList.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.TeachPlanPlugin.Models;
using Quabetor.TeachPlanPlugin.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.TeachPlanPlugin.ViewModels
{
    public class UCStudentAppraiseListViewModel:ViewModelBase
    {
        private UCStudentAppraiseList ucStudentAppraiseList;
        private EJiangSprocketProgressBar ejiangProgressBar;
        private ObservableCollection<StudentAppraiseModel> studentAppraiseList;
        public ObservableCollection<StudentAppraiseModel> StudentAppraiseList
        {
            get
            {
                if(studentAppraiseList==null)
                {
                    studentAppraiseList = new ObservableCollection<StudentAppraiseModel>();
                }
                return studentAppraiseList;
            }
        }
        public ICommand UCStudentAppraiseListLoadedCommand => new RelayCommand<object>(x => {
            ucStudentAppraiseList = x as UCStudentAppraiseList;
            ejiangProgressBar = ucStudentAppraiseList.FindName("ejiangProgressBar") as EJiangSprocketProgressBar;
            LoadData();
        });

        private void LoadData()
        {
            ejiangProgressBar.Visibility = Visibility.Visible;
            // The continuation runs whether the load succeeds or faults, so the progress bar is
            // hidden in both cases.
            Task.Factory.StartNew(LoadStudentAppraiseList).ContinueWith(t =>
            {
                ucStudentAppraiseList.Dispatcher.Invoke(new System.Action(() => {
                    ejiangProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        private void LoadStudentAppraiseList()
        {
            var dicQs = new Dictionary<string, string>();
            dicQs.Add("recordId", ucStudentAppraiseList.RecordId);
            dicQs.Add("classId", ConfigBase.CurrentClass.ClassId);
            var apiObj = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetAppraiseStudentList, dicQs);
            List<StudentAppraiseModel> list = null;
            if(apiObj!=null)
            {
                list = JsonHelper.ToObject<List<StudentAppraiseModel>>(apiObj.ToString());
            }

            // Invoke makes the worker wait until the UI thread, at Background priority, has
            // refilled the collection.
            ucStudentAppraiseList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,new System.Action(()=>
            {
                // Clearing happens even when list is null, so a failed request leaves the list
                // empty instead of stale.
                StudentAppraiseList.Clear();
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        StudentAppraiseList.Add(item);
                    }
                }
            }));
        }
    }
}
