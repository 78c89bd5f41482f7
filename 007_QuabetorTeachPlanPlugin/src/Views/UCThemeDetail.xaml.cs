/*
 * Loads its XAML layout and stores the theme id from the constructor in ThemeId; nothing in this
 * class reads it again.
 */
using System.Windows.Controls;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCThemeDetail.xaml 的交互逻辑
    /// </summary>
    public partial class UCThemeDetail : UserControl
    {
        public UCThemeDetail(string themeId)
        {
            InitializeComponent();
            this.ThemeId = themeId;
        }

        public string ThemeId { get; set; }
    }
}
