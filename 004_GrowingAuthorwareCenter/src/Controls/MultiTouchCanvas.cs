/*
 * An InkCanvas that draws and erases ink itself from touch and mouse input. Each stroke is keyed
 * by the input device object that made it. Every add or remove on Strokes is wrapped in a
 * StrokesAddedOrRemovedCI and queued on a CommandStack, which Undo and Redo call into, and then
 * StrokesChanged is raised. Each touch or left-button release in Ink or EraseByPoint mode
 * increments an operation counter that travels with every later command. The canvas also places
 * UCStudent children in right-aligned rows that start near the bottom-right corner.
 */
using Growing.AuthorwareCenter.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;

namespace Growing.AuthorwareCenter.Controls
{
    public class MultiTouchCanvas : InkCanvas
    {
        public delegate void StrokesChangedHandler(object sender);
        public event StrokesChangedHandler StrokesChanged;
        /// <summary>
        /// Every stroke each device has started, appended by StartStroke and emptied only by Clear.
        /// </summary>
        Dictionary<object, StrokeCollection> _strokes = new Dictionary<object, StrokeCollection>();
        /// <summary>
        /// The stroke each device is drawing now; a release removes the entry, so the next move or
        /// press starts a new stroke.
        /// </summary>
        Dictionary<object, Stroke> _currentStroke = new Dictionary<object, Stroke>();
        public Dictionary<object, StrokeCollection> StrokeList
        {
            get
            {
                return _strokes;
            }
            set
            {
                _strokes = value;
            }
        }
        public Dictionary<object, Stroke> CurrentStroke
        {
            get
            {
                return _currentStroke;
            }
            set
            {
                _currentStroke = value;
            }
        }
        CommandStack _cmdStack;
        /// <summary>
        /// Increments on each release in Ink or EraseByPoint mode, so all commands queued between
        /// two releases carry the same number.
        /// </summary>
        int _editingOperationCount;

        public MultiTouchCanvas()
        {
            this.IsManipulationEnabled = true;
            // The stack and the handler below are both bound to the StrokeCollection present at
            // construction; assigning a new collection to Strokes later leaves them on the old
            // one.
            _cmdStack = new CommandStack(this.Strokes);
            Strokes.StrokesChanged += new StrokeCollectionChangedEventHandler(Strokes_StrokesChanged);
        }

        /// <summary>
        /// Fires once per add, remove or Replace on Strokes, not per stylus point, because
        /// AddPointToStroke changes a stroke's points and not the collection.
        /// </summary>
        void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            StrokeCollection added = new StrokeCollection(e.Added);
            StrokeCollection removed = new StrokeCollection(e.Removed);
            CommandItem newCommand = new StrokesAddedOrRemovedCI(_cmdStack, this.EditingMode, added, removed, _editingOperationCount);
            _cmdStack.Enqueue(newCommand);
            this.OnStrokesChanged();
        }

        /// <summary>
        /// Strokes.Clear raises StrokesChanged, so clearing is queued as a removal command;
        /// CurrentStroke is left as it is.
        /// </summary>
        public void Clear()
        {
            this.Strokes.Clear();
            this.StrokeList.Clear();
        }

        public void Undo()
        {
            _cmdStack.Undo();
        }
        public bool CanUndo()
        {
            return _cmdStack.CanUndo;
        }
        public void Redo()
        {
            _cmdStack.Redo();
        }
        public bool CanRedo()
        {
            return _cmdStack.CanRedo;
        }

        public StrokeCollection GetStrokes(object device)
        {
            if (_strokes.ContainsKey(device) == false)
                return null;
            return _strokes[device];
        }
        PenMode penMode;
        public PenMode PenMode
        {
            get
            {
                return this.penMode;
            }
            set
            {
                this.penMode = value;
            }
        }
        /// <summary>
        /// Rect.Contains(Rect) needs full containment: a stroke whose bounds cross the rectangle's
        /// edge by even one pixel is not selected.
        /// </summary>
        public StrokeCollection GetSelectedStrokes(Rect rect)
        {
            StrokeCollection collect = new StrokeCollection();
            foreach (Stroke sk in this.Strokes)
            {
                if (rect.Contains(sk.GetBounds()))
                {
                    collect.Add(sk);
                }
            }
            return collect;
        }

        /// <summary>
        /// Shifts each student not marked IsMove one slot left. It puts the new one in the
        /// bottom-right slot at (ActualWidth - Width - 100, ActualHeight - Height - 100).
        /// </summary>
        public void SetStudentHeader(UCStudent ucStudent)
        {
            var list = this.Children.OfType<UCStudent>();
            int totalCount = list.Count();
            if (totalCount > 0)
            {
                // Worked example: ActualWidth 1000 and Width 180 give 800 / 200 = 4;
                // Convert.ToInt32 rounds to nearest, and a result of 0 makes the modulo below
                // throw DivideByZeroException.
                int cols = Convert.ToInt32((ActualWidth - 200) / (ucStudent.Width + 20));//每行放几个
                foreach (var us in list)
                {
                    if (!us.IsMove)
                    {
                        var index = this.Children.IndexOf(us);
                        var left = InkCanvas.GetLeft(us);
                        var top = InkCanvas.GetTop(us);
                        // index is the position among all Children, non-students included. With
                        // cols 4 and students at indices 0–3, index 0 gives 4 % 4 == 0, so it
                        // wraps to the right edge one row up while 1–3 slide left.
                        if ((totalCount - index) % cols == 0)
                        {
                            InkCanvas.SetLeft(us, ActualWidth - ucStudent.Width - 100);
                            InkCanvas.SetTop(us, top - ucStudent.Height - 20);
                        }
                        else
                        {
                            InkCanvas.SetLeft(us, left - ucStudent.Width - 20);
                        }
                    }
                }
            }
            this.Children.Add(ucStudent);
            ucStudent.DeleteStudent += ucStudent_DeleteStudent;
            InkCanvas.SetLeft(ucStudent, ActualWidth - ucStudent.Width - 100);
            InkCanvas.SetTop(ucStudent, ActualHeight - ucStudent.Height - 100);
        }

        /// <summary>
        /// Reverses SetStudentHeader's shifts for the students added before the deleted one, then
        /// removes it; totalCount still counts the deleted child.
        /// </summary>
        private void ucStudent_DeleteStudent(object sender)
        {
            var us = (UCStudent)sender;
            int deleteIndex = this.Children.IndexOf(us);
            var list = this.Children.OfType<UCStudent>();
            int totalCount = list.Count();
            if (totalCount > 0)
            {
                int cols = Convert.ToInt32((ActualWidth - 200) / (us.Width + 20));//每行放几个
                foreach (var item in list)
                {
                    var index = this.Children.IndexOf(item);
                    if (!item.IsMove && index < deleteIndex)
                    {
                        var left = InkCanvas.GetLeft(item);
                        var top = InkCanvas.GetTop(item);
                        // The student that would pass the right edge wraps to the leftmost column,
                        // one row down. With ActualWidth 1000, Width 180 and cols 4 that is x =
                        // 1000 - 800 + 20 - 100 = 120, matching columns 720, 520, 320 and 120.
                        if ((totalCount - index) % cols == 1)
                        {
                            InkCanvas.SetLeft(item, ActualWidth - (us.Width + 20) * cols + 20 - 100);
                            InkCanvas.SetTop(item, top + us.Height + 20);
                        }
                        else
                        {
                            InkCanvas.SetLeft(item, left + us.Width + 20);
                        }
                    }
                }
            }
            this.Children.Remove(us);
        }
        /// <summary>
        /// In None mode the event is left untouched for the base InkCanvas. Every other mode marks
        /// it handled, including modes that do no drawing here.
        /// </summary>
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            if (EditingMode == InkCanvasEditingMode.None)
            {
                return;
            }

            var touchPoint = e.GetTouchPoint(this);
            if (EditingMode == InkCanvasEditingMode.Ink)
            {
                StartStroke(e.Device, touchPoint.Position);
            }
            else if (EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                RemoveStroke(e.Device, touchPoint.Position);
            }
            e.Handled = true;
            // cue the window to get active
            this.Focusable = true;
            this.Focus();
            this.Focusable = false;
            // Capturing the touch device keeps its move and up events coming to this canvas after
            // the finger leaves its bounds.
            e.TouchDevice.Capture(this);
        }

        protected override void OnPreviewTouchMove(TouchEventArgs e)
        {
            if (EditingMode == InkCanvasEditingMode.None)
            {
                return;
            }

            if (EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                var touchPoint = e.GetTouchPoint(this);
                RemoveStroke(e.Device, touchPoint.Position);
                e.Handled = true;
                return;
            }

            if (EditingMode != InkCanvasEditingMode.Ink)
            {
                return;
            }

            // A device with no current stroke, for example after a release or a touch begun
            // elsewhere, starts a new stroke here instead of extending one.
            if (_strokes.ContainsKey(e.Device) && _currentStroke.ContainsKey(e.Device))
            {
                if (_currentStroke[e.Device].StylusPoints != null)
                {
                    Point position = e.GetTouchPoint(this).Position;
                    AddPointToStroke(e.Device, position);
                }
            }
            else
            {
                var touchPoint = e.GetTouchPoint(this);
                StartStroke(e.Device, touchPoint.Position);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Handles the plain TouchUp rather than the preview. The touch capture is released in
        /// every mode except None.
        /// </summary>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            if (EditingMode == InkCanvasEditingMode.None)
            {
                return;
            }
            if (EditingMode == InkCanvasEditingMode.Ink || EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                _editingOperationCount++;
                if (CurrentStroke.ContainsKey(e.Device))
                {
                    CurrentStroke.Remove(e.Device);
                }
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
            e.TouchDevice.Capture(null);
        }

        /// <summary>
        /// Set only by a left-button press outside None mode, so moves with the button already held
        /// from elsewhere draw nothing.
        /// </summary>
        bool isMouseDown = false;
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (EditingMode == InkCanvasEditingMode.None)
            {
                return;
            }
            isMouseDown = true;

            var p = e.GetPosition(this);
            if (EditingMode == InkCanvasEditingMode.Ink)
            {
                StartStroke(e.Device, p);
                e.Handled = true;
            }
            else if (EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                RemoveStroke(e.Device, p);
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            if (EditingMode == InkCanvasEditingMode.None)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed && isMouseDown)
            {
                // Mouse events promoted from touch or stylus carry a StylusDevice; skipping them
                // keeps a touch move from adding points twice.
                if (e.StylusDevice != null)
                {
                    return;
                }
                var p = e.GetPosition(this);
                if (EditingMode == InkCanvasEditingMode.EraseByPoint)
                {
                    RemoveStroke(e.Device, p);
                    e.Handled = true;
                }
                else if (EditingMode == InkCanvasEditingMode.Ink)
                {
                    if (StrokeList.ContainsKey(e.Device) && CurrentStroke.ContainsKey(e.Device))
                    {
                        AddPointToStroke(e.Device, p);
                    }
                    else
                    {
                        StartStroke(e.Device, p);
                    }
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (EditingMode == InkCanvasEditingMode.None)
            {
                return;
            }
            isMouseDown = false;
            if (EditingMode == InkCanvasEditingMode.Ink || EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                _editingOperationCount++;
                if (CurrentStroke.ContainsKey(e.Device))
                {
                    CurrentStroke.Remove(e.Device);
                }
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a device with no current stroke, so callers check
        /// CurrentStroke first. Added points queue no command.
        /// </summary>
        void AddPointToStroke(object device, Point position)
        {
            Stroke stroke = CurrentStroke[device];
            if (stroke != null)
            {
                stroke.StylusPoints.Add(new StylusPoint(position.X, position.Y));
            }
        }

        /// <summary>
        /// Erases with a rectangle whose top-left corner is the pointer and whose size is the
        /// default drawing width and height. Each stroke is replaced by the pieces that lie outside
        /// it, and every Replace queues its own command through Strokes_StrokesChanged.
        /// </summary>
        void RemoveStroke(object device, Point position)
        {
            for (int i = 0; i < this.Strokes.Count; i++)
            {
                Stroke str = this.Strokes[i];
                StrokeCollection hit = str.GetEraseResult(new Rect(position.X, position.Y, this.DefaultDrawingAttributes.Width, this.DefaultDrawingAttributes.Height));
                Strokes.Replace(str, hit);
            }
        }

        /// <summary>
        /// Builds a one-point stroke and copies six drawing attributes from
        /// DefaultDrawingAttributes one by one; any other attribute keeps the Stroke default.
        /// </summary>
        void StartStroke(object device, Point inputPosition)
        {
            StylusPointCollection stylus = new StylusPointCollection();

            stylus.Add(new StylusPoint(inputPosition.X, inputPosition.Y));
            if (stylus.Count > 0)
            {
                Stroke str = new Stroke(stylus);
                str.DrawingAttributes.IsHighlighter = this.DefaultDrawingAttributes.IsHighlighter;
                str.DrawingAttributes.IgnorePressure = this.DefaultDrawingAttributes.IgnorePressure;
                str.DrawingAttributes.StylusTip = this.DefaultDrawingAttributes.StylusTip;
                str.DrawingAttributes.Width = this.DefaultDrawingAttributes.Width;
                str.DrawingAttributes.Height = this.DefaultDrawingAttributes.Height;
                str.DrawingAttributes.Color = this.DefaultDrawingAttributes.Color;
                // This add fires Strokes_StrokesChanged, so each stroke is queued as one command
                // when it starts, before its later points are added.
                this.Strokes.Add(str);
                // Dropping any earlier entry lets the device restart without a release; the
                // earlier stroke stays in Strokes and in the device's StrokeList.
                if (CurrentStroke.ContainsKey(device))
                {
                    CurrentStroke.Remove(device);
                }
                CurrentStroke.Add(device, str);
                if (StrokeList.ContainsKey(device))
                {
                    StrokeList[device].Add(CurrentStroke[device]);
                }
                else
                {
                    StrokeCollection col = new StrokeCollection();
                    col.Add(CurrentStroke[device]);
                    StrokeList.Add(device, col);
                }
            }

        }

        /// <summary>
        /// Called after every queued command; handlers receive this canvas as sender and no change
        /// details.
        /// </summary>
        public void OnStrokesChanged()
        {
            if (this.StrokesChanged != null)
            {
                this.StrokesChanged(this);
            }
        }
    }
}
