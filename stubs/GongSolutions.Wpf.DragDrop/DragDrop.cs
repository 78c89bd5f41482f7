// Stand-in for GongSolutions.Wpf.DragDrop (old 0.1 API): the attached properties IsDragSource, IsDropTarget and DropHandler,
// wired to WPF's own drag events so that a drag from a source list really reaches the IDropTarget of the drop target.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Gives elements drag-and-drop through attached properties: a single left press on a drag
    /// source, away from a scroll bar, records a DragInfo, and moving past the system's minimum
    /// drag distance starts a WPF drag that carries the DragInfo's Data under DataFormat. Over a
    /// drop target, each drag-enter or drag-over builds a DropInfo, lets the DropHandler set its
    /// effects and shows the adorner type it names. A drop asks DragOver again and calls Drop only
    /// when the effects are not None. The drag state and the one adorner are static fields shared
    /// by all elements.
    /// </summary>
    public static class DragDrop
    {
        /// <summary>Clipboard format under which a DragDrop source puts the dragged item.</summary>
        public const string DataFormat = "GongSolutions.Wpf.DragDrop";

        private static DragInfo dragInfo;
        private static bool dragInProgress;
        private static DropTargetAdorner dropTargetAdorner;

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, IsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        public static IDropTarget GetDropHandler(UIElement target)
        {
            return (IDropTarget)target.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement target, IDropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = (UIElement)d;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
                element.PreviewMouseMove += DragSource_PreviewMouseMove;
            }
            else
            {
                element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
                element.PreviewMouseMove -= DragSource_PreviewMouseMove;
            }
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = (UIElement)d;
            if ((bool)e.NewValue)
            {
                element.AllowDrop = true;
                element.PreviewDragEnter += DropTarget_PreviewDragOver;
                element.PreviewDragOver += DropTarget_PreviewDragOver;
                element.PreviewDragLeave += DropTarget_PreviewDragLeave;
                element.PreviewDrop += DropTarget_PreviewDrop;
            }
            else
            {
                element.AllowDrop = false;
                element.PreviewDragEnter -= DropTarget_PreviewDragOver;
                element.PreviewDragOver -= DropTarget_PreviewDragOver;
                element.PreviewDragLeave -= DropTarget_PreviewDragLeave;
                element.PreviewDrop -= DropTarget_PreviewDrop;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press on a scroll bar scrolls; it starts no drag.
            if (e.ClickCount != 1 || FindAncestor<ScrollBar>(e.OriginalSource as DependencyObject) != null)
            {
                dragInfo = null;
                return;
            }
            dragInfo = new DragInfo(sender, e, e.GetPosition((IInputElement)sender));
            if (dragInfo.Data == null)
            {
                dragInfo = null;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!dragInProgress)
            {
                dragInfo = null;
            }
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragInfo == null || dragInProgress || e.LeftButton != MouseButtonState.Pressed || dragInfo.VisualSource != sender)
            {
                return;
            }
            Point position = e.GetPosition((IInputElement)sender);
            if (Math.Abs(position.X - dragInfo.DragStartPosition.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(position.Y - dragInfo.DragStartPosition.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            DataObject data = new DataObject(DataFormat, dragInfo.Data);
            dragInProgress = true;
            try
            {
                System.Windows.DragDrop.DoDragDrop((DependencyObject)sender, data, DragDropEffects.Copy | DragDropEffects.Move);
            }
            finally
            {
                dragInProgress = false;
                dragInfo = null;
                RemoveAdorner();
            }
        }

        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            IDropTarget handler = GetDropHandler((UIElement)sender);
            DropInfo dropInfo = new DropInfo(sender, e, dragInfo);
            if (handler != null)
            {
                handler.DragOver(dropInfo);
            }
            ShowAdorner((UIElement)sender, dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void DropTarget_PreviewDragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            e.Handled = true;
        }

        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            IDropTarget handler = GetDropHandler((UIElement)sender);
            DropInfo dropInfo = new DropInfo(sender, e, dragInfo);
            // With no DropHandler set, this stub does nothing on a drop, unlike the library, which
            // falls back to its default drop handler.
            if (handler != null)
            {
                handler.DragOver(dropInfo);
                if (dropInfo.Effects != DragDropEffects.None)
                {
                    handler.Drop(dropInfo);
                }
            }
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void ShowAdorner(UIElement target, DropInfo dropInfo)
        {
            Type type = dropInfo.DropTargetAdorner;
            if (dropTargetAdorner != null && (type == null || dropTargetAdorner.GetType() != type || dropTargetAdorner.AdornedElement != target))
            {
                RemoveAdorner();
            }
            if (type == null)
            {
                return;
            }
            if (dropTargetAdorner == null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(target);
                if (layer == null)
                {
                    return;
                }
                dropTargetAdorner = (DropTargetAdorner)Activator.CreateInstance(type, target);
                layer.Add(dropTargetAdorner);
            }
            dropTargetAdorner.DropInfo = dropInfo;
            dropTargetAdorner.InvalidateVisual();
        }

        private static void RemoveAdorner()
        {
            if (dropTargetAdorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(dropTargetAdorner.AdornedElement);
                if (layer != null)
                {
                    layer.Remove(dropTargetAdorner);
                }
                dropTargetAdorner = null;
            }
        }

        private static T FindAncestor<T>(DependencyObject d) where T : DependencyObject
        {
            while (d != null && !(d is T))
            {
                d = d is Visual || d is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            }
            return d as T;
        }
    }
}
