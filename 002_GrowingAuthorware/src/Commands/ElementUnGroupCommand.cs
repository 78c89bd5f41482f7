/*
 * The inverse of ElementGroupCommand. Execute ungroups through the slide and keeps the freed
 * elements. Undo regroups them into the stored group and keeps the group the slide returns, so
 * each step uses what the previous one produced.
 */
using System.Collections.Generic;
using Growing.Authorware.Elements;
using Growing.Authorware.Slides;
namespace Growing.Authorware.Commands
{
    public class ElementUnGroupCommand:IGrowingCommand
    {
        private Slide slide;
        private GroupElement group;
        private IEnumerable<Element> elements;
        public ElementUnGroupCommand(Slide slide,GroupElement group,IEnumerable<Element> list)
        {
            this.slide = slide;
            this.group = group;
            elements = list;
        }

        public void Execute()
        {
            elements = slide.UnGroup(group);
        }

        public void Undo()
        {
           group= slide.Group(group, elements);
        }
    }
}
