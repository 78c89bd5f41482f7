/*
 * Records adding and/or removing an element in the children of the slide's Part. Execute adds
 * added and removes removed, Undo does the opposite, and a null side is skipped. Passing both
 * describes a replacement as one undo step, for example swapping an old element for a new one.
 */
using Growing.Authorware.Elements;
using Growing.Authorware.Slides;
namespace Growing.Authorware.Commands
{
    public class ElementsChangedCommand:IGrowingCommand
    {
        private Slide slide;
        private Element added;
        private Element removed;
        public ElementsChangedCommand(Slide slide, Element added, Element removed = null)
        {
            this.slide = slide;
            this.added = added;
            this.removed = removed;
        }

        public void Execute()
        {
            if (added != null)
            {
                slide.Part.Children.Add(added);
            }
            if (removed != null)
            {
                slide.Part.Children.Remove(removed);
            }
        }

        public void Undo()
        {
            if (added != null)
            {
                slide.Part.Children.Remove(added);
            }
            if (removed != null)
            {
                slide.Part.Children.Add(removed);
            }
        }
    }
}
