/*
 * WPF user control code-behind that keeps a studio id string next to the layout loaded from its
 * XAML markup.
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
    /// UCStudioSeries.xaml 的交互逻辑
    /// </summary>
    public partial class UCStudioSeries : UserControl
    {
        /// <summary>
        /// 工作室Id
        /// </summary>
        public string StudioId { get; set; }

        public UCStudioSeries()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the markup is loaded before StudioId is set;
        /// the id is stored as given, null included.
        /// </summary>
        public UCStudioSeries(string id)
            : this()
        {
            StudioId = id;
        }
    }
}
