/*
 * Offers a colour choice through a templated selector of twelve fixed swatches and through a Hue
 * property; both routes end in SelectedColor, whose change callback raises the bubbling
 * SelectedColorChanged event with the old and new colours. Moving Hue turns it into a fully
 * saturated, full-brightness colour via ColorUtils.ConvertHsvToRgb, but setting SelectedColor does
 * not update Hue back. The swatch list is wired up each time a template is applied.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Growing.AuthorwareCenter.Controls
{
    /// <summary>
    /// Picks a colour from a row of swatches or a hue slider. SelectedColorChanged is raised
    /// whenever SelectedColor changes, from the template or from code.
    /// </summary>
    [TemplatePart(Name = "PART_Colors", Type = typeof(Selector))]
    public class ColorPicker : Control
    {
        static ColorPicker()
        {
            // Makes the control look up its default style by its own type, so the template
            // supplying PART_Colors comes from the theme resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        /// <summary>
        /// Swatches offered by the template.
        /// </summary>
        public static readonly IList<Color> StandardColors = new List<Color>
        {
            Colors.Black, Colors.White, Colors.Gray, Colors.Red, Colors.Orange, Colors.Yellow,
            Colors.Green, Colors.Cyan, Colors.Blue, Colors.Purple, Colors.Magenta, Colors.Brown
        };


        /// <summary>
        /// Defaults to black and binds two-way by default, so a binding to SelectedColor writes
        /// picked colours back to its source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public static readonly DependencyProperty HueProperty =
            DependencyProperty.Register("Hue", typeof(double), typeof(ColorPicker),
            new FrameworkPropertyMetadata(0d, OnHueChanged));

        /// <summary>
        /// Hue 0..360; moving it sets SelectedColor to the full-saturation colour of that hue.
        /// </summary>
        public double Hue
        {
            get { return (double)GetValue(HueProperty); }
            set { SetValue(HueProperty, value); }
        }

        public static readonly RoutedEvent SelectedColorChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            // The callback runs only when the value actually changes, so picking the current
            // colour again raises no event.
            var args = new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent);
            picker.RaiseEvent(args);
        }

        private static void OnHueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            // Saturation and value are fixed at 1, so Hue 0 gives red (255,0,0) and Hue 120 gives
            // green (0,255,0).
            picker.SelectedColor = ColorUtils.ConvertHsvToRgb((double)e.NewValue, 1, 1);
        }

        private Selector colors;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (colors != null)
            {
                // Detaches from the previous template's selector so a re-applied template leaves
                // no handler on the old part.
                colors.SelectionChanged -= Colors_SelectionChanged;
            }
            colors = GetTemplateChild("PART_Colors") as Selector;
            if (colors != null)
            {
                colors.ItemsSource = StandardColors;
                colors.SelectionChanged += Colors_SelectionChanged;
            }
        }

        private void Colors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection leaves SelectedItem null, which fails the type test, so the
            // current colour is kept.
            if (colors.SelectedItem is Color)
            {
                SelectedColor = (Color)colors.SelectedItem;
            }
        }
    }

    public static class ColorUtils
    {
        /// <summary>
        /// HSV to RGB. h in degrees (0..360), s and v in 0..1.
        /// </summary>
        public static Color ConvertHsvToRgb(double h, double s, double v)
        {
            double r, g, b;
            if (s == 0)
            {
                r = g = b = v;
            }
            else
            {
                // Wraps any angle into 0..360 before splitting it into six 60-degree sectors, e.g.
                // -30 gives 330, then 5.5, so sector 5 with fraction 0.5.
                h = (h % 360 + 360) % 360 / 60;
                int i = (int)Math.Floor(h);
                double f = h - i;
                double p = v * (1 - s);
                double q = v * (1 - s * f);
                double t = v * (1 - s * (1 - f));
                // Each sector pins one channel at v and one at p; for 330 degrees at full s and v:
                // p 0, q 0.5, giving r 1, g 0, b 0.5 in the default branch.
                switch (i)
                {
                    case 0: r = v; g = t; b = p; break;
                    case 1: r = q; g = v; b = p; break;
                    case 2: r = p; g = v; b = t; break;
                    case 3: r = p; g = q; b = v; break;
                    case 4: r = t; g = p; b = v; break;
                    default: r = v; g = p; b = q; break;
                }
            }
            // Math.Round rounds halves to even, so 0.5 * 255 = 127.5 becomes 128.
            return Color.FromArgb(255, (byte)Math.Round(r * 255), (byte)Math.Round(g * 255), (byte)Math.Round(b * 255));
        }
    }
}
