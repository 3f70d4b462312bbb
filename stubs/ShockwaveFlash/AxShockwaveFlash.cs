/*
 * Stand-in for the Shockwave Flash ActiveX control (AxShockwaveFlashObjects, made by aximp from
 * Flash.ocx), which needs Windows and the Flash player. It derives from Control, as Mono's AxHost
 * throws, and has only the members FlashViewer (008) and RSSFlashViewer (013) call. It runs no movie
 * code: LoadMovie reads the SWF header (frame rate and count; a file that is no SWF movie fails to
 * load), the movie then plays on a clock at its frame rate until its last frame, and the control
 * shows the movie's name and frame.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public class _IShockwaveFlashEvents_FlashCallEvent
    {
        public string request;
    }

    public class _IShockwaveFlashEvents_FSCommandEvent
    {
        public string command;
        public string args;
    }

    public delegate void _IShockwaveFlashEvents_FlashCallEventHandler(object sender, _IShockwaveFlashEvents_FlashCallEvent e);

    public delegate void _IShockwaveFlashEvents_FSCommandEventHandler(object sender, _IShockwaveFlashEvents_FSCommandEvent e);

    public class AxShockwaveFlash : Control, ISupportInitialize
    {
        private string movie;
        private double frameRate;
        private int frames, frame;
        // Set while playing: the moment frame 0 was (or would have been) shown
        private DateTime? started;
        private Timer repaint = new Timer { Interval = 250 };

        // Raised by movie code, which the stand-in does not run
        public event _IShockwaveFlashEvents_FlashCallEventHandler FlashCall;
        public event _IShockwaveFlashEvents_FSCommandEventHandler FSCommand;

        public AxShockwaveFlash()
        {
            repaint.Tick += (s, e) => Invalidate();
            repaint.Start();
        }

        public void BeginInit() { }

        public void EndInit() { }

        public AxHost.State OcxState { get; set; }

        public string WMode { get; set; }

        /// <summary>"#RRGGBB" or "#" + any hex number, as the viewers write it</summary>
        public string BGColor
        {
            set { BackColor = Color.FromArgb(255, Color.FromArgb(Convert.ToInt32(value.TrimStart('#'), 16))); }
        }

        public int FlashVersion()
        {
            return 0; // no Flash player is installed
        }

        public void LoadMovie(int layer, string url)
        {
            using (BinaryReader file = new BinaryReader(File.OpenRead(url)))
            {
                string signature = System.Text.Encoding.ASCII.GetString(file.ReadBytes(3));
                file.ReadBytes(5); // version, file length
                Stream body = signature == "FWS" ? file.BaseStream : signature == "CWS" ? new DeflateStream(file.BaseStream, CompressionMode.Decompress) : null;
                if (body == null)
                {
                    throw new InvalidDataException(url + " is no Flash movie this player can read");
                }
                if (signature == "CWS")
                {
                    file.ReadBytes(2); // zlib header
                }
                BinaryReader header = new BinaryReader(body);
                header.ReadBytes(((header.ReadByte() >> 3) * 4 + 5 + 7) / 8 - 1); // the rest of the stage RECT
                frameRate = header.ReadUInt16() / 256.0;
                frames = header.ReadUInt16();
            }
            movie = Path.GetFileName(url);
            frame = 0;
            started = DateTime.Now;
        }

        public void Play()
        {
            if (movie != null && started == null)
            {
                started = DateTime.Now.AddSeconds(-frame / frameRate);
            }
        }

        public void Stop()
        {
            frame = FrameNum;
            started = null;
        }

        public void StopPlay()
        {
            Stop();
        }

        public void Rewind()
        {
            frame = 0;
            if (started != null)
            {
                started = DateTime.Now;
            }
        }

        public int TotalFrames
        {
            get { return frames; }
        }

        public int FrameNum
        {
            get { return started == null || frameRate == 0 ? frame : Math.Min(frames - 1, (int)((DateTime.Now - started.Value).TotalSeconds * frameRate)); }
        }

        /// <summary>True from LoadMovie or Play until Stop or the movie's last frame</summary>
        public bool Playing
        {
            get { return started != null && (DateTime.Now - started.Value).TotalSeconds * frameRate < frames; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (movie != null)
            {
                e.Graphics.DrawString(movie + "  " + (FrameNum + 1) + "/" + frames, Font, BackColor.GetBrightness() < 0.5 ? Brushes.White : Brushes.Black, 10, 10);
            }
        }

        protected override void Dispose(bool disposing)
        {
            repaint.Dispose();
            base.Dispose(disposing);
        }
    }
}
