// Stand-in for EJiang.SharePluginLibrary.Views.TemplateView.ChildTemplateWindow (outside library): a small dialog window around a
// user control, built in code, sized to its content.
using System.Windows;

namespace EJiang.SharePluginLibrary.Views.TemplateView
{
    public class ChildTemplateWindow : Window
    {
        public ChildTemplateWindow(UIElement content, string title)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            Content = content;
        }
    }
}
