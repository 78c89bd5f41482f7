/*
 * Moves all selected elements on a slide canvas together when this thumb is dragged, then reports
 * the move. DragStarted snapshots each selected Element's Canvas.Left/Top. DragDelta shifts every
 * selected item that is not read-only, locked or masked by the same offset. DragCompleted records
 * the final positions and hands the old/new pairs to the owning SlidePart. The element, part and
 * args fields carry state between the three handlers, so every drag has to begin with DragStarted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Growing.Authorware.Elements;
using System.Windows.Controls.Primitives;
using Growing.Authorware.Slides;
using Growing.Authorware.Commands;

namespace Growing.Authorware.Controls
{
    public class DragThumb : Thumb
    {
        private SlidePart part;

        private Element el;

        private List<ChangedArgsModel> args = new List<ChangedArgsModel>();

        public DragThumb()
        {
            this.DragStarted += new DragStartedEventHandler(DragThumb_DragStarted);
            this.DragCompleted += new DragCompletedEventHandler(DragThumb_DragCompleted);
            this.DragDelta += new DragDeltaEventHandler(DragThumb_DragDelta);
        }

        private void DragThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (el != null && part != null && el.IsSelected)
            {
                foreach (var item in args)
                {
                    item.NewValue = new Point(Canvas.GetLeft(item.ChangedElement), Canvas.GetTop(item.ChangedElement));
                }

                part.OnElementMoved(this, args);
            }
        }

        /// <summary>
        /// Resets part and args first. A drag then does nothing if its element is read-only, locked
        /// or masked, or if its direct visual parent is not a SlidePart, because part stays null
        /// and the delta and completion handlers check for that.
        /// </summary>
        private void DragThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            args = new List<ChangedArgsModel>();
            part = null;
            el = this.DataContext as Element;
            if (el == null || el.IsReadOnly || el.IsLocked || el.ShowMaskLayer)
            {
                return;
            }
            part = VisualTreeHelper.GetParent(el) as SlidePart;

            if (el != null && part != null && el.IsSelected)
            {
                // Old positions are captured for every selected Element, including the locked ones
                // that the delta step skips.
                foreach (var item in part.SelectionService.CurrentSelection.OfType<Element>())
                {
                    ChangedArgsModel args1 = new ChangedArgsModel();
                    args1.ChangedElement = item;
                    args1.OldValue = new Point(Canvas.GetLeft(item), Canvas.GetTop(item));
                    args.Add(args1);
                }
            }
        }

        private void DragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (el != null && part != null && el.IsSelected)
            {
                foreach (var item in part.SelectionService.CurrentSelection.OfType<Element>())
                {
                    if (item.IsReadOnly || item.IsLocked || item.ShowMaskLayer)
                    {
                        continue;
                    }
                    // Maps the drag offset through the dragged element's render transform, so a
                    // rotated element moves along its rotated axes. The same mapped offset is
                    // added to every selected item.
                    Point transform = el.RenderTransform.Transform(new Point(e.HorizontalChange, e.VerticalChange));
                    double newLeft = Canvas.GetLeft(item) + transform.X;
                    double newTop = Canvas.GetTop(item) + transform.Y;

                    Canvas.SetLeft(item, newLeft);
                    Canvas.SetTop(item, newTop);
                }
                part.InvalidateMeasure();
                e.Handled = true;
            }
        }
    }
}
