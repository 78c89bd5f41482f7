using System;
using System.Windows.Data;

namespace Growing.AuthorwareCenter.Controls
{
    /// <summary>
    /// Zero-based page index to the page number shown (index + 1); one way only.
    /// </summary>
    public class PageNumberConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value + 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
