/*
 * Turns a hue into a color through ColorUtils.ConvertHsvToRgb with the other two components at 1;
 * ConvertBack throws, so bindings must be one-way.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Growing.AuthorwareCenter.Controls
{
    public class HueToColorConverter : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs a boxed double: a bound int or null throws.
            return ColorUtils.ConvertHsvToRgb((double)value, 1, 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
