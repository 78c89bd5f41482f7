/*
 * WPF user control code-behind whose only work is loading its XAML markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Quabetor.CoursewareLibPlugin.Views.Common
{
    /// <summary>
    /// UCHotSeries.xaml 的交互逻辑
    /// </summary>
    public partial class UCHotSeries : UserControl
    {
        public UCHotSeries()
        {
            InitializeComponent();
        }
    }
}
