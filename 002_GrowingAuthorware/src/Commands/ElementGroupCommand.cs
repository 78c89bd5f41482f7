/*
 * Groups a set of elements on a slide. Execute and Undo both go through the slide and keep what it
 * returns, so a redo groups the elements freed by the last ungroup into the group that the last
 * Group call returned.
 */
using System.Collections.Generic;
using Growing.Authorware.Elements;
using Growing.Authorware.Slides;
namespace Growing.Authorware.Commands
{
    public class ElementGroupCommand : IGrowingCommand
    {
        private Slide slide;
        private GroupElement group;
        private IEnumerable<Element> elements;

        public ElementGroupCommand(Slide slide, GroupElement group, IEnumerable<Element> list)
        {
            this.slide = slide;
            this.group = group;
            elements = list;
        }
        public void Execute()
        {
            group = slide.Group(group, elements);
        }

        public void Undo()
        {
            elements = slide.UnGroup(group);
        }
    }
}
