/*
 * Defines a Button subclass with three dependency properties (a normal image, a hover image and a
 * text), plus empty TextBox and ProgressBar subclasses. The static constructor points the button's
 * default style key at its own type, so WPF looks up the theme style written for it instead of
 * Button's.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Growing.AuthorwareCenter.Controls
{
    /// <summary>
    /// A Button holding the same image and text properties as GrowingToggleButton; its default
    /// style in Themes/Generic.xaml shows them.
    /// </summary>
    public class GrowingButton : Button
    {
        /// <summary>
        /// Registered with a null default, so a button shows no image until GImageSource is set or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty GImageSourceProperty =
            DependencyProperty.Register("GImageSource", typeof(ImageSource), typeof(GrowingButton), new FrameworkPropertyMetadata(null));

        public ImageSource GImageSource
        {
            get { return (ImageSource)GetValue(GImageSourceProperty); }
            set { SetValue(GImageSourceProperty, value); }
        }

        /// <summary>
        /// Also null by default; it is registered exactly like GImageSource.
        /// </summary>
        public static readonly DependencyProperty GHotImageSourceProperty =
            DependencyProperty.Register("GHotImageSource", typeof(ImageSource), typeof(GrowingButton), new FrameworkPropertyMetadata(null));

        public ImageSource GHotImageSource
        {
            get { return (ImageSource)GetValue(GHotImageSourceProperty); }
            set { SetValue(GHotImageSourceProperty, value); }
        }

        /// <summary>
        /// Defaults to string.Empty rather than null, so a binding to Text reads an empty string
        /// when nothing was set.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(GrowingButton), new FrameworkPropertyMetadata(string.Empty));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        static GrowingButton()
        {
            // Without this override the control keeps Button's default style, and no template ever
            // displays GImageSource, GHotImageSource or Text.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GrowingButton), new FrameworkPropertyMetadata(typeof(GrowingButton)));
        }
    }

    /// <summary>
    /// A TextBox; Themes/Generic.xaml holds its style.
    /// </summary>
    public class GrowingTextBox : TextBox
    {
    }

    /// <summary>
    /// A ProgressBar; Themes/Generic.xaml holds its style.
    /// </summary>
    public class GrowingProgressBar : ProgressBar
    {
    }
}
