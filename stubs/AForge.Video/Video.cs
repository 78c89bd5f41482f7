// Stand-in for AForge.Video (AForge.NET): the video source interface and its frame event, as 004's camera windows use them.
using System;
using System.Drawing;

namespace AForge.Video
{
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; private set; }
    }

    public interface IVideoSource
    {
        event NewFrameEventHandler NewFrame;

        void Start();

        void SignalToStop();

        void WaitForStop();
    }
}
