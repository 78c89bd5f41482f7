/*
 * WPF code-behind whose sole work is loading the control's XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.CoursewareLibPlugin.Views
{
    /// <summary>
    /// UCCourseCenter.xaml 的交互逻辑
    /// </summary>
    public partial class UCCourseCenter : UserControl
    {
        public UCCourseCenter()
        {
            // Builds the visual tree declared in the markup.
            InitializeComponent();
        }
    }
}
