/*
 * Records a rotation: Execute and Undo set the Angle of the element's RenderTransform to the new
 * or old value. This expects that transform to be a RotateTransform; RotateThumb sets one on any
 * element it rotates that lacks one.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Growing.Authorware.Elements;

namespace Growing.Authorware.Commands
{
    public  class ElementRotatedCommand:IGrowingCommand
    {
        private Element element;
        private double oldValue;
        private double newValue;

        public ElementRotatedCommand(Element el, object oldValue, object newValue)
        {
            element = el;
            this.oldValue = (double)oldValue;
            this.newValue = (double)newValue;
        }

        public void Execute()
        {
            (element.RenderTransform as RotateTransform).Angle = newValue;
        }

        public void Undo()
        {
            (element.RenderTransform as RotateTransform).Angle = oldValue;
        }
    }
}
