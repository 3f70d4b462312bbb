/*
 * Hosts a Shockwave Flash control in a small borderless, topmost window and drives it through the
 * playback hooks of BaseViewer, sending a text line to the host connection at each step. LoadEntry
 * only records the first media file's duration and sets the mode, the movie itself is loaded in
 * StartPlayback, and WaitDone and PlayDone are polled to decide when each phase is over. The
 * shared state field reports each outcome, such as LOAD_WAIT, PLAY_FAILED or PLAY_STOP, and Clean
 * resets the timing fields between entries. Calls that touch the control are moved onto its owning
 * thread with Invoke.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.IO;
using LORSADEX.Definitions;
using LORSADEX.Plugins;
using LORSADEX.Tools;

namespace FlashViewer
{
    public class Viewer : BaseViewer
    {
        private int totalFrames = 0;
        /// <summary>
        /// MaxValue means no timer is running, so PlayDone stays false until StartTimer sets a real
        /// finish time.
        /// </summary>
        private DateTime finishTime = DateTime.MaxValue;
        private DateTime nextTickTime = DateTime.MinValue;
        /// <summary>
        /// MinValue means the wait delay is not yet armed; WaitDone arms it on its first call and
        /// StartPlayback clears it again.
        /// </summary>
        private DateTime waitTime = DateTime.MinValue;
        private int lastFrame = -1;
        private FLASH_TYPE type = FLASH_TYPE.UNDEFINED;
        private bool transparentBackgrund = false;
        private AxShockwaveFlashObjects.AxShockwaveFlash swfPlayer = null;
        private bool eventAdded = false;

        public Viewer(string[] args)
            : base(args)
        {
            ErrorReporting.DisableErrorReporting();
            LORSADEX.IPComm.IpcServerCon.AddArgumentData(args);
            InitializeComponent();
            Init();
            ViewerType = "FLASH";
        }

        protected override void Clean()
        {
            // Field resets must run on the UI thread, so a call from another thread is re-run
            // there through Invoke.
            if (!InvokeRequired)
            {
                base.Clean();
                finishTime = DateTime.MaxValue;
                nextTickTime = DateTime.MinValue;
                waitTime = DateTime.MinValue;
                lastFrame = -1;
                totalFrames = 0;
                type = FLASH_TYPE.UNDEFINED;
            }
            else
            {
                Invoke(new MethodInvoker(Clean));
            }
        }

        private void Viewer_Shown(object sender, EventArgs e)
        {
            // The host connection is opened only once the window is on screen, using the plugin's
            // identifier.
            base.Connect(FlashPlugin.Constants.Identifier);

        }

        protected override void InitViewer()
        {
            try
            {
                // The guard makes sure the ActiveX control is built and added only once, even if
                // InitViewer runs again for later entries.
                if (!eventAdded)
                {
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Viewer));
                    this.swfPlayer = new AxShockwaveFlashObjects.AxShockwaveFlash();
                    ((System.ComponentModel.ISupportInitialize)(this.swfPlayer)).BeginInit();
                    this.SuspendLayout();
                    this.swfPlayer.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.swfPlayer.Enabled = true;
                    this.swfPlayer.Location = new System.Drawing.Point(0, 0);
                    this.swfPlayer.Size = this.Size;
                    this.serverCon.SendMessage("FLASH: INIT: Set Size=" + this.Size);
                    this.swfPlayer.Margin = new System.Windows.Forms.Padding(0);
                    this.swfPlayer.Name = "swfPlayer";
                    // The control's saved ActiveX state is read from this form's resources under
                    // the key "swfPlayer.OcxState".
                    this.swfPlayer.OcxState =
                        (System.Windows.Forms.AxHost.State)
                            (resources.GetObject("swfPlayer.OcxState"));
                    this.swfPlayer.TabIndex = 0;
                    ((System.ComponentModel.ISupportInitialize)(this.swfPlayer)).EndInit();
                    this.Controls.Add(swfPlayer);
                    this.swfPlayer.WMode = "Transparent";
                    this.ResumeLayout(true);
                    eventAdded = true;
                }
                base.InitViewer();
            }
            catch (Exception e)
            {
                // Reporting is wrapped on its own because the connection may itself be the
                // failure, and the ERROR state must still be set.
                try
                {
                    this.serverCon.SendMessage(ViewerType + ": Init Failed: " + e.Message + e.StackTrace);
                    this.serverCon.SendMessage(ViewerType + ": Shutting down");
                }
                catch
                {
                }
                this.state = STATE.INIT_FAILED;
            }
        }

        protected override void LoadEntry()
        {
            try
            {
                this.serverCon.SendMessage("FLASH: Load: playListEntry");
                this.serverCon.SendMessage("FLASH: Load: " + this.entry.ToString());

                // Only the first media file is used; an empty list throws here and ends in
                // LOAD_FAILED.
                IMediaFile mf = this.entry.MediaFiles[0];
                this.serverCon.SendMessage("FLASH: Load: " + mf.FileURL);

                this.serverCon.SendMessage("FLASH: Load: Duration set. Asume movie mode.");
                // Every entry is treated as a movie with a fixed duration, so StartPlayback always
                // takes the LoadMovie branch after a successful load.
                this.type = FLASH_TYPE.MOVIE;
                this.duration = mf.Duration;
                this.serverCon.SendMessage("FLASH: Load: Duration" + mf.Duration);

                this.state = STATE.LOAD_WAIT;
                this.swfPlayer.Focus();
            }
            catch (Exception e)
            {
                this.serverCon.SendMessage("FLASH: Load: Failed: " + e.Message + e.StackTrace);
                this.state = STATE.LOAD_FAILED;
            }
        }

        /// <summary>
        /// Start the playback of the file
        /// </summary>
        protected override void StartPlayback()
        {
            try
            {
                if (this.type == FLASH_TYPE.MOVIE)
                {
                    IMediaFile mf = this.entry.MediaFiles[0];
                    this.serverCon.SendMessage("FLASH: Load: " + mf.ToString());
                    this.serverCon.SendMessage("FLASH: Load: Duration" + mf.Duration);
                    String file = mf.FileURL;
                    // FileInfo turns a relative path into a full path from the current directory
                    // before it goes to the player.
                    FileInfo fi = new FileInfo(file);
                    this.serverCon.SendMessage("FLASH: Load: file:" + fi.FullName);
                    // Layer 0 is the main movie layer, so this replaces whatever was shown before.
                    this.swfPlayer.LoadMovie(0, fi.FullName);
                }
                this.SetOpacity();

                this.serverCon.SendMessage("FLASH: Start: Starting playback");
                // Clearing waitTime lets the next WaitDone call arm a fresh delay.
                this.waitTime = DateTime.MinValue;

                this.swfPlayer.BringToFront();
                this.swfPlayer.Play();
                this.swfPlayer.Visible = true;
                this.swfPlayer.Focus();
                // The finish time is counted from here, after the movie has been loaded and
                // started.
                this.StartTimer();
                this.serverCon.SendMessage("FLASH: Play: Started!");
                this.state = STATE.PLAY_START;
            }
            catch (Exception e)
            {
                this.serverCon.SendMessage("FLASH: Play failed " + e.Message);
                this.state = STATE.PLAY_FAILED;
            }
        }

        /// <summary>
        /// Stop the playback of file
        /// </summary>
        protected override void StopPlayback()
        {
            try
            {
                this.serverCon.SendMessage("FLASH: Stop: Stopping playback");
                this.swfPlayer.Stop();
                
                this.serverCon.SendMessage("FLASH: Stop: playback stopped");
            }
            catch (Exception e)
            {
                this.serverCon.SendMessage("FLASH: Stop: Failed: " + e.Message + e.StackTrace);
            }
            // PLAY_STOP is set even when Stop threw, so the host always sees the stop step finish.
            this.state = STATE.PLAY_STOP;
        }

        private void ReadTotalFrames()
        {
            if (this.swfPlayer.InvokeRequired)
            {
                // The ActiveX control may only be touched on the thread that created it, so the
                // call is re-run there.
                this.swfPlayer.Invoke(new MethodInvoker(this.ReadTotalFrames));
            }
            else
            {
                try
                {
                    // The frame count is stored, then the movie is halted and rewound so it waits
                    // on its first frame.
                    this.totalFrames = this.swfPlayer.TotalFrames;
                    this.swfPlayer.Stop();
                    this.swfPlayer.StopPlay();
                    this.swfPlayer.Rewind();
                }
                catch (Exception e)
                {
                    this.serverCon.SendMessage("FLASH: Play: Failed to load correctly " + e.Message);
                    this.state = STATE.LOAD_FAILED;
                }
            }
        }

        protected override void Shutdown()
        {
            try
            {
                // The whole shutdown, the base's included, runs once on the control's owning
                // thread; every failure is swallowed so shutdown still completes.
                if (this.swfPlayer.InvokeRequired)
                {
                    Invoke(new MethodInvoker(this.Shutdown));
                }
                else
                {
                    base.Shutdown();
                    this.swfPlayer.Stop();
                    this.swfPlayer.Dispose();
                }
            }
            catch
            {
            }
        }

        protected override bool PlayDone()
        {
            try
            {
                // With finishTime still MaxValue this stays false, and any exception counts as
                // done, so a fault ends playback.
                if (DateTime.Now >= this.finishTime)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                this.serverCon.SendMessage("FLASH: Progress: Failed " + e.Message);
                return true;
            }
            return false;
        }

        private void StartTimer()
        {
            try
            {
                // For example, a 30 second duration started at t gives a finish time of t+30s, and
                // PlayDone turns true from that moment on.
                this.finishTime = DateTime.Now.Add(this.duration);
                this.serverCon.SendMessage("FLASH: Finishtime " + this.finishTime.ToString());
            }
            catch
            {
                // DateTime.Add throws when the result would be out of range, such as with a huge
                // duration, so playback then ends three seconds from now.
                this.finishTime = DateTime.Now.AddSeconds(3);
            }
        }

        protected override bool WaitDone()
        {
            try
            {
                // The first call only arms the deadline and returns false; later calls return
                // false until WaitInterval has passed since that first call.
                if (this.waitTime == DateTime.MinValue)
                {
                    this.waitTime = DateTime.Now.Add(Definitions.WaitInterval);
                }
                else if (DateTime.Now >= this.waitTime)
                {
                    // Frame data is read once the delay has passed; a failure sets LOAD_FAILED, which
                    // the load done must not overwrite.
                    this.ReadTotalFrames();
                    return this.state != STATE.LOAD_FAILED;
                }
                return false;
            }
            catch
            {
                // A failure ends the wait at once rather than leaving the caller polling.
                return true;
            }
        }

        private void Viewer_Load(object sender, EventArgs e)
        {
            this.SendToBack();
        }

        private void Viewer_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The host connection is closed before the player is stopped and disposed.
            this.Disconnect();
            this.Shutdown();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The window starts at 100 by 100 pixels at (-100, -100), with no border, icon or taskbar
        /// button, and stays topmost; the Load, Shown and FormClosed handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(100, 100);
            this.ControlBox = false;
            this.ForeColor = System.Drawing.Color.Transparent;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Location = new System.Drawing.Point(-100, -100);
            this.Name = "Viewer";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Shockwave Flash ActiveX Object";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Viewer_Load);
            this.Shown += new System.EventHandler(this.Viewer_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Viewer_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
