/*
 * Keeps undo and redo history as stacks of command batches, and each batch is undone or redone as
 * a unit. Enqueue pushes batches and clears redo. Undo and Redo move a batch between the stacks
 * with recording switched off, so changes raised while replaying are not enqueued again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Growing.Authorware.Commands
{
    class CommandFactory
    {
        Stack<IEnumerable<IGrowingCommand>> _undoStack = new Stack<IEnumerable<IGrowingCommand>>();
        Stack<IEnumerable<IGrowingCommand>> _redoStack = new Stack<IEnumerable<IGrowingCommand>>();
        /// <summary>
        /// While this is true, both Enqueue overloads return at once.
        /// </summary>
        bool _disableChangeTracking = false;

        public bool CanUndo
        {
            get
            {
                return _undoStack.Count > 0;
            }
        }

        public bool CanRedo 
        { 
            get {
                return _redoStack.Count > 0;
            }
        }

        /// <summary>
        /// Stack.Pop throws on an empty stack, so check CanUndo first. The commands in the batch
        /// are undone in list order.
        /// </summary>
        public void Undo()
        {
            IEnumerable<IGrowingCommand> commands = _undoStack.Pop();
            _disableChangeTracking = true;
            try
            {
                foreach (var item in commands)
                {
                    item.Undo();
                }
            }
            finally
            {
                // Reset in finally so that a throwing command cannot leave recording switched off.
                _disableChangeTracking = false;
            }
            _redoStack.Push(commands);
        }

        //撤销所有操作
        public void Restore() 
        {
            _disableChangeTracking = true;
            try
            {
                // Undoes every batch, newest first. The batches are discarded rather than moved to
                // redo, and the redo stack is left as it was.
                while (_undoStack.Count > 0)
                {
                    var undoItem = _undoStack.Pop();
                    foreach (var item in undoItem)
                    {
                        item.Undo();
                    }
                }
            }
            finally
            {
                _disableChangeTracking = false;
            }
        }
        /// <summary>
        /// Check CanRedo first. This replays the batch with Execute and returns it to the undo
        /// stack.
        /// </summary>
        public void Redo()
        {
            IEnumerable<IGrowingCommand> commands = _redoStack.Pop();
            _disableChangeTracking = true;
            try
            {
                foreach (var item in commands)
                {
                    item.Execute();
                }
            }
            finally
            {
                _disableChangeTracking = false;
            }
            _undoStack.Push(commands);
        }

        /// <summary>
        /// A stroke command merges into the top batch when that batch starts with a stroke command
        /// whose Merge accepts it, so drawing within one operation stays a single undo step.
        /// Otherwise it becomes a new one-item batch.
        /// </summary>
        public void Enqueue(IGrowingCommand command)
        {
            if (_disableChangeTracking)
                return;
            bool merge = false;
            if (command is StrokesChangedCommand && _undoStack.Count > 0)
            {
                IEnumerable<IGrowingCommand> undoItem = _undoStack.Peek();
                if (undoItem.Count()>0)
                {
                    IGrowingCommand stockchanged = undoItem.FirstOrDefault();
                    if (stockchanged is StrokesChangedCommand)
                    {
                        merge = (stockchanged as StrokesChangedCommand).Merge(command as StrokesChangedCommand);
                    }
                }
            }
            if (!merge)
            {
                List<IGrowingCommand> l = new List<IGrowingCommand>();
                l.Add(command);
                _undoStack.Push(l);
            }
            if (_redoStack.Count > 0)
            {
                _redoStack.Clear(); //if any proactive action after undo, 
            }  
        }

        public void Enqueue(IEnumerable<IGrowingCommand> commands)
        {
            if (_disableChangeTracking)
                return;

            // Empty batches are ignored and leave the redo stack untouched.
            if (commands.Count() > 0)
            {
                _undoStack.Push(commands);
                if (_redoStack.Count > 0)
                {
                    _redoStack.Clear(); //if any proactive action after undo, 
                }
            }
        }
    }
}
