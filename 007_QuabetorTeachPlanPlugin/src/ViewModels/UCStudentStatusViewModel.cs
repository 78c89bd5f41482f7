/*
 * Shows the class's students, marks those that completed a target, and lets the teacher edit and
 * save that set. Loaded fetches the class's students on a worker task and pre-marks those whose
 * StudentId matches an Id in the view's ComplatedStudentList. EditCommand opens a UCSelectStudent
 * seeded with the view's list. On OK it posts the chosen students with the view's ActivityGoal and
 * TeachNoteId. A true server reply passes the list to the view's OnClosed and refreshes the marks
 * here; otherwise an error box is shown. The child window is closed after every outcome.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using EJiang.SharePluginLibrary.Views.TemplateView;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.TeachPlanPlugin.Models;
using Quabetor.TeachPlanPlugin.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.TeachPlanPlugin.ViewModels
{
    public class UCStudentStatusViewModel:ViewModelBase
    {
        private UCStudentStatus ucStudentStatus;
        private ObservableCollection<StudentListModel> studentList;
        public ObservableCollection<StudentListModel> StudentList
        {
            get
            {
                if(studentList==null)
                {
                    studentList = new ObservableCollection<StudentListModel>();
                }
                return studentList;
            }
        }
        private ObservableCollection<StudentListModel> complatedStudentList;
        public ObservableCollection<StudentListModel> ComplatedStudentList
        {
            get
            {
                if (complatedStudentList == null)
                {
                    complatedStudentList = new ObservableCollection<StudentListModel>();
                }
                return complatedStudentList;
            }
        }
        public ICommand UCStudentStatusLoadedCommand => new RelayCommand<object>(x=>
        {
            ucStudentStatus = x as UCStudentStatus;
            Task.Factory.StartNew(LoadStudentList);
        });

        public ICommand EditCommand => new RelayCommand(() => 
        {
            // The selector gets the view's list, and its own load uses that list to pre-tick
            // students.
            var selectStudent = new UCSelectStudent(ucStudentStatus.ComplatedStudentList);
            var templateWindow = new ChildTemplateWindow(selectStudent, Application.Current.Resources["StudentInfoList"].ToString());
            templateWindow.Owner = Window.GetWindow(ucStudentStatus);
            templateWindow.Show();
            // When isOk is true, list is the copy made by the selector's OKCommand, so it is not
            // null on that path.
            selectStudent.Closed += (sender, isOk, list) => { 
                if(isOk)
                {
                    #region 上传数据到服务器
                    var targetStatus = new TargetStatusModel() 
                    { 
                        ActivityGoal = ucStudentStatus.ActivityGoal,
                        TeachNoteId = ucStudentStatus.TeachNoteId,
                        ComplatedStudentList = list.Select(p => new DicModel() { Id = p.StudentId }).ToList()
                    };
                    var apiObj = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.UpdateTargetStatus, JsonHelper.ToJson(targetStatus));
                    var result = false;
                    if (apiObj != null)
                    {
                        // A null response leaves result false, so it is handled as a failed save.
                        result = System.Convert.ToBoolean(apiObj);
                    }
                    if (result)
                    {
                        // The view is told first; the local marks are rebuilt afterwards.
                        ucStudentStatus.OnClosed(true, list);
                        #region 更新学生状态
                        ComplatedStudentList.Clear();
                        if(list!=null && list.Count>0)
                        {
                            foreach (var item in StudentList)
                            {
                                item.IsSelected = false;
                                // Example: if the saved list holds students A and C, then of A, B
                                // and C only A and C end up ticked and in ComplatedStudentList.
                                item.IsSelected = list.Any(p => p.StudentId == item.StudentId);
                                if (item.IsSelected)
                                {
                                    ComplatedStudentList.Add(item);
                                }
                            }
                        }
                        else
                        {
                            // An empty selection unticks every student, and ComplatedStudentList
                            // stays empty after the Clear above.
                            foreach (var item in StudentList)
                            {
                                item.IsSelected = false;
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        EJiangMessageBox.Show(Application.Current.Resources["SaveError"].ToString() + "！");
                    }
                    #endregion
                }
                // Runs after cancel, a failed save or a successful save alike.
                templateWindow.Close();
            };
        });

        private void LoadStudentList()
        {
            var dicQs = new Dictionary<string, string>();
            dicQs.Add("classId", ConfigBase.CurrentClass.ClassId);
            var apiObj = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetStudentListByClass, dicQs);
            if (apiObj != null)
            {
                var result = JsonHelper.ToObject<List<StudentListModel>>(apiObj.ToString());
                ucStudentStatus.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (result != null && result.Count > 0)
                    {
                        StudentList.Clear();
                        foreach (var item in result)
                        {
                            StudentList.Add(item);
                            if(ucStudentStatus.ComplatedStudentList!=null && ucStudentStatus.ComplatedStudentList.Count>0)
                            {
                                // Matches the view's entries by Id against StudentId. Matching
                                // students are marked and added to ComplatedStudentList.
                                item.IsSelected = ucStudentStatus.ComplatedStudentList.Any(p => p.Id == item.StudentId);
                                if (item.IsSelected)
                                {
                                    ComplatedStudentList.Add(item);
                                }
                            }
                        }
                    }
                }));
            }
        }
    }
}
