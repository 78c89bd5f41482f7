/*
 * Shows a draggable pop-up list of the current class's students and reports a double-clicked
 * student to subscribers. When the window loads, a background task fetches the student list for
 * ConfigBase.ClassId, first from APIHelper's cache and then from the live API, preferring the live
 * reply when it differs. The result is marshalled back to the UI thread to fill lstStudent or show
 * a failure message. A double-click stores the item in SelectedStudent before raising
 * SelectedChanged, so handlers read the property inside the event.
 */
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading.Tasks;

namespace Growing.AuthorwareCenter.Views.GraffitiboardViews
{
    /// <summary>
    /// StudentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StudentWindow : Window
    {
        #region 事件

        /// <summary>
        /// 双击选中学生
        /// </summary>
        public event EventHandler SelectedChanged;

        /// <summary>
        /// Raises SelectedChanged with null event args, so subscribers get the chosen student only
        /// through SelectedStudent.
        /// </summary>
        public void OnSelectedChanged()
        {
            if (this.SelectedChanged != null)
            {
                this.SelectedChanged(this, null);
            }
        }

       

        #endregion

        /// <summary>
        /// Stays null until the first double-click on a list item; each later double-click
        /// overwrites it.
        /// </summary>
        StuAppraiseListModel selectedStudent = null;
        public StuAppraiseListModel SelectedStudent
        {
            get { return selectedStudent; }
        }

        public StudentWindow()
        {
            InitializeComponent();
            this.MouseDown += new MouseButtonEventHandler(StudentWindow_MouseDown);
            this.Loaded += new RoutedEventHandler(StudentWindow_Loaded);
            btnClose.Click += new RoutedEventHandler(btnClose_Click);
            lstStudent.MouseDoubleClick += LstStudent_MouseDoubleClick;

            // Sizes the window to five eighths of the primary screen in each dimension, e.g. 1200
            // by 675 on a 1920 by 1080 screen.
            this.Width = SystemParameters.PrimaryScreenWidth * 5 / 8;
            this.Height = SystemParameters.PrimaryScreenHeight * 5 / 8;
        }

        void StudentWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadStudentInfoList();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void StudentWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press starts dragging, since DragMove needs the left button held
            // down.
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void LstStudent_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstStudent.SelectedItem != null)
            {
                // The "as" cast gives null if the item is not a StuAppraiseListModel, and the
                // event is still raised.
                this.selectedStudent = lstStudent.SelectedItem as StuAppraiseListModel;
                this.OnSelectedChanged();
            }
        }

        private void lBoxItem_TouchDown(object sender, TouchEventArgs e)
        {
            this.CaptureTouch(e.TouchDevice);
        }

        private void lBoxItem_TouchUp(object sender, TouchEventArgs e)
        {
            this.ReleaseTouchCapture(e.TouchDevice);
        }

        private void LoadStudentInfoList()
        {
            Task.Factory.StartNew(() =>
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("classId", ConfigBase.ClassId);
                string result = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetStudentListByClass, param);
                List<StuAppraiseListModel> list = null;
                // A null cache reply leaves the list null unless the live call below succeeds.
                if (result != null)
                {
                    list = JsonHelper.ToObject<List<StuAppraiseListModel>>(result);
                }
                object obj = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetStudentListByClass, param);
                // The live reply replaces the cached list only when its text differs; if the live
                // call returns null, the cached list is kept.
                if (obj != null && obj.ToString() != result)
                {
                    list = JsonHelper.ToObject<List<StuAppraiseListModel>>(obj.ToString());
                }
                return list;
            }).ContinueWith(t =>
            {
                // ContinueWith runs off the UI thread, so the list and message box are touched
                // only through the Dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (t.Result != null)
                    {
                        lstStudent.ItemsSource = t.Result;
                    }
                    else
                    {
                        // The message text comes from the application resource keyed
                        // LoadStudentInfoFail.
                        GrowingMessageBox.Show(this, System.Windows.Application.Current.Resources["LoadStudentInfoFail"].ToString());
                    }
                }));
            });

        }


    }
}
