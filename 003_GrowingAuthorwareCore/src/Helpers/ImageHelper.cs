using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// 图片帮助类
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Loads a BitmapImage from a local path or a URL; a local file is read fully into memory
        /// (OnLoad) so the file is not kept locked. Null when the source is empty or unreadable.
        /// </summary>
        public static BitmapImage ConvertBitmapImageFromString(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
                return null;
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                if (File.Exists(source))
                {
                    image.StreamSource = new MemoryStream(File.ReadAllBytes(source));
                }
                else
                {
                    image.UriSource = new Uri(source, UriKind.RelativeOrAbsolute);
                }
                image.EndInit();
                if (image.CanFreeze)
                    image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
        }
    }
}
