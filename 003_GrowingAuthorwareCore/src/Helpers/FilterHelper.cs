/*
 * Applies distortion and stylising effects (spherize, convex, pinch, wave, mosaic, watercolour,
 * oil paint, sketch) to System.Drawing bitmaps through static methods that share no state. Most
 * effects copy the input, lock its pixels as 32bpp ARGB and, for each output pixel, compute which
 * source pixel to read, copying its blue, green and red bytes. The convex effect instead moves
 * pixels through a flat int array: GetData unpacks the bitmap, FunMirror remaps it, and
 * Rebuildimage packs it back into a 24bpp bitmap. The sketch effect chains AForge.Imaging filters
 * rather than touching bytes directly.
 */
using AForge.Imaging;
using AForge.Imaging.Filters;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace Growing.AuthorwareCore.Helpers
{
    public class FilterHelper
    {
        /// <summary>
        /// 球化特效算法
        /// </summary>
        /// <param name="srcBitmap"></param>
        /// <param name="cenX">水平中心位置</param>
        /// <param name="cenY">垂直中心位置</param>
        /// <returns></returns>
        public unsafe static System.Drawing.Bitmap SpherizeFilterProcess(System.Drawing.Bitmap srcBitmap, int cenX, int cenY)
        {
            // Works on a copy, so the caller's bitmap is never locked or altered by this effect.
            System.Drawing.Bitmap OldBmap = new System.Drawing.Bitmap(srcBitmap);
            int W = OldBmap.Width;
            int H = OldBmap.Height;
            System.Drawing.Bitmap DestBmp = new System.Drawing.Bitmap(W, H);
            BitmapData SrcData = OldBmap.LockBits(new System.Drawing.Rectangle(0, 0, W, H), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData DestData = DestBmp.LockBits(new System.Drawing.Rectangle(0, 0, W, H), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            byte* pSrc = (byte*)SrcData.Scan0.ToPointer();
            byte* pDst = (byte*)DestData.Scan0.ToPointer();
            byte* pNew = null;
            // Bytes left over at the end of each row after W pixels of 4 bytes. A 4-byte pixel row
            // is already 4-byte aligned, so this is zero here, but the loop still honours it.
            int offset = SrcData.Stride - W * 4;

            int newX = 0;
            int newY = 0;

            int dstOffset = 0;
            int dstY = 0;

            double yArc = 0;
            int nRadius = 0;

            // Inverse mapping: each destination pixel looks up where in the source it should come
            // from, so every output pixel gets exactly one value and no holes appear.
            for (int y = 0; y < H; ++y)
            {
                for (int x = 0; x < W; ++x, pDst += 4)
                {
                    //新图像U，V值计算
                    newX = x - cenX;
                    newY = y - cenY;
                    // The source pixel is taken at the same angle around (cenX, cenY) as the
                    // destination pixel; only the distance from the centre changes.
                    yArc = Math.Atan2(newY, newX);
                    // Squared distance divided by the larger centre coordinate, in integer
                    // arithmetic. With cenX=100, cenY=80, a pixel 50 away samples radius
                    // 2500/100=25 and one 150 away samples 225, so the middle is magnified and the
                    // outside pushed outward; at distance 100 the mapping is the identity.
                    nRadius = (newX * newX + newY * newY) / Math.Max(cenX, cenY);
                    dstOffset = (int)(nRadius * Math.Cos(yArc)) + cenX;
                    dstY = (int)(nRadius * Math.Sin(yArc)) + cenY;

                    // Clamping means samples that fall outside the image repeat the nearest edge
                    // pixel instead of reading past the locked buffer.
                    dstOffset = Math.Min(W - 1, Math.Max(0, dstOffset));
                    dstY = Math.Min(H - 1, Math.Max(0, dstY));

                    // Source address uses the real stride, so row padding in the source buffer is
                    // respected.
                    pNew = pSrc + dstY * SrcData.Stride + dstOffset * 4;
                    //为图像做赋值
                    pDst[0] = pNew[0];
                    pDst[1] = pNew[1];
                    pDst[2] = pNew[2];
                    // Alpha is forced opaque; any transparency in the source is discarded.
                    pDst[3] = 255;

                }

                // Advances the destination pointer past row padding; both buffers share the same
                // size and format, so the source stride applies.
                pDst += offset;
            }

            // Both bitmaps must be unlocked before DestBmp can be used by the caller.
            OldBmap.UnlockBits(SrcData);
            DestBmp.UnlockBits(DestData);

            return DestBmp;
        }

        #region 凸起处理
        /// <summary>
        /// Unpacks a bitmap into a flat array of w*h*3 ints in blue, green, red order, row-major
        /// with no padding, so pixel (x, y) starts at (y*w + x)*3. Logs and returns null if
        /// anything throws.
        /// </summary>
        private unsafe static int[] GetData(Bitmap a)
        {
            try
            {
                int w = a.Width;
                int h = a.Height;
                int[] newData = new int[w * h * 3];
                Bitmap b = new Bitmap(a.Width, a.Height, PixelFormat.Format24bppRgb);

                // Locking with Format24bppRgb makes GDI+ deliver 3 bytes per pixel whatever the
                // bitmap's own format.
                BitmapData srcData = a.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                BitmapData bmData = b.LockBits(new Rectangle(0, 0, w, h),
                  ImageLockMode.WriteOnly,
                  PixelFormat.Format24bppRgb);

                byte* scan0 = (byte*)srcData.Scan0.ToPointer();
                byte* dst = (byte*)bmData.Scan0.ToPointer();

                int stride = srcData.Stride;

                int nW, nG, nR;
                for (int y = 0; y < h; ++y)
                {
                    for (int x = 0; x < w; ++x, scan0 += 3, dst += 3)
                    {
                        nR = scan0[2];
                        nG = scan0[1];
                        nW = scan0[0];
                        newData[x * 3 + y * w * 3] = nW;
                        newData[x * 3 + 1 + y * w * 3] = nG;
                        newData[x * 3 + 2 + y * w * 3] = nR;
                    }
                    // Skips row padding: a 24bpp row is padded to a multiple of 4 bytes, e.g. w=5
                    // gives 15 bytes of pixels in a 16-byte stride, so 1 byte is skipped.
                    scan0 += srcData.Stride - w * 3;
                    dst += srcData.Stride - w * 3;
                }
                a.UnlockBits(srcData);
                b.UnlockBits(bmData);
                return newData;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Inverse of GetData: packs a flat blue, green, red int array back into a new 24bpp bitmap
        /// of w by h, casting each value to a byte. Logs and returns null on failure.
        /// </summary>
        private unsafe static Bitmap Rebuildimage(int[] data, int w, int h)
        {
            try
            {
                Bitmap b = new Bitmap(w, h, PixelFormat.Format24bppRgb);
                BitmapData outData = b.LockBits(new Rectangle(0, 0, w, h),
                    ImageLockMode.WriteOnly,
                    PixelFormat.Format24bppRgb);

                byte* dst = (byte*)outData.Scan0.ToPointer();

                int stride = outData.Stride;

                for (int y = 0; y < h; ++y)
                {
                    for (int x = 0; x < w; ++x, dst += 3)
                    {
                        dst[0] = (byte)data[x * 3 + y * w * 3];
                        dst[1] = (byte)data[x * 3 + 1 + y * w * 3];
                        dst[2] = (byte)data[x * 3 + 2 + y * w * 3];
                    }
                    // Skips the padding bytes that end each stride-aligned row of the output.
                    dst += outData.Stride - w * 3;
                }

                b.UnlockBits(outData);
                return b;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Remaps every pixel radially around (x, y), reading from srcData and writing into a
        /// separate array so that no remapped pixel is read back as a source.
        /// </summary>
        private static int[] FunMirror(int[] srcData, double factor, int w, int h, int x, int y)
        {

            int mirrorNNCenterX = x;                           // 镜面变换水平中心的X坐标
            int mirrorNNCenterY = y;                      // 镜面变换水平中心Y坐标
            int mirrorNNOriginX = 0;                            // 原始坐标的X分量
            int mirrorNNOriginY = 0;                            // 原始坐标的Y分量
            double mirrorNNTheta = 0;                           // 新坐标和原始坐标的偏转角

            // The clone supplies an array of the right length; every pixel in it is overwritten
            // below.
            int[] newData = (int[])srcData.Clone();
            for (int YNew = 0; YNew < h; YNew++)
            {
                for (int XNew = 0; XNew < w; XNew++)
                {
                    // Despite the names, mirrorNNDetalY holds the horizontal offset and
                    // mirrorNNDetalX the vertical one; the Atan2 call below passes them as (dy,
                    // dx), so the angle comes out correctly.
                    int mirrorNNDetalY = XNew - mirrorNNCenterX;               // 计算后的结果放入矩阵
                    int mirrorNNDetalX = YNew - mirrorNNCenterY;               // 计算后的结果放入矩阵

                    mirrorNNTheta = Math.Atan2(mirrorNNDetalX, mirrorNNDetalY);            // 计算偏转角

                    // Source distance is 12 times the square root of the integer square root of
                    // the distance. At distance 4 this samples radius 16, at 100 it samples 37 and
                    // at 144 it samples 41, so pixels within about 27 of the centre read from
                    // farther out and pixels beyond read from closer in.
                    int mirrorNNR = (int)(Math.Sqrt((int)Math.Sqrt(mirrorNNDetalY * mirrorNNDetalY +
                        mirrorNNDetalX * mirrorNNDetalX)) * 12);                   // 计算坐标偏移量

                    mirrorNNOriginX = mirrorNNCenterX + (int)(mirrorNNR * Math.Cos(mirrorNNTheta));        // 计算原始坐标的X分量
                    mirrorNNOriginY = mirrorNNCenterY + (int)(mirrorNNR * Math.Sin(mirrorNNTheta));        // 计算原始坐标的Y分量

                    // Out-of-range coordinates are not clamped but snapped to 0, so they read from
                    // the first column or first row of the image.
                    if (mirrorNNOriginX <= 0 || mirrorNNOriginX >= w)            // 处理边界点
                    {
                        mirrorNNOriginX = 0;
                    }
                    if (mirrorNNOriginY <= 0 || mirrorNNOriginY >= h)
                    {
                        mirrorNNOriginY = 0;
                    }
                    // Copies the three channels of the chosen source pixel, using the same (y*w +
                    // x)*3 layout that GetData produces.
                    newData[XNew * 3 + YNew * w * 3] = srcData[mirrorNNOriginX * 3
                        + mirrorNNOriginY * w * 3];                                     // 复制像素
                    newData[XNew * 3 + 1 + YNew * w * 3] = srcData[mirrorNNOriginX * 3 + 1
                        + mirrorNNOriginY * w * 3];                                 // 复制像素
                    newData[XNew * 3 + 2 + YNew * w * 3] = srcData[mirrorNNOriginX * 3 + 2
                        + mirrorNNOriginY * w * 3];                                 // 复制像素

                }
            }
            return newData;
        }

        /// <summary>
        /// 凸起特效算法
        /// </summary>
        /// <param name="srcBitmap"></param>
        /// <param name="cenX">水平中心位置</param>
        /// <param name="cenY">垂直中心位置</param>
        /// <returns></returns>
        public static System.Drawing.Bitmap ConvexFilterProcess(System.Drawing.Bitmap srcBitmap, int cenX, int cenY, int radius)
        {
            // Runs the three-step chain: unpack to ints, remap around (cenX, cenY), and rebuild a
            // 24bpp bitmap; radius is handed to FunMirror as its factor.
            int[] srcData = GetData(srcBitmap);
            int w = srcBitmap.Width;
            int h = srcBitmap.Height;
            int[] Para = FunMirror(srcData, radius, w, h, cenX, cenY);
            int a = w;
            int b = h;
            System.Drawing.Bitmap bmp_out = Rebuildimage(Para, a, b);
            return bmp_out;
        }
        #endregion

        #region 收缩处理
        /// <summary>
        /// 收缩特效算法
        /// </summary>
        /// <param name="srcBitmap"></param>
        /// <param name="cenX">水平中心位置</param>
        /// <param name="cenY">垂直中心位置</param>
        /// <returns></returns>
        public unsafe static System.Drawing.Bitmap PinchFilterProcess(System.Drawing.Bitmap srcBitmap, int cenX, int cenY)
        {
            // Same per-pixel inverse-mapping structure as the spherize effect; only the radial
            // formula differs.
            System.Drawing.Bitmap OldBmap = new System.Drawing.Bitmap(srcBitmap);
            int W = OldBmap.Width;
            int H = OldBmap.Height;
            System.Drawing.Bitmap DestBmp = new System.Drawing.Bitmap(W, H);
            BitmapData SrcData = OldBmap.LockBits(new System.Drawing.Rectangle(0, 0, W, H), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData DestData = DestBmp.LockBits(new System.Drawing.Rectangle(0, 0, W, H), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            byte* pSrc = (byte*)SrcData.Scan0.ToPointer();
            byte* pDst = (byte*)DestData.Scan0.ToPointer();
            byte* pNew = null;
            int offset = SrcData.Stride - W * 4;

            int newX = 0;
            int newY = 0;

            int dstOffset = 0;
            int dstY = 0;

            double yArc = 0;
            int nRadius = 0;
            // Scale of the square-root curve below; larger values push sampling farther out.
            double Factor = 10;

            for (int y = 0; y < H; ++y)
            {
                for (int x = 0; x < W; ++x, pDst += 4)
                {
                    //新图像U，V值计算
                    newX = x - cenX;
                    newY = y - cenY;
                    yArc = Math.Atan2(newY, newX);
                    // Source distance is 10 times the square root of the integer distance.
                    // Distance 25 samples 22, distance 100 samples 31 and distance 400 samples 44,
                    // so within 100 pixels of the centre content is drawn from farther out and
                    // beyond that from closer in.
                    nRadius = (int)(Math.Sqrt((int)Math.Sqrt(newX * newX + newY * newY)) * Factor);
                    dstOffset = (int)(nRadius * Math.Cos(yArc)) + cenX;
                    dstY = (int)(nRadius * Math.Sin(yArc)) + cenY;

                    // Clamped to the image so edge pixels repeat rather than reading outside the
                    // buffer.
                    dstOffset = Math.Min(W - 1, Math.Max(0, dstOffset));
                    dstY = Math.Min(H - 1, Math.Max(0, dstY));

                    pNew = pSrc + dstY * SrcData.Stride + dstOffset * 4;
                    //为图像做赋值
                    pDst[0] = pNew[0];
                    pDst[1] = pNew[1];
                    pDst[2] = pNew[2];
                    // Output alpha is always opaque.
                    pDst[3] = 255;

                }

                pDst += offset;
            }

            OldBmap.UnlockBits(SrcData);
            DestBmp.UnlockBits(DestData);

            return DestBmp;
        }
        #endregion

        #region 波纹处理
        /// <summary>
        /// 波纹特效算法
        /// </summary>
        /// <param name="srcBitmap"></param>
        /// <param name="degree">度</param>
        /// <returns></returns>
        public unsafe static System.Drawing.Bitmap WaveFilterProcess(System.Drawing.Bitmap srcBitmap, int degree)
        {
            // Works on a copy so the caller's bitmap stays untouched.
            System.Drawing.Bitmap OldBmap = new System.Drawing.Bitmap(srcBitmap);
            int W = OldBmap.Width;
            int H = OldBmap.Height;

            // Treats degree as a percentage of a 32-pixel maximum amplitude: 50 becomes 1600/100 =
            // 16.
            degree = degree * 32 / 100;
          
            // Clamps the amplitude to 0..32, so 150 (scaled to 48) becomes 32 and negative input
            // becomes 0.
            degree = Math.Max(0, Math.Min(32, degree));
            System.Drawing.Bitmap DestBmp = new System.Drawing.Bitmap(W, H);
            BitmapData SrcData = OldBmap.LockBits(new System.Drawing.Rectangle(0, 0, W, H), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData DestData = DestBmp.LockBits(new System.Drawing.Rectangle(0, 0, W, H), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            byte* pSrc = (byte*)SrcData.Scan0.ToPointer();
            byte* pDst = (byte*)DestData.Scan0.ToPointer();
            byte* pNew = null;

            int offset = SrcData.Stride - W * 4;

            int newX = 0;
            int newY = 0;

            double Factor = Math.PI * 2;

            for (int y = 0; y < H; ++y)
            {
                for (int x = 0; x < W; ++x, pDst += 4)
                {
                    //新图像U，V值计算
                    newX = (int)(degree * Math.Sin(Factor * y / 128)) + x;
                    newY = (int)(degree * Math.Cos(Factor * x / 128)) + y;

                    // Clamped so displaced samples near the border repeat the edge pixel.
                    newX = Math.Min(W - 1, Math.Max(0, newX));
                    newY = Math.Min(H - 1, Math.Max(0, newY));

                    pNew = pSrc + newY * SrcData.Stride + newX * 4;
                    //为图像做赋值
                    pDst[0] = pNew[0];
                    pDst[1] = pNew[1];
                    pDst[2] = pNew[2];
                    pDst[3] = 255;

                }

                pDst += offset;
            }

            OldBmap.UnlockBits(SrcData);
            DestBmp.UnlockBits(DestData);

            return DestBmp;
        }
        #endregion

        #region 马赛克存储
        /// <summary>
        /// 马赛克特效算法
        /// </summary>
        /// <param name="src"></param>
        /// <param name="blockSize">马赛克块大小</param>
        /// <returns></returns>
        public static System.Drawing.Bitmap MosaicFilterProcess(System.Drawing.Bitmap src, int blockSize)
        {
            // The effect is written into this copy, which is also the returned bitmap.
            System.Drawing.Bitmap OldBmap = new System.Drawing.Bitmap(src);
            int W = OldBmap.Width;
            int H = OldBmap.Height;

            System.Drawing.Imaging.BitmapData srcData = OldBmap.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            IntPtr srcPtr = srcData.Scan0;

            int srcBytes = H * srcData.Stride;

            byte[] srcRGB = new byte[srcBytes];

            // Pixels are copied to a managed array so they can be indexed without unsafe code; the
            // locked buffer is overwritten only at the end.
            System.Runtime.InteropServices.Marshal.Copy(srcPtr, srcRGB, 0, srcBytes);
            // Cloning keeps alpha and every byte not rewritten below identical to the source.
            byte[] dstScan0 = (byte[])srcRGB.Clone(); ;

            int srcStride = srcData.Stride;
            int blue = 0;
            int green = 0;
            int red = 0;
            int calBlue = 0;
            int calGreen = 0;
            int calRed = 0;
            int currentX = 0;
            int currentY = 0;

            // Caps the block size at the average of width and height.
            blockSize = Math.Min(blockSize, (W + H) / 2);
            for (int y = 0; y < H; y++)
            {
                for (int x = 0; x < W; x++)
                {
                    blue = srcRGB[x * 4 + y * W * 4];
                    green = srcRGB[x * 4 + 1 + y * W * 4];
                    red = srcRGB[x * 4 + 2 + y * W * 4];
                    currentX = x;
                    currentY = y;
                    // Each block takes the colour of its top-left pixel. On a block's first row
                    // the pixel at a multiple of blockSize stores its colour and the rest of the
                    // row is filled with it; every other row copies the already-filled pixel
                    // directly above. With blockSize 4, columns 0..3 of rows 0..3 all become pixel
                    // (0,0).
                    if ((y % blockSize) == 0)
                    {
                        if ((x % blockSize) == 0)
                        {
                            calBlue = srcRGB[currentX * 4 + currentY * W * 4];
                            calGreen = srcRGB[currentX * 4 + 1 + currentY * W * 4];
                            calRed = srcRGB[currentX * 4 + 2 + currentY * W * 4];
                        }
                        else
                        {
                            dstScan0[currentX * 4 + currentY * W * 4] = (byte)calBlue;
                            dstScan0[currentX * 4 + 1 + currentY * W * 4] = (byte)calGreen;
                            dstScan0[currentX * 4 + 2 + currentY * W * 4] = (byte)calRed;
                        }
                    }
                    else
                    {
                        // Reads from dstScan0, not srcRGB, so the colour written on the block's
                        // first row propagates down the whole block.
                        dstScan0[currentX * 4 + currentY * W * 4] = dstScan0[currentX * 4 + (currentY - 1) * W * 4];
                        dstScan0[currentX * 4 + 1 + currentY * W * 4] = dstScan0[currentX * 4 + 1 + (currentY - 1) * W * 4];
                        dstScan0[currentX * 4 + 2 + currentY * W * 4] = dstScan0[currentX * 4 + 2 + (currentY - 1) * W * 4];
                    }
                }
            }
            // Writes the processed bytes back into the still-locked bitmap; the indexing above
            // uses y*W*4, which equals y*stride for 32bpp rows.
            srcRGB = (byte[])dstScan0.Clone();

            System.Runtime.InteropServices.Marshal.Copy(srcRGB, 0, srcPtr, srcBytes);

            OldBmap.UnlockBits(srcData);

            return OldBmap;
        }
        #endregion

        #region 水彩特效,png
        /// <summary>
        /// 水彩特效算法
        /// </summary>
        /// <param name="srcBitmap"></param>
        /// <param name="radius"></param>
        /// <param name="smooth"></param>
        /// <returns></returns>
        public static Bitmap WatercolourFilterProcess(System.Drawing.Bitmap srcBitmap, int radius, int smooth)
        {

            // With a zero radius the input bitmap itself, not a copy, is returned.
            if (radius == 0)
            {
                return srcBitmap;
            }

            // smooth is the number of intensity bins and must be at least 1 because it sizes the
            // histogram arrays.
            smooth = smooth < 1 ? 1 : smooth;
            smooth = Math.Max(1, smooth);

            System.Drawing.Bitmap OldBmap = new System.Drawing.Bitmap(srcBitmap);
            int w = srcBitmap.Width;
            int h = srcBitmap.Height;
            // Keeps the window inside the image. For 100 by 60, Min/2 is 30 (integer division) and
            // 30 - 0.5 truncates to 29.
            if (radius > Math.Min(w, h) / 2)
            {
                radius = (int)(Math.Min(w, h) / 2 - 0.5);
            }

            System.Drawing.Imaging.BitmapData srcData = OldBmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            IntPtr srcPtr = srcData.Scan0;

            int srcBytes = h * srcData.Stride;

            byte[] srcRGB = new byte[srcBytes];

            System.Runtime.InteropServices.Marshal.Copy(srcPtr, srcRGB, 0, srcBytes);
            byte[] dstScan0 = (byte[])srcRGB.Clone();

            int srcStride = srcData.Stride;

            int x, y, i, j;
            // Per-bin pixel counts and per-channel sums for the window; the nOut arrays are a
            // working copy slid along the current row while the others track the window at column
            // 0.
            int[] nIntensityCount = new int[smooth]; // Intensity level buffer
            int[] nRedAverage = new int[smooth];  // RGB average buffers
            int[] nGreenAverage = new int[smooth];
            int[] nBlueAverage = new int[smooth];
            int[] nOutIntensityCount = new int[smooth];
            int[] nOutRed = new int[smooth];
            int[] nOutGreen = new int[smooth];
            int[] nOutBlue = new int[smooth];

            // c is the byte count per 32bpp pixel.
            int c = 4, n, p, nRed, nGreen, nBlue, nIntensity = 0;
            int intensity, maxIntensity;



            x = 0;
            bool firstrun = true;
            int addr = 0;
            for (y = 0; y < h; y++)
            {
                // Build our histogram
                if (firstrun)
                {
                    for (i = -radius; i <= radius; i++)
                    {
                        for (j = -radius; j <= radius; j++)
                        {
                            addr = Math.Abs(j) * c + Math.Abs(i) * srcStride;

                            nBlue = srcRGB[addr++];
                            nGreen = srcRGB[addr++];
                            nRed = srcRGB[addr];

                            // Maps the 0..255 grey average to a bin in 0..smooth-1: with smooth 8
                            // an average of 200 gives 1600>>8 = 6, and 255 gives 7, never 8.
                            nIntensity = ((nBlue + nGreen + nRed) / 3 * smooth) >> 8;

                            nIntensityCount[nIntensity]++;
                            nBlueAverage[nIntensity] += nBlue;
                            nGreenAverage[nIntensity] += nGreen;
                            nRedAverage[nIntensity] += nRed;
                        }
                    }

                    Array.Copy(nIntensityCount, nOutIntensityCount, smooth);
                    Array.Copy(nBlueAverage, nOutBlue, smooth);
                    Array.Copy(nGreenAverage, nOutGreen, smooth);
                    Array.Copy(nRedAverage, nOutRed, smooth);


                    // Finds the most populated bin (the first one on a tie); the output is that
                    // bin's average colour, its channel sums divided by its count.
                    maxIntensity = 0;
                    intensity = 0;
                    for (n = 0; n < smooth; n++)
                    {

                        if (maxIntensity < nOutIntensityCount[n])
                        {
                            maxIntensity = nOutIntensityCount[n];
                            intensity = n;
                        }

                    }

                    // Row start of the current row, i.e. the pixel at column 0.
                    p = y * srcStride;
                    dstScan0[p++] = (byte)(nOutBlue[intensity] / maxIntensity);
                    dstScan0[p++] = (byte)(nOutGreen[intensity] / maxIntensity);
                    dstScan0[p] = (byte)(nOutRed[intensity] / maxIntensity);

                    firstrun = false;
                }
                else
                {
                    // Slides the column-0 window down one row: the row y-radius-1 leaves (mirrored
                    // at the top) and row y+radius enters (wrapped to the top with % h at the
                    // bottom).
                    for (i = -radius; i <= radius; i++)
                    {
                        addr = Math.Abs(i) * c + Math.Abs((y - radius - 1)) * srcStride;

                        nBlue = srcRGB[addr++];
                        nGreen = srcRGB[addr++];
                        nRed = srcRGB[addr];

                        nIntensity = ((nBlue + nGreen + nRed) / 3 * smooth) >> 8;

                        nIntensityCount[nIntensity]--;
                        nBlueAverage[nIntensity] -= nBlue;
                        nGreenAverage[nIntensity] -= nGreen;
                        nRedAverage[nIntensity] -= nRed;

                        // Add next line
                        addr = Math.Abs(i) * c + Math.Abs((y + radius)) % h * srcStride;

                        nBlue = srcRGB[addr++];
                        nGreen = srcRGB[addr++];
                        nRed = srcRGB[addr];

                        nIntensity = ((nBlue + nGreen + nRed) / 3 * smooth) >> 8;

                        nIntensityCount[nIntensity]++;
                        nBlueAverage[nIntensity] += nBlue;
                        nGreenAverage[nIntensity] += nGreen;
                        nRedAverage[nIntensity] += nRed;


                    }

                    Array.Copy(nIntensityCount, nOutIntensityCount, smooth);
                    Array.Copy(nBlueAverage, nOutBlue, smooth);
                    Array.Copy(nGreenAverage, nOutGreen, smooth);
                    Array.Copy(nRedAverage, nOutRed, smooth);
                }

                // Slides the row copy one column right for each x: column x-radius-1 is removed
                // (mirrored at the left edge) and column x+radius is added (wrapped with % w at
                // the right edge). All reads come from srcRGB, so results never feed back into
                // later pixels.
                for (x = 1; x < w; x++)
                {
                    for (i = -radius; i <= radius; i++)
                    {
                        // Remove old line
                        addr = Math.Abs(x - radius - 1) * c + Math.Abs(y + i) % h * srcStride;

                        nBlue = srcRGB[addr++];
                        nGreen = srcRGB[addr++];
                        nRed = srcRGB[addr];

                        nIntensity = ((nBlue + nGreen + nRed) / 3 * smooth) >> 8;

                        nOutIntensityCount[nIntensity]--;
                        nOutBlue[nIntensity] -= nBlue;
                        nOutGreen[nIntensity] -= nGreen;
                        nOutRed[nIntensity] -= nRed;


                        // Add next line
                        addr = Math.Abs(x + radius) % w * c + Math.Abs(y + i) % h * srcStride;

                        nBlue = srcRGB[addr++];
                        nGreen = srcRGB[addr++];
                        nRed = srcRGB[addr];

                        nIntensity = ((nBlue + nGreen + nRed) / 3 * smooth) >> 8;

                        nOutIntensityCount[nIntensity]++;
                        nOutBlue[nIntensity] += nBlue;
                        nOutGreen[nIntensity] += nGreen;
                        nOutRed[nIntensity] += nRed;


                    }
                    maxIntensity = 0;
                    intensity = 0;
                    for (n = 0; n < smooth; n++)
                    {

                        if (maxIntensity < nOutIntensityCount[n])
                        {
                            maxIntensity = nOutIntensityCount[n];
                            intensity = n;
                        }

                    }

                    // Writes the mode colour for (x, y); alpha stays as cloned from the source.
                    addr = x * c + y * srcStride;
                    dstScan0[addr++] = (byte)(nOutBlue[intensity] / maxIntensity);
                    dstScan0[addr++] = (byte)(nOutGreen[intensity] / maxIntensity);
                    dstScan0[addr] = (byte)(nOutRed[intensity] / maxIntensity);
                }
            }

            // Copies the result back into the locked buffer of the copy, which is then returned.
            srcRGB = (byte[])dstScan0.Clone();

            System.Runtime.InteropServices.Marshal.Copy(srcRGB, 0, srcPtr, srcBytes);

            OldBmap.UnlockBits(srcData);
            return OldBmap;


        }


        #endregion


        #region 油画特效
        /// <summary>
        /// Gives each pixel the colour of a pixel a random distance down and to the right,
        /// scattering detail. The output differs on every call because a new Random is used.
        /// </summary>
        public static System.Drawing.Bitmap OilpaintFilterProcess(System.Drawing.Bitmap src, int intensity)
        {
            System.Drawing.Bitmap OldBmap = new System.Drawing.Bitmap(src);
            int W = OldBmap.Width;
            int H = OldBmap.Height;

            System.Drawing.Imaging.BitmapData srcData = OldBmap.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            IntPtr srcPtr = srcData.Scan0;

            int srcBytes = H * srcData.Stride;

            byte[] srcRGB = new byte[srcBytes];

            System.Runtime.InteropServices.Marshal.Copy(srcPtr, srcRGB, 0, srcBytes);
            byte[] dstScan0 = (byte[])srcRGB.Clone();

            int srcStride = srcData.Stride;

            Random rand = new Random();
            int r = 0;
            int x = 0;
            int y = 0;
            for (int j = 0; j < H; j++)
            {
                for (int i = 0; i < W; i++)
                {
                    // The same offset r is added to both axes. Next returns values in [0,
                    // intensity), so intensity 0 or 1 always yields 0 and leaves the image
                    // unchanged.
                    r = rand.Next(intensity);
                    // Offsets that run past the last column or row are clamped to it; e.g.
                    // intensity 5 and r=3 at (10,10) copies pixel (13,13).
                    x = i + r >= W ? W - 1 : i + r;
                    y = j + r >= H ? H - 1 : j + r;
                    // Only blue, green and red are copied; alpha keeps the source's value from the
                    // clone.
                    dstScan0[i * 4 + j * W * 4] = srcRGB[x * 4 + y * W * 4];
                    dstScan0[i * 4 + 1 + j * W * 4] = srcRGB[x * 4 + 1 + y * W * 4];
                    dstScan0[i * 4 + 2 + j * W * 4] = srcRGB[x * 4 + 2 + y * W * 4];

                }

            }
            srcRGB = (byte[])dstScan0.Clone();

            System.Runtime.InteropServices.Marshal.Copy(srcRGB, 0, srcPtr, srcBytes);

            OldBmap.UnlockBits(srcData);

            return OldBmap;


        }
        #endregion

        #region  铅笔画
        /// <summary>
        /// 铅笔画的实现
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap SketchFilterProcess(System.Drawing.Bitmap image)
        {
            // Non-24bpp input is converted to a 24bpp clone and the caller's bitmap is disposed,
            // so the caller must not use the passed bitmap afterwards in that case.
            if (image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
            {
                Bitmap bitmap = AForge.Imaging.Image.Clone(image, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                image.Dispose();
                image = bitmap;
            }
            // Converts to 8bpp greyscale using BT.709 weights; this is the base for the edge
            // layer.
            System.Drawing.Bitmap baseImg = Grayscale.CommonAlgorithms.BT709.Apply(image);
            // A negative copy of the grey image serves as the target the edge image is moved
            // towards.
            System.Drawing.Bitmap bitmap2 = (Bitmap)baseImg.Clone();
            Invert invert = new Invert();
            invert.ApplyInPlace(bitmap2);
            // Replaces the grey image with its edge strength, bright where neighbouring pixels
            // differ.
            new DifferenceEdgeDetector().ApplyInPlace(baseImg);
            // Moves each edge-image pixel towards the inverted grey pixel by at most 30 levels,
            // producing a new bitmap.
            System.Drawing.Bitmap result = new MoveTowards(bitmap2, 30).Apply(baseImg);
            // Inverting the blend gives dark strokes on a light background.
            invert.ApplyInPlace(result);
            return result;
        }
        #endregion
    }

}
