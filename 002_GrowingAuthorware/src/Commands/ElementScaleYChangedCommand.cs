/*
 * Records a change to an element's ScaleY, mirroring the ScaleX command. The old and new values
 * are unboxed to double when the command is built, and Execute and Undo just assign them.
 */
using Growing.Authorware.Elements;

namespace Growing.Authorware.Commands
{
    public class ElementScaleYChangedCommand : IGrowingCommand
    {
        private Element element;
        private double oldValue;
        private double newValue;

        public ElementScaleYChangedCommand(Element el, object oldValue, object newValue)
        {
            element = el;
            this.oldValue = (double)oldValue;
            this.newValue = (double)newValue;
        }

        public void Execute()
        {
            element.ScaleY = newValue;
        }

        public void Undo()
        {
            element.ScaleY = oldValue;
        }
    }
}
