/*
 * Stand-in for the Windows Media Player ActiveX control (AxWMPLib/WMPLib, made by aximp from
 * wmp.dll), which needs Windows. It derives from Control, as Mono's AxHost throws, and has only the
 * members VideoViewer (021) calls. It decodes nothing: the media's length is read through MediaInfo
 * when URL is set, play() starts a clock that runs to that length (then the state is MediaEnded),
 * and the control shows the file's name and position.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MediaUtils.MediaInfo;
using WMPLib;

namespace WMPLib
{
    /// <summary>
    /// Fakes playback with a clock: setting URL reads the media's length, play() records a start
    /// time, and position and state are worked out from that time on each read.
    /// </summary>
    public enum WMPPlayState
    {
        wmppsUndefined, wmppsStopped, wmppsPaused, wmppsPlaying, wmppsScanForward, wmppsScanReverse,
        wmppsBuffering, wmppsWaiting, wmppsMediaEnded, wmppsTransitioning, wmppsReady
    }

    public interface IWMPSettings
    {
        bool autoStart { get; set; }
        bool mute { get; set; }
    }

    public interface IWMPControls
    {
        void play();
        void stop();
        double currentPosition { get; }
    }
}

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control, ISupportInitialize, IWMPSettings, IWMPControls
    {
        private string url;
        private double length; // seconds
        private double position;
        private DateTime? started;
        private bool stopped;
        private Timer repaint = new Timer { Interval = 250 };

        public AxWindowsMediaPlayer()
        {
            BackColor = Color.Black;
            ForeColor = Color.White;
            repaint.Tick += (s, e) => Invalidate();
            repaint.Start();
        }

        public void BeginInit() { }

        public void EndInit() { }

        public IWMPSettings settings { get { return this; } }

        public IWMPControls Ctlcontrols { get { return this; } }

        public bool autoStart { get; set; }

        public bool mute { get; set; }

        /// <summary>
        /// This and the next two properties only store their values here, while in the real control
        /// they choose the controls shown and how video is drawn.
        /// </summary>
        public string uiMode { get; set; }

        public bool windowlessVideo { get; set; }

        public bool stretchToFit { get; set; }

        public string URL
        {
            get { return url; }
            set
            {
                using (MediaInfoLibrary mim = new MediaInfoLibrary())
                {
                    length = MediaInfoHelper.GetBasicSoundInfo(mim, value).DurationMilliseconds / 1000;
                }
                url = value;
                position = 0;
                started = null;
                stopped = false;
                if (autoStart)
                {
                    play();
                }
            }
        }

        public void play()
        {
            if (url != null && started == null)
            {
                started = DateTime.Now.AddSeconds(-position);
            }
        }

        public void stop()
        {
            started = null;
            position = 0;
            stopped = true;
        }

        public double currentPosition
        {
            get { return started == null ? position : Math.Min(length, (DateTime.Now - started.Value).TotalSeconds); }
        }

        public WMPPlayState playState
        {
            get
            {
                if (url == null) return WMPPlayState.wmppsUndefined;
                if (started != null) return currentPosition >= length ? WMPPlayState.wmppsMediaEnded : WMPPlayState.wmppsPlaying;
                return stopped ? WMPPlayState.wmppsStopped : WMPPlayState.wmppsReady;
            }
        }

        public void close()
        {
            url = null;
            started = null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (url != null)
            {
                e.Graphics.DrawString(Path.GetFileName(url) + "  " + TimeSpan.FromSeconds((int)currentPosition) + " / " + TimeSpan.FromSeconds((int)length), Font, new SolidBrush(ForeColor), 10, 10);
            }
        }

        protected override void Dispose(bool disposing)
        {
            repaint.Dispose();
            base.Dispose(disposing);
        }
    }
}
