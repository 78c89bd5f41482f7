/*
 * Drives the courseware library window. The load command keeps a reference to the window and sets
 * its title. The radio-button command swaps the hosted view and the title among the personal,
 * school, course-center and offline libraries. The offline case hides the shared view container,
 * shows the offline control and loads its data through a lazily created view model. The load
 * command must run before the switch and search commands, because both use the stored window
 * reference.
 */
using Growing.AuthorwareCore;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quabetor.CoursewareLibPlugin.Views;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    /// <summary>
    /// 课件库模块VM
    /// </summary>
    public class CoursewareLibViewModel : ViewModelBase
    {
        #region << 字段、属性、事件定义区 >>
        /// <summary>
        /// This is computed once at type initialization from the current class's school name
        /// followed by the library resource text, so it keeps the school name read at that moment;
        /// the initial view and case "1" both reuse it.
        /// </summary>
        private static string title = string.Format("{0}{1}", ConfigBase.CurrentClass.SchoolName, Application.Current.Resources["CoursewareLib"].ToString());
        private CoursewareLibWindow coursewareLibWindow;

        /// <summary>
        /// Starts on the school view, so the window shows the school library before any button is
        /// pressed; the static title is already set when this instance field is initialized.
        /// </summary>
        private UserControl ucLibView = new UCSchool(title);
        public UserControl UCLibView
        {
            get { return ucLibView; }
            set { ucLibView = value; RaisePropertyChanged("UCLibView"); }
        }

        private UCOfflineCourseViewModel ucOfflineCourseVM;
        public UCOfflineCourseViewModel UCOfflineCourseVM
        {
            get
            {
                // Created on first read, and the same instance is reused on every later read,
                // including each time case "3" reloads it.
                if (ucOfflineCourseVM == null)
                {
                    ucOfflineCourseVM = new UCOfflineCourseViewModel();
                }
                return ucOfflineCourseVM;
            }
        }
        private string searchContent;
        /// <summary>
        /// 检索内容
        /// </summary>
        public string SearchContent
        {
            get { return searchContent; }
            set { searchContent = value;RaisePropertyChanged("SearchContent"); }
        }

        #endregion<< 字段、属性、事件定义区 >>

        #region << 构造函数定义区 >>
        public CoursewareLibViewModel()
        {}
        #endregion << 构造函数定义区 >>

        #region << 命令定义区 >>
        /// <summary>
        /// 窗口加载命令
        /// </summary>
        public ICommand CoursewareLibWindowLoadedCommand => new RelayCommand<object>((x) => {
            coursewareLibWindow = (CoursewareLibWindow)x;
            coursewareLibWindow.Title = string.Format("{0}{1}", ConfigBase.CurrentClass.SchoolName, Application.Current.Resources["CoursewareLib"].ToString());
        });
        /// <summary>
        /// 关闭按钮
        /// </summary>
        public ICommand BtnCloseCommand => new RelayCommand<object>((x) => {
            CoursewareLibWindow win = (CoursewareLibWindow)x;
            win.Close();
        });
        /// <summary>
        /// 切换课件库按钮
        /// </summary>
        public ICommand RBtnClickCommand => new RelayCommand<object>((x) => {
            // The shared container is restored first so that leaving the offline library (case
            // "3") brings it back; a value outside "0" to "3" only does this reset and leaves the
            // view and title unchanged.
            coursewareLibWindow.gridContainer.Visibility = System.Windows.Visibility.Visible;
            coursewareLibWindow.ucOffline.Visibility = System.Windows.Visibility.Collapsed;
            switch (x.ToString())
            {
                case "0":
                    UCLibView = new UCPersonal();
                    coursewareLibWindow.Title = Application.Current.Resources["PersonalCourseware"].ToString();
                    break;
                case "1":
                    UCLibView = new UCSchool(title);
                    coursewareLibWindow.Title = title;
                    break;
                case "2":
                    UCLibView = new UCCourseCenter();
                    coursewareLibWindow.Title = Application.Current.Resources["GrowingCourseware"].ToString();
                    break;
                case "3":
                    coursewareLibWindow.Title = Application.Current.Resources["OfflineCourseware"].ToString();
                    coursewareLibWindow.gridContainer.Visibility = System.Windows.Visibility.Collapsed;
                    coursewareLibWindow.ucOffline.Visibility = System.Windows.Visibility.Visible;
                    // Case "3" leaves UCLibView as it was and reloads the offline list each time
                    // it is chosen.
                    UCOfflineCourseVM.LoadData();
                    break;
            }
        });

        /// <summary>
        /// 检索
        /// </summary>
        public ICommand SearchCommand => new RelayCommand(()=>
        {
            // Blank or whitespace-only text does nothing; otherwise the search window opens
            // without blocking, and the text is cleared through the property so a bound text box
            // empties too.
            if(!string.IsNullOrWhiteSpace(SearchContent))
            {
                SearchWindow win = new SearchWindow(this.SearchContent);
                win.Owner = coursewareLibWindow;
                win.Show();
                SearchContent = string.Empty;
            }
        });
        #endregion<< 命令定义区 >>
    }
}
