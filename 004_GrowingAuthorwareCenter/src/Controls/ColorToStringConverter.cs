/*
 * Turns a WPF Color into display text for bindings. The converter passes the color to ColorNames,
 * whose table is built once by reflection over every public static property of Colors. A color
 * with no entry in the table comes back as hex text. Conversion runs one way only.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Growing.AuthorwareCenter.Controls
{
    //从WPF颜色值变成字符串显示
    [ValueConversion(typeof(System.Windows.Media.Color), typeof(string))]
    public class ColorToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing assumes the bound value is a Color, so null or any other type throws here.
            Color colorToSeek = (Color)value;

            return ColorNames.GetColorName(colorToSeek);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public static class ColorNames
    {
        static Dictionary<Color, string> colorNames = new Dictionary<Color, string>();

        static ColorNames()
        {
            FillColorNames();
        }

        public static string GetColorName(Color colorToSeek)
        {
            if (colorNames.ContainsKey(colorToSeek))
            {
                return colorNames[colorToSeek];
            }
            else
            {
                // A color with no name comes back as Color.ToString(); for example, opaque R=1,
                // G=2, B=3 gives "#FF010203".
                return colorToSeek.ToString();
            }
        }

        public static void FillColorNames()
        {
            foreach (PropertyInfo property in typeof(Colors).GetProperties())
            {
                string name = property.Name;

                Color color = (Color)property.GetValue(null, null);

                // Add throws on a duplicate key, and Aqua and Fuchsia share their values with Cyan
                // and Magenta. Nudging one channel by one gives each a distinct key, so the exact
                // shared value reads as Cyan or Magenta.
                if (name == "Aqua")
                {
                    color.R++;
                }
                else if (name == "Fuchsia")
                {
                    color.G++;
                }

                colorNames.Add(color, name);
            }
        }
    }
}
