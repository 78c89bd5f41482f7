/*
 * Extends the WPF ToggleButton with the same set of appearance properties the radio button control
 * declares: images and brushes named for the normal, hot, checked, checked-hot and disabled
 * states, plus image size, spacing, orientation, text formatting, corner radius, text and a text
 * effect. The class has no behaviour of its own beyond storing these values. Its static
 * constructor redirects the default style key so that a theme style keyed by this type supplies
 * the template that reads them.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;


namespace Growing.AuthorwareCenter.Controls
{
   /// <summary>
   /// IsChecked on a ToggleButton can be true, false, or null when IsThreeState is set; the
   /// properties here are named only for the checked and other states, and the class does not react
   /// to any of them.
   /// </summary>
   public class GrowingToggleButton : ToggleButton
    {
        /// <summary>
        /// Adds nothing to construction; the static constructor below has already set the default
        /// style key before any instance is built.
        /// </summary>
        public GrowingToggleButton()
        {
        }

        /// <summary>
        /// Null default; the registration type ImageSource means SetValue throws for any other kind
        /// of value, so the getter's cast is always valid.
        /// </summary>
        public static readonly DependencyProperty GImageSourceProperty =
            DependencyProperty.Register("GImageSource", typeof(ImageSource), typeof(GrowingToggleButton),
            new FrameworkPropertyMetadata(null));

        public ImageSource GImageSource
        {
            // Forwards to GetValue; bindings and styles do not pass through this getter or the
            // setter below, so code added to either would be bypassed.
            get { return (ImageSource)GetValue(GImageSourceProperty); }
            set { SetValue(GImageSourceProperty, value);  }
        }

        /// <summary>
        /// Grows the hot image source property.
        /// </summary>
        public static readonly DependencyProperty GHotImageSourceProperty =
             DependencyProperty.Register("GHotImageSource", typeof(ImageSource), typeof(GrowingToggleButton),
             new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Same null default as GImageSource; nothing here falls back to the normal image when it
        /// is left unset.
        /// </summary>
        public ImageSource GHotImageSource
        {
            get { return (ImageSource)GetValue(GHotImageSourceProperty); }
            set { SetValue(GHotImageSourceProperty, value);  }
        }

        /// <summary>
        /// Grows the Checked image source property.
        /// </summary>
        public static readonly DependencyProperty GCheckedImageSourceProperty =
            DependencyProperty.Register("GCheckedImageSource", typeof(ImageSource), typeof(GrowingToggleButton));

        /// <summary>
        /// Registered without metadata, so it reads as null, the default for a reference type,
        /// until assigned.
        /// </summary>
        public ImageSource GCheckedImageSource
        {
            get { return (ImageSource)GetValue(GCheckedImageSourceProperty); }
            set { SetValue(GCheckedImageSourceProperty, value);}
        }
        /// <summary>
        /// Grows the CheckedHot image source property.
        /// </summary>
        public static readonly DependencyProperty GCheckedHotImageSourceProperty =
            DependencyProperty.Register("GCheckedHotImageSource", typeof(ImageSource), typeof(GrowingToggleButton));

        /// <summary>
        /// Named for the checked and hot states together; null by default like the other checked
        /// image.
        /// </summary>
        public ImageSource GCheckedHotImageSource
        {
            get { return (ImageSource)GetValue(GCheckedHotImageSourceProperty); }
            set { SetValue(GCheckedHotImageSourceProperty, value); }
        }
        /// <summary>
        /// Grows the Disable image source property.
        /// </summary>
        public static readonly DependencyProperty GDisableImageSourceProperty =
            DependencyProperty.Register("GDisableImageSource", typeof(ImageSource), typeof(GrowingToggleButton));

        /// <summary>
        /// Also registered with no metadata, so the disabled image is null unless set.
        /// </summary>
        public ImageSource GDisableImageSource
        {
            get { return (ImageSource)GetValue(GDisableImageSourceProperty); }
            set { SetValue(GDisableImageSourceProperty, value); }
        }

        /// <summary>
        /// Grows the image width property.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(GrowingToggleButton),
            new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// double.NaN is the default instead of 0 because WPF layout treats NaN as an automatic
        /// size; a bound Width of 0 would collapse the image instead.
        /// </summary>
        public double ImageWidth
        {
            // A NaN result means the value was never set; testing for it needs double.IsNaN,
            // because NaN == NaN is false.
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// Grows the image height property.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(GrowingToggleButton),
            new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// Shares the NaN default with ImageWidth, so each dimension can stay automatic on its own.
        /// </summary>
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }
        /// <summary>
        /// Grows the space margin property.
        /// </summary>
        public static readonly DependencyProperty SpaceMarginProperty =
            DependencyProperty.Register("SpaceMargin", typeof(Thickness), typeof(GrowingToggleButton),
            new FrameworkPropertyMetadata(default(Thickness)));

        /// <summary>
        /// default(Thickness) is zero on every side, so no spacing is added until a margin is
        /// assigned.
        /// </summary>
        public Thickness SpaceMargin
        {
            get { return (Thickness)GetValue(SpaceMarginProperty); }
            set { SetValue(SpaceMarginProperty, value); }
        }

        

        /// <summary>
        /// Horizontal by default; the value is only stored, and the class itself arranges nothing
        /// by it.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty=
        DependencyProperty.Register("Orientation",typeof(Orientation),typeof(GrowingToggleButton),
        new FrameworkPropertyMetadata(Orientation.Horizontal));
        //排列方向
        public Orientation Orientation{
        get{return (Orientation)GetValue(OrientationProperty);}
        set{SetValue(OrientationProperty,value);}
       }

        /// <summary>
        /// No metadata, so the default is null, which stands for no decorations rather than an
        /// empty collection.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty=
        DependencyProperty.Register("TextDecorations",typeof(TextDecorationCollection),typeof(GrowingToggleButton));
        public TextDecorationCollection TextDecorations{
        get{return (TextDecorationCollection)GetValue(TextDecorationsProperty);}
        set{SetValue(TextDecorationsProperty,value);}
        }

        /// <summary>
        /// TextTrimming.None as the stored default, so no trimming is requested until it is
        /// changed.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty=
        DependencyProperty.Register("TextTrimming",typeof(TextTrimming),typeof(GrowingToggleButton),
        new PropertyMetadata(TextTrimming.None));

        public TextTrimming TextTrimming
        {
            get { return (TextTrimming)GetValue(TextTrimmingProperty); }
            set { SetValue(TextTrimmingProperty, value); }
        }

        /// <summary>
        /// TextWrapping.NoWrap as the stored default, requesting a single line of text.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = 
            DependencyProperty.Register("TextWrapping",typeof(TextWrapping),typeof(GrowingToggleButton),
            new PropertyMetadata(TextWrapping.NoWrap));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Defaults come from the shared Brushes instances, which are frozen; WPF refuses an
        /// unfrozen Freezable as a default value, so a new brush placed here would need freezing
        /// first.
        /// </summary>
        public static readonly DependencyProperty GHotBackgroundProperty =
            DependencyProperty.Register("GHotBackground", typeof(Brush), typeof(GrowingToggleButton),
            new PropertyMetadata(Brushes.Transparent));

        public Brush GHotBackground
        {
            get { return (Brush)GetValue(GHotBackgroundProperty); }
            set { SetValue(GHotBackgroundProperty, value); }
        }

        /// <summary>
        /// Transparent by default, so this contributes no visible fill until a brush is assigned.
        /// </summary>
        public static readonly DependencyProperty GCheckedBackgroundProperty =
            DependencyProperty.Register("GCheckedBackground", typeof(Brush), typeof(GrowingToggleButton),
            new PropertyMetadata(Brushes.Transparent));

        public Brush GCheckedBackground
        {
            get { return (Brush)GetValue(GCheckedBackgroundProperty); }
            set { SetValue(GCheckedBackgroundProperty, value); }
        }
        
         /// <summary>
         /// Transparent like the other hot and checked backgrounds.
         /// </summary>
         public static readonly DependencyProperty GCheckedHotBackgroundProperty =
            DependencyProperty.Register("GCheckedHotBackground", typeof(Brush), typeof(GrowingToggleButton),
            new PropertyMetadata(Brushes.Transparent));

        public Brush GCheckedHotBackground
        {
            get { return (Brush)GetValue(GCheckedHotBackgroundProperty); }
            set { SetValue(GCheckedHotBackgroundProperty, value); }
        }
        

         /// <summary>
         /// The only background with a visible default, LightGray, matched by the Gray disabled
         /// foreground below.
         /// </summary>
         public static readonly DependencyProperty GDisableBackgroundProperty =
            DependencyProperty.Register("GDisableBackground", typeof(Brush), typeof(GrowingToggleButton),
            new PropertyMetadata(Brushes.LightGray));

        public Brush GDisableBackground
        {
            get { return (Brush)GetValue(GDisableBackgroundProperty); }
            set { SetValue(GDisableBackgroundProperty, value); }
        }

        /// <summary>
        /// Black by default, unlike the transparent hot background and hot border brush.
        /// </summary>
        public static readonly DependencyProperty GHotForegroundProperty=
        DependencyProperty.Register("GHotForeground",typeof(Brush),typeof(GrowingToggleButton),
        new PropertyMetadata(Brushes.Black));

        public Brush GHotForeground
        {
            get { return (Brush)GetValue(GHotForegroundProperty); }
            set { SetValue(GHotForegroundProperty, value); }
        }

         public static readonly DependencyProperty GDisableForegroundProperty=
        DependencyProperty.Register("GDisableForeground",typeof(Brush),typeof(GrowingToggleButton),
        new PropertyMetadata(Brushes.Gray));

        public Brush GDisableForeground
        {
            get { return (Brush)GetValue(GDisableForegroundProperty); }
            set { SetValue(GDisableForegroundProperty, value); }
        }

        /// <summary>
        /// Transparent by default, the same as the disabled border brush after it.
        /// </summary>
        public static readonly DependencyProperty GHotBorderBrushProperty =
        DependencyProperty.Register("GHotBorderBrush", typeof(Brush), typeof(GrowingToggleButton),
        new PropertyMetadata(Brushes.Transparent));

        public Brush GHotBorderBrush
        {
            get { return (Brush)GetValue(GHotBorderBrushProperty); }
            set { SetValue(GHotBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty GDisableBorderBrushProperty =
            DependencyProperty.Register("GDisableBorderBrush", typeof(Brush), typeof(GrowingToggleButton),
            new PropertyMetadata(Brushes.Transparent));

        public Brush GDisableBorderBrush
        {
            get { return (Brush)GetValue(GDisableBorderBrushProperty); }
            set { SetValue(GDisableBorderBrushProperty, value); }
        }

        /// <summary>
        /// default(CornerRadius) is zero on all corners, giving square corners wherever the
        /// template applies it.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(GrowingToggleButton),
            new PropertyMetadata(default(CornerRadius)));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }



        /// <summary>
        /// Grow无图片可执行属性 文本.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
           DependencyProperty.Register("Text", typeof(string), typeof(GrowingToggleButton),
           new PropertyMetadata(string.Empty));

        /// <summary>
        /// Separate from the inherited Content property; its default is string.Empty rather than
        /// null, so bound readers see an empty string before anything is set.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }


        #region Effect

        /// <summary>
        /// Null by default, meaning no effect; an assigned Effect is a Freezable and is bound by
        /// the same threading rules as the brushes.
        /// </summary>
        public static readonly DependencyProperty GTextEffectProperty =
            DependencyProperty.Register("GTextEffect", typeof(Effect), typeof(GrowingToggleButton),
            new PropertyMetadata(null));

        public Effect GTextEffect
        {
            get { return (Effect)GetValue(GTextEffectProperty); }
            set { SetValue(GTextEffectProperty, value); }
        }
        #endregion
        static GrowingToggleButton()
        {
            
            // Overriding DefaultStyleKey makes WPF look up a theme style keyed by
            // GrowingToggleButton instead of ToggleButton's; without it the base ToggleButton
            // template is used, which reads none of the properties declared here. It runs once,
            // before the first instance exists.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GrowingToggleButton),
                    new FrameworkPropertyMetadata(typeof(GrowingToggleButton)));
        }
    }
}
