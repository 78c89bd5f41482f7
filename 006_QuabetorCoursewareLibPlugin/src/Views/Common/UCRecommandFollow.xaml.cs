/*
 * WPF user control code-behind with no state of its own; the constructor only loads its XAML
 * markup.
 */
using EJiang.SharePluginLibrary;
using Quabetor.CoursewareLibPlugin.ViewModels.Common;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Quabetor.CoursewareLibPlugin.Views.Common
{
    /// <summary>
    /// UCRecommandFollow.xaml 的交互逻辑
    /// </summary>
    public partial class UCRecommandFollow : UserControl
    {
        public UCRecommandFollow()
        {
            // Named elements from the markup are assigned here, so they are null before this call.
            InitializeComponent();
        }
    }
}
