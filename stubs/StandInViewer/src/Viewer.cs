/*
 * Stand-in for the viewer programs of ZWFPlugin, CEFPlugin, WebbrowserPlugin, VLCPlugin and
 * PowerPointPlugin (a content-package viewer, a Chromium viewer, an IE WebBrowser viewer, a VLC
 * viewer and a PowerPoint viewer wrapper), which are not in the project and embed renderers that do
 * not run here. The build copies it into Viewers/<identifier> of each; it connects with the
 * identifier its folder is named after, shows the name and file or URL of the entry's first media
 * file in its region, and plays it for the file's duration.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LORSADEX.Definitions;
using LORSADEX.Plugins;

namespace StandInViewer
{
    public class Viewer : BaseViewer
    {
        private DateTime finishTime = DateTime.MaxValue;
        private string shown = "";

        public Viewer(string[] args)
            : base(args)
        {
            LORSADEX.IPComm.IpcServerCon.AddArgumentData(args);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            Shown += (sender, e) => Connect(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Name);
            Init();
            ViewerType = "STANDIN";
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Viewer(args));
        }

        protected override void LoadEntry()
        {
            IMediaFile file = entry.MediaFiles[0];
            duration = file.Duration;
            shown = file.Name + Environment.NewLine + file.FileURL;
            BeginInvoke(new MethodInvoker(Invalidate));
            state = STATE.LOAD_WAIT;
        }

        protected override bool WaitDone()
        {
            return true;
        }

        protected override void StartPlayback()
        {
            finishTime = DateTime.Now.Add(duration);
            state = STATE.PLAY_START;
        }

        protected override bool PlayDone()
        {
            return DateTime.Now >= finishTime;
        }

        protected override void StopPlayback()
        {
            finishTime = DateTime.MaxValue;
            state = STATE.PLAY_STOP;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawString(shown, Font, BackColor.GetBrightness() < 0.5 ? Brushes.White : Brushes.Black, 10, 10);
        }
    }
}
