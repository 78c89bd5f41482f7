// Stand-in for EJiang.SharePluginLibrary.Views.ModuleTemplateWindow (outside library): the window a plug-in's user control opens in,
// built in code: the title and the content; the content's Tag points back at the window; DragMoving reports how far it was moved up or down.
using System;
using System.Windows;

namespace EJiang.SharePluginLibrary.Views
{
    public class ModuleTemplateWindow : Window
    {
        public delegate void DragMovingHandler(object sender, double offsetY);

        /// <summary>Raised while the window moves, with its Top less the Top it was shown at.</summary>
        public event DragMovingHandler DragMoving;

        private double shownTop = double.NaN;

        public ModuleTemplateWindow(string title, UIElement content)
        {
            Title = title;
            Width = 1100;
            Height = 720;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            FrameworkElement element = content as FrameworkElement;
            if (element != null && element.Tag == null)
            {
                // The plug-ins read their host window from their Tag.
                element.Tag = this;
            }
            Content = content;
            ContentRendered += (sender, e) => shownTop = Top;
            LocationChanged += ModuleTemplateWindow_LocationChanged;
        }

        private void ModuleTemplateWindow_LocationChanged(object sender, EventArgs e)
        {
            if (!double.IsNaN(shownTop) && DragMoving != null)
            {
                DragMoving(this, Top - shownTop);
            }
        }
    }
}
