using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Growing.AuthorwareCenter.Controls
{
    /// <summary>
    /// Undo and redo stacks for the strokes of one InkCanvas. Changes made while an item is
    /// undone or redone are not recorded again.
    /// </summary>
    internal class CommandStack
    {
        private readonly Stack<CommandItem> _undoStack = new Stack<CommandItem>();
        private readonly Stack<CommandItem> _redoStack = new Stack<CommandItem>();
        private readonly StrokeCollection _strokeCollection;
        private bool _disableChangeTracking;

        public CommandStack(StrokeCollection strokes)
        {
            _strokeCollection = strokes;
        }

        public StrokeCollection StrokeCollection
        {
            get { return _strokeCollection; }
        }

        public bool CanUndo
        {
            get { return _undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redoStack.Count > 0; }
        }

        public void Undo()
        {
            if (!CanUndo) return;
            Move(_undoStack, _redoStack, item => item.Undo());
        }

        public void Redo()
        {
            if (!CanRedo) return;
            Move(_redoStack, _undoStack, item => item.Redo());
        }

        /// <summary>
        /// Runs the top item of one stack, without recording what it changes, and moves it onto the other.
        /// </summary>
        private void Move(Stack<CommandItem> from, Stack<CommandItem> to, Action<CommandItem> run)
        {
            CommandItem item = from.Pop();
            _disableChangeTracking = true;
            try
            {
                run(item);
            }
            finally
            {
                _disableChangeTracking = false;
            }
            to.Push(item);
        }

        /// <summary>
        /// Records a change, merging it into the last item when that item accepts it. A new
        /// change drops the redo history.
        /// </summary>
        public void Enqueue(CommandItem item)
        {
            if (_disableChangeTracking) return;
            bool merged = false;
            if (_undoStack.Count > 0)
            {
                merged = _undoStack.Peek().Merge(item);
            }
            if (!merged)
            {
                _undoStack.Push(item);
            }
            _redoStack.Clear();
        }
    }

    /// <summary>
    /// Strokes added to and removed from the collection by one change. Point-erase changes of the
    /// same gesture are merged into one item.
    /// </summary>
    internal class StrokesAddedOrRemovedCI : CommandItem
    {
        private readonly InkCanvasEditingMode _editingMode;
        private readonly StrokeCollection _added;
        private readonly StrokeCollection _removed;
        private readonly int _editingOperationCount;

        public StrokesAddedOrRemovedCI(CommandStack commandStack, InkCanvasEditingMode editingMode, StrokeCollection added, StrokeCollection removed, int editingOperationCount)
            : base(commandStack)
        {
            _editingMode = editingMode;
            _added = added;
            _removed = removed;
            _editingOperationCount = editingOperationCount;
        }

        public override void Undo()
        {
            _commandStack.StrokeCollection.Add(_removed);
            _commandStack.StrokeCollection.Remove(_added);
        }

        public override void Redo()
        {
            _commandStack.StrokeCollection.Add(_added);
            _commandStack.StrokeCollection.Remove(_removed);
        }

        public override bool Merge(CommandItem newitem)
        {
            StrokesAddedOrRemovedCI newitemx = newitem as StrokesAddedOrRemovedCI;
            if (newitemx == null || newitemx._editingMode != _editingMode || newitemx._editingOperationCount != _editingOperationCount)
            {
                return false;
            }
            if (_editingMode != InkCanvasEditingMode.EraseByPoint)
            {
                return false;
            }
            foreach (Stroke doomed in newitemx._removed)
            {
                if (_added.Contains(doomed))
                {
                    _added.Remove(doomed);
                }
                else
                {
                    _removed.Add(doomed);
                }
            }
            _added.Add(newitemx._added);
            return true;
        }
    }
}
