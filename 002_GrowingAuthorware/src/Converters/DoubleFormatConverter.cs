/*
 * Rounds a bound double to the nearest whole number using Math.Round's default to-even midpoint
 * rule, so 2.5 gives 2. ConvertBack always returns null.
 */
using System;
using System.Windows.Data;

namespace Growing.Authorware.Converters
{
    public class DoubleFormatConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Math.Round((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
