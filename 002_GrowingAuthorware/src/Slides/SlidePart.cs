/*
 * A Canvas that hosts Element children and turns mouse and touch input into selection, context
 * menus, mask removal, resource playback, and move, resize and rotate gestures. Selection is kept
 * in a SelectionService created on first use, and selection changes made by clicks and taps are
 * reported through SelectElementChanged. A gesture runs OnManipulationStarting, then repeated
 * OnManipulationDelta, then OnManipulationCompleted: starting records each affected element's old
 * angle, bounds and position, deltas apply the change and set flags, and completion fills in new
 * values and raises ElementRotated, ElementSizeChanged and ElementMoved. In read-only mode most
 * editing input is ignored, and a click or tap on a resource element raises PlayImageResource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Growing.Authorware.Adorners;
using Growing.Authorware.Commands;
using Growing.Authorware.Core;
using Growing.Authorware.Elements;
using Growing.Authorware.Models;

namespace Growing.Authorware.Slides
{
    public class SlidePart : Canvas
    {
        /// <summary>
        /// Every change event passes a list of ChangedArgsModel with one entry per affected
        /// element, so a single gesture on a multi-selection is reported in one call.
        /// </summary>
        public delegate void ElementMaskLayerChangedHandler(object sender,List<ChangedArgsModel> args);
        public delegate void ElementMovedHandler(object sender, List<ChangedArgsModel> args);
        public delegate void ElementRotatedHandler(object sender, List<ChangedArgsModel> args);
        public delegate void ElementSizeChangedHandler(object sender, List<ChangedArgsModel> args);
        public delegate void PlayImageResourceHandler(object sender, Element el);
        public delegate void SelectElementChangedHandler(object sender, IEnumerable<Element> el);

        /// <summary>
        /// Set when a left press lands on the bare canvas; cleared by the next mouse move that
        /// finds the left button released.
        /// </summary>
        private Point? rubberbandSelectionStartPoint = null;
        /// <summary>
        /// State of one gesture: OnManipulationStarting fills the lists with old values,
        /// OnManipulationDelta sets the flags, and OnManipulationCompleted reads and resets both.
        /// An event is raised only when its flag is set and its list is non-empty.
        /// </summary>
        private bool isAngleChanged = false;
        private bool isSizeChanged = false;
        private bool isLocationChanged = false;
        private List<ChangedArgsModel> angleChangedArgs = new List<ChangedArgsModel>();
        private List<ChangedArgsModel> sizeChangedArgs = new List<ChangedArgsModel>();
        private List<ChangedArgsModel> locationChangedArgs = new List<ChangedArgsModel>();
        private SelectionService selectionService;

        /// <summary>
        /// Created on first use with this canvas as its owner, so the getter never returns null.
        /// </summary>
        internal SelectionService SelectionService
        {
            get
            {
                if (this.selectionService == null)
                {
                    this.selectionService = new SelectionService(this);
                }
                return selectionService;
            }
        }

        private bool isReadOnly = false;

        /// <summary>
        /// Setting pushes the value to each Element child present at that moment; elements added
        /// later keep their own setting.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
                foreach (Element e in this.Children.OfType<Element>())
                {
                    e.IsReadOnly = value;
                }
            }
        }

        /// <summary>
        /// startPosition is the press or touch point used to tell a tap from a drag; startTime is
        /// the touch-down timestamp in milliseconds, used to detect a long press.
        /// </summary>
        Point startPosition;
        int startTime;

        public SlidePart()
        {
            // A transparent background, unlike a null one, makes empty areas hit-testable, so
            // presses on them reach the canvas with the canvas as source.
            this.AllowDrop = true;
            this.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Read-only or masked elements cannot be selected. With Ctrl held the element's selection
        /// is toggled; without it an unselected element becomes the only selection, while a press
        /// on an already selected element leaves the selection as it is, keeping a multi-selection
        /// intact for the manipulation that follows. The change event is raised even when nothing
        /// changed.
        /// </summary>
        private void SelectElement(Element el)
        {
            if (el.IsReadOnly || el.ShowMaskLayer)
            {
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.None)
            {
                if (el.IsSelected)
                {
                    SelectionService.RemoveFromSelection(el);
                }
                else
                {
                    SelectionService.AddToSelection(el);
                }
            }
            else if (!el.IsSelected)
            {
                SelectionService.SelectItem(el);
            }
            OnSelectElementChanged();
        }

        /// <summary>
        /// Scales the element about its centre: size changes by the factors and the top-left shifts
        /// back by half the growth. Example: a 100 by 50 element at (200, 100) with scales 1.2 and
        /// 1.0 becomes 120 by 50 at (190, 100). The step is dropped if either new dimension would
        /// not exceed MinWidth or MinHeight. Children of a GroupElement are scaled by the same
        /// factors in both size and offset within the group.
        /// </summary>
        private void ConstrainChangeSize(Element item, double scaleX, double scaleY)
        {
            double oldX = Canvas.GetLeft(item);
            double oldY = Canvas.GetTop(item);
            double oldWidth = item.ActualWidth;
            double oldHeight = item.ActualHeight;
            double offsetY = oldHeight * (scaleY - 1);
            double offsetX = oldWidth * (scaleX - 1);
            
            double newWidth = oldWidth * scaleX;
            double newHeight = oldHeight * scaleY;

            if (newWidth > item.MinWidth && newHeight > item.MinHeight)
            {
                item.Width = newWidth;
                item.Height = newHeight;
                Canvas.SetLeft(item, oldX - offsetX / 2);
                Canvas.SetTop(item, oldY - offsetY / 2);

                if (item is GroupElement)
                {
                    foreach (Element e in (item as GroupElement).Content.Children.OfType<Element>())
                    {
                        e.Width = e.ActualWidth * scaleX;
                        e.Height = e.ActualHeight * scaleY;
                        Canvas.SetLeft(e, Canvas.GetLeft(e) * scaleX);
                        Canvas.SetTop(e, Canvas.GetTop(e) * scaleY);
                    }
                }
            }
        }

        /// <summary>
        /// Static, so it is loaded once and shared by all SlidePart instances as the fallback
        /// source of menus.
        /// </summary>
        private static ResourceDictionary contextMenus;

        /// <summary>
        /// The host window's menu under the key, else this assembly's own (Themes/ContextMenus.xaml).
        /// The menus bind their commands through Tag to the window's view model; Tag is set afresh
        /// so every command, and its enabled state, is read again when the menu opens.
        /// </summary>
        private ContextMenu GetContextMenu(string key)
        {
            // The canvas must be hosted in a Window and one of the two dictionaries must hold the
            // key; otherwise window or ctxmenu is null and the calls below throw.
            Window window = Window.GetWindow(this);
            if (contextMenus == null)
            {
                contextMenus = new ResourceDictionary { Source = new Uri("/Growing.Authorware;component/Themes/ContextMenus.xaml", UriKind.Relative) };
            }
            ContextMenu ctxmenu = (window.Resources[key] ?? contextMenus[key]) as ContextMenu;
            ctxmenu.Tag = null;
            ctxmenu.Tag = window.DataContext;
            return ctxmenu;
        }

        /// <summary>
        /// The canvas menu gets this SlidePart as DataContext and opens at the mouse pointer,
        /// shifted 10 units to the right.
        /// </summary>
        private void ShowSlidePartContextMenu()
        {
            ContextMenu ctxmenu = GetContextMenu("SlidePartContextMenu");
            ctxmenu.DataContext = this;
            ctxmenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            ctxmenu.PlacementTarget = this;
            ctxmenu.HorizontalOffset = 10;
            ctxmenu.IsOpen = true;
        }

        /// <summary>
        /// Opens only for a selected element that is neither read-only nor masked; the element
        /// becomes the menu's DataContext, while placement stays relative to the canvas.
        /// </summary>
        private void ShowElementContextMenu(Element el)
        {
            if (!el.IsSelected||el.IsReadOnly||el.ShowMaskLayer)
            {
                return;
            }
            ContextMenu ctxmenu = GetContextMenu("ElementContextMenu");
            ctxmenu.DataContext = el;
            ctxmenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            ctxmenu.PlacementTarget = this;
            ctxmenu.HorizontalOffset = 10;
            ctxmenu.IsOpen = true;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Recorded before the read-only check because, in read-only mode, the mouse-up handler
            // compares against it to tell a click from a drag.
            startPosition = e.GetPosition(this);

            if (isReadOnly)
            {
                return;
            }
            // The source is the canvas itself only when the press hit empty background; that
            // clears the selection, starts a rubberband, and marks the event handled so children
            // do not get it.
            if (e.Source is SlidePart)
            {
                rubberbandSelectionStartPoint = e.GetPosition(this);
                this.SelectionService.ClearSelection();
                OnSelectElementChanged();
                e.Handled = true;
                return;
            }
            // A press on an element selects it but leaves the event unhandled, so the element
            // still receives it.
            if (e.Source is Element)
            {
                SelectElement(e.Source as Element);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (isReadOnly)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                rubberbandSelectionStartPoint = null;
            }

            // A new RubberbandAdorner is added on each move while a start point is held.
            if (rubberbandSelectionStartPoint.HasValue)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (adornerLayer != null)
                {
                    Adorner adorner = new RubberbandAdorner(this, rubberbandSelectionStartPoint);
                    adornerLayer.Add(adorner);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Releases on a ToggleButton are left alone. Releasing on a masked element removes its
        /// mask and reports the true-to-false change, even in read-only mode. In read-only mode a
        /// resource element released less than 50 units from the press raises PlayImageResource; a
        /// press at (10, 10) and release at (40, 50) are exactly 50 apart and are ignored. Releases
        /// whose source is not an Element, including those on the bare canvas, are marked handled.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.Primitives.ToggleButton)
            {
                return;
            }
            if (e.Source is Element)
            {
                Element el = e.Source as Element;

                if (el.ShowMaskLayer)
                {
                    el.ShowMaskLayer = false;
                    ChangedArgsModel args = new ChangedArgsModel()
                    {
                        ChangedElement = el,
                        NewValue = false,
                        OldValue = true,
                    };
                    OnElementMaskLayerChanged(this, new List<ChangedArgsModel>() { args });
                    return;
                }
                if (this.IsReadOnly && el.ElementType == ElementTypes.Resource)
                {
                    if ((e.GetPosition(this) - startPosition).Length < 50)
                    {
                        OnPlayImageResource(el);
                    }
                    return;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ignored when read-only. The bare canvas opens the canvas menu; an element is first
        /// passed to SelectElement and then its menu opens, which ShowElementContextMenu allows
        /// only if the element ended up selected.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (IsReadOnly)
            {
                return;
            }
            if (e.Source is SlidePart)
            {
                ShowSlidePartContextMenu();
            }
            else if (e.Source is Element)
            {
                Element el = e.Source as Element;
                SelectElement(el);
                ShowElementContextMenu(el);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The touch-down time is recorded for every touch. Only a touch whose original source is a
        /// Rectangle inside an Element updates startPosition and stays unhandled; every other touch
        /// is marked handled.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            startTime = e.Timestamp;
            if ((e.Source is Element) && (e.OriginalSource is System.Windows.Shapes.Rectangle))
            {
                startPosition = e.GetTouchPoint(this).Position;
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// A touch counts as a tap when its source is an Element that is also the original source
        /// and it ended less than 5 units from startPosition. A tap selects the element; then, if
        /// held over 500 ms (for example down at 1000 and up at 1600), the element menu opens, else
        /// a masked element is unmasked and reported, else in read-only mode a resource raises
        /// PlayImageResource. Longer moves on an element pass on unhandled; any other touch-up is
        /// marked handled.
        /// </summary>
        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            if ((e.Source is Element) && (e.OriginalSource.Equals(e.Source)))
            {
                Element el = e.Source as Element;
                int time = e.Timestamp - startTime;

                if ((e.GetTouchPoint(this).Position - startPosition).Length < 5)
                {
                    SelectElement(e.Source as Element);
                    if (time > 500)
                    {
                        ShowElementContextMenu(el);
                    }
                    else if (el.ShowMaskLayer)
                    {
                        el.ShowMaskLayer = false;
                        ChangedArgsModel args = new ChangedArgsModel()
                        {
                            ChangedElement = el,
                            NewValue = false,
                            OldValue = true,
                        };
                        OnElementMaskLayerChanged(this, new List<ChangedArgsModel>() { args });
                    }
                    else if (IsReadOnly && el.ElementType == ElementTypes.Resource)
                    {
                        OnPlayImageResource(el);
                    }
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ends a gesture. Each flagged list gets its new values read back from the elements, the
        /// angle from the RotateTransform (0 without one), bounds as a Rect and position as a
        /// Point, and is raised as one event in the order rotated, resized, moved. The same list
        /// objects are passed to handlers and then cleared, so a handler that keeps a reference
        /// sees the list emptied.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            base.OnManipulationCompleted(e);
            Element targetElement = e.Source as Element;
            if (targetElement == null)
            {
                return;
            }
            if (targetElement.IsLocked || targetElement.IsReadOnly || targetElement.ShowMaskLayer)
            {
                return;
            }
            // Restores full opacity on the source element after deltas set it to 0.8.
            targetElement.Opacity = 1;

            if (isAngleChanged && angleChangedArgs.Count > 0)
            {
                foreach (ChangedArgsModel args in angleChangedArgs)
                {
                    RotateTransform transform = args.ChangedElement.RenderTransform as RotateTransform;
                    double angle = 0;
                    if (transform != null)
                    {
                        angle = transform.Angle;
                    }
                    args.NewValue = angle;
                }
                OnElementRotated(this, angleChangedArgs);
            }

            if (isSizeChanged && sizeChangedArgs.Count > 0)
            {
                foreach (ChangedArgsModel args in sizeChangedArgs)
                {
                    args.NewValue = new Rect(Canvas.GetLeft(args.ChangedElement),
                        Canvas.GetTop(args.ChangedElement),
                        args.ChangedElement.Width,
                        args.ChangedElement.Height);
                }
                OnElementSizeChanged(this, sizeChangedArgs);
            }

            if (isLocationChanged && locationChangedArgs.Count > 0)
            {
                foreach (ChangedArgsModel args in locationChangedArgs)
                {
                    args.NewValue = new Point(Canvas.GetLeft(args.ChangedElement),
                        Canvas.GetTop(args.ChangedElement));
                }
                OnElementMoved(this, locationChangedArgs);
            }
            isAngleChanged = false;
            isSizeChanged = false;
            isLocationChanged = false;

            angleChangedArgs.Clear();
            sizeChangedArgs.Clear();
            locationChangedArgs.Clear();
        }

        /// <summary>
        /// Applies one step of a gesture. If the touched element is selected, the same delta goes
        /// to every selected element so they change together; otherwise only the touched element
        /// changes.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            base.OnManipulationDelta(e);
            Element targetElement = e.Source as Element;
            if (targetElement == null)
            {
                return;
            }
            if (targetElement.IsLocked || targetElement.IsReadOnly || targetElement.ShowMaskLayer)
            {
                return;
            }
            ManipulationDelta manipulationDelta = e.DeltaManipulation;
            if (targetElement.IsSelected)
            {
                foreach (Element e2 in SelectionService.CurrentSelection.OfType<Element>())
                {
                    OnManipulationDelta(e2, manipulationDelta);
                }
            }
            else
            {
                OnManipulationDelta(targetElement, manipulationDelta);
            }
        }

        /// <summary>
        /// Each delta changes the element directly: opacity drops to 0.8, rotation adds to a
        /// RotateTransform that replaces any other kind of render transform, scale goes through
        /// ConstrainChangeSize, and translation shifts Canvas.Left and Top. Example: an element at
        /// angle 10 given a rotation delta of 2.6 ends at 13.
        /// </summary>
        private void OnManipulationDelta(Element element, ManipulationDelta deltaManipulation)
        {
            element.Opacity = 0.8;
            // Any nonzero rotation sets the flag, even one under half a degree that rounds to
            // adding nothing.
            if (deltaManipulation.Rotation != 0)
            {
                isAngleChanged = true;
                RotateTransform transform = element.RenderTransform as RotateTransform;
                double angle = 0;
                if (transform != null)
                {
                    angle = transform.Angle;
                }
                else
                {
                    transform = new RotateTransform(angle);
                    element.RenderTransform = transform;
                }
                // Rotation is rounded to whole degrees per delta.
                transform.Angle = angle + Math.Round(deltaManipulation.Rotation, 0);
                element.InvalidateMeasure();
            }

            // Scale is a factor where 1 means no change.
            if (deltaManipulation.Scale.X != 1 || deltaManipulation.Scale.Y != 1)
            {
                isSizeChanged = true;
                ConstrainChangeSize(element, deltaManipulation.Scale.X, deltaManipulation.Scale.Y);
            }

            if (deltaManipulation.Translation.X != 0 || deltaManipulation.Translation.Y != 0)
            {
                isLocationChanged = true;
                double left = Canvas.GetLeft(element) + deltaManipulation.Translation.X;
                double top = Canvas.GetTop(element) + deltaManipulation.Translation.Y;
                Canvas.SetLeft(element, left);
                Canvas.SetTop(element, top);
            }
        }

        /// <summary>
        /// Making this canvas the container puts deltas in its coordinates, and all manipulation
        /// modes are enabled. The starting state is then recorded for the touched element, or for
        /// every selected element when the touched one is selected, matching the set that
        /// OnManipulationDelta will change.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            base.OnManipulationStarting(e);
            Element targetElement = e.Source as Element;
            if (targetElement == null)
            {
                return;
            }
            if (targetElement.IsLocked || targetElement.IsReadOnly || targetElement.ShowMaskLayer)
            {
                return;
            }
            e.ManipulationContainer = this;
            e.Mode = ManipulationModes.All;

            if (targetElement.IsSelected)
            {
                foreach (Element e2 in SelectionService.CurrentSelection.OfType<Element>())
                {
                    OnManipulationStarting(e2);
                }
            }
            else
            {
                OnManipulationStarting(targetElement);
            }
        }

        /// <summary>
        /// Adds one entry to each of the three lists for the element: its current angle (0 without
        /// a RotateTransform), its Rect from Canvas.Left, Canvas.Top, Width and Height, and its
        /// position. Completion later fills NewValue in the same entries.
        /// </summary>
        private void OnManipulationStarting(Element element)
        {
            RotateTransform transform = element.RenderTransform as RotateTransform;
            double angle = 0;
            if (transform != null)
            {
                angle = transform.Angle;
            }
            angleChangedArgs.Add(new ChangedArgsModel()
            {
                ChangedElement = element,
                OldValue = angle,
                ChangedType = E_ChangedType.元素旋转角度
            });
            sizeChangedArgs.Add(new ChangedArgsModel()
            {
                ChangedElement = element,
                OldValue = new Rect(Canvas.GetLeft(element), Canvas.GetTop(element), element.Width, element.Height),
                ChangedType = E_ChangedType.元素大小
            });
            locationChangedArgs.Add(new ChangedArgsModel()
            {
                ChangedElement = element,
                OldValue = new Point(Canvas.GetLeft(element), Canvas.GetTop(element)),
                ChangedType = E_ChangedType.元素位置
            });
        }

        /// <summary>
        /// Unlike a press on the bare canvas, this does not raise SelectElementChanged.
        /// </summary>
        public void ClearSelection()
        {
            SelectionService.ClearSelection();
        }

        #region 事件
        /// <summary>
        /// Handlers receive a deferred OfType query over CurrentSelection, evaluated only when they
        /// enumerate it.
        /// </summary>
        public event SelectElementChangedHandler SelectElementChanged;
        public void OnSelectElementChanged()
        {
            if (SelectElementChanged != null)
            {
                SelectElementChanged(this, SelectionService.CurrentSelection.OfType<Element>());
            }
        }
        /// <summary>
        /// Raised for a short mouse click or a tap on a resource element while the canvas is
        /// read-only.
        /// </summary>
        public event PlayImageResourceHandler PlayImageResource;
        public void OnPlayImageResource(Element el)
        {
            if (PlayImageResource != null)
            {
                PlayImageResource(this, el);
            }
        }
        /// <summary>
        /// These raisers forward the sender they are given; every call inside this class passes
        /// this.
        /// </summary>
        public event ElementMovedHandler ElementMoved;
        public void OnElementMoved(object sender, List<ChangedArgsModel> args)
        {
            if (ElementMoved != null)
            {
                ElementMoved(sender, args);
            }
        }
        /// <summary>
        /// Raised with a single entry, OldValue true and NewValue false, when a click or tap
        /// removes an element's mask.
        /// </summary>
        public event ElementMaskLayerChangedHandler ElementMaskLayerChanged;
        public void OnElementMaskLayerChanged(object sender, List<ChangedArgsModel> args)
        {
            if (ElementMaskLayerChanged != null)
            {
                ElementMaskLayerChanged(sender, args);
            }
        }
        public event ElementSizeChangedHandler ElementSizeChanged;
        public void OnElementSizeChanged(object sender, List<ChangedArgsModel> args)
        {
            if (ElementSizeChanged != null)
            {
                ElementSizeChanged(sender, args);
            }
        }
        public event ElementRotatedHandler ElementRotated;
        public void OnElementRotated(object sender, List<ChangedArgsModel> args)
        {
            if (ElementRotated != null)
            {
                ElementRotated(sender, args);
            }
        }
        #endregion
    }
}
