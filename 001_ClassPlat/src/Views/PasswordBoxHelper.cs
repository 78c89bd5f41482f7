using System.Windows;
using System.Windows.Controls;

namespace ClassPlat.Views
{
    /// <summary>
    /// PasswordBox.Password cannot be bound; this attached property carries it both ways.
    /// The default is null so that the first bound value (often "") is a change and hooks PasswordChanged.
    /// </summary>
    public static class PasswordBoxHelper
    {
        public static readonly DependencyProperty BoundPasswordProperty =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxHelper),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBoundPasswordChanged));

        public static string GetBoundPassword(DependencyObject d)
        {
            return (string)d.GetValue(BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject d, string value)
        {
            d.SetValue(BoundPasswordProperty, value);
        }

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = d as PasswordBox;
            if (box == null)
            {
                return;
            }
            box.PasswordChanged -= Box_PasswordChanged;
            string value = (string)e.NewValue ?? string.Empty;
            if (box.Password != value)
            {
                box.Password = value;
            }
            box.PasswordChanged += Box_PasswordChanged;
        }

        private static void Box_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox box = (PasswordBox)sender;
            SetBoundPassword(box, box.Password);
        }
    }
}
