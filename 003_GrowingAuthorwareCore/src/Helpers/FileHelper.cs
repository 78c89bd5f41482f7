using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;  // For working with handles.
using System.Windows.Media.Imaging;  // For BitmapSource.
using System.Runtime.InteropServices;  // For DLLImport.

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// Builds media-library thumbnails through the Windows shell, and formats byte counts for
    /// display.
    /// </summary>
    public class FileHelper
    {
        // Creates a thumbnail with wished size.
        public static BitmapSource GetThumbnail(string fileName, int width, int height, ThumbnailOptions options)
        {
            // Starts as IntPtr.Zero so the finally block deletes a GDI handle only when GetHBitmap
            // actually returned one.
            IntPtr hBitmap = IntPtr.Zero;
            BitmapSource bitmapSource;

            try
            {
                // Get pixel information from Win32.
                hBitmap = GetHBitmap(fileName, width, height, options);

                // Transfer to BitmapSource or return null.
                using (Bitmap bitmap = GetBitmapFromHBitmap(hBitmap))
                    bitmapSource = BitmapToBitmapSource(bitmap);
                return bitmapSource;
            }
            catch (Exception)
            {
                // Any failure, whether a bad path, a shell error or a conversion error, yields
                // null rather than an exception, so callers must handle a null thumbnail.
                return null;
            }
            finally
            {
                // Always release the used memory.
                if (hBitmap != IntPtr.Zero)
                {
                    DeleteObject(hBitmap);
                }
            }
        }

        /// <summary>
        /// Interface id passed to SHCreateItemFromParsingName; the returned object is then cast to
        /// IShellItemImageFactory.
        /// </summary>
        const string IShellItem2Guid = "7E9FB0D3-919F-4307-AB2E-9B1860310C93";
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int SHCreateItemFromParsingName(
         [MarshalAs(UnmanagedType.LPWStr)] string path,
         IntPtr pbc,
         ref Guid riid,
         [MarshalAs(UnmanagedType.Interface)] out IShellItem shellItem);

        [DllImport("gdi32", EntryPoint = "DeleteObject")]

        private static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// Gets a thumbnail from win32 in form of a handle.
        /// </summary>
        /// <param name="fileName">The file name of a file where a thumbnail is created from.</param>
        /// <param name="width">The width of the requested thumbnail.</param>
        /// <param name="height">The height of the requested thumbnail.</param>
        /// <param name="options">The options for the requested thumbnail.</param>
        /// <returns>The thumbnail as native handle.</returns>
        static IntPtr GetHBitmap(string fileName, int width, int height, ThumbnailOptions options)
        {
            IShellItem nativeShellItem;
            Guid shellItem2Guid = new Guid(IShellItem2Guid);
            // A nonzero HRESULT means the path could not be parsed into a shell item; it is
            // rethrown and becomes null in GetThumbnail.
            int retCode = SHCreateItemFromParsingName(fileName, IntPtr.Zero, ref shellItem2Guid, out nativeShellItem);

            if (retCode != 0)
                throw Marshal.GetExceptionForHR(retCode);

            // Define our desired image size.
            NativeSize nativeSize = new NativeSize();
            nativeSize.Width = width;
            nativeSize.Height = height;

            IntPtr hBitmap;
            // The size is a request; the shell may return a bitmap of different dimensions.
            HResult hr = ((IShellItemImageFactory)nativeShellItem).GetImage(nativeSize, options, out hBitmap);

            // If the image can't be extracted, try to extract an icon then.
            if (hr != HResult.Ok)
            {
                // Try to get the icon instead.
                hr = ((IShellItemImageFactory)nativeShellItem).GetImage(nativeSize, ThumbnailOptions.IconOnly, out hBitmap);
            }

            // Free memory.
            Marshal.ReleaseComObject(nativeShellItem);

            // Handle ownership passes to the caller, which must free it with DeleteObject.
            // GetThumbnail does this in its finally block.
            if (hr == HResult.Ok)
            {
                return hBitmap;
            }

            // Reached only when both the thumbnail and the icon-only request failed.
            throw Marshal.GetExceptionForHR((int)hr);
        }

        /// <summary>
        /// Converts a GDI Bitmap to a BitmapSource.
        /// </summary>
        /// <param name="bitmap">The GDI Bitmap.</param>
        /// <returns>A BitmapSource.</returns>
        private static BitmapSource BitmapToBitmapSource(Bitmap bitmap)
        {

            // GetHbitmap creates a second GDI handle, separate from the bitmap, so it must be
            // deleted after the copy.
            IntPtr hBitmap = bitmap.GetHbitmap();
            BitmapSource retval;

            // CreateBitmapSourceFromHBitmap copies the pixels, which is why the handle can be
            // deleted straight after.
            retval = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(hBitmap);

            return retval;
        }

        /// <summary>
        /// Shows one decimal, truncated rather than rounded: 1536 gives "1.5KB", 1600 gives
        /// "1.5KB", 5000000 gives "4.7MB". Thresholds are binary (1024).
        /// </summary>
        public static string GetFileSize(long size)
        {
            string result = string.Empty;
            if (size < 1024)
            {
                result = String.Concat(size, "B");
            }
            else
            {
                if (size < (1024 * 1024))
                {
                    // Multiplying by 10 before the integer division keeps one decimal digit;
                    // dividing the float by 10 puts it back.
                    result = String.Concat((float.Parse((size * 10 / 1024).ToString()) / 10), "KB");
                }
                else
                {
                    // 1024*1024*1024 is 1073741824, which still fits in an int. The products with
                    // the long size are computed in long.
                    if (size < (1024 * 1024 * 1024))
                    {
                        result = String.Concat((float.Parse((size * 10 / (1024 * 1024)).ToString()) / 10), "MB");
                    }
                    else
                    {
                        result = String.Concat((float.Parse((size * 10 / (1024 * 1024 * 1024)).ToString()) / 10), "GB");
                    }
                }
            }
            return result;
        }

        private static Bitmap GetBitmapFromHBitmap(IntPtr nativeHBitmap)
        {
            Bitmap sourceBitmap = Bitmap.FromHbitmap(nativeHBitmap);
            // Bitmaps below 32 bpp carry no alpha channel, so they are returned as they are.
            if (Image.GetPixelFormatSize(sourceBitmap.PixelFormat) < 32)
                return sourceBitmap;

            Bitmap alphaBitmap = CreateAlphaBitmap(sourceBitmap, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            if (alphaBitmap != sourceBitmap)
                sourceBitmap.Dispose();
            return alphaBitmap;
        }

        /// <summary>
        /// Creates a Bitmap where the Alpha channel is correctly set.
        /// </summary>
        /// <param name="srcBitmap">The source bitmap, e.g. 32bppRGB.</param>
        /// <param name="targetPixelFormat">The target pixel format, e.g. 32bppARGB.</param>
        /// <returns>The resulted Bitmap.</returns>
        private static Bitmap CreateAlphaBitmap(Bitmap srcBitmap, System.Drawing.Imaging.PixelFormat targetPixelFormat)
        {
            Bitmap result = new Bitmap(srcBitmap.Width, srcBitmap.Height, targetPixelFormat);

            System.Drawing.Rectangle bmpBounds = new System.Drawing.Rectangle(0, 0, srcBitmap.Width, srcBitmap.Height);

            // The source is read at its own format. Each pixel is read as 4 bytes, so this path
            // assumes 32 bpp, which GetBitmapFromHBitmap guarantees.
            System.Drawing.Imaging.BitmapData srcData = srcBitmap.LockBits(bmpBounds, System.Drawing.Imaging.ImageLockMode.ReadOnly, srcBitmap.PixelFormat);

            bool foundAlpha = false;

            try
            {
                for (int y = 0; y <= srcData.Height - 1; y++)
                {
                    for (int x = 0; x <= srcData.Width - 1; x++)
                    {
                        // Reads the raw BGRA int and keeps its alpha byte, which FromHbitmap would
                        // otherwise treat as unused.
                        System.Drawing.Color pixelColor = System.Drawing.Color.FromArgb(Marshal.ReadInt32(srcData.Scan0, (srcData.Stride * y) + (4 * x)));

                        // Only partial alpha counts. Every pixel at 0 or at 255 is treated as
                        // having no real alpha channel.
                        if (pixelColor.A > 0 & pixelColor.A < 255)
                            foundAlpha = true;

                        // SetPixel is slow but simple; the cost grows with width times height.
                        result.SetPixel(x, y, pixelColor);
                    }
                }
            }
            finally
            {
                // Unlocked in finally so the source stays usable even if reading throws.
                srcBitmap.UnlockBits(srcData);
            }

            // No alpha values found - this is not an alpha bitmap.
            if (!foundAlpha)
            {
                result.Dispose();
                return srcBitmap;
            }

            return result;
        }
    }
}
