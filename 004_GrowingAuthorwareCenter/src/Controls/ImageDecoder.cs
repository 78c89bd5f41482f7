/*
 * Loads pictures for Image controls on one background thread and hands them back on the UI thread.
 * ImageDecoder.SetSource attaches an ImageQueueInfo to an Image, and the property's change
 * callback enqueues it in ImageQueue. The worker takes requests in FIFO order and serves http and
 * https URLs from a disk cache, downloading and caching them on a miss. It reads file URLs
 * directly and falls back to a packaged image on any error. The frozen bitmap is posted to the
 * Image's dispatcher and raised through OnComplate, where ImageDecoder applies it only if the
 * Image's attached URL still matches.
 */
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using System.Net;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;

namespace Growing.AuthorwareCenter.Controls
{
    public static class ImageDecoder
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached("Source",
                typeof(ImageQueueInfo), typeof(ImageDecoder),
                new PropertyMetadata(OnSourceWithSourceChanged));
        public static ImageQueueInfo GetSource(Image image)
        {
            // A null Image yields null here instead of throwing, just as SetSource ignores a null
            // Image.
            return image == null ? null : (ImageQueueInfo)image.GetValue(SourceProperty);
        }
        public static void SetSource(Image image, ImageQueueInfo value)
        {
            if (null != image)
                image.SetValue(SourceProperty, value);
        }

        static ImageDecoder()
        {
            // The static constructor runs before any SetSource call, so the completion handler is
            // subscribed before the first request is queued.
            ImageQueue.OnComplate += new ImageQueue.ComplateDelegate(ImageQueue_OnComplate);
        }

        private static void ImageQueue_OnComplate(Image i, string u, BitmapImage b)
        {
            ImageQueueInfo info = GetSource(i);

            // The Image may have been given another URL while this one loaded. Comparing against
            // its current attached info drops such stale results, so an older picture cannot
            // overwrite a newer one.
            if (info != null && info.url == u)
            {
                i.Source = b.Clone();

                // Only the first Border child of a parent Grid is collapsed once a picture
                // arrives; other Borders and non-Grid parents are left as they are.
                if (i.Parent is Grid)
                {
                    Grid grid = i.Parent as Grid;

                    foreach (var o in grid.Children)
                    {
                        if (o is Border)
                        {
                            if (o != null)
                            {
                                (o as Border).Visibility = Visibility.Collapsed; ;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private static void OnSourceWithSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is null when the property is cleared; Queue ignores null, so nothing is
            // enqueued then.
            ImageQueue.Queue((ImageQueueInfo)e.NewValue);
        }
    }

    /// <summary>
    /// 图片地址队列对象
    /// </summary>
    public class ImageQueueInfo
    {
        /// <summary>
        /// 目标控件
        /// </summary>
        public Image image { get; set; }
        /// <summary>
        /// 加载图片时是解码的宽度，防止图片太大时消耗过多的内存
        /// </summary>
        public int decodePixelWidth { get; set; }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string url { get; set; }
    }

    /// <summary>
    /// 图片队列
    /// 加载本地文件夹及网络地址的图片
    /// </summary>
    public static class ImageQueue
    {
        static ImageQueue()
        {
            // Static field initializers run before this body, so Stacks and autoEvent exist when
            // the thread starts. As a background thread it does not keep the process alive.
            Thread th = new Thread(new ThreadStart(DownloadImage));

            th.IsBackground = true;

            th.Start();
        }

        #region 线程运行的方法

        /// <summary>
        /// 轮询队列，加载图片
        /// </summary>
        private static void DownloadImage()
        {
            while (true)
            {
                ImageQueueInfo info = null;

                // Only the dequeue is locked, so slow downloads and decoding below never block
                // callers of Queue.
                lock (Stacks)
                {
                    if (Stacks.Count > 0)
                    {
                        info = Stacks.Dequeue();
                    }
                }

                // Queue rejects only null or empty URLs, so whitespace-only ones reach the worker
                // and are skipped here.
                if (info != null && !string.IsNullOrWhiteSpace(info.url))
                {
                    string path = info.url;

                    Uri urlPath = null;

                    BitmapImage bitmap = null;

                    try
                    {
                        urlPath = new Uri(path);

                        // Only http and https are cached; a scheme other than these or file
                        // leaves bitmap null, so nothing is posted.
                        if ("http".Equals(urlPath.Scheme, StringComparison.CurrentCultureIgnoreCase) || "https".Equals(urlPath.Scheme, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The cache file is named by the MD5 text of the full URL, so every
                            // request for the same URL maps to the same file under
                            // ThumbCacheDirectory.
                            string md5path = MD5EncryptHelper.GetMD5HashFromStr(path);

                            string localCacheFile = Path.Combine(ConfigBase.ThumbCacheDirectory, md5path);

                            FileInfo fileInfo = new FileInfo(localCacheFile);

                            // On a hit, the URL is swapped for the local path, which makes urlPath
                            // a file URI, so the file branch below decodes the cached copy. On a
                            // miss, urlPath stays http and that branch is skipped.
                            if (fileInfo.Exists && fileInfo.Length > 0)
                            {
                                path = localCacheFile;

                                urlPath = new Uri(path);
                            }
                            else
                            {
                                var wc = new WebClient();

                                urlPath = new Uri(path);

                                byte[] bts = wc.DownloadData(urlPath);

                                using (MemoryStream ms = new MemoryStream(bts))
                                {
                                    bitmap = new BitmapImage();

                                    bitmap.BeginInit();

                                    if (info.decodePixelWidth != 0)
                                    {
                                        bitmap.DecodePixelWidth = info.decodePixelWidth;
                                    }

                                    // OnLoad decodes the whole image during EndInit, so the stream
                                    // can be closed right after.
                                    bitmap.CacheOption = BitmapCacheOption.OnLoad;

                                    bitmap.StreamSource = ms;

                                    bitmap.EndInit();

                                    ms.Close();

                                    ms.Dispose();
                                }

                                // The cache is written only after a successful decode, so data
                                // that fails to decode is never cached. Empty files are also
                                // passed over by the Length check above.
                                using (FileStream fs = new FileStream(localCacheFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                {
                                    fs.Write(bts, 0, bts.Length);

                                    fs.Close();

                                    fs.Dispose();
                                }
                            }
                        }

                        if ("file".Equals(urlPath.Scheme, StringComparison.CurrentCultureIgnoreCase))
                        {
                            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                            {
                                bitmap = new BitmapImage();

                                bitmap.BeginInit();

                                if (info.decodePixelWidth != 0)
                                {
                                    bitmap.DecodePixelWidth = info.decodePixelWidth;
                                }

                                bitmap.CacheOption = BitmapCacheOption.OnLoad;

                                bitmap.StreamSource = fs;

                                bitmap.EndInit();

                                fs.Close();

                                fs.Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure is logged and replaced by a packaged image, so the Image
                        // still receives a result. This covers a malformed URL, a network error, a
                        // missing file or undecodable data.
                        LogHelper.Error(ex);

                        bitmap = new BitmapImage();

                        bitmap.BeginInit();

                        bitmap.CacheOption = BitmapCacheOption.OnLoad;

                        bitmap.UriSource = new Uri("pack://application:,,,/Growing.AuthorwareCenter;component/Themes/Images/3-4.png");

                        bitmap.EndInit();
                    }

                    if (bitmap != null)
                    {
                        // The bitmap was built on this worker thread; freezing it lets the UI
                        // thread use it.
                        if (bitmap.CanFreeze)
                        {
                            bitmap.Freeze();
                        }

                        // Posting through the target Image's dispatcher raises OnComplate on that
                        // Image's thread, where setting Source is allowed.
                        info.image.Dispatcher.BeginInvoke(new Action<ImageQueueInfo, BitmapImage>((i, bmp) =>
                        {
                            if (OnComplate != null)
                            {
                                // 将加载好的图片请求上下文返回给主线程
                                OnComplate(i.image, i.url, bmp);
                            }
                        }), info, bitmap);
                    }
                }

                // The count is read outside the lock, but Queue's Set leaves the AutoResetEvent
                // signaled. An item queued between this check and WaitOne therefore makes WaitOne
                // return at once, so the item is not left waiting.
                if (Stacks.Count <= 0)
                {
                    autoEvent.WaitOne();
                }
            }
        }
        #endregion

        #region 事件和代理
        public delegate void ComplateDelegate(Image i, string u, BitmapImage b);
        public static event ComplateDelegate OnComplate;
        #endregion

        #region 队列及线程开关
        /// <summary>
        /// The event starts signaled, so the worker's first wait passes at once; each Set releases
        /// one wait.
        /// </summary>
        static AutoResetEvent autoEvent = new AutoResetEvent(true);
        static Queue<ImageQueueInfo> Stacks = new Queue<ImageQueueInfo>();
        #endregion

        #region 方法

        public static void Queue(ImageQueueInfo info)
        {
            if (info == null)
            {
                return;
            }

            // A rejected request leaves any earlier load for the same Image running, and that
            // result is discarded if the attached URL has changed.
            if (string.IsNullOrEmpty(info.url))
            {
                return;
            }

            lock (Stacks)
            {
                Stacks.Enqueue(info);

                // Setting after Enqueue wakes the worker if it is waiting. Extra Sets while it is
                // busy collapse into one signal, which is enough because the worker empties the
                // queue before it waits again.
                autoEvent.Set();
            }
        }
        #endregion
    }
}
