/*
 * Shows a borderless-style image list window that can be dragged by a left-button press, closed by
 * its button, and that passes delete requests to its owner through a delegate field, using the
 * clicked button's Tag text as the argument.
 */
using System.Windows;
using System.Windows.Input;
using Growing.AuthorwareCenter.Controls;

namespace Growing.AuthorwareCenter.Views.GraffitiboardViews
{
    /// <summary>
    /// ImageListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageListWindow : Window
    {
        public ImageListWindow()
        {
            InitializeComponent();
            this.MouseDown += ImageListWindow_MouseDown;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void ImageListWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to still be held down.
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        public delegate void DeleteImagedHandler(string filePath);

        public DeleteImagedHandler DeleteImaged;

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string tag = ((GrowingButton)sender).Tag.ToString();
            // The owner must assign DeleteImaged before any delete click, because the window
            // itself removes nothing.
            DeleteImaged(tag);
        }
    }
}
