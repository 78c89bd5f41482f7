/*
 * Records a change to an element's ScaleX: Execute applies the new value and Undo the old one. The
 * constructor unboxes both values from object, so they must be boxed doubles.
 */
using Growing.Authorware.Elements;

namespace Growing.Authorware.Commands
{
    public class ElementScaleXChangedCommand : IGrowingCommand
    {
        private Element element;
        private double oldValue;
        private double newValue;

        public ElementScaleXChangedCommand(Element el, object oldValue, object newValue)
        {
            element = el;
            this.oldValue = (double)oldValue;
            this.newValue = (double)newValue;
        }

        public void Execute()
        {
            element.ScaleX = newValue;
        }

        public void Undo()
        {
            element.ScaleX = oldValue;
        }
    }
}
