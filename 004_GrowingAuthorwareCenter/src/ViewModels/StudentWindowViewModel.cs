/*
 * Drives a student window that loads a class roster, lets the teacher mark students for appraisal
 * and runs a random picker animation. The loaded command must run first: it captures the window,
 * wires the border click, creates the timer and starts the background load that fills StudentList.
 * RandomSelectCommand cycles SelectStudentInfo through the list on a worker thread, marshalled to
 * the window's dispatcher, while timer_Elapsed sets isDeceleration to slow the cycle down and end
 * it. CloseCommand hands the appraised students back to the window and hides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCenter.Views;
using Growing.AuthorwareCore.Helpers;
using System.Threading;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCore;
using Growing.Authorware.Core;

namespace Growing.AuthorwareCenter.ViewModels
{
    public class StudentWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts empty and is filled in place by AddStudentInfoItem; replacing it through the
        /// setter raises no change notification.
        /// </summary>
        private ObservableCollection<StuAppraiseListModel> studentList = new ObservableCollection<StuAppraiseListModel>();

        public ObservableCollection<StuAppraiseListModel> StudentList
        {
            get { return studentList; }
            set { studentList = value; }
        }

        private StudentWindow studentWindow;


        /// <summary>
        /// The parameter must be the StudentWindow itself, holding an element named border; the
        /// other commands use the window, border and timer set here, so they need this to have run.
        /// </summary>
        public ICommand StudentWindowViewLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    studentWindow = (StudentWindow)x;
                    border = (Border)studentWindow.FindName("border");
                    border.MouseDown += border_MouseDown;
                    timer = new System.Timers.Timer();
                    timer.Elapsed += timer_Elapsed;                  
                    LoadStudentInfoList();
                });
            }
        }

        private Border border;

        /// <summary>
        /// Set by the timer once its random delay passes; the picker thread then stops the timer
        /// and switches to slow 700 ms steps.
        /// </summary>
        private bool isDeceleration;

        /// <summary>
        /// Index of the next student the picker shows; it wraps to 0 at the end of the list and
        /// carries over between runs.
        /// </summary>
        private int currentIndex;

        private System.Timers.Timer timer;

        /// <summary>
        /// Blocks a second picker run while one is active; the picker thread resets it when it
        /// finishes.
        /// </summary>
        private bool isStart = false;

        private StuAppraiseListModel selectStudentInfo;

        public StuAppraiseListModel SelectStudentInfo
        {
            get { return selectStudentInfo; }
            set 
            { 
                selectStudentInfo = value;
                RaisePropertyChanged("SelectStudentInfo");
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Only students whose IsAppraise is true go back to the window, which is then
                    // hidden rather than closed.
                    var list = StudentList.Where(p => p.IsAppraise == true).ToList();
                    studentWindow.ClosedWindow(list);
                    studentWindow.Hide();
                });
            }
        }

        public ICommand AppraiseCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    try
                    {
                        // A parameter of another type throws here, and a null one throws at the
                        // IsAppraise check; both are only logged.
                        StuAppraiseListModel stuAppraise = (StuAppraiseListModel)x;
                        SelectStudentInfo = stuAppraise;
                        // Marking a student fills in a fixed praise phrase after the student's
                        // name; unmarking clears the text.
                        if (selectStudentInfo.IsAppraise)
                        {
                            SelectStudentInfo.AppraiseContent = string.Format("{0}{1}！", selectStudentInfo.StudentName, "小朋友今天上课表现不错哦");
                        }
                        else
                        {
                            SelectStudentInfo.AppraiseContent = string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }

                });
            }
        }

        public ICommand RandomSelectCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Does nothing on an empty list or while a run is active.
                    if (studentList.Count > 0)
                    {
                        if (!isStart)
                        {
                            border.Visibility = Visibility.Visible;
                            SelectStudentInfo = studentList[currentIndex];                           
                            isStart = true;
                            Random random = new Random();
                            int ms = random.Next(1, 10);
                            // ms is 1 to 9, so the interval is ms × 0.5 s: ms = 4 gives 2000 ms of
                            // fast cycling before deceleration starts, and the range is 500 to
                            // 4500 ms.
                            timer.Interval = (ms * 0.1) * 5 * 1000;
                            timer.Start();
                            new Thread(() =>
                            {
                              // times is 3 to 9; steps come every 200 ms until the timer fires,
                              // then every 700 ms, and only the slow steps count down, so each run
                              // ends after 3 to 9 slow moves.
                              int times =  random.Next(3, 10);
                              while (times > 0)
                              {
                                  if (isDeceleration)
                                  {
                                      timer.Stop();
                                      times--;
                                      Thread.Sleep(700);
                                  }
                                  else
                                  {
                                      Thread.Sleep(200); 
                                  }
                                  // The index advance and SelectStudentInfo change run on the UI
                                  // thread through the dispatcher, not on this worker thread.
                                  studentWindow.Dispatcher.BeginInvoke(new Action(() =>
                                 {                                     
                                     SelectStudentInfo = studentList[currentIndex];
                                     currentIndex++;
                                     if (currentIndex == studentList.Count)
                                     {
                                         currentIndex = 0;
                                     }
                                     
                                 }));                                  
                              }
                              // Clearing both flags lets the next click start a fresh run from the
                              // current index.
                              isStart = false;
                              isDeceleration = false;
                            }) { IsBackground = true }.Start();                      
                        }
                    }
                });
            }
        }

        void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            isDeceleration = true;
        }

        void border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only clicks on the border itself, not on its children, hide it, since e.Source is
            // the element that raised the event.
            if (e.Source.Equals(border))
            {
                border.Visibility = Visibility.Collapsed;
            }
        }

        private void LoadStudentInfoList()
        {
            // The roster is fetched off the UI thread; the cached response is used first and
            // replaced by the live response only when that is non-null and differs as text.
            Task.Factory.StartNew(() =>
            {
                Dictionary<string, string> parametes = new Dictionary<string, string>();
                parametes.Add("classId", ConfigBase.ClassId);
                var stuListTemp = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetStudentListByClass, parametes);
                List<StuAppraiseListModel> studentInfoList = null;
                if (stuListTemp != null)
                {
                    studentInfoList = JsonHelper.ToObject<List<StuAppraiseListModel>>(stuListTemp);
                }
                var stuList = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetStudentListByClass, parametes);
                // If the cache holds a roster and the live call returns null, the cached list is
                // kept; if both are null the result is null and the failure message is shown.
                if (stuList != null && stuList.ToString() != stuListTemp)
                {
                    studentInfoList = JsonHelper.ToObject<List<StuAppraiseListModel>>(stuList.ToString());
                }
                return studentInfoList;
            }).ContinueWith((t) =>
            {
                // On the UI thread, a null result shows the LoadStudentInfoFail resource text
                // instead of adding items.
                studentWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (t.Result != null)
                    {
                        AddStudentInfoItem(t.Result);
                    }
                    else
                    {
                        GrowingMessageBox.Show(studentWindow,  Application.Current.Resources["LoadStudentInfoFail"].ToString());
                    }
                }));
            });
        }

        private void AddStudentInfoItem(List<StuAppraiseListModel> list)
        {
            foreach (StuAppraiseListModel item in list)
            {
                // Students already in the list with the same StudentId are skipped, so repeated
                // loads add only new ids, and a duplicate within one response keeps its first
                // entry.
                if (studentList.FirstOrDefault(p => p.StudentId == item.StudentId) == null)
                {
                    item.StudentOriginHeader = GetOriginImage(item.StudentHeader);
                    studentList.Add(item);
                }
            }
        }

        /// <summary>
        /// Derives the full-size image address from a thumbnail address by removing every /img/
        /// segment, e.g. photos/img/a.jpg becomes photos/a.jpg; null or empty input gives an empty
        /// string, and an address without /img/ is returned unchanged.
        /// </summary>
        private string GetOriginImage(string thumbUrl)
        {
            if (string.IsNullOrEmpty(thumbUrl))
            {
                return string.Empty;
            }
            if (!thumbUrl.Contains("/img/"))
            {
                return thumbUrl;
            }
            return thumbUrl.Replace("/img/", "/");
        }
    }
}
