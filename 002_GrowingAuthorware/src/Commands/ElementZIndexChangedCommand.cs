/*
 * Records a change to an element's Panel.ZIndex attached property: Execute sets the new value and
 * Undo the old one. The constructor unboxes both values, so they must be boxed ints, not doubles
 * or longs.
 */
using System.Windows.Controls;
using Growing.Authorware.Elements;

namespace Growing.Authorware.Commands
{
    public  class ElementZIndexChangedCommand:IGrowingCommand
    {
        private Element element;
        private int oldValue;
        private int newValue;
        
        public ElementZIndexChangedCommand(Element el, object oldValue, object newValue)
        {
            element = el;
            this.oldValue = (int)oldValue;
            this.newValue = (int)newValue;
        }
        
        public void Execute()
        {
            Panel.SetZIndex(element, newValue);
        }

        public void Undo()
        {
            Panel.SetZIndex(element, oldValue);
        }
    }
}
