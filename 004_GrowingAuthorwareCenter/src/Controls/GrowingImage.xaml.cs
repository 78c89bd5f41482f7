/*
 * Wraps PART_Image, whose picture is loaded off the UI thread. On Loaded, and on each later
 * GImageUrl change, it attaches a fresh ImageQueueInfo through ImageDecoder.SetSource, and that
 * call queues the load. The ImageQueueInfo carries the URL and DecodePixelWidth. Stretch is copied
 * onto PART_Image whenever it changes. DecodePixelWidth is read only when a load is queued, so
 * changing it alone does not reload the picture.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore;

namespace Growing.AuthorwareCenter.Controls
{
    /// <summary>
    /// 图片展示控件
    /// </summary>
    public partial class GrowingImage : UserControl
    {
        public GrowingImage()
        {
            this.InitializeComponent();
            // Loading waits for Loaded, and the URL callback below ignores changes made before
            // then, so a URL set in XAML is queued once, from here.
            this.Loaded += new RoutedEventHandler(GrowingImage_Loaded);
        }

        void GrowingImage_Loaded(object sender, RoutedEventArgs e)
        {
            // A new ImageQueueInfo object always differs from the attached one, so the change
            // callback fires and queues even when the URL is unchanged. This happens, for example,
            // when Loaded fires again after the control is re-added to the tree.
            ImageDecoder.SetSource(PART_Image, new ImageQueueInfo()
            {
                image = this.PART_Image,
                url = this.GImageUrl,
                decodePixelWidth = this.DecodePixelWidth
            });
        }

        #region 图片拉伸方式
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(GrowingImage),
            new PropertyMetadata(Stretch.Uniform, new PropertyChangedCallback(StretchPropertyChanged)));
        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }
        /// <summary>
        /// Runs only when Stretch actually changes value, so the Uniform default itself is never
        /// pushed onto PART_Image here.
        /// </summary>
        private static void StretchPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GrowingImage growingImage = d as GrowingImage;
            if (growingImage == null)
            {
                return;
            }
            Stretch stretch = (Stretch)e.NewValue;

            growingImage.PART_Image.Stretch = stretch;
        }
        #endregion

        #region 图片加载前默认的图片
        public static readonly DependencyProperty DefaultSourceProperty =
            DependencyProperty.Register("DefaultSource", typeof(ImageSource), typeof(GrowingImage),
            new PropertyMetadata(null));
        public ImageSource DefaultSource
        {
            get { return (ImageSource)GetValue(DefaultSourceProperty); }
            set { SetValue(DefaultSourceProperty, value); }
        }
        #endregion

        #region 图片URL
        public static readonly DependencyProperty GImageUrlProperty =
            DependencyProperty.Register("GImageUrl", typeof(string), typeof(GrowingImage),
            new PropertyMetadata(new PropertyChangedCallback(GImageUrlPropertyChanged)));
        public string GImageUrl
        {
            get { return (string)GetValue(GImageUrlProperty); }
            set { SetValue(GImageUrlProperty, value); }
        }
        private static void GImageUrlPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            GrowingImage growingImage = obj as GrowingImage;
            if (growingImage == null)
            {
                return;
            }
            // Before Loaded, the Loaded handler queues the current URL itself, so queueing here as
            // well would load the same picture twice.
            if (!growingImage.IsLoaded)
            {
                return;
            }
            // ImageQueue.Queue drops a null or empty URL, but the new info still replaces the
            // attached one. A load still in flight for the old URL then no longer matches and is
            // discarded, so the previous picture stays shown.
            string newUrl = (string)e.NewValue;
            ImageDecoder.SetSource(growingImage.PART_Image, new ImageQueueInfo()
            {
                image = growingImage.PART_Image,
                url = newUrl,
                decodePixelWidth = growingImage.DecodePixelWidth
            });
        }
        #endregion

        #region 缓存图片的宽度
        public static readonly DependencyProperty DecodePixelWidthProperty =
            DependencyProperty.Register("DecodePixelWidth", typeof(int), typeof(GrowingImage),
            new PropertyMetadata(0));
        public int DecodePixelWidth
        {
            get { return (int)GetValue(DecodePixelWidthProperty); }
            set { SetValue(DecodePixelWidthProperty, value); }
        }
        #endregion
    }
}
