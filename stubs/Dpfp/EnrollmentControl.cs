// Stand-in for the fingerprint SDK's enrollment control (see Reader.cs): ten finger buttons,
// fingers 1-5 on the left hand and 6-10 on the right.
using System;
using System.Drawing;
using System.Windows.Forms;
using DPFP.Capture;

namespace DPFP.Gui.Enrollment
{
    public delegate void EnrollHandler(object Control, int Finger, Template Template, ref EventHandlerStatus Status);
    public delegate void DeleteHandler(object Control, int Finger, ref EventHandlerStatus Status);
    public delegate void ReaderHandler(object Control, string ReaderSerialNumber, int Finger);
    public delegate void SampleQualityHandler(object Control, string ReaderSerialNumber, int Finger, CaptureFeedback CaptureFeedback);

    public class EnrollmentControl : UserControl
    {
        private readonly Button[] _fingers = new Button[10];
        private readonly Timer _timer = new Timer { Interval = 300 };
        private int _mask;
        private int _waitingFinger;

        public event EnrollHandler OnEnroll;
        public event DeleteHandler OnDelete;
        public event ReaderHandler OnReaderConnect;
        public event ReaderHandler OnReaderDisconnect;
        public event ReaderHandler OnFingerTouch;
        public event SampleQualityHandler OnSampleQuality;

        public EnrollmentControl()
        {
            for (int i = 0; i < 10; i++)
            {
                int finger = i + 1;
                _fingers[i] = new Button { Text = finger.ToString(), Size = new Size(40, 60), FlatStyle = FlatStyle.Flat, ForeColor = Color.Black };
                _fingers[i].Location = new Point(20 + (i % 5) * 45 + (i / 5) * 240, 40);
                _fingers[i].Click += (s, e) => FingerClick(finger);
                Controls.Add(_fingers[i]);
            }
            _timer.Tick += (s, e) => Poll();
            Paint();
        }

        /// <summary>Bit n set: finger n+1 is enrolled.</summary>
        public int EnrolledFingerMask
        {
            get { return _mask; }
            set { _mask = value; Paint(); }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _timer.Start();
            // The reader is reported as connected as soon as the handle exists, with a fixed
            // serial number, whereas the SDK's control reports a reader when one is actually
            // attached.
            OnReaderConnect?.Invoke(this, Reader.SerialNumber, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _timer.Dispose();
            base.Dispose(disposing);
        }

        private void FingerClick(int finger)
        {
            if ((_mask & (1 << (finger - 1))) != 0)
            {
                var status = EventHandlerStatus.Success;
                OnDelete?.Invoke(this, finger, ref status);
                if (status == EventHandlerStatus.Success) _mask &= ~(1 << (finger - 1));
                _waitingFinger = 0;
            }
            else
            {
                _waitingFinger = finger;
            }
            Paint();
        }

        private void Poll()
        {
            if (_waitingFinger == 0 || !Enabled) return;
            var bytes = Reader.TakeFinger();
            if (bytes == null) return;
            int finger = _waitingFinger;
            _waitingFinger = 0;
            OnFingerTouch?.Invoke(this, Reader.SerialNumber, finger);
            // Quality is always Good because nothing is examined, while the SDK reports the
            // feedback each real sample earns.
            OnSampleQuality?.Invoke(this, Reader.SerialNumber, finger, CaptureFeedback.Good);
            var status = EventHandlerStatus.Success;
            // One file enrolls the finger at once, whereas the SDK's control builds the template
            // from several touches of the same finger.
            OnEnroll?.Invoke(this, finger, new Template(bytes), ref status);
            if (status == EventHandlerStatus.Success) _mask |= 1 << (finger - 1);
            Paint();
        }

        private new void Paint()
        {
            for (int i = 0; i < 10; i++)
            {
                bool enrolled = (_mask & (1 << i)) != 0;
                _fingers[i].BackColor = enrolled ? Color.FromArgb(34, 197, 94) : i + 1 == _waitingFinger ? Color.Gold : Color.White;
            }
        }
    }
}
