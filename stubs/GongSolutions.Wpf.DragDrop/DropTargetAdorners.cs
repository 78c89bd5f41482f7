// Stand-in for GongSolutions.Wpf.DragDrop (old 0.1 API): the two drop adorners (a highlight frame and an insertion line) and their DropTargetAdorners names.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DropTargetAdorners
    {
        public static Type Highlight
        {
            get { return typeof(DropTargetHighlightAdorner); }
        }

        public static Type Insert
        {
            get { return typeof(DropTargetInsertionAdorner); }
        }
    }

    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public DropInfo DropInfo { get; set; }

        /// <summary>Bounds of the item under the mouse in the adorned element, or the whole element.</summary>
        protected Rect TargetBounds()
        {
            UIElement item = DropInfo != null ? DropInfo.VisualTargetItem : null;
            if (item != null && item.IsDescendantOf(AdornedElement))
            {
                return item.TransformToAncestor(AdornedElement).TransformBounds(new Rect(item.RenderSize));
            }
            // With no item container under the mouse, this stub frames the whole adorned element;
            // the library's highlight adorner draws nothing in that case.
            return new Rect(AdornedElement.RenderSize);
        }
    }

    public class DropTargetHighlightAdorner : DropTargetAdorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRoundedRectangle(new SolidColorBrush(Color.FromArgb(0x30, 0x1E, 0x90, 0xFF)), new Pen(Brushes.DodgerBlue, 2), TargetBounds(), 2, 2);
        }
    }

    public class DropTargetInsertionAdorner : DropTargetAdorner
    {
        public DropTargetInsertionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect bounds = TargetBounds();
            double y = bounds.Top;
            if (DropInfo != null && DropInfo.VisualTargetItem != null && DropInfo.VisualTarget != null)
            {
                Point inItem = DropInfo.VisualTarget.TranslatePoint(DropInfo.DropPosition, DropInfo.VisualTargetItem);
                if (inItem.Y > DropInfo.VisualTargetItem.RenderSize.Height / 2)
                {
                    y = bounds.Bottom;
                }
            }
            // This stub draws a plain line only; the library's insertion adorner also draws a
            // small triangle at each end.
            drawingContext.DrawLine(new Pen(Brushes.DodgerBlue, 3), new Point(bounds.Left, y), new Point(bounds.Right, y));
        }
    }
}
