/*
 * Element for a picture that can also carry an audio clip. Setting LocalFilePath fires a callback
 * that loads the image from the file's full path into Source. The constructors set up either a
 * resource item (type Resource, IsResource true) or a material item (type Material, ServerId set
 * to the material id, IsResource false). Once the template is applied, the play toggle drives the
 * media part. Checking it plays and unchecking it stops. When the media ends, StopAudio unchecks
 * the toggle, which stops playback.
 */
namespace Growing.Authorware.Elements
{
    using Growing.Authorware.Core;
    using Growing.AuthorwareCore.Helpers;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    /// <summary>
    /// The template must supply both named parts, because OnApplyTemplate subscribes to their
    /// events directly.
    /// </summary>
    [TemplatePart(Name="PART_PlayButton", Type=typeof(System.Windows.Controls.Primitives.ToggleButton)), TemplatePart(Name="PART_Media", Type=typeof(System.Windows.Controls.MediaElement))]
    public class ImageElement : Element
    {
        private ToggleButton PART_PlayButton;
        private MediaElement PART_Media;
        /// <summary>
        /// Defaults to System here; ClearAudio resets it to Local.
        /// </summary>
        public static readonly DependencyProperty SourceTypeProperty = DependencyProperty.Register("SourceType", typeof(SourceTypes), typeof(ImageElement), new PropertyMetadata(SourceTypes.System));
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(System.Windows.Media.ImageSource), typeof(ImageElement), new PropertyMetadata(null, null));
        /// <summary>
        /// The only property here with a change callback; setting it loads the image.
        /// </summary>
        public static readonly DependencyProperty LocalFilePathProperty = DependencyProperty.Register("LocalFilePath", typeof(string), typeof(ImageElement), new PropertyMetadata(string.Empty, new PropertyChangedCallback(ImageElement.LocalFilePathPropertyChanged)));
        public static readonly DependencyProperty ServerFilePathProperty = DependencyProperty.Register("ServerFilePath", typeof(string), typeof(ImageElement), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty AudioFilePathProperty = DependencyProperty.Register("AudioFilePath", typeof(string), typeof(ImageElement), new PropertyMetadata(string.Empty));

        public ImageElement() : this(Guid.NewGuid().ToString())
        {
        }

        public ImageElement(string id)
        {
            this.ID = id;
            this.ElementType = ElementTypes.Resource;
            this.RenderTransform = new RotateTransform(0.0);
        }

        /// <summary>
        /// Chains through the id constructor first, so type and rotation are set before the paths.
        /// Assigning LocalFilePath here loads the image at once.
        /// </summary>
        public ImageElement(string id, string localFilePath, string serverFilePath, SourceTypes sourceType) : this(id)
        {
            this.LocalFilePath = localFilePath;
            this.ServerFilePath = serverFilePath;
            this.SourceType = sourceType;
            this.IsResource = true;
        }

        /// <summary>
        /// Does not chain to the id constructor; it sets ID, ServerId and the Material type itself.
        /// </summary>
        public ImageElement(string id, string materialId)
        {
            this.ID = id;
            this.ServerId = materialId;
            this.ElementType = ElementTypes.Material;
            this.RenderTransform = new RotateTransform(0.0);
        }

        /// <summary>
        /// Chains through the material constructor, then sets the paths and marks the item as not a
        /// resource.
        /// </summary>
        public ImageElement(string id, string materialId, string localFilePath, string serverFilePath, SourceTypes sourceType) : this(id, materialId)
        {
            this.LocalFilePath = localFilePath;
            this.ServerFilePath = serverFilePath;
            this.SourceType = sourceType;
            this.IsResource = false;
        }
        /// <summary>
        /// Plain auto property; it is false unless a constructor or caller sets it.
        /// </summary>
        public bool IsResource { get; set; }

        /// <summary>
        /// Stops the media part directly, clears the audio path and sets SourceType to Local; the
        /// play toggle's checked state is not changed here. It uses PART_Media, so the template
        /// must already be applied.
        /// </summary>
        public override void ClearAudio()
        {
            this.PART_Media.Stop();
            this.AudioFilePath = string.Empty;
            this.SourceType = SourceTypes.Local;
        }

        /// <summary>
        /// Null or whitespace values are ignored, so clearing the path keeps the previous Source.
        /// Path.GetFullPath resolves a relative path against the process's current directory before
        /// ImageHelper converts it.
        /// </summary>
        private static void LocalFilePathPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageElement element = d as ImageElement;
            if ((e.NewValue != null) && !string.IsNullOrWhiteSpace(e.NewValue.ToString()))
            {
                element.Source = ImageHelper.ConvertBitmapImageFromString(Path.GetFullPath(e.NewValue.ToString()));
            }
        }

        /// <summary>
        /// Each time a template is applied, the parts are looked up again and handlers are attached
        /// to the new instances.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.PART_Media = base.Template.FindName("PART_Media", this) as MediaElement;
            this.PART_Media.MediaEnded += new RoutedEventHandler(this.PART_Media_MediaEnded);
            this.PART_PlayButton = base.Template.FindName("PART_PlayButton", this) as ToggleButton;
            this.PART_PlayButton.Checked += new RoutedEventHandler(this.PART_PlayButton_Checked);
            this.PART_PlayButton.Unchecked += new RoutedEventHandler(this.PART_PlayButton_Unchecked);
        }

        /// <summary>
        /// Ending playback goes through StopAudio. The toggle is unchecked, its Unchecked handler
        /// calls Stop, and the button shows the stopped state.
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
        /// Acts only when the toggle exists and is checked. Setting IsChecked to false raises
        /// Unchecked, whose handler stops the media.
        /// </summary>
        public override void StopAudio()
        {
            if ((this.PART_PlayButton != null) && ((bool) this.PART_PlayButton.IsChecked))
            {
                this.PART_PlayButton.IsChecked = false;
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

        public ImageSource Source
        {
            get
            {
                return (ImageSource) base.GetValue(SourceProperty);
            }
            set
            {
                base.SetValue(SourceProperty, value);
            }
        }

        public string LocalFilePath
        {
            get
            {
                return (string) base.GetValue(LocalFilePathProperty);
            }
            set
            {
                base.SetValue(LocalFilePathProperty, value);
            }
        }

        public string ServerFilePath
        {
            get
            {
                return (string) base.GetValue(ServerFilePathProperty);
            }
            set
            {
                base.SetValue(ServerFilePathProperty, value);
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
