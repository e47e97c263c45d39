// Stand-in for the fingerprint reader SDK (DPFP), which is not served. The reader is a folder:
// a file that appears in it is a finger put on the reader, and the file's bytes are the finger.
// The folder is named by DPFP_READER_DIR, or is "dpfp-reader" under the temp folder.
using System;
using System.IO;
using System.Linq;

namespace DPFP
{
    /// <summary>Finger data as the reader stand-in gives it: the bytes of the finger's file.</summary>
    public class Template
    {
        public Template() { }
        public Template(byte[] bytes) { Bytes = bytes; }
        public byte[] Bytes { get; set; }
    }

    /// <summary>A finger read by the reader, to compare with stored templates.</summary>
    public class Sample
    {
        public Sample(byte[] bytes) { Bytes = bytes; }
        public byte[] Bytes { get; }
    }

    internal static class Reader
    {
        internal const string SerialNumber = "STANDIN-READER";

        internal static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("DPFP_READER_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "dpfp-reader");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Takes the oldest finger file off the reader, or null when none is there.</summary>
        internal static byte[] TakeFinger()
        {
            var file = new DirectoryInfo(Folder).GetFiles().OrderBy(f => f.LastWriteTimeUtc).FirstOrDefault();
            if (file == null) return null;
            try
            {
                var bytes = File.ReadAllBytes(file.FullName);
                file.Delete();
                return bytes;
            }
            catch (IOException) { return null; } // still being written: read it on the next poll
        }
    }
}

namespace DPFP.Gui
{
    public enum EventHandlerStatus { Success, Failure }
}

namespace DPFP.Capture
{
    public enum CaptureFeedback
    {
        Good, None, NoCentralRegion, TooRight, TooLeft, TooLow, TooHigh, NoFinger, TooLight, TooDark,
        TooNoisy, LowContrast, NotEnoughFtrs, TooFast, TooShort, TooSkewed
    }

    /// <summary>Listens to the reader stand-in; events come on the thread that called StartCapture.</summary>
    public class Capture : IDisposable
    {
        private System.Windows.Forms.Timer _timer;

        public event Action<string> OnReaderConnect;
        public event Action<string> OnFingerTouch;
        public event Action<Sample> OnComplete;

        public void StartCapture()
        {
            var folder = Reader.Folder;
            _timer = new System.Windows.Forms.Timer { Interval = 300 };
            _timer.Tick += (s, e) =>
            {
                var finger = Reader.TakeFinger();
                if (finger == null) return;
                OnFingerTouch?.Invoke(Reader.SerialNumber);
                OnComplete?.Invoke(new Sample(finger));
            };
            _timer.Start();
            OnReaderConnect?.Invoke(Reader.SerialNumber);
        }

        public void StopCapture() { _timer?.Stop(); }

        public void Dispose() { _timer?.Dispose(); }
    }
}

namespace DPFP.Verification
{
    public class Verification
    {
        /// <summary>The same finger gives the same bytes.</summary>
        public bool Verify(Sample sample, Template template)
            => sample?.Bytes != null && template?.Bytes != null && sample.Bytes.SequenceEqual(template.Bytes);
    }
}
