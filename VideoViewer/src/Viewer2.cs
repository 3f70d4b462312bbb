/*
 * Runs a borderless, topmost viewer form that overrides BaseViewer's load, wait, play and stop
 * steps for one playlist entry. LoadEntry reads the first media file's length and aspect ratio and
 * trims the booked duration to the real length. It also sizes the form or its inner panel to the
 * largest box of that ratio and gives the file to the Media Player control without starting it.
 * StartPlayback starts the control and sets finishTime, and PlayDone reports the end by position,
 * by finishTime or by the control's media-ended state. Methods that touch the form from another
 * thread re-run themselves on the UI thread with Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LORSADEX.IPComm;
using LORSADEX.Definitions;
using LORSADEX.Plugins;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using MediaUtils.MediaInfo;
using LORSADEX.Tools;
using System.Globalization;
using System.Reflection;

namespace VideoViewer
{
    public class Viewer2 : BaseViewer
    {
        /// <summary>
        /// The control is built by hand in the constructor rather than in InitializeComponent, and
        /// lives inside panel1.
        /// </summary>
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;
        private IContainer components;
        private Panel panel1;
        private DateTime nextTickTime = DateTime.MinValue;
        /// <summary>
        /// DateTime.MinValue means the wait has not started. WaitDone sets a deadline on its first
        /// call and compares against it on later calls.
        /// </summary>
        private DateTime waitTime = DateTime.MinValue;
        /// <summary>
        /// The deadline for playback, set by StartTimer to the moment play was requested plus the
        /// trimmed duration.
        /// </summary>
        private DateTime finishTime = DateTime.MinValue;
        private bool hideBlackBorders = true;
        /// <summary>
        /// Width divided by height, used to fit the video without borders. LoadEntry replaces it
        /// with the parsed aspect ratio for video entries only, so sound entries keep the last
        /// value.
        /// </summary>
        private decimal ratio = 1.778M;
        private bool loading = true;
        private bool transparentBackgrund = false;
        /// <summary>
        /// The box the video occupies inside the form, in form coordinates. It is (0,0) based when
        /// the form itself is moved and resized.
        /// </summary>
        private Rectangle videoPosition = new Rectangle();
        /// <summary>
        /// Set by any end condition and cleared by StartPlayback. Once PlayDone sees it true it
        /// reports the entry as done.
        /// </summary>
        private bool finished;

        #region Init form
        public Viewer2(string[] args)
            : base(args)
        {
            ErrorReporting.DisableErrorReporting();
            IpcServerCon.AddArgumentData(args);

            InitializeComponent();

            // Docking with Fill makes the player follow panel1's size, so resizing panel1 in
            // LoadEntry resizes the video.
            axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).BeginInit();
            this.SuspendLayout();
            // 
            // axWindowsMediaPlayer1
            // 
            this.axWindowsMediaPlayer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWindowsMediaPlayer1.Enabled = true;
            this.axWindowsMediaPlayer1.Location = new System.Drawing.Point(0, 0);
            this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
            this.axWindowsMediaPlayer1.TabIndex = 0;

            this.panel1.Controls.Add(this.axWindowsMediaPlayer1);
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).EndInit();
            this.ResumeLayout(false);

            ViewerType = "VIDEO";
            // These settings are applied after Init. With autoStart off, setting URL in LoadEntry
            // only opens the file, and nothing plays until StartPlayback calls play.
            this.Init();
            this.axWindowsMediaPlayer1.settings.autoStart = false;
            this.axWindowsMediaPlayer1.uiMode = "none";
            this.axWindowsMediaPlayer1.windowlessVideo = true;
        }

        #region Interop

        //this needes to come from a 32 bit process
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern UInt32 GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string lpszLongPath, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszShortPath, UInt32 cchBuffer);

        #endregion

        protected override void Clean()
        {
            // Invoke blocks until the UI thread has run the same method, so the caller returns
            // only after the reset is done.
            if (InvokeRequired)
            {
                MethodInvoker d = delegate
                {
                    this.Clean();
                };
                Invoke(d);
                return;
            }

            base.Clean();
            loading = true;
        }

        private void Viewer_Shown(object sender, EventArgs e)
        {
            Connect(VideoPlugin.Constants.Identifier);
        }

        private void Viewer_Load(object sender, EventArgs e)
        {
            // Keeps the viewer under other windows until playback is arranged.
            this.SendToBack();
        }
        #endregion


        #region Overrided functions

        protected override void Shutdown()
        {
            base.Shutdown();
            try
            {
                // Any error from closing the player is swallowed, so run is still cleared
                // afterwards.
                axWindowsMediaPlayer1.close();
            }
            catch { }
            run = false;
        }

        //When doing this test plugin somtimes the MediaFile type won't be ok so we are skipping the  FileIsOK check and uses Type inspection instead
        protected override void LoadEntry()
        {
            try
            {
                serverCon.SendMessage("VIDEO: Load: playListEntry");
                serverCon.SendMessage("VIDEO: Load: " + entry);

                Size videoSize;
                TimeSpan videoLength;
                // Only the first media file of the entry is used.
                IMediaFile mediaFile = entry.MediaFiles[0];

                serverCon.SendMessage("VIDEO: Load: " + mediaFile);

                string file = new FileInfo(mediaFile.FileURL).FullName;

                // Fix to prevent file not found issue for paths with unicode characters
                uint shortnameMax = 256;
                StringBuilder shortName = new StringBuilder((int)shortnameMax);
                // The buffer holds at most 256 characters. A longer or failed short name leaves
                // the builder unusable, and the existence check below then keeps the full path.
                // Only Windows has kernel32; elsewhere the builder stays empty likewise.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    GetShortPathName(file, shortName, shortnameMax);
                }
                string shortPath = shortName.ToString();
                shortName.Length = 0;
                shortName = null;
                serverCon.SendMessage("VIDEO: Load: shortName=" + shortPath);
                // Check if file exists - probably using ShortName
                try
                {
                    // Any exception here, for example from an invalid path string, is ignored and
                    // the full path stays in use.
                    if (new FileInfo(shortPath).Exists)
                    {
                        file = shortPath;
                    }
                }
                catch { }

                if (mediaFile.MediaType == "VIDEO")
                {
                    serverCon.SendMessage("Play Video object");
                    using (MediaInfoLibrary mim = new MediaInfoLibrary())
                    {
                        BasicVideoInformation basicVideoInfo =
                            MediaInfoHelper.GetBasicVideoInfo(mim, file);


                        serverCon.SendMessage("VIDEO: Load: File: " + basicVideoInfo.FileName);
                        serverCon.SendMessage("VIDEO: Load: Audio codec: " + basicVideoInfo.AudioCodec);
                        serverCon.SendMessage("VIDEO: Load: Video codec: " + basicVideoInfo.VideoCodec);
                        serverCon.SendMessage("VIDEO: Load: Video format: " + basicVideoInfo.VideoFormat);
                        serverCon.SendMessage("VIDEO: Load: File size: " + basicVideoInfo.FileSize);
                        serverCon.SendMessage("VIDEO: Load: Size: " + basicVideoInfo.Width + "x" + basicVideoInfo.Height);
                        serverCon.SendMessage("VIDEO: Load: Duration: " + basicVideoInfo.DurationMilliseconds);
                        serverCon.SendMessage("VIDEO: Load: Aspect Ratio: " + basicVideoInfo.AspectRatio);
                        // The ratio is parsed with en-US number rules so a dot decimal separator
                        // works on any system culture. A missing or unparsable value throws, and
                        // the outer catch marks the load as failed.
                        ratio = decimal.Parse(basicVideoInfo.AspectRatio ?? "",
                                                         NumberStyles.Any, new CultureInfo("en-US").NumberFormat);
                        serverCon.SendMessage("VIDEO: Load: Aspect Ration after number conversion: " + ratio);
                        videoLength = new TimeSpan(0, 0, 0, 0, (int)(basicVideoInfo.DurationMilliseconds));
                    }

                    // A zero booked duration on the media file leaves the inherited duration
                    // unchanged.
                    if (mediaFile.Duration != TimeSpan.Zero)
                    {
                        this.duration = mediaFile.Duration;
                    }

                    // Check so that actual video length isn't shorter than the booked time
                    if (videoLength < duration)
                    {
                        serverCon.SendMessage("VIDEO: Load: Duration was " + duration + " ms but is now set to " + videoLength + " ms.");

                        duration = videoLength;
                    }


                    // Hide Black borders
                    serverCon.SendMessage("VIDEO: Load: Calculate and remove black bordes");

                    Size playerSize = Size;

                    // Fit by width first. For example, a 1920x1200 player with ratio 1.778 gives a
                    // height of round(1079.87) = 1080, which fits, so y = (1200-1080)/2 = 60.
                    int height = decimal.ToInt32(decimal.Round(playerSize.Width / ratio));
                    int x = 0, y = 0;
                    if (height <= playerSize.Height)
                    {
                        serverCon.SendMessage("VIDEO: Load: Use videoSize (" + playerSize.Width + "," + height + ") offset (0," + (playerSize.Height - height) / 2 + ")");
                        videoSize = new Size(playerSize.Width, height);
                        y = (playerSize.Height - height) / 2;
                    }
                    else
                    {
                        // Width fitting was too tall, so fit by height. For example, a 1000x500
                        // player gives a width of round(500*1.778) = 889, and x = (1000-889)/2 =
                        // 55 with integer division.
                        var width = decimal.ToInt32(decimal.Round(playerSize.Height * ratio));
                        serverCon.SendMessage("VIDEO: Load: Use videoSize (" + width + "," + playerSize.Height + ") offset (" + (playerSize.Width - width) / 2 + ",0)");
                        videoSize = new Size(width, playerSize.Height);
                        x = (playerSize.Width - width) / 2;
                    }
                    serverCon.SendMessage("VIDEO: Load: Final Size x=" + x + " y=" + y + " w=" + videoSize.Width + " h=" + videoSize.Height);

                    SuspendLayout();

                    // With no region back colour, the form itself is shifted and shrunk to the
                    // video box. Otherwise the form keeps its size and the panel is offset inside
                    // it, so the back colour fills the margins.
                    if (regionDisplaySettings.BackColor == Color.Empty)
                    {
                        // Move and re-size Viewer form - only when region transparency is not in use
                        Left = Left + x;
                        Top = Top + y;
                        Size = videoSize;

                        // Video player
                        panel1.Left = 0;
                        panel1.Top = 0;
                        panel1.Size = videoSize;

                        videoPosition = new Rectangle(0, 0, videoSize.Width, videoSize.Height);

                    }
                    else
                    {
                        // Video player
                        panel1.Left = x;
                        panel1.Top = y;
                        panel1.Size = videoSize;

                        videoPosition = new Rectangle(x, y, videoSize.Width, videoSize.Height);
                    }

                }
                else
                {
                    // The sound path does not change the layout or videoPosition.
                    serverCon.SendMessage("VIDEO: Load: Play sound object");

                    MediaInfoLibrary mim = new MediaInfoLibrary();
                    try
                    {

                        BasicSoundInformation basicSoundInformation =
                            MediaInfoHelper.GetBasicSoundInfo(mim, file);


                        serverCon.SendMessage("VIDEO: Load: File: " + basicSoundInformation.FileName);
                        serverCon.SendMessage("VIDEO: Load: Audio Codec: " + basicSoundInformation.AudioCodec);
                        serverCon.SendMessage("VIDEO: Load: Bitrate: " + basicSoundInformation.Bitrate);
                        serverCon.SendMessage("VIDEO: Load: Duration: " + basicSoundInformation.DurationMilliseconds);
                        serverCon.SendMessage("VIDEO: Load: File size: " + basicSoundInformation.FileSize);

                        // Milliseconds are cast to int before building the TimeSpan.
                        videoLength = new TimeSpan(0, 0, 0, 0, (int)(basicSoundInformation.DurationMilliseconds));

                        if (mediaFile.Duration != TimeSpan.Zero)
                        {
                            this.duration = mediaFile.Duration;
                        }

                        // Check so that actual video length isn't shorter than the booked time
                        if (videoLength < duration)
                        {
                            this.duration = videoLength;
                        }
                    }
                    finally
                    {
                        if (mim != null)
                        {
                            mim.Dispose();
                        }
                    }
                }

                serverCon.SendMessage("VIDEO: Load: " + file);
                axWindowsMediaPlayer1.URL = file;
                // For a sound entry this reuses videoPosition from the last video, or 0x0 if no
                // video has been loaded.
                panel1.Size = videoPosition.Size;
                // stretchToFit lets the picture fill the panel, which already has the video's
                // ratio, so no borders appear.
                axWindowsMediaPlayer1.stretchToFit = true;
                serverCon.SendMessage("VIDEO: Load: Set video size (" + panel1.Size.Width + "," + panel1.Size.Height + ")");

                serverCon.SendMessage("VIDEO: Load: Mediafile length is " + videoLength.TotalMilliseconds +
                                            " ms. Booked time is: " + duration.TotalMilliseconds + " ms.");

                ResumeLayout();

                // A failure while reading custom properties is logged but does not fail the load.
                try
                {
                    Dictionary<string,string> customProperties = mediaFile.GetCustomProperties();
                    // The match is an exact, case-sensitive comparison with "True". Any other
                    // value, or none, turns mute off for this entry.
                    axWindowsMediaPlayer1.settings.mute = customProperties.ContainsKey("Mute")
                                && customProperties["Mute"] == "True";
                }
                catch (Exception ex)
                {
                    serverCon.SendMessage("VIDEO: Load: Failed to read custom booking data " + ex.Message + ex.StackTrace);
                }

                state = STATE.LOAD_WAIT;

            }
            catch (Exception ex)
            {
                serverCon.SendMessage("VIDEO: Load: Failed to read video info " + ex.Message + ex.StackTrace);
                state = STATE.LOAD_FAILED;
            }
        }

        private void video_Ending(object sender, EventArgs e)
        {
            serverCon.SendMessage("VIDE: Play: Video has played to end");
            // Sets the shared flag so the next PlayDone call reports the entry as done.
            finished = true;
        }

        protected override void StartPlayback()
        {
            serverCon.SendMessage("VIDEO: Play: Start playback");

            // The order matters. The state is set first, then play is requested, and finishTime is
            // taken only after the play call, so the booked time counts from the start.
            SetOpacity();

            // Change internal state
            state = STATE.PLAY_START;
            // An end seen for an earlier entry of this viewer does not end this one
            finished = false;

            // Start playing
            axWindowsMediaPlayer1.Ctlcontrols.play();

            // Start timer after the video has started playing
            StartTimer();

            serverCon.SendMessage("VIDEO: Play: finnish time is set to " + finishTime);

        }

        protected override void StopPlayback()
        {
            // Only the state changes here. The player itself is halted in Stop.
            serverCon.SendMessage("VIDEO: Stop: Stop playback");

            // Change internal state
            state = STATE.PLAY_STOP;
        }

        protected override void Stop()
        {
            serverCon.SendMessage("VIDEO: Play: Play Done");
            axWindowsMediaPlayer1.Ctlcontrols.stop();
        }

        protected override bool PlayDone()
        {
            try
            {
                double currentPosition = 0;

                try
                {
                    // currentPosition is in seconds, so it is scaled to milliseconds to compare
                    // with duration. If reading it fails, 0 is kept and this check never ends
                    // playback.
                    currentPosition = axWindowsMediaPlayer1.Ctlcontrols.currentPosition * 1000;
                }
                catch { }

                if (currentPosition >= duration.TotalMilliseconds)
                {
                    serverCon.SendMessage("VIDEO: Play. finished by currentTime");
                    finished = true;

                }
                // The three checks are independent, and any one of them can set finished. This one
                // ends playback even if the position never advances.
                if (System.DateTime.Now >= finishTime)
                {
                    serverCon.SendMessage("VIDEO: Play. finished by finish time exiting");
                    finished = true;
                }

                try
                {
                    if (axWindowsMediaPlayer1.playState == WMPLib.WMPPlayState.wmppsMediaEnded) //not playing any more
                    {
                        serverCon.SendMessage("VIDEO: Play. finished by not playing any more");
                        finished = true;
                    }
                }
                catch { }

                if (finished)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                serverCon.SendMessage("VIDEO: Play: Failed to read status. " + ex.Message);
                return true;
            }
            return false;
        }

        private void StartTimer()
        {
            try
            {
                // Adding a very large duration can throw. In that case the deadline falls back to
                // 10 seconds from now.
                finishTime = System.DateTime.Now.Add(duration);
            }
            catch
            {
                
                finishTime = System.DateTime.Now.AddSeconds(10);
                
            }
        }

        protected override bool WaitDone()
        {
            // The first call only arms a 0.1 second delay and returns false. A later call returns
            // true once that moment has passed.
            if ((waitTime == DateTime.MinValue))
            {
                waitTime = System.DateTime.Now.AddSeconds(0.1);
            }
            else if (System.DateTime.Now >= waitTime)
            {
                serverCon.SendMessage("VIDEO: Load: Load Done!");
                return true;
            }
            return false;
        }

        protected override void SetDisplaySettings()
        {
            if (InvokeRequired)
            {
                // This re-runs on the UI thread and returns, so the body below always runs there.
                this.Invoke((MethodInvoker)SetDisplaySettings);
                return;
            }

            base.SetDisplaySettings();
            ResumeLayout(false);


            // The transparency colour takes priority over the back colour for the area around the
            // video.
            if (regionDisplaySettings.TransparencyColor != Color.Empty)
            {
                panel1.BackColor = regionDisplaySettings.TransparencyColor;
            }else
            {
                panel1.BackColor = regionDisplaySettings.BackColor;
            }

            ResumeLayout(true);
        }

        private void Viewer_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs when the form closes and ends the connection opened in Viewer_Shown.
            Disconnect();
        }

        #endregion


        #region

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never set in this form, so only base disposal runs. The player
            // control is disposed as a child of panel1.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.SuspendLayout();
            this.panel1.BackColor = Color.Black;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0, 0);
            this.panel1.TabIndex = 0;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Peru;
            this.ClientSize = new Size(0, 0);
            this.Controls.Add(this.panel1);
            this.ForeColor = SystemColors.WindowText;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Location = new Point(-200, -200);
            this.Name = "Viewer";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Viewer";
            this.TopMost = true;
            this.Load += new EventHandler(Viewer_Load);
            this.Shown += new EventHandler(Viewer_Shown);
            this.FormClosed += new FormClosedEventHandler(Viewer_FormClosed);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
