/*
 * A text element drawn over a shape geometry with fill and stroke, edited in place through a
 * TextBox from its template, and carrying optional audio. Editing starts on a mouse double-click
 * or on two touches less than 300 ms apart, unless the element is locked or read-only. The drag
 * thumb is hidden, the TextBox gets focus and the caret goes to the end; when the TextBox loses
 * keyboard focus, the thumb shows again. Setting Text measures it with the element's font and
 * fills in Width and Height only where they are still zero or unset. Audio works through a toggle
 * and a media part: checked plays, unchecked stops, and the end of the media unchecks the toggle.
 */
namespace Growing.Authorware.Elements
{
    using Growing.Authorware.Controls;
    using Growing.Authorware.Core;
    using Growing.Authorware.Slides;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// The template must supply all four named parts; OnApplyTemplate and the editing handlers use
    /// them directly.
    /// </summary>
    [TemplatePart(Name="PART_TextBox", Type=typeof(System.Windows.Controls.TextBox)), TemplatePart(Name="PART_PlayButton", Type=typeof(System.Windows.Controls.Primitives.ToggleButton)), TemplatePart(Name="PART_Media", Type=typeof(System.Windows.Controls.MediaElement)), TemplatePart(Name="PART_DragThumb", Type=typeof(DragThumb))]
    public class RichTextElement : Element
    {
        /// <summary>
        /// Timestamp of the last touch that did not start editing; it starts at 0.
        /// </summary>
        private int lastTouchTimestamp;
        private TextBox PART_TextBox;
        private ToggleButton PART_PlayButton;
        private MediaElement PART_Media;
        private DragThumb PART_DragThumb;
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(RichTextElement), new PropertyMetadata(null, null));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(RichTextElement), new PropertyMetadata(Brushes.LightBlue, null));
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(RichTextElement), new PropertyMetadata(Brushes.Blue, null));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(RichTextElement), new PropertyMetadata(1.0, null));
        /// <summary>
        /// The only property here with a change callback; it sizes an unsized element to its text.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RichTextElement), new PropertyMetadata(string.Empty, new PropertyChangedCallback(RichTextElement.TextPropertyChangedCallback)));
        /// <summary>
        /// Text is centred unless set otherwise.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(System.Windows.TextAlignment), typeof(RichTextElement), new PropertyMetadata(System.Windows.TextAlignment.Center));
        public static readonly DependencyProperty TextDecorationsProperty = DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(RichTextElement), new PropertyMetadata(null, null));
        /// <summary>
        /// Defaults to Local here, unlike ImageElement's System.
        /// </summary>
        public static readonly DependencyProperty SourceTypeProperty = DependencyProperty.Register("SourceType", typeof(SourceTypes), typeof(RichTextElement), new PropertyMetadata(SourceTypes.Local));
        public static readonly DependencyProperty AudioFilePathProperty = DependencyProperty.Register("AudioFilePath", typeof(string), typeof(RichTextElement), new PropertyMetadata(string.Empty));

        public RichTextElement() : this(Guid.NewGuid().ToString())
        {
        }

        /// <summary>
        /// Takes the pen's brush and thickness but not its dash style.
        /// </summary>
        public RichTextElement(Brush fill, Pen pen) : this(Guid.NewGuid().ToString())
        {
            this.Fill = fill;
            this.Stroke = pen.Brush;
            this.StrokeThickness = pen.Thickness;
        }

        public RichTextElement(string id, Brush fill, Pen pen) : this(id)
        {
            this.Fill = fill;
            this.Stroke = pen.Brush;
            this.StrokeThickness = pen.Thickness;
        }

        /// <summary>
        /// Every other constructor chains here, so each instance gets the Text type and a
        /// zero-degree rotation.
        /// </summary>
        public RichTextElement(string id)
        {
            this.ID = id;
            this.ElementType = ElementTypes.Text;
            this.RenderTransform = new RotateTransform(0.0);
        }

        /// <summary>
        /// Width and Height come from the arguments, not from the geometry's bounds.
        /// </summary>
        public void DrawShape(Geometry data, double width, double height)
        {
            base.Width = width;
            base.Height = height;
            this.Data = data;
        }

        /// <summary>
        /// Replaces the geometry and paint but keeps the current size, unlike DrawShape.
        /// </summary>
        internal void ChangeShape(Geometry data, Brush fill, Brush stroke, double strokethickness)
        {
            this.Fill = fill;
            this.Stroke = stroke;
            this.StrokeThickness = strokethickness;
            this.Data = data;
        }

        /// <summary>
        /// The handler is removed before it is added, so repeated double-clicks leave one
        /// subscription; removing a handler that is not attached does nothing.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            if (!base.IsLocked && !base.IsReadOnly)
            {
                this.PART_TextBox.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.PART_TextBox_LostKeyboardFocus);
                this.PART_TextBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.PART_TextBox_LostKeyboardFocus);
                this.PART_DragThumb.Visibility = Visibility.Hidden;
                this.PART_TextBox.Focus();
                // The caret goes after the last character of Text, with nothing selected.
                this.PART_TextBox.Select(this.Text.Length, 0);
            }
            // Handled even when locked or read-only, so the double-click goes no further.
            e.Handled = true;
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            if (!base.IsLocked && !base.IsReadOnly)
            {
                // Timestamps are in milliseconds. With touches at 1000 and 1250, the gap of 250
                // starts editing and the stored stamp stays 1000. A third touch at 1400 gives a
                // gap of 400, so it only stores 1400.
                if ((e.Timestamp - this.lastTouchTimestamp) < 300)
                {
                    this.PART_TextBox.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.PART_TextBox_LostKeyboardFocus);
                    this.PART_TextBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.PART_TextBox_LostKeyboardFocus);
                    this.PART_DragThumb.Visibility = Visibility.Hidden;
                    this.PART_TextBox.Focus();
                    this.PART_TextBox.Select(this.Text.Length, 0);
                    e.Handled = true;
                }
                else
                {
                    this.lastTouchTimestamp = e.Timestamp;
                }
            }
        }

        /// <summary>
        /// Stays subscribed after firing; the double-tap and double-click paths re-add it without
        /// duplicating it.
        /// </summary>
        private void PART_TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.PART_DragThumb.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// PART_TextBox and PART_DragThumb are only stored here; the editing handlers use them
        /// later.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.PART_DragThumb = base.Template.FindName("PART_DragThumb", this) as DragThumb;
            this.PART_TextBox = base.Template.FindName("PART_TextBox", this) as TextBox;
            this.PART_Media = base.Template.FindName("PART_Media", this) as MediaElement;
            this.PART_Media.MediaEnded += new RoutedEventHandler(this.PART_Media_MediaEnded);
            this.PART_PlayButton = base.Template.FindName("PART_PlayButton", this) as ToggleButton;
            this.PART_PlayButton.Checked += new RoutedEventHandler(this.PART_PlayButton_Checked);
            this.PART_PlayButton.Unchecked += new RoutedEventHandler(this.PART_PlayButton_Unchecked);
        }

        /// <summary>
        /// Uses PART_Media directly, so the template must be applied first; the toggle's state is
        /// not changed here.
        /// </summary>
        public override void ClearAudio()
        {
            this.PART_Media.Stop();
            this.AudioFilePath = string.Empty;
            this.SourceType = SourceTypes.Local;
        }

        /// <summary>
        /// Ending playback unchecks the toggle through StopAudio, whose Unchecked handler stops the
        /// media.
        /// </summary>
        private void PART_Media_MediaEnded(object sender, RoutedEventArgs e)
        {
            this.StopAudio();
        }

        private void PART_PlayButton_Checked(object sender, RoutedEventArgs e)
        {
            this.PART_Media.Play();
        }

        private void PART_PlayButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.PART_Media.Stop();
        }

        /// <summary>
        /// Acts only when the toggle exists and is checked; unchecking it raises Unchecked, which
        /// stops the media.
        /// </summary>
        public override void StopAudio()
        {
            if ((this.PART_PlayButton != null) && ((bool) this.PART_PlayButton.IsChecked))
            {
                this.PART_PlayButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Text is measured with the element's own font family, style, weight, stretch, size and
        /// foreground.
        /// </summary>
        private static void TextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichTextElement element = d as RichTextElement;
            if (element != null)
            {
                FormattedText text = new FormattedText(element.Text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(element.FontFamily, element.FontStyle, element.FontWeight, element.FontStretch), element.FontSize, element.Foreground);
                // Width starts as NaN on a FrameworkElement, so the first non-empty text sets it
                // to the measured width including trailing spaces. Once it holds a value, later
                // text changes do not resize it.
                if (((element.Width == 0.0) || double.IsNaN(element.Width)))
                {
                    element.Width = text.WidthIncludingTrailingWhitespace;
                }
                if (((element.Height == 0.0) || double.IsNaN(element.Height)))
                {
                    // Height is filled in the same way, from the text's measured height, only
                    // while it is zero or NaN.
                    element.Height = text.Height;
                }
            }
        }

        public Geometry Data
        {
            get
            {
                return (Geometry) base.GetValue(DataProperty);
            }
            set
            {
                base.SetValue(DataProperty, value);
            }
        }

        public Brush Fill
        {
            get
            {
                return (Brush) base.GetValue(FillProperty);
            }
            set
            {
                base.SetValue(FillProperty, value);
            }
        }

        public Brush Stroke
        {
            get
            {
                return (Brush) base.GetValue(StrokeProperty);
            }
            set
            {
                base.SetValue(StrokeProperty, value);
            }
        }

        public double StrokeThickness
        {
            get
            {
                return (double) base.GetValue(StrokeThicknessProperty);
            }
            set
            {
                base.SetValue(StrokeThicknessProperty, value);
            }
        }

        public string Text
        {
            get
            {
                return (string) base.GetValue(TextProperty);
            }
            set
            {
                base.SetValue(TextProperty, value);
            }
        }

        public System.Windows.TextAlignment TextAlignment
        {
            get
            {
                return (System.Windows.TextAlignment) base.GetValue(TextAlignmentProperty);
            }
            set
            {
                base.SetValue(TextAlignmentProperty, value);
            }
        }

        public TextDecorationCollection TextDecorations
        {
            get
            {
                return (TextDecorationCollection) base.GetValue(TextDecorationsProperty);
            }
            set
            {
                base.SetValue(TextDecorationsProperty, value);
            }
        }

        public SourceTypes SourceType
        {
            get
            {
                return (SourceTypes) base.GetValue(SourceTypeProperty);
            }
            set
            {
                base.SetValue(SourceTypeProperty, value);
            }
        }

        public string AudioFilePath
        {
            get
            {
                return (string) base.GetValue(AudioFilePathProperty);
            }
            set
            {
                base.SetValue(AudioFilePathProperty, value);
            }
        }
    }
}
