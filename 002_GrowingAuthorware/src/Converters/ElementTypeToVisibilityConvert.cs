/*
 * Returns Visible for a RichTextElement or ImageElement and Collapsed for anything else, including
 * null. This lets bound UI appear only for those two element types.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Growing.Authorware.Elements;

namespace Growing.Authorware.Converters
{
    public class ElementTypeToVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be null or an Element, since any other type fails this cast.
            var vv = (Element)value;
            if (value != null)
            {
                if (value is RichTextElement || value is ImageElement)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
