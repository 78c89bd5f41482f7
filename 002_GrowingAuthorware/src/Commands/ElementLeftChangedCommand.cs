/*
 * Records a change to an element's Canvas.Left: Execute applies the new value and Undo restores
 * the old one. The constructor unboxes both values, so they must be boxed doubles.
 */
using System.Windows.Controls;
using Growing.Authorware.Elements;

namespace Growing.Authorware.Commands
{
    public  class ElementLeftChangedCommand:IGrowingCommand
    {
        private Element element;
        private double oldLeft;
        private double newLeft;

        public ElementLeftChangedCommand(Element el, object oldValue, object newValue)
        {
            element = el;
            oldLeft = (double)oldValue;
            newLeft = (double)newValue;
        }

        public void Execute()
        {
            Canvas.SetLeft(element, newLeft);
        }

        public void Undo()
        {
            Canvas.SetLeft(element, oldLeft);
        }
    }
    
}
