/*
 * Extends the WPF RadioButton with dependency properties for images, brushes and text settings,
 * named for the normal, hot, disabled, checked and checked-hot states, plus image size, spacing,
 * orientation and corner radius. The class has no drawing or state logic of its own: it only
 * stores these values. The static constructor points WPF at a default style keyed by this type,
 * and the template that style supplies is what reads them. Each value is a public static
 * DependencyProperty field with a CLR wrapper that forwards to GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Growing.AuthorwareCenter.Controls
{
   /// <summary>
   /// Derives from RadioButton, not from GrowingToggleButton, so every property here is a separate
   /// registration owned by this type, even where the toggle button declares one with the same
   /// name; changing a default here leaves the toggle button unchanged.
   /// </summary>
   public class GrowingRadioButton : RadioButton
    {
     #region 依赖属性
        /// <summary>
        /// 常规状态图片属性
        /// </summary>
        public static readonly DependencyProperty GImageSourceProperty =
            DependencyProperty.Register("GImageSource",typeof(ImageSource),typeof(GrowingRadioButton),
            new FrameworkPropertyMetadata(null));
        /// <summary>
        /// The wrapper only forwards to the property system; XAML, bindings, styles and animations
        /// write the value directly and skip this setter, so any logic added to it would not run
        /// for them.
        /// </summary>
        public ImageSource GImageSource
        {
         // The cast cannot meet a wrong type, because SetValue rejects anything that is not an
         // ImageSource; with the null default the getter simply returns null.
         get { return (ImageSource)GetValue(GImageSourceProperty); }
         set { SetValue(GImageSourceProperty, value);  }
        }

         /// <summary>
         /// 鼠标悬停图片属性
         /// </summary>
        public static readonly DependencyProperty GHotImageSourceProperty =
             DependencyProperty.Register("GHotImageSource",typeof(ImageSource),typeof(GrowingRadioButton),
             new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Registered with a null default like GImageSource, and nothing in this class substitutes
        /// the normal image when it is left unset.
        /// </summary>
        public ImageSource GHotImageSource
        {
         get { return (ImageSource)GetValue(GHotImageSourceProperty); }
         set { SetValue(GHotImageSourceProperty, value); }
        }
        /// <summary>
        /// 禁用状态图片属性
        /// </summary>
        public static readonly DependencyProperty GDisableImageSourceProperty =
             DependencyProperty.Register("GDisableImageSource", typeof(ImageSource), typeof(GrowingRadioButton));
        /// <summary>
        /// Registered without metadata, so its default is null, the default for a reference type;
        /// the two checked image properties below are registered the same way.
        /// </summary>
        public ImageSource GDisableImageSource
        {
            get { return (ImageSource)GetValue(GDisableImageSourceProperty); }
            set { SetValue(GDisableImageSourceProperty, value); }
        }

        /// <summary>
        /// Image named for the checked state; with no metadata given, it reads as null until
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty GCheckedImageSourceProperty =
             DependencyProperty.Register("GCheckedImageSource", typeof(ImageSource), typeof(GrowingRadioButton));
        public ImageSource GCheckedImageSource
        {
            get { return (ImageSource)GetValue(GCheckedImageSourceProperty); }
            set { SetValue(GCheckedImageSourceProperty, value); }
        }

        /// <summary>
        /// Named for the checked and hot states together; also null by default.
        /// </summary>
        public static readonly DependencyProperty GCheckedHotImageSourceProperty =
             DependencyProperty.Register("GCheckedHotImageSource", typeof(ImageSource), typeof(GrowingRadioButton));
        public ImageSource GCheckedHotImageSource
        {
            get { return (ImageSource)GetValue(GCheckedHotImageSourceProperty); }
            set { SetValue(GCheckedHotImageSourceProperty, value); }
        }




        /// <summary>
        /// 图片的宽度属性
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(GrowingRadioButton),
            new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// Defaults to double.NaN rather than 0; WPF layout reads NaN as an automatic size, so an
        /// element whose Width is bound to this keeps its natural size, while 0 would make it zero
        /// wide.
        /// </summary>
        public double ImageWidth
        {
            // Because the default is NaN, code that compares this value with == gets false even
            // against NaN and must use double.IsNaN to detect the unset case.
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// 图片的高度属性
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(GrowingRadioButton),
            new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// Same NaN default as ImageWidth, so width and height can be left automatic independently
        /// of each other.
        /// </summary>
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// 间隔属性
        /// </summary>
        public static readonly DependencyProperty SpaceMarginProperty =
            DependencyProperty.Register("SpaceMargin", typeof(Thickness), typeof(GrowingRadioButton),
            new FrameworkPropertyMetadata(default(Thickness)));

        /// <summary>
        /// default(Thickness) is zero on all four sides, so this adds no spacing until a margin is
        /// assigned.
        /// </summary>
        public Thickness SpaceMargin
        {
            get { return (Thickness)GetValue(SpaceMarginProperty); }
            set { SetValue(SpaceMarginProperty, value); }
        }


        #region Orientation 排列方向
        //排列方向
        public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register("Orientation", typeof(Orientation), typeof(GrowingRadioButton),
        new FrameworkPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Defaults to Orientation.Horizontal; the class never reads it itself, it only holds the
        /// value for the style's template.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        #endregion

        #region TextDecorations

        /// <summary>
        /// Registered with no metadata, so the default is null, meaning no decorations, not an
        /// empty collection.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(GrowingRadioButton));

        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        #endregion

        #region TextTrimming
        /// <summary>
        /// Uses PropertyMetadata with TextTrimming.None, so the stored default asks for no
        /// trimming.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.Register("TextTrimming", typeof(TextTrimming), typeof(GrowingRadioButton),
            new PropertyMetadata(TextTrimming.None));

        public TextTrimming TextTrimming
        {
            get { return (TextTrimming)GetValue(TextTrimmingProperty); }
            set { SetValue(TextTrimmingProperty, value); }
        }
        #endregion


        /// <summary>
        /// Defaults to TextWrapping.NoWrap, so the stored default asks for text on a single line.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(GrowingRadioButton),
            new PropertyMetadata(TextWrapping.NoWrap));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Brush defaults are the shared Brushes instances, which are frozen; WPF rejects a default
        /// value that is an unfrozen Freezable, so a newly created brush used here would have to be
        /// frozen first.
        /// </summary>
        public static readonly DependencyProperty GHotBackgroundProperty =
            DependencyProperty.Register("GHotBackground", typeof(Brush), typeof(GrowingRadioButton),
            new PropertyMetadata(Brushes.Transparent));

        public Brush GHotBackground
        {
            get { return (Brush)GetValue(GHotBackgroundProperty); }
            set { SetValue(GHotBackgroundProperty, value); }
        }

        /// <summary>
        /// Transparent by default, like the hot and checked-hot backgrounds, so it adds no visible
        /// color until assigned.
        /// </summary>
        public static readonly DependencyProperty GCheckedBackgroundProperty =
            DependencyProperty.Register("GCheckedBackground", typeof(Brush), typeof(GrowingRadioButton),
            new PropertyMetadata(Brushes.Transparent));

        public Brush GCheckedBackground
        {
            get { return (Brush)GetValue(GCheckedBackgroundProperty); }
            set { SetValue(GCheckedBackgroundProperty, value); }
        }

        public static readonly DependencyProperty GCheckedHotBackgroundProperty =
            DependencyProperty.Register("GCheckedHotBackground", typeof(Brush), typeof(GrowingRadioButton),
            new PropertyMetadata(Brushes.Transparent));

        public Brush GCheckedHotBackground
        {
            get { return (Brush)GetValue(GCheckedHotBackgroundProperty); }
            set { SetValue(GCheckedHotBackgroundProperty, value); }
        }


        /// <summary>
        /// The only background here with a visible default, LightGray, which goes with the Gray
        /// disabled foreground below.
        /// </summary>
        public static readonly DependencyProperty GDisableBackgroundProperty =
           DependencyProperty.Register("GDisableBackground", typeof(Brush), typeof(GrowingRadioButton),
           new PropertyMetadata(Brushes.LightGray));

        public Brush GDisableBackground
        {
            get { return (Brush)GetValue(GDisableBackgroundProperty); }
            set { SetValue(GDisableBackgroundProperty, value); }
        }
         
        /// <summary>
        /// Defaults to Black rather than Transparent, unlike the hot background and hot border
        /// brush.
        /// </summary>
        public static readonly DependencyProperty GHotForegroundProperty =
            DependencyProperty.Register("GHotForeground", typeof(Brush), typeof(GrowingRadioButton),
            new PropertyMetadata(Brushes.Black));

        public Brush GHotForeground
        {
            get { return (Brush)GetValue(GHotForegroundProperty); }
            set { SetValue(GHotForegroundProperty, value); }
        }

        public static readonly DependencyProperty GDisableForegroundProperty =
            DependencyProperty.Register("GDisableForeground", typeof(Brush), typeof(GrowingRadioButton),
            new PropertyMetadata(Brushes.Gray));

        public Brush GDisableForeground
        {
            get { return (Brush)GetValue(GDisableForegroundProperty); }
            set { SetValue(GDisableForegroundProperty, value); }
        }


        /// <summary>
        /// Transparent by default, the same as GDisableBorderBrush below.
        /// </summary>
        public static readonly DependencyProperty GHotBorderBrushProperty =
            DependencyProperty.Register("GHotBorderBrush", typeof(Brush), typeof(GrowingRadioButton),
            new PropertyMetadata(Brushes.Transparent));

        public Brush GHotBorderBrush
        {
            get { return (Brush)GetValue(GHotBorderBrushProperty); }
            set { SetValue(GHotBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty GDisableBorderBrushProperty =
            DependencyProperty.Register("GDisableBorderBrush", typeof(Brush), typeof(GrowingRadioButton),
            new PropertyMetadata(Brushes.Transparent));

        public Brush GDisableBorderBrush
        {
            get { return (Brush)GetValue(GDisableBorderBrushProperty); }
            set { SetValue(GDisableBorderBrushProperty, value); }
        }
        #region CornerRadius 可设置按钮的边缘弧度
        /// <summary>
        /// default(CornerRadius) is zero on every corner, which gives square corners wherever the
        /// template applies it.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(GrowingRadioButton),
            new PropertyMetadata(default(CornerRadius)));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        #endregion

        #region 可执行属性文本
        /// <summary>
        /// 无图片可执行属性 文本
        /// </summary>
        public static readonly DependencyProperty TextProperty =
           DependencyProperty.Register("Text", typeof(string), typeof(GrowingRadioButton),
           new PropertyMetadata(string.Empty));

        /// <summary>
        /// A property separate from the inherited Content; it defaults to string.Empty rather than
        /// null, so anything bound to it reads an empty string before a value is set.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        #region Effect
        /// <summary>
        /// Null by default, meaning no effect; Effect is a Freezable, so an assigned effect is
        /// bound by the same threading rules as the brushes.
        /// </summary>
        public static readonly DependencyProperty GTextEffectProperty =
            DependencyProperty.Register("GTextEffect", typeof(Effect), typeof(GrowingRadioButton),
            new PropertyMetadata(null));

        public Effect GTextEffect
        {
            get { return (Effect)GetValue(GTextEffectProperty); }
            set { SetValue(GTextEffectProperty, value); }
        }
        #endregion


        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        static GrowingRadioButton()
        {
            // Overriding DefaultStyleKey makes WPF look up the theme style keyed by
            // GrowingRadioButton instead of RadioButton's; without it the control would render
            // with the plain RadioButton template, which reads none of the properties above. Being
            // in the static constructor, it runs once, before the first instance is created.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GrowingRadioButton),
                new FrameworkPropertyMetadata(typeof(GrowingRadioButton)));
        }
        
        
    }
}
