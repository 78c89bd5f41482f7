// Stand-in for AForge.Imaging (AForge.NET): only the calls FilterHelper.SketchFilterProcess makes,
// computed for real on 24bpp RGB / 8bpp grayscale bitmaps.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    /// <summary>Image helpers.</summary>
    public static class Image
    {
        /// <summary>Copies the bitmap into a new bitmap of the given pixel format.</summary>
        public static Bitmap Clone(Bitmap source, PixelFormat format)
        {
            var result = new Bitmap(source.Width, source.Height, format);
            if (source.HorizontalResolution > 0 && source.VerticalResolution > 0)
                result.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (var g = Graphics.FromImage(result))
            {
                g.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height));
            }
            return result;
        }

        internal static Bitmap CreateGrayscaleImage(int width, int height)
        {
            var image = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            var palette = image.Palette;
            for (int i = 0; i < 256; i++)
                palette.Entries[i] = Color.FromArgb(i, i, i);
            image.Palette = palette;
            return image;
        }

        /// <summary>Bytes per pixel of the formats the filters accept (8bpp gray, 24bpp).</summary>
        internal static int BytesPerPixel(PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.Format8bppIndexed: return 1;
                case PixelFormat.Format24bppRgb: return 3;
                default: throw new ArgumentException("Unsupported pixel format of the source image.");
            }
        }

        /// <summary>Reads the pixel bytes of the bitmap (stride kept).</summary>
        internal static byte[] Read(Bitmap bmp, out int stride)
        {
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
            stride = data.Stride;
            var bytes = new byte[data.Stride * bmp.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            bmp.UnlockBits(data);
            return bytes;
        }

        /// <summary>Writes the pixel bytes back into the bitmap.</summary>
        internal static void Write(Bitmap bmp, byte[] bytes)
        {
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            bmp.UnlockBits(data);
        }
    }
}
