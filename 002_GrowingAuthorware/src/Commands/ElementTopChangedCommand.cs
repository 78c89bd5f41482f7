/*
 * Records a change to an element's Canvas.Top: Execute sets the new value and Undo the old one.
 * Both values arrive as objects and must be boxed doubles for the constructor's unboxing.
 */
using Growing.Authorware.Elements;
using System.Windows.Controls;

namespace Growing.Authorware.Commands
{
    public class ElementTopChangedCommand : IGrowingCommand
    {
        private Element element;
        private double oldTop;
        private double newTop;

        public ElementTopChangedCommand(Element el,object oldValue,object newValue)
        {
            element = el;
            oldTop = (double)oldValue;
            newTop = (double)newValue;
        }

        public void Execute()
        {
            Canvas.SetTop(element,newTop);
        }

        public void Undo()
        {
            Canvas.SetTop(element,oldTop);
        }
    }
}
