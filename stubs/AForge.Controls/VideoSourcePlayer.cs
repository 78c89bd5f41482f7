// Stand-in for AForge.Controls.VideoSourcePlayer (AForge.NET): a WinForms control that shows the frames of an IVideoSource,
// lets NewFrame subscribers change each frame, and hands out the current frame.
using System;
using System.Drawing;
using System.Windows.Forms;
using AForge.Video;

namespace AForge.Controls
{
    public class VideoSourcePlayer : Control
    {
        public delegate void NewFrameHandler(object sender, ref Bitmap image);

        /// <summary>Raised on the source's thread for each frame; a handler may replace the image.</summary>
        public event NewFrameHandler NewFrame;

        private readonly object sync = new object();
        private IVideoSource videoSource;
        private Bitmap currentFrame;

        public VideoSourcePlayer()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Black;
        }

        public IVideoSource VideoSource
        {
            get { return videoSource; }
            // Unlike AForge's player, this stub's setter makes no cross-thread check and
            // subscribes only to NewFrame, because its IVideoSource has no error or
            // playing-finished events.
            set
            {
                if (videoSource != null)
                {
                    videoSource.NewFrame -= VideoSource_NewFrame;
                }
                lock (sync)
                {
                    if (currentFrame != null)
                    {
                        currentFrame.Dispose();
                        currentFrame = null;
                    }
                }
                videoSource = value;
                if (videoSource != null)
                {
                    videoSource.NewFrame += VideoSource_NewFrame;
                }
                Invalidate();
            }
        }

        public void Start()
        {
            if (videoSource != null)
            {
                videoSource.Start();
            }
        }

        public void SignalToStop()
        {
            if (videoSource != null)
            {
                videoSource.SignalToStop();
            }
        }

        public void WaitForStop()
        {
            if (videoSource != null)
            {
                videoSource.WaitForStop();
            }
        }

        /// <summary>A copy of the frame shown now, or null before the first frame.</summary>
        public Bitmap GetCurrentVideoFrame()
        {
            lock (sync)
            {
                return currentFrame == null ? null : (Bitmap)currentFrame.Clone();
            }
        }

        private void VideoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            Bitmap frame = (Bitmap)eventArgs.Frame.Clone();
            if (NewFrame != null)
            {
                NewFrame(this, ref frame);
            }
            lock (sync)
            {
                if (currentFrame != null)
                {
                    currentFrame.Dispose();
                }
                currentFrame = frame;
            }
            Invalidate();
        }

        /// <summary>
        /// This stub stretches the frame over the whole client area or fills it with BackColor,
        /// without the border the AForge control draws.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            lock (sync)
            {
                if (currentFrame != null)
                {
                    e.Graphics.DrawImage(currentFrame, ClientRectangle);
                    return;
                }
            }
            e.Graphics.Clear(BackColor);
        }
    }
}
