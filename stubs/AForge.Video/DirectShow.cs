// Stand-in for AForge.Video.DirectShow (AForge.NET): camera enumeration and capture. This build has no DirectShow,
// so no camera is found (an empty device list) and a capture device delivers no frames.
using System;
using System.Collections;
using System.Drawing;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        /// <summary>DirectShow category CLSID_VideoInputDeviceCategory.</summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    /// <summary>The devices of a category: always empty here.</summary>
    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category)
        {
        }
    }

    public class VideoCapabilities
    {
        public Size FrameSize { get; private set; }
    }

    /// <summary>A camera by moniker; without DirectShow it reports no capabilities and never delivers a frame.</summary>
    public class VideoCaptureDevice : IVideoSource
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
            VideoCapabilities = new VideoCapabilities[0];
        }

        public event NewFrameEventHandler NewFrame;

        public VideoCapabilities[] VideoCapabilities { get; private set; }

        public VideoCapabilities VideoResolution { get; set; }

        public void Start()
        {
        }

        public void SignalToStop()
        {
        }

        public void WaitForStop()
        {
        }

        public void Stop()
        {
        }
    }
}
