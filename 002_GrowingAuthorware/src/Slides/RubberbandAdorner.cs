using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Growing.Authorware.Elements;

namespace Growing.Authorware.Slides
{
    /// <summary>
    /// Rectangle dragged over the slide part from the press point. While the left button is held
    /// the elements lying wholly inside the rectangle become the selection; on release the
    /// adorner takes itself off the layer and the part reports the new selection.
    /// </summary>
    public class RubberbandAdorner : Adorner
    {
        private readonly SlidePart part;
        private Point? startPoint;
        private Point? endPoint;
        private readonly Pen rubberbandPen;

        public RubberbandAdorner(SlidePart part, Point? dragStartPoint) : base(part)
        {
            this.part = part;
            this.startPoint = dragStartPoint;
            rubberbandPen = new Pen(Brushes.DodgerBlue, 1);
            rubberbandPen.DashStyle = new DashStyle(new double[] { 2 }, 1);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!IsMouseCaptured)
                {
                    CaptureMouse();
                }
                endPoint = e.GetPosition(this);
                UpdateSelection();
                InvalidateVisual();
            }
            else
            {
                // The button went up elsewhere, or this adorner was added twice by quick moves:
                // it leaves without touching the selection.
                Close();
            }
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            Close();
            part.OnSelectElementChanged();
            e.Handled = true;
        }

        private void Close()
        {
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(part);
            if (adornerLayer != null)
            {
                adornerLayer.Remove(this);
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // The transparent fill makes the whole part hit-testable, so the adorner gets every
            // move and the release.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            if (startPoint.HasValue && endPoint.HasValue)
            {
                dc.DrawRectangle(Brushes.Transparent, rubberbandPen, new Rect(startPoint.Value, endPoint.Value));
            }
        }

        private void UpdateSelection()
        {
            Rect rubberBand = new Rect(startPoint.Value, endPoint.Value);
            part.SelectionService.ClearSelection();
            foreach (Element el in part.Children.OfType<Element>())
            {
                if (el.IsReadOnly || el.ShowMaskLayer)
                {
                    continue;
                }
                Rect bounds = el.TransformToAncestor(part).TransformBounds(new Rect(0, 0, el.ActualWidth, el.ActualHeight));
                if (rubberBand.Contains(bounds))
                {
                    part.SelectionService.AddToSelection(el);
                }
            }
        }
    }
}
