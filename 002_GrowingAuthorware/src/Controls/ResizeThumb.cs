/*
 * Resizes all selected elements from the edge or corner this thumb sits on, then reports the size
 * change. The thumb's HorizontalAlignment and VerticalAlignment decide which edges move.
 * DragStarted snapshots each selected Element's bounds and shows its size adorner. DragDelta
 * resizes each editable selected item. DragCompleted removes the adorners and passes the old and
 * new bounds to the SlidePart. The element, slide and args fields carry state between these
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Growing.Authorware.Elements;
using Growing.Authorware.Slides;
using System.Collections.Generic;
using System.Linq;
using Growing.Authorware.Commands;

namespace Growing.Authorware.Controls
{
    public class ResizeThumb : Thumb
    {
        private Point transformOrigin;
        private Element element;
        private SlidePart slide;
        private List<ChangedArgsModel> args = new List<ChangedArgsModel>();

        public ResizeThumb()
        {
            this.DragStarted += new DragStartedEventHandler(ResizeThumb_DragStarted);
            this.DragDelta += new DragDeltaEventHandler(ResizeThumb_DragDelta);
            this.DragCompleted += new DragCompletedEventHandler(ResizeThumb_DragCompleted);
        }

        /// <summary>
        /// Resets slide and args first. If there is no Element, the element is read-only, locked or
        /// masked, or its direct visual parent is not a SlidePart, slide stays null and the other
        /// handlers do nothing.
        /// </summary>
        private void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            args = new List<ChangedArgsModel>();
            slide = null;
            element = this.DataContext as Element;
            if (element == null || element.IsReadOnly || element.IsLocked || element.ShowMaskLayer)
            {
                return;
            }
            if (element != null)
            {
                slide = VisualTreeHelper.GetParent(element) as SlidePart;

                if (slide != null)
                {
                    transformOrigin = element.RenderTransformOrigin;
                    foreach (var item in slide.SelectionService.CurrentSelection.OfType<Element>())
                    {
                        item.AddSizeAdorner();
                        ChangedArgsModel args1 = new ChangedArgsModel();
                        args1.ChangedElement = item;
                        // Each old bound is stored as a Rect of Canvas position plus Width and
                        // Height, the same shape DragCompleted builds for the new value.
                        args1.OldValue = new Rect(Canvas.GetLeft(item), Canvas.GetTop(item), item.Width,item.Height);
                        args.Add(args1);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only while the thumb's own element is selected. The same raw offset is then applied
        /// to each selected item separately.
        /// </summary>
        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (element != null && slide != null && element.IsSelected)
            {
                foreach (var item in slide.SelectionService.CurrentSelection.OfType<Element>())
                {
                    if (item.IsReadOnly || item.IsLocked || item.ShowMaskLayer)
                    {
                        continue;
                    }
                    // Only items whose ParentID is empty are resized here.
                    if (item != null && item.ParentID == string.Empty)
                    {
                        ConstrainChangeSize(item, e.HorizontalChange, e.VerticalChange);
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Turns the drag offset into a new size and position for one item. Left and Top thumbs
        /// take the raw offset and Right and Bottom thumbs take it negated, so the new size, old
        /// minus delta, grows whenever the drag goes outward.
        /// </summary>
        private void ConstrainChangeSize(Element item, double offsetX, double offsetY)
        {

            double hScale = 1;
            double vScale = 1;

            double translateX = Canvas.GetLeft(item);
            double translateY = Canvas.GetTop(item);
            double oldWidth = item.ActualWidth;
            double oldHeight = item.ActualHeight;

            double aspectRatio = oldWidth / oldHeight;


            double dragDeltaHorizontal = 0;
            double dragDeltaVertical = 0;
            // Example: a Right thumb dragged 20 right gives a delta of -20, so width 200 becomes
            // 220 and Left is unchanged. A Left thumb dragged 20 right gives a delta of 20, so
            // width 200 becomes 180 and Left moves 20 right. Center and any other alignment give
            // no offset.
            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    dragDeltaHorizontal = offsetX;
                    break;
                case HorizontalAlignment.Right:
                    dragDeltaHorizontal = -offsetX;
                    break;
                case HorizontalAlignment.Center:
                    break;
                default:
                    break;
            }

            switch (VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    dragDeltaVertical = offsetY;
                    break;
                case VerticalAlignment.Bottom:
                    dragDeltaVertical = -offsetY;
                    break;
                case VerticalAlignment.Center:
                    break;
                default:
                    break;
            }

            double newWidth = oldWidth - dragDeltaHorizontal;

            // Holding Shift derives the height from the new width to keep the old aspect ratio,
            // ignoring the vertical offset. For example, 200x100 widened to 220 becomes 110 high.
            double newHeight = (Keyboard.Modifiers &
                                ModifierKeys.Shift) != 0
                                   ? newWidth / aspectRatio
                                   : oldHeight - dragDeltaVertical;

            // Scales are old over new, so dividing a child's size by them multiplies it by new
            // over old. Going from 200 to 220 gives hScale of about 0.909, and a 50-wide child
            // becomes 55.
            hScale = oldWidth / newWidth;
            vScale = oldHeight / newHeight;

            // The whole change is dropped unless both new dimensions stay strictly above the
            // item's minimums.
            if (newWidth > item.MinWidth && newHeight > item.MinHeight)
            {
                item.Width = newWidth;
                item.Height = newHeight;

                if (HorizontalAlignment == HorizontalAlignment.Left)
                {
                    Canvas.SetLeft(item, translateX + dragDeltaHorizontal);
                }
                // Shifting Top by oldHeight minus newHeight keeps the bottom edge fixed, even when
                // Shift derived the height.
                if (VerticalAlignment == VerticalAlignment.Top)
                {
                    Canvas.SetTop(item, translateY + oldHeight - newHeight);
                }
                // Group children get their size and offset inside the group divided by the same
                // scales, so the contents stretch with the group.
                if (item is GroupElement)
                {
                    foreach (var child in ((GroupElement)item).Content.Children.OfType<Element>())
                    {
                        child.Width = child.ActualWidth / hScale;
                        child.Height = child.ActualHeight / vScale;

                        Canvas.SetLeft(child, Canvas.GetLeft(child) / hScale);
                        Canvas.SetTop(child, Canvas.GetTop(child) / vScale);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the size adorners, then takes each snapshot item's current Canvas position and
        /// Width/Height as its new bounds before notifying the slide.
        /// </summary>
        private void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (slide != null)
            {
                foreach (var item in slide.SelectionService.CurrentSelection.OfType<Element>())
                {
                    item.RemoveSizeAdorner();
                }
                foreach (var item in args)
                {
                    item.NewValue = new Rect(Canvas.GetLeft(item.ChangedElement), Canvas.GetTop(item.ChangedElement), item.ChangedElement.Width, item.ChangedElement.Height);
                }

                slide.OnElementSizeChanged(this, args);
            }
        }
    }
}
