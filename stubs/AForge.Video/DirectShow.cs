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
        public FilterInfo(string monikerString)
        {
            MonikerString = monikerString;
            Name = monikerString;
        }

        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    /// <summary>The devices of a category: always empty here.</summary>
    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category)
        {
        }

        public FilterInfo this[int index]
        {
            get { return (FilterInfo)InnerList[index]; }
        }
    }

    public class VideoCapabilities
    {
        public Size FrameSize { get; set; }

        public int AverageFrameRate { get; set; }

        public int MaximumFrameRate { get; set; }

        public int BitCount { get; set; }
    }

    /// <summary>A camera by moniker; without DirectShow it reports no capabilities and never delivers a frame.</summary>
    public class VideoCaptureDevice : IVideoSource
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
            VideoCapabilities = new VideoCapabilities[0];
        }

        public event NewFrameEventHandler NewFrame;

        public string Source { get; private set; }

        public bool IsRunning { get; private set; }

        public VideoCapabilities[] VideoCapabilities { get; private set; }

        public VideoCapabilities VideoResolution { get; set; }

        public void Start()
        {
            IsRunning = true;
        }

        public void SignalToStop()
        {
            IsRunning = false;
        }

        public void WaitForStop()
        {
            IsRunning = false;
        }

        public void Stop()
        {
            IsRunning = false;
        }
    }
}
