/*
 * Code-behind for a WPF user control whose title overload moves the progress bar according to the
 * title's length.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.CoursewareLibPlugin.Views
{
    /// <summary>
    /// 校本库面板
    /// </summary>
    public partial class UCSchool : UserControl
    {
        public UCSchool()
        {
            InitializeComponent();
        }

        public UCSchool(string title):this()
        {
            // Left margin grows by 30 per character beyond four; for example, a 6-character title
            // gives 180 + 30*2 = 240.
            ejiangProgressBar.Margin = new Thickness(180 + 30*(title.Length - 4), -102, 0, 0);
        }

    }
}
