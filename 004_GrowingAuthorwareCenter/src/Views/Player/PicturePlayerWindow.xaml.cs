/*
 * Window showing one picture through the image element's GImageUrl, sized to 80 percent of the
 * primary screen and centred once loaded, and draggable with the left mouse button. Play accepts
 * only an existing local file path, PlayImage sets any non-empty string, and SetRotateAngle turns
 * the picture through the image's RotateTransform.
 */
using Growing.AuthorwareCore.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Interop;
using System.IO;

namespace Growing.AuthorwareCenter.Views.Player
{
    /// <summary>
    /// PicturePlayerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PicturePlayerWindow : Window
    {
        public PicturePlayerWindow()
        {
            InitializeComponent();
            this.MouseDown += PicturePlayerWindow_MouseDown;
            this.Loaded += PicturePlayerWindow_Loaded;
        }

        private void PicturePlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Example: on a 1920×1080 screen the window becomes 1536×864, at Left 192 and Top 108.
            this.Width = SystemParameters.PrimaryScreenWidth*0.8;
            this.Height = SystemParameters.PrimaryScreenHeight *0.8;
            Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
        }
        
        private void PicturePlayerWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, so this check keeps other buttons
            // from calling it.
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        public void Play(string iUrl)
        {
            if (string.IsNullOrEmpty(iUrl))
            {
                return;
            }
            // A null, empty or missing path leaves the current picture unchanged.
            if (!File.Exists(iUrl))
            {
                return;
            }
            image.GImageUrl = iUrl;
        }

        /// <summary>
        /// Shows a picture by its web address or file path (the share library's photo player form the plug-ins call).
        /// </summary>
        public void PlayImage(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                image.GImageUrl = url;
            }
        }

        public void SetRotateAngle(double angle)
        {
            // The image's RenderTransform must already be a RotateTransform; otherwise the cast
            // yields null and setting Angle throws.
            var rotateTransform = this.image.RenderTransform as RotateTransform;
            rotateTransform.Angle = angle;
        }
    }
}
