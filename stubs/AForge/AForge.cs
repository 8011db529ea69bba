// Stand-in for the AForge.NET camera library (DirectShow video devices) that CameraSelection,
// CameraPreview and ContactDetail use. It reaches no device: the device list is always empty, so
// the dialogs take their own no-camera branch, and the player shows no picture.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using AForge.Video;
using AForge.Video.DirectShow;

namespace AForge.Video
{
    public interface IVideoSource
    {
        void Start();

        void Stop();
    }
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public string Name { get; set; }

        public string MonikerString { get; set; }
    }

    /// <summary>
    /// The devices of a category; this machine has none.
    /// </summary>
    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        public FilterInfoCollection(Guid category) : base(new List<FilterInfo>())
        {
        }
    }

    public class VideoCapabilities
    {
        public Size FrameSize { get; set; }
    }

    public class VideoCaptureDevice : IVideoSource
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
        }

        public VideoCapabilities VideoResolution { get; set; }

        public VideoCapabilities[] VideoCapabilities { get; } = new VideoCapabilities[0];

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}

namespace AForge.Controls
{
    /// <summary>
    /// The WinForms control that shows a video source; with no device it stays blank.
    /// </summary>
    public class VideoSourcePlayer : System.Windows.Forms.Control
    {
        public IVideoSource VideoSource { get; set; }

        public void Start()
        {
            VideoSource?.Start();
        }

        public void Stop()
        {
            VideoSource?.Stop();
        }

        public Bitmap GetCurrentVideoFrame()
        {
            return null;
        }
    }
}
