/*
 * Records adding and/or removing a ResourceModel in the slide's ResourceList, in the same shape as
 * the element command. Execute adds then removes, Undo takes the added item out and puts the
 * removed one back, and null sides are skipped. Because removed is optional, the plain case is a
 * single add.
 */
using Growing.Authorware.Models;
using Growing.Authorware.Slides;
namespace Growing.Authorware.Commands
{
    public class ResourcesChangedCommand:IGrowingCommand
    {
        private Slide slide;
        private ResourceModel added;
        private ResourceModel removed;
        public ResourcesChangedCommand(Slide slide,ResourceModel added, ResourceModel removed = null)
        {
            this.slide = slide;
            this.added = added;
            this.removed = removed;
        }

        public void Execute()
        {
            if (added!=null)
            {
                slide.ResourceList.Add(added);
            }
            if (removed!=null)
            {
                slide.ResourceList.Remove(removed);
            }
        }

        public void Undo()
        {
            if (added != null)
            {
                slide.ResourceList.Remove(added);
            }
            if (removed != null)
            {
                slide.ResourceList.Add(removed);
            }
        }
    }
}
