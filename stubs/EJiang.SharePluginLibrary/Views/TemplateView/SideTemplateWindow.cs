// Stand-in for EJiang.SharePluginLibrary.Views.TemplateView.SideTemplateWindow (outside library): a panel window at the right edge of the
// screen, built in code; the caller sets Title and puts its user control in with AddChild.
using System.Windows;

namespace EJiang.SharePluginLibrary.Views.TemplateView
{
    public class SideTemplateWindow : Window
    {
        public SideTemplateWindow()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Width = 480;
            Height = SystemParameters.WorkArea.Height;
            Left = SystemParameters.WorkArea.Right - Width;
            Top = SystemParameters.WorkArea.Top;
        }

        /// <summary>Shows child as the panel's content.</summary>
        public void AddChild(UIElement child)
        {
            Content = child;
        }

        public void CloseWindow()
        {
            Close();
        }
    }
}
