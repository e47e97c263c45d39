// Stand-in for the camera library (AForge.Video, AForge.Video.DirectShow), which is not served.
// It lists one virtual camera whose frames, five a second, show the picture file named by
// CAMERA_PICTURE, read again for each frame, or a plain generated frame when none is set.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Threading;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame) { Frame = frame; }
        public Bitmap Frame { get; }
    }

    public class VideoSourceErrorEventArgs : EventArgs
    {
        public VideoSourceErrorEventArgs(string description) { Description = description; }
        public string Description { get; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
    public delegate void VideoSourceErrorEventHandler(object sender, VideoSourceErrorEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString) { Name = name; MonikerString = monikerString; }
        public string Name { get; }
        public string MonikerString { get; }
    }

    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category)
        {
            // Only the video input category yields a device, and always this one virtual camera,
            // whereas the library lists the DirectShow devices actually present.
            if (category == FilterCategory.VideoInputDevice) InnerList.Add(new FilterInfo("Camara virtual", "virtual-camera"));
        }

        public FilterInfo this[int index] => (FilterInfo)InnerList[index];
    }

    public class VideoCaptureDevice
    {
        private Thread _thread;
        private volatile bool _stop;

        /// <summary>
        /// The moniker is ignored, so every instance gives the same frames; the library's device
        /// opens the camera the moniker names.
        /// </summary>
        public VideoCaptureDevice(string deviceMoniker) { }

        public event AForge.Video.NewFrameEventHandler NewFrame;
        public event AForge.Video.VideoSourceErrorEventHandler VideoSourceError;

        public bool IsRunning => _thread != null && _thread.IsAlive;

        public void Start()
        {
            if (IsRunning) return;
            _stop = false;
            _thread = new Thread(Run) { IsBackground = true, Name = "virtual-camera" };
            _thread.Start();
        }

        public void SignalToStop() { _stop = true; }

        public void WaitForStop()
        {
            _stop = true;
            _thread?.Join();
        }

        private void Run()
        {
            while (!_stop)
            {
                try
                {
                    using (var frame = NextFrame()) NewFrame?.Invoke(this, new AForge.Video.NewFrameEventArgs(frame));
                }
                catch (Exception ex)
                {
                    VideoSourceError?.Invoke(this, new AForge.Video.VideoSourceErrorEventArgs(ex.Message));
                }
                Thread.Sleep(200);
            }
        }

        private static Bitmap NextFrame()
        {
            var picture = Environment.GetEnvironmentVariable("CAMERA_PICTURE");
            if (!string.IsNullOrEmpty(picture) && File.Exists(picture))
            {
                using (var stream = new MemoryStream(File.ReadAllBytes(picture)))
                using (var image = Image.FromStream(stream))
                    return new Bitmap(image);
            }
            var bmp = new Bitmap(320, 240);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.DimGray);
                g.DrawString(DateTime.Now.ToString("HH:mm:ss"), SystemFonts.DefaultFont, Brushes.White, 10, 10);
            }
            return bmp;
        }
    }
}
