// Stand-in for GongSolutions.Wpf.DragDrop (old 0.1 API): the drop state handed to IDropTarget (Data, TargetItem, VisualTarget, DragInfo, Effects, DropTargetAdorner).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public class DropInfo
    {
        public DropInfo(object sender, DragEventArgs e, DragInfo dragInfo)
        {
            Data = e.Data.GetDataPresent(DragDrop.DataFormat) ? e.Data.GetData(DragDrop.DataFormat) : e.Data;
            DragInfo = dragInfo;
            VisualTarget = sender as UIElement;
            DropPosition = VisualTarget != null ? e.GetPosition(VisualTarget) : new Point();

            ItemsControl itemsControl = sender as ItemsControl;
            DependencyObject origin = e.OriginalSource as DependencyObject;
            if (itemsControl != null)
            {
                UIElement container = origin is Visual ? ItemsControl.ContainerFromElement(itemsControl, origin) as UIElement : null;
                if (container != null)
                {
                    VisualTargetItem = container;
                    TargetItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
                    if (TargetItem == DependencyProperty.UnsetValue)
                    {
                        TargetItem = container;
                    }
                }
            }
        }

        /// <summary>The dragged data: the dragged item for a drag from a DragDrop source, else the IDataObject.</summary>
        public object Data { get; private set; }

        public DragInfo DragInfo { get; private set; }

        public Point DropPosition { get; private set; }

        /// <summary>The adorner type to show, DropTargetAdorners.Highlight or Insert; null for none.</summary>
        public Type DropTargetAdorner { get; set; }

        public DragDropEffects Effects { get; set; }

        public object TargetItem { get; private set; }

        /// <summary>The element DragDrop.IsDropTarget is set on.</summary>
        public UIElement VisualTarget { get; private set; }

        /// <summary>The item container under the mouse, when the target is an ItemsControl.</summary>
        public UIElement VisualTargetItem { get; private set; }
    }
}
