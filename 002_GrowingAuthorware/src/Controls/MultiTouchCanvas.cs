using System.Windows.Controls;
using System.Windows.Input;

namespace Growing.Authorware.Controls
{
    /// <summary>
    /// Ink layer of a slide. IsChanged tells the slide that the next change of Strokes comes from
    /// the user's pen or eraser (and not from undo, redo or loading); the slide resets it once it
    /// has recorded the change. EditingOperationCount grows by one per pen-down, so all changes
    /// of one gesture share a number and merge into one undo step.
    /// </summary>
    public class MultiTouchCanvas : InkCanvas
    {
        private int editingOperationCount;

        public bool IsChanged { get; set; }

        public int EditingOperationCount
        {
            get { return editingOperationCount; }
        }

        private void BeginGesture()
        {
            if (EditingMode == InkCanvasEditingMode.Ink || EditingMode == InkCanvasEditingMode.EraseByPoint || EditingMode == InkCanvasEditingMode.EraseByStroke)
            {
                editingOperationCount++;
                IsChanged = true;
            }
        }

        protected override void OnPreviewStylusDown(StylusDownEventArgs e)
        {
            BeginGesture();
            base.OnPreviewStylusDown(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Mouse events promoted from a stylus or touch were counted in OnPreviewStylusDown.
            if (e.StylusDevice == null)
            {
                BeginGesture();
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        /// An eraser gesture changes Strokes once per stroke it hits, so each of those changes is
        /// marked as the user's.
        /// </summary>
        protected override void OnStrokeErasing(InkCanvasStrokeErasingEventArgs e)
        {
            base.OnStrokeErasing(e);
            if (!e.Cancel)
            {
                IsChanged = true;
            }
        }
    }
}
