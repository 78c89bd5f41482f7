// Stand-in for GongSolutions.Wpf.DragDrop (old 0.1 API): what is dragged and where from (SourceCollection is read by 007 after a drop).
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public class DragInfo
    {
        public DragInfo(object sender, RoutedEventArgs e, Point position)
        {
            VisualSource = sender as UIElement;
            DragStartPosition = position;
            ItemsControl itemsControl = sender as ItemsControl;
            DependencyObject origin = e.OriginalSource as DependencyObject;
            if (itemsControl != null && origin is Visual)
            {
                DependencyObject container = ItemsControl.ContainerFromElement(itemsControl, origin);
                if (container != null)
                {
                    SourceItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
                    if (SourceItem == DependencyProperty.UnsetValue)
                    {
                        SourceItem = container;
                    }
                    SourceCollection = itemsControl.ItemsSource ?? itemsControl.Items;
                }
            }
            else if (sender is FrameworkElement)
            {
                SourceItem = ((FrameworkElement)sender).DataContext;
            }
            Data = SourceItem;
        }

        public object Data { get; private set; }

        public Point DragStartPosition { get; private set; }

        public object SourceItem { get; private set; }

        public IEnumerable SourceCollection { get; private set; }

        public UIElement VisualSource { get; private set; }
    }
}
