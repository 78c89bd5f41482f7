/*
 * Code-behind for a window listing record images: the close button closes it, and each delete
 * button passes the RecordFileModel stored in its Tag to DeleteImaged, which the owner must assign
 * before a delete is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Growing.AuthorwareCenter.Models;

namespace Growing.AuthorwareCenter.Views.Camera
{
    /// <summary>
    /// ImageListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageListWindow
    {
        public ImageListWindow()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public delegate void DeleteImagedHandler(RecordFileModel filePath);

        public DeleteImagedHandler DeleteImaged;
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var imagePath = ((Controls.GrowingButton)sender).Tag as RecordFileModel;
            DeleteImaged(imagePath);
        }
    }
}
