/*
 * Records a change of the slide's BackgroundBrush model: Execute sets the new BrushModel and Undo
 * the old one. The constructor casts both objects to BrushModel, and a null value stays null.
 */
using Growing.Authorware.Models;
using Growing.Authorware.Slides;
namespace Growing.Authorware.Commands
{
    public  class SlideBackgroundChangedCommand:IGrowingCommand
    {
        private Slide slide;
        private BrushModel oldValue;
        private BrushModel newValue;

        public SlideBackgroundChangedCommand(Slide s,object o,object n)
        {
            slide = s;
            oldValue = (BrushModel)o;
            newValue = (BrushModel)n;
        }
        public void Execute()
        {
            slide.BackgroundBrush= newValue;
        }

        public void Undo()
        {
            slide.BackgroundBrush = oldValue;
        }
    }
}
