// Stand-in for AForge.Imaging.Filters (AForge.NET): Grayscale (BT709), Invert, DifferenceEdgeDetector
// and MoveTowards, computed for real; only the members FilterHelper calls.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using AImage = AForge.Imaging.Image;

namespace AForge.Imaging.Filters
{
    /// <summary>Colour to 8bpp grayscale with the given RGB weights.</summary>
    public class Grayscale
    {
        public readonly double RedCoefficient;
        public readonly double GreenCoefficient;
        public readonly double BlueCoefficient;

        public Grayscale(double cr, double cg, double cb)
        {
            RedCoefficient = cr;
            GreenCoefficient = cg;
            BlueCoefficient = cb;
        }

        /// <summary>Common weightings.</summary>
        public static class CommonAlgorithms
        {
            /// <summary>ITU-R BT.709: 0.2125 R + 0.7154 G + 0.0721 B.</summary>
            public static readonly Grayscale BT709 = new Grayscale(0.2125, 0.7154, 0.0721);
        }

        /// <summary>Returns a new 8bpp grayscale bitmap.</summary>
        public Bitmap Apply(Bitmap image)
        {
            int bpp = AImage.BytesPerPixel(image.PixelFormat);
            if (bpp == 1)
                throw new ArgumentException("The source image is already grayscale.");
            int w = image.Width, h = image.Height, srcStride, dstStride;
            byte[] src = AImage.Read(image, out srcStride);
            Bitmap result = AImage.CreateGrayscaleImage(w, h);
            byte[] dst = AImage.Read(result, out dstStride);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int p = y * srcStride + x * bpp;   // GDI+ order: B, G, R
                    dst[y * dstStride + x] = (byte)(RedCoefficient * src[p + 2] + GreenCoefficient * src[p + 1] + BlueCoefficient * src[p]);
                }
            }
            AImage.Write(result, dst);
            return result;
        }
    }

    /// <summary>Inverts every colour channel: v -> 255 - v.</summary>
    public class Invert
    {
        public void ApplyInPlace(Bitmap image)
        {
            int bpp = AImage.BytesPerPixel(image.PixelFormat);
            int stride;
            byte[] bytes = AImage.Read(image, out stride);
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    for (int c = 0; c < bpp; c++)
                    {
                        int p = y * stride + x * bpp + c;
                        bytes[p] = (byte)(255 - bytes[p]);
                    }
            AImage.Write(image, bytes);
        }
    }

    /// <summary>
    /// Difference edge detector on an 8bpp grayscale image: each inner pixel becomes the largest
    /// absolute difference of the opposite pairs of its 3x3 neighbourhood; the 1-pixel frame becomes 0.
    /// </summary>
    public class DifferenceEdgeDetector
    {
        public void ApplyInPlace(Bitmap image)
        {
            if (image.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new ArgumentException("The filter takes 8bpp grayscale images only.");
            int w = image.Width, h = image.Height, stride;
            byte[] src = AImage.Read(image, out stride);
            byte[] dst = new byte[src.Length];
            for (int y = 1; y < h - 1; y++)
            {
                for (int x = 1; x < w - 1; x++)
                {
                    int p = y * stride + x;
                    int max = Math.Abs(src[p - stride - 1] - src[p + stride + 1]);
                    int d = Math.Abs(src[p - stride + 1] - src[p + stride - 1]);
                    if (d > max) max = d;
                    d = Math.Abs(src[p - stride] - src[p + stride]);
                    if (d > max) max = d;
                    d = Math.Abs(src[p - 1] - src[p + 1]);
                    if (d > max) max = d;
                    dst[p] = (byte)max;
                }
            }
            AImage.Write(image, dst);
        }
    }

    /// <summary>
    /// Moves each pixel of the source image towards the overlay image by at most StepSize per channel.
    /// </summary>
    public class MoveTowards
    {
        private readonly Bitmap overlayImage;

        public int StepSize { get; set; }

        public MoveTowards(Bitmap overlayImage, int stepSize)
        {
            this.overlayImage = overlayImage;
            StepSize = Math.Max(0, Math.Min(255, stepSize));
        }

        /// <summary>Returns a new image; the source is left as it was.</summary>
        public Bitmap Apply(Bitmap image)
        {
            if (overlayImage.PixelFormat != image.PixelFormat || overlayImage.Width != image.Width || overlayImage.Height != image.Height)
                throw new ArgumentException("Source and overlay images must have the same pixel format and size.");
            int bpp = AImage.BytesPerPixel(image.PixelFormat), stride, ovStride;
            byte[] src = AImage.Read(image, out stride);
            byte[] ov = AImage.Read(overlayImage, out ovStride);
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    for (int c = 0; c < bpp; c++)
                    {
                        int p = y * stride + x * bpp + c;
                        int v = ov[y * ovStride + x * bpp + c] - src[p];
                        if (v > 0) src[p] += (byte)(StepSize < v ? StepSize : v);
                        else if (v < 0) { v = -v; src[p] -= (byte)(StepSize < v ? StepSize : v); }
                    }
            Bitmap result = image.PixelFormat == PixelFormat.Format8bppIndexed
                ? AImage.CreateGrayscaleImage(image.Width, image.Height)
                : new Bitmap(image.Width, image.Height, image.PixelFormat);
            AImage.Write(result, src);
            return result;
        }
    }
}
