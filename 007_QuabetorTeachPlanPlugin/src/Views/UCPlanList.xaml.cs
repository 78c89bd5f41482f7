/*
 * Code-behind whose constructor only loads the XAML layout; it keeps no state of its own.
 */
using System.Windows.Controls;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCPlanList.xaml 的交互逻辑(教案管理，插件入口)
    /// </summary>
    public partial class UCPlanList : UserControl
    {
        public UCPlanList()
        {
            InitializeComponent();
        }
    }
}
