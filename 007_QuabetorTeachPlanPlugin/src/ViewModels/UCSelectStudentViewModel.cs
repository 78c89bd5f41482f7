/*
 * Dialog view model for choosing which students of the current class have completed something.
 * Loaded captures the view and fetches the class's student list on a worker task. On the UI thread
 * it fills StudentList and pre-ticks each student whose StudentId matches an Id in the view's
 * ComplatedStudentList. The single and all-students commands keep this model's
 * ComplatedStudentList equal to the ticked items. OK hands a copy of that list to the view's
 * OnClosed with true; Cancel passes false and null.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.TeachPlanPlugin.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Quabetor.TeachPlanPlugin.ViewModels
{
    public class UCSelectStudentViewModel:ViewModelBase
    {
        private UCSelectStudent ucSelectStudent;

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
        /// <summary>
        /// Holds the ticked entries of StudentList, as the same objects.
        /// </summary>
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

        public ICommand UCSelectStudentLoadedCommand => new RelayCommand<object>(x=> {
            ucSelectStudent = x as UCSelectStudent;
            Task.Factory.StartNew(LoadStudentList);
        });

        /// <summary>
        /// The parameter is a student whose IsSelected the view has already changed. That student
        /// is added or removed to match the flag.
        /// </summary>
        public ICommand ComplatedCommand => new RelayCommand<object>(x=> 
        {
            var student = x as StudentListModel;
            if(student.IsSelected)
            {
                ComplatedStudentList.Add(student);
            }
            else
            {
                ComplatedStudentList.Remove(student);
            }
        });

        /// <summary>
        /// The parameter must be a boxed bool. The completed list is rebuilt: it is cleared, every
        /// student gets the flag, and students are added back only when the flag is true. With an
        /// empty StudentList nothing changes.
        /// </summary>
        public ICommand AllComplatedCommand => new RelayCommand<object>(x=> 
        {
            var isComplated = (bool)x;
            if(StudentList.Count>0)
            {
                ComplatedStudentList.Clear();
                foreach (var item in StudentList)
                {
                    item.IsSelected = isComplated;
                    if(isComplated)
                    {
                        ComplatedStudentList.Add(item);
                    }
                }
            }
        });

        public ICommand OKCommand => new RelayCommand(() => 
        {
            // ToList hands out a copy, so later edits to ComplatedStudentList do not change the
            // list already passed on.
            ucSelectStudent.OnClosed(true, ComplatedStudentList.ToList());
        });

        public ICommand CancelCommand => new RelayCommand(() =>
        {
            ucSelectStudent.OnClosed(false, null);
        });
        private void LoadStudentList()
        {
            var dicQs = new Dictionary<string, string>();
            dicQs.Add("classId", ConfigBase.CurrentClass.ClassId);
            // Uses the plain Get helper with only the class Id, unlike the JWT calls elsewhere.
            var apiObj = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetStudentListByClass, dicQs);
            if (apiObj != null)
            {
                var result = JsonHelper.ToObject<List<StudentListModel>>(apiObj.ToString());
                ucSelectStudent.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // A null or empty result leaves the current StudentList untouched.
                    if (result != null && result.Count > 0)
                    {
                        StudentList.Clear();
                        foreach (var item in result)
                        {
                            StudentList.Add(item);
                            if(ucSelectStudent.ComplatedStudentList!=null && ucSelectStudent.ComplatedStudentList.Count>0)
                            {
                                // The view's entries are matched by their Id against each
                                // student's StudentId. Matching students are ticked and recorded
                                // as completed.
                                item.IsSelected = ucSelectStudent.ComplatedStudentList.Any(p => p.Id == item.StudentId);
                                if(item.IsSelected)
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
