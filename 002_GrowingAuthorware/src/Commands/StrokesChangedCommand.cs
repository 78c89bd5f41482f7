/*
 * Records strokes added to and removed from a slide's Strokes as one undoable step. Execute adds
 * then removes, and Undo does the reverse.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using Growing.Authorware.Slides;
namespace Growing.Authorware.Commands
{
    public class StrokesChangedCommand:IGrowingCommand
    {
        private Slide slide;
        private StrokeCollection added; 
        private StrokeCollection removed;
        InkCanvasEditingMode _editingMode;
        /// <summary>
        /// Merge accepts another command only when both its editing mode and its operation count
        /// equal these.
        /// </summary>
        int _editingOperationCount;

        public StrokesChangedCommand(Slide slide, StrokeCollection added, StrokeCollection removed, InkCanvasEditingMode editingMode, int editingOperationCount)
        {
            this.slide = slide;
            this.added = added;
            this.removed = removed;
            _editingMode = editingMode;
            _editingOperationCount = editingOperationCount;
        }
        public void Execute()
        {
            slide.Strokes.Add(added);
            slide.Strokes.Remove(removed);
        }

        public void Undo()
        {
            slide.Strokes.Remove(added);
            slide.Strokes.Add(removed);
        }

        /// <summary>
        /// Folds a later command from the same operation into this one. Each stroke the later
        /// command removed is dropped from added if this command added it, and otherwise joins
        /// removed; then the later command's added strokes join added. Example: drawing stroke A
        /// and erasing it in one operation leaves A in neither collection.
        /// </summary>
        public  bool Merge( StrokesChangedCommand newitem)
        {
            StrokesChangedCommand other = newitem;
            if (other == null || other._editingMode != _editingMode || other._editingOperationCount != _editingOperationCount)
            {
                return false;
            }

            foreach (Stroke removeItem in other.removed)
            {
                if (added.Contains(removeItem))
                    added.Remove(removeItem);
                else
                    removed.Add(removeItem);
            }
            added.Add(other.added);
            return true;
        }
    }
}
