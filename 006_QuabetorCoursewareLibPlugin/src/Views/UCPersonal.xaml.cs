/*
 * Code-behind for a WPF user control; its constructor just loads the XAML layout.
 */
using System.Windows.Controls;

namespace Quabetor.CoursewareLibPlugin.Views
{
    /// <summary>
    /// 个人面板
    /// </summary>
    public partial class UCPersonal : UserControl
    {
        public UCPersonal()
        {
            InitializeComponent();
        }
    }
}
