/*
 * WPF code-behind that adds no logic beyond loading its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;
using EJiang.CustomControlLibrary;

namespace Quabetor.CoursewareLibPlugin.Views
{
    /// <summary>
    /// UCOfflineCourse.xaml 的交互逻辑
    /// </summary>
    public partial class UCOfflineCourse : UserControl
    {
        public UCOfflineCourse()
        {
            // Elements named in the markup exist only after this call.
            InitializeComponent();
        }
    }
}
