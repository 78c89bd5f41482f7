/*
 * Records a change to one named shape property and replays it with a switch on that name. Fill,
 * Stroke, StrokeDashArray and StrokeThickness are handled, and any other name makes Execute and
 * Undo do nothing.
 */
using System.Windows.Media;
using Growing.Authorware.Elements;

namespace Growing.Authorware.Commands
{
    public class ShapeElementPropertyChangedCommand : IGrowingCommand
    {
        private ShapeElement element;
        private object oldValue;
        private object newValue;
        private string propertyName;

        /// <summary>
        /// The values are stored as plain objects and only cast when replayed.
        /// </summary>
        public ShapeElementPropertyChangedCommand( ShapeElement el,string pName,object oValue, object nValue)
        {
            element = el;
            propertyName = pName;
            oldValue = oValue;
            newValue = nValue;
        }

        public void Execute()
        {
            switch (propertyName)
            {
                // Brushes and dash arrays use as, so a value of another type sets the property to
                // null. StrokeThickness uses an unboxing cast and needs a boxed double.
                case "Fill":
                    element.Fill = newValue as Brush;
                    break;
                case "Stroke":
                    element.Stroke = newValue as Brush;
                    break;
                case "StrokeDashArray":
                    element.StrokeDashArray = newValue as DoubleCollection;
                    break;
                case "StrokeThickness":
                    element.StrokeThickness = (double)newValue;
                    break;
                // Unknown property names are ignored here and in Undo.
                default:
                    break;
            }
        }

        public void Undo()
        {
            switch (propertyName)
            {
                case "Fill":
                    element.Fill = oldValue as Brush;
                    break;
                case "Stroke":
                    element.Stroke = oldValue as Brush;
                    break;
                case "StrokeDashArray":
                    element.StrokeDashArray = oldValue as DoubleCollection;
                    break;
                case "StrokeThickness":
                    element.StrokeThickness = (double)oldValue;
                    break;
                default:
                    break;
            }
        }
    }
}
