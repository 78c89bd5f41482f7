/*
 * Overlays a SizeChrome on an Element. The chrome is bound to the element through DataContext and
 * is the adorner's one visual child, which the VisualCollection overrides expose to layout and
 * rendering.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Growing.Authorware.Controls;
using Growing.Authorware.Elements;

namespace Growing.Authorware.Adorners
{
    public class SizeAdorner : Adorner
    {
        private SizeChrome chrome;
        private VisualCollection visuals;
        private Element element;
        protected override int VisualChildrenCount
        {
            get
            {
                return visuals.Count;
            }
        }
        public SizeAdorner(Element element) : base(element)
        {
            this.SnapsToDevicePixels = true;
            this.element = element;
            chrome = new SizeChrome();
            chrome.DataContext = element;
            visuals = new VisualCollection(this);
            visuals.Add(chrome);
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The chrome is placed at the origin with the adorner's full size, so it covers the
            // adorned element exactly.
            chrome.Arrange(new Rect(new Point(0, 0), arrangeBounds));
            return arrangeBounds;
        }
    }
}
