/*
 * Records a change to one named text property of a RichTextElement and replays it with a switch on
 * that name in both directions. Nine names are handled, and any other name leaves the element
 * unchanged.
 */
using System.Windows;
using System.Windows.Media;
using Growing.Authorware.Elements;

namespace Growing.Authorware.Commands
{
    public class TextElementPropertyChangedCommand : IGrowingCommand
    {
        private RichTextElement element;
        private object oldValue;
        private object newValue;
        private string propertyName;

        /// <summary>
        /// The old and new values are kept as plain objects, and their runtime type has to match
        /// what that property's case expects.
        /// </summary>
        public TextElementPropertyChangedCommand(RichTextElement el,string pName,object oValue, object nValue)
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
                // FontFamily, TextDecorations, Fill and Stroke use as, so a value of a mismatched
                // type becomes null.
                case "FontFamily":
                    element.FontFamily = newValue as FontFamily;
                    break;
                // FontSize, FontWeight, FontStyle and TextAlignment are unboxed and need boxed
                // values of exactly those types; FontSize needs a double.
                case "FontSize":
                    element.FontSize = (double)newValue;
                    break;
                // Foreground uses a direct cast, so only a SolidColorBrush or null is accepted,
                // and any other brush type throws InvalidCastException.
                case "Foreground":
                     element.Foreground=(SolidColorBrush)newValue;
                    break;
                case "FontWeight":
                    element.FontWeight = (FontWeight)newValue;
                    break;
                case "FontStyle":
                    element.FontStyle = (FontStyle)newValue;
                    break;
                case "TextDecorations":
                    element.TextDecorations = newValue as TextDecorationCollection;
                    break;
                case "TextAlignment":
                    element.TextAlignment = (TextAlignment)newValue;
                    break;
                case "Fill":
                    element.Fill = newValue as Brush;
                    break;
                case "Stroke":
                    element.Stroke = newValue as Brush;
                    break;
            }
        }

        /// <summary>
        /// Mirrors Execute using oldValue, so the same type rules apply.
        /// </summary>
        public void Undo()
        {
            switch (propertyName)
            {
                case "FontFamily":
                    element.FontFamily = oldValue as FontFamily;
                    break;
                case "FontSize":
                    element.FontSize = (double)oldValue;
                    break;
                case "Foreground":
                    element.Foreground = (SolidColorBrush)oldValue;
                    break;
                case "FontWeight":
                    element.FontWeight = (FontWeight)oldValue;
                    break;
                case "FontStyle":
                    element.FontStyle = (FontStyle)oldValue;
                    break;
                case "TextDecorations":
                    element.TextDecorations = oldValue as TextDecorationCollection;
                    break;
                case "TextAlignment":
                    element.TextAlignment = (TextAlignment)oldValue;
                    break;
                case "Fill":
                    element.Fill = oldValue as Brush;
                    break;
                case "Stroke":
                    element.Stroke = oldValue as Brush;
                    break;
            }
        }
    }
}
