/*
 * Records a toggle of an element's ShowMaskLayer: Execute sets the new flag and Undo the old one.
 * Both values arrive as objects and are unboxed to bool in the constructor.
 */
using Growing.Authorware.Elements;

namespace Growing.Authorware.Commands
{
    public class ElementMaskLayerCommand : IGrowingCommand
    {
        private Element element;
        private bool oldValue;
        private bool newValue;

        public ElementMaskLayerCommand(Element el, object oldValue, object newValue)
        {
            element = el;
            this.oldValue = (bool)oldValue;
            this.newValue = (bool)newValue;
        }

        public void Execute()
        {
            element.ShowMaskLayer = newValue;
        }

        public void Undo()
        {
            element.ShowMaskLayer = oldValue;
        }
    }
}
