/*
 * Records a resize as the element's whole bounds, where the Rect holds Canvas position and size,
 * so one step restores both. Example: going from (10,20,100,50) to (0,20,110,50) moves Left from
 * 10 to 0 and Width from 100 to 110 on Execute, and Undo reverses both.
 */
using System.Windows;
using System.Windows.Controls;
using Growing.Authorware.Elements;

namespace Growing.Authorware.Commands
{
    public  class ElementSizeChangedCommand:IGrowingCommand
    {
        private Element element;
        private Rect oldSize;
        private Rect newSize;

        public ElementSizeChangedCommand(Element el, object oldSize, object newSize)
        {
            element = el;
            this.oldSize = (Rect)oldSize;
            this.newSize = (Rect)newSize;

        }

        public void Execute()
        {
            Canvas.SetLeft(element, newSize.Left);
            Canvas.SetTop(element, newSize.Top);
            element.Width = newSize.Width;
            element.Height = newSize.Height;
        }

        public void Undo()
        {
            Canvas.SetLeft(element, oldSize.Left);
            Canvas.SetTop(element, oldSize.Top);
            element.Width = oldSize.Width;
            element.Height = oldSize.Height;
        }
    }
}
