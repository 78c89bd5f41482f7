/*
 * Base control for items on a slide canvas. It registers the dependency properties every item
 * shares (selection, type, lock, read-only, grouping, parent id, scale, background, mask), keeps a
 * local ID and a separate server id, and nudges items with the arrow keys. An arrow key-down moves
 * each unlocked element in the parent slide's current selection and records where it started. The
 * matching key-up records where each one ended and hands the whole batch to the parent slide in
 * one call. The size adorner is attached and detached through the element's adorner layer, and the
 * audio methods are empty hooks for subclasses that carry media.
 */
namespace Growing.Authorware.Elements
{
    using Growing.Authorware.Adorners;
    using Growing.Authorware.Commands;
    using Growing.Authorware.Core;
    using Growing.Authorware.Models;
    using Growing.Authorware.Slides;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Subclass constructors set their own ElementType and RenderTransform; the nudge code maps its
    /// step through whatever RenderTransform the element has.
    /// </summary>
    public class Element : Control, IElement, ISelectable, IGroupable
    {
        /// <summary>
        /// Pending nudge records: each arrow key-down adds one entry per unlocked selected element,
        /// and key-up fills in NewValue, hands the list to the slide and starts a new one.
        /// </summary>
        private List<ChangedArgsModel> args = new List<ChangedArgsModel>();
        public static readonly DependencyProperty BackgroundBrushProperty;
        public static readonly DependencyProperty ElementTypeProperty;
        public static readonly DependencyProperty IsGroupProperty;
        public static readonly DependencyProperty IsLockedProperty;
        public static readonly DependencyProperty IsReadOnlyProperty;
        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly DependencyProperty ParentIDProperty;
        public static readonly DependencyProperty ScaleXProperty;
        public static readonly DependencyProperty ScaleYProperty;
        public static readonly DependencyProperty ShowMaskLayerProperty;
        private SizeAdorner sizeAdorner;
        /// <summary>
        /// Each new element gets a fresh GUID string as its ID, so it has one even when no id is
        /// passed; subclass constructors that take an id overwrite it through ID.
        /// </summary>
        private string id= Guid.NewGuid().ToString();
        /// <summary>
        /// Stays null until assigned and is separate from ID; the material constructors of
        /// ImageElement put the material id here.
        /// </summary>
        private string serverId;

        /// <summary>
        /// Runs once for the type before any instance exists, so all the property fields below are
        /// set before an instance first touches them.
        /// </summary>
        static Element()
        {
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(Element), new FrameworkPropertyMetadata(false));
            // WPF looks up the default style keyed by the Element type; derived types that do not
            // override this key themselves inherit it.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Element), new FrameworkPropertyMetadata(typeof(Element)));
            ElementTypeProperty = DependencyProperty.Register("ElementType", typeof(ElementTypes), typeof(Element), new PropertyMetadata(ElementTypes.Shape, null));
            // The default BrushModel is a single object held in the metadata, so every element
            // that never sets BackgroundBrush reads that same instance.
            BackgroundBrushProperty = DependencyProperty.Register("BackgroundBrush", typeof(BrushModel), typeof(Element), new PropertyMetadata(new BrushModel(Brushes.Transparent), null));
            ShowMaskLayerProperty = DependencyProperty.Register("ShowMaskLayer", typeof(bool), typeof(Element), new PropertyMetadata(false, null));
            IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(Element), new PropertyMetadata(false, null));
            // Registered without metadata, so its default is false, the default of bool.
            IsGroupProperty = DependencyProperty.Register("IsGroup", typeof(bool), typeof(Element));
            ParentIDProperty = DependencyProperty.Register("ParentID", typeof(string), typeof(Element), new PropertyMetadata(string.Empty));
            // Both scale factors default to 1.0.
            ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(Element), new PropertyMetadata((double)1.0));
            ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(Element), new PropertyMetadata((double)1.0));
            IsLockedProperty = DependencyProperty.Register("IsLocked", typeof(bool), typeof(Element), new PropertyMetadata(false, null));
        }

        public Element()
        {
            // Lets the element receive touch manipulation events.
            this.IsManipulationEnabled = true;
        }

        /// <summary>
        /// GetAdornerLayer returns null when no adorner layer lies above the element, and then
        /// nothing is added. Each successful call creates a new adorner and keeps only the latest
        /// one in sizeAdorner.
        /// </summary>
        public void AddSizeAdorner()
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                this.sizeAdorner = new SizeAdorner(this);
                adornerLayer.Add(this.sizeAdorner);
            }
        }

        public virtual void ClearAudio()
        {
        }

        /// <summary>
        /// The field is cleared even when no adorner layer is found, so a later AddSizeAdorner
        /// starts fresh.
        /// </summary>
        public void RemoveSizeAdorner()
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                adornerLayer.Remove(this.sizeAdorner);
            }
            this.sizeAdorner = null;
        }

        public virtual void StopAudio()
        {
        }

        /// <summary>
        /// Left and Up give a step of -1 on x or y, Right and Down +1, one key at a time. Only the
        /// focused element gets the key, but every selected unlocked element moves.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (((e.Key == Key.Left) || (e.Key == Key.Up)) || ((e.Key == Key.Right) || (e.Key == Key.Down)))
            {
                int dx = 0;
                int dy = 0;
                if (e.Key == Key.Left)
                {
                    dx = -1;
                }
                else if (e.Key == Key.Up)
                {
                    dy = -1;
                }
                else if (e.Key == Key.Right)
                {
                    dx = 1;
                }
                else if (e.Key == Key.Down)
                {
                    dy = 1;
                }
                // The selection comes from the direct visual parent, which must be a SlidePart.
                SlidePart parent = VisualTreeHelper.GetParent(this) as SlidePart;
                foreach (Element element in parent.SelectionService.CurrentSelection.OfType<Element>())
                {
                    if (!element.IsLocked)
                    {
                        ChangedArgsModel item = new ChangedArgsModel
                        {
                            ChangedElement = element,
                            OldValue = new Point(Canvas.GetLeft(element), Canvas.GetTop(element))
                        };
                        // A record is added on every key-down, auto-repeats included. Holding
                        // Right for three repeats on one element gives three entries with OldValue
                        // x, x+1 and x+2. Key-up then gives all three the final NewValue x+3.
                        this.args.Add(item);
                        // The unit step goes through the element's RenderTransform before it is
                        // added to the Canvas position. With a 90 degree rotation about the
                        // origin, Right's (1,0) becomes (0,1), so the element moves down.
                        Point p = element.RenderTransform.Transform(new Point((double)dx, (double)dy));
                        double left = Canvas.GetLeft(element) + p.X;
                        double top = Canvas.GetTop(element) + p.Y;
                        Canvas.SetLeft(element, left);
                        Canvas.SetTop(element, top);
                    }
                }
                // Marking the arrow key handled keeps it from moving focus or scrolling further up
                // the tree; the base handler still runs.
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Fires for any arrow key-up. If every selected element was locked, the list passed on is
        /// empty.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (((e.Key == Key.Left) || (e.Key == Key.Up)) || ((e.Key == Key.Right) || (e.Key == Key.Down)))
            {
                foreach (ChangedArgsModel model in this.args)
                {
                    // NewValue is read from the live Canvas position at key-up, so each record
                    // ends with the position after the last repeat.
                    model.NewValue = new Point(Canvas.GetLeft(model.ChangedElement), Canvas.GetTop(model.ChangedElement));
                }
                SlidePart parent = VisualTreeHelper.GetParent(this) as SlidePart;
                // This element is passed as the sender, even when the batch holds other selected
                // elements.
                parent.OnElementMoved(this, this.args);
                // The list is replaced rather than cleared, so later nudges do not change the list
                // the slide already holds.
                this.args = new List<ChangedArgsModel>();
                e.Handled = true;
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Plain CLR property, not a dependency property, so it raises no change notification.
        /// </summary>
        public string ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public string ServerId
        {
            get
            {
                return this.serverId;
            }
            set
            {
                this.serverId = value;
            }
        }

        public bool IsSelected
        {
            get
            {
                return (bool) base.GetValue(IsSelectedProperty);
            }
            set
            {
                base.SetValue(IsSelectedProperty, value);
            }
        }

        public ElementTypes ElementType
        {
            get
            {
                return (ElementTypes) base.GetValue(ElementTypeProperty);
            }
            set
            {
                base.SetValue(ElementTypeProperty, value);
            }
        }

        public BrushModel BackgroundBrush
        {
            get
            {
                return (BrushModel) base.GetValue(BackgroundBrushProperty);
            }
            set
            {
                base.SetValue(BackgroundBrushProperty, value);
            }
        }

        public bool ShowMaskLayer
        {
            get
            {
                return (bool) base.GetValue(ShowMaskLayerProperty);
            }
            set
            {
                base.SetValue(ShowMaskLayerProperty, value);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return (bool) base.GetValue(IsReadOnlyProperty);
            }
            set
            {
                base.SetValue(IsReadOnlyProperty, value);
            }
        }

        public bool IsGroup
        {
            get
            {
                return (bool) base.GetValue(IsGroupProperty);
            }
            set
            {
                base.SetValue(IsGroupProperty, value);
            }
        }

        /// <summary>
        /// Defaults to an empty string, not null.
        /// </summary>
        public string ParentID
        {
            get
            {
                return (string) base.GetValue(ParentIDProperty);
            }
            set
            {
                base.SetValue(ParentIDProperty, value);
            }
        }

        public double ScaleX
        {
            get
            {
                return (double) base.GetValue(ScaleXProperty);
            }
            set
            {
                base.SetValue(ScaleXProperty, value);
            }
        }

        public double ScaleY
        {
            get
            {
                return (double) base.GetValue(ScaleYProperty);
            }
            set
            {
                base.SetValue(ScaleYProperty, value);
            }
        }

        /// <summary>
        /// OnKeyDown checks it for each selected element, and RichTextElement checks it before
        /// starting text editing.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return (bool) base.GetValue(IsLockedProperty);
            }
            set
            {
                base.SetValue(IsLockedProperty, value);
            }
        }
    }
}
