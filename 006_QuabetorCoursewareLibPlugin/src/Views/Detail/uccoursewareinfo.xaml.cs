/*
 * WPF user control code-behind that holds the id of the courseware being edited and exposes a
 * Closed event. OnClosed raises that event, handing back an ok flag, the basic info model, and
 * grade and subject names.
 */
using EJiang.SharePluginLibrary;
using Quabetor.CoursewareLibPlugin.Models.Detail;
using Quabetor.CoursewareLibPlugin.ViewModels.Common;
using Quabetor.CoursewareLibPlugin.ViewModels.Detail;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// UCCoursewareInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UCCoursewareInfo : UserControl
    {
        /// <summary>
        /// 正在编辑的课件Id
        /// </summary>
        public string CoursewareId { get; set; }

        public UCCoursewareInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the markup through the parameterless constructor, then records the id as given,
        /// with no null or empty check.
        /// </summary>
        public UCCoursewareInfo(string id)
            : this()
        {
            CoursewareId = id;
        }

        /// <summary>
        /// 关闭事件委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isOk"></param>
        public delegate void ClosedHandler(object sender, bool isOk, AddCourseBasicInfoModel courseInfo, string gradeName, string subjectName);
        /// <summary>
        /// 关闭事件
        /// </summary>
        public event ClosedHandler Closed;
        /// <summary>
        /// 关闭事件响应
        /// </summary>
        /// <param name="isOk"></param>
        public void OnClosed(bool isOk, AddCourseBasicInfoModel courseInfo, string gradeName, string subjectName)
        {
            // With no subscriber the call is skipped; otherwise all four arguments reach each
            // handler unchanged, with this control as sender.
            if (Closed != null)
            {
                Closed(this, isOk, courseInfo, gradeName, subjectName);
            }
        }
    }
}
