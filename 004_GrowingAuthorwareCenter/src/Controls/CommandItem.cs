/*
 * Abstract base for undoable edits; each subclass keeps the CommandStack given to its constructor
 * and implements Undo, Redo and a Merge with a later item that reports success as a bool.
 */
#region Using Directives

using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows;

#endregion

namespace Growing.AuthorwareCenter.Controls
{
    internal abstract class CommandItem
    {
        #region Public Constructors

        protected CommandItem(CommandStack commandStack)
        {
            _commandStack = commandStack;
        }

        #endregion Public Constructors

        #region Public Methods
        public abstract void Undo();

        public abstract void Redo();

        public abstract bool Merge(CommandItem newitem);

        #endregion Public Methods

        #region Protected Properties

        protected CommandStack _commandStack;

        #endregion Protected Properties
    }
}
