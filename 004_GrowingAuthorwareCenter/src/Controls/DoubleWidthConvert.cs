/*
 * WPF binding converter that halves a number on its way to the target and doubles it back; a null
 * source gives NaN.
 */
using System;
using System.Windows.Data;

namespace Growing.AuthorwareCenter.Controls
{
    public class DoubleWidthConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return double.NaN;
            }
            // double.Parse uses the current thread culture, not the culture argument, so "300"
            // becomes 150.
            return double.Parse(value.ToString()) / 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return double.Parse(value.ToString()) * 2;
        }
    }
}
