// Stand-in for the platform's class album plug-in (outside assembly IxroVo.ClassAlbumPlugin, opened by the shell's LoadPlugins and
// LoadSharePlugins): an empty album page and an empty upload window with its view model, since the album service is not in the repo.
using System.Windows;
using System.Windows.Controls;

namespace IxroVo.ClassAlbumPlugin.ViewModels
{
    public class UploadAlbumViewModel
    {
        /// <summary>What is uploaded: 1 pictures, 2 videos.</summary>
        public int Type { get; set; }
    }
}

namespace IxroVo.ClassAlbumPlugin.Views
{
    /// <summary>Class album page ("ClassAlbum" in LoadPlugins).</summary>
    public class UCClassAlbum : UserControl
    {
    }

    /// <summary>Album upload window ("UploadImage"/"UploadVideo" in LoadSharePlugins; DataContext an UploadAlbumViewModel).</summary>
    public class UploadAlbumWindow : Window
    {
    }
}
