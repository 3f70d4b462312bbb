/*
 * Runs a borderless Windows Forms viewer that hosts a Flash control and drives it through the base
 * viewer's overridable steps. InitViewer creates the Flash control once. LoadEntry then stages
 * three files in TempDir: ticker.swf, the feed saved as feed.xml, and a filled-in copy of the
 * data.xml template. StartPlayback loads the staged movie and sets a finish time that PlayDone
 * checks, and WaitDone times the pause between runs. Clean, SetDisplaySettings and DisposeFlash
 * move themselves onto the form's thread before touching controls. Each step logs through
 * serverCon and reports failure by setting a STATE value instead of letting the exception escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using LORSADEX.Plugins;

using RSSFlashPlugin;
using LORSADEX;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using LORSADEX.Tools;

namespace RSSFlashViewer
{
    /// <summary>
    /// Plugin form for RSS ticker entries; its state, type, finishTime and waitTime fields are
    /// shared between the load, play and wait steps below.
    /// </summary>
    public class Viewer : LORSADEX.Plugins.BaseViewer
    {

        #region Constants

        /// <summary>
        /// One name is used for the staged feed in three places: the web feed's Name, the local
        /// copy in TempDir, and the [URL] placeholder in the settings file.
        /// </summary>
        private const string FeedName = "feed.xml";

        #endregion Constants


        #region Constructor

        /// <summary>
        /// Passes the raw arguments both to the base viewer and to IpcServerCon before building the
        /// form.
        /// </summary>
        public Viewer(string[] args)
            :base(args)
        {
            // Turned off before anything else runs in the constructor.
            ErrorReporting.DisableErrorReporting();
            IpcServerCon.AddArgumentData(args);
            InitializeComponent();
            Init();

            this.ViewerType = "RSS";
        }

        #endregion Constructor

        

        /// <summary>
        /// Does not act on calls from the movie; it only forwards the request text to the log.
        /// </summary>
        private void swfPlayer_FlashCall(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEvent e)
        {
            string req = e.request;
            
            this.serverCon.SendMessage(this.ViewerType + ": Play: Recieved message from flash " + req);
        }

        /// <summary>
        /// Like the FlashCall handler, this only logs the command and its arguments as
        /// "command=args".
        /// </summary>
        void swfPlayer_FSCommand(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEvent e)
        {
            this.serverCon.SendMessage(this.ViewerType + ": Play: Recieved meddage from flash " + e.command + "=" + e.args);
        }

        /// <summary>
        /// Cleans the values when power off
        /// </summary>
        protected override void Clean()
        {
            #region body

            // Control state may only change on the form's thread, so a call from another thread
            // re-enters through Invoke and runs this same branch there.
            if (!this.InvokeRequired)
            {
                base.Clean();
                // Returns the viewer to the defaults a fresh entry expects: timed (static)
                // playback with an opaque background.
                this.type = FLASH_TYPE.MOVIE;
                this.transparentBackgrund = false;
            }
            else
            {
                this.Invoke(new MethodInvoker(this.Clean));
            }
            #endregion
        }

        #region OnForm

        /// <summary>
        /// Connects to the service
        /// </summary>
        private void Viewer_Shown(object sender, EventArgs e)
        {
            // Wired to the form's Shown event, so the connection is opened only once the window
            // has been displayed.
            Connect(RSSFlashPlugin.Constants.Identifier);
        }

        /// <summary>
        /// Loads  the form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Viewer_Load(object sender, EventArgs e)
        {
            // Wired to the Load event; the form starts behind other windows at (-100,-100).
            this.SendToBack();
        }

        /// <summary>
        /// Disconnects at formclosed
        /// </summary>
        private void Viewer_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Wired to FormClosed, so closing the window always ends the connection.
            Disconnect();
        }

        #endregion OnForm

        #region INIT

        /// <summary>
        /// Inits the viewer
        /// </summary>
        protected override void InitViewer()
        {
            #region body

            // Everything, including base.InitViewer, sits in one try, so any failure ends with
            // state INIT_FAILED instead of an exception.
            try
            {
                // Guards against a second Flash control and duplicate event handlers when
                // InitViewer runs more than once; only the base initialisation repeats.
                if (!this.eventAdded)
                {
                    // The control's saved ActiveX state is read from this form's resources
                    // (swfPlayer.OcxState) below.
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Viewer));
                    this.swfPlayer = new AxShockwaveFlashObjects.AxShockwaveFlash();
                    ((System.ComponentModel.ISupportInitialize)(this.swfPlayer)).BeginInit();
                    this.SuspendLayout();
                    // 
                    // axShockwaveFlash1
                    // 
                    this.swfPlayer.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.swfPlayer.Enabled = true;
                    this.swfPlayer.Location = new System.Drawing.Point(0, 0);
                    // Dock Fill resizes the control with the form anyway; the explicit size only
                    // matters until layout resumes.
                    this.swfPlayer.Size = this.Size;
                    serverCon.SendMessage(ViewerType + ": INIT: Set Size=" + this.Size);
                    this.swfPlayer.Margin = new System.Windows.Forms.Padding(0);
                    this.swfPlayer.Name = "swfPlayer";
                    this.swfPlayer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("swfPlayer.OcxState")));
                    this.swfPlayer.TabIndex = 0;
                    ((System.ComponentModel.ISupportInitialize)(this.swfPlayer)).EndInit();
                    this.ResumeLayout(true);

                    // Added to Controls only after EndInit, once the ActiveX state has been
                    // applied.
                    this.Controls.Add(this.swfPlayer);

                    this.swfPlayer.FlashCall += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEventHandler(this.swfPlayer_FlashCall);
                    this.swfPlayer.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(this.swfPlayer_FSCommand);

                    // Set only after both handlers are attached, and DisposeFlash reads it to
                    // decide whether to detach them.
                    this.eventAdded = true;
                }
                base.InitViewer();

            }
            catch (Exception ex)
            {
                // Logging is wrapped separately so that a broken connection cannot stop the
                // INIT_FAILED state from being set.
                try
                {
                    serverCon.SendMessage(ViewerType + ": Init Failed: " + ex.Message + ex.StackTrace);
                    serverCon.SendMessage(ViewerType + ": Shutting down");
                }
                catch { }
                this.state = STATE.INIT_FAILED;
            }

            #endregion
        }
        #endregion

        #region Load


        /// <summary>
        /// Loads an entry
        /// </summary>
        protected override  void LoadEntry()
        {
            #region body
            // Any exception in loading, including a missing media file, feed or template, ends
            // with state LOAD_FAILED.
            try
            {

                serverCon.SendMessage(ViewerType + ": Load: playListEntry");
                serverCon.SendMessage(ViewerType + ": Load: " + this.entry.ToString());

                // Only the first media file of the entry is used; an empty list throws and the
                // load fails.
                IMediaFile mediaFile = entry.MediaFiles[0];

                serverCon.SendMessage(ViewerType + ": Load: " + mediaFile.Name);
                string fileUrl = mediaFile.Name;
                IFeed feed;

                // The prefix test is case-insensitive and also matches https, so every web address
                // goes through the feed subscription path.
                if (fileUrl.ToLower().StartsWith("http"))
                {
                    serverCon.SendMessage(ViewerType + ": Load: Item is url.");

                    feed = entry.Feeds[0];

                    serverCon.SendMessage(ViewerType + ": Load: " + feed.ToString());
                    // From here on fileUrl refers to the feed's local copy, not to the web
                    // address.
                    fileUrl = feed.LocalFile.FullName;
                    feed.Name = FeedName;
                    serverCon.SendMessage(ViewerType + " Load: " + feed.ToString());

                    // Subscribing is expected to download the feed into LocalFile, which is
                    // checked straight after.
                    this.SubscribeToFeeds(entry.Feeds);

                    // FileInfo caches Exists, so without Refresh a file that arrived after the
                    // object was created would still read as missing.
                    feed.LocalFile.Refresh();
                    if (!feed.LocalFile.Exists)
                    {
                        serverCon.SendMessage(ViewerType + " Load: No feed exists yet. Load failed");
                        // Throws into the outer catch, so a feed that has not yet been downloaded
                        // gives LOAD_FAILED.
                        throw new Exception("No feed exists yet");
                    }                    
                }
                else // Local file
                {
                    serverCon.SendMessage(ViewerType + ": Load: Item is file.");

                    // Errors while copying the local file are logged and then fail the load, so
                    // no entry plays without its feed or with an earlier entry's feed.xml.
                    try
                    {
                        // Copy local file
                        fileUrl = new FileInfo(mediaFile.FileURL).FullName;
                        string tempFile = Path.Combine(this.TempDir.FullName, FeedName);
                        FileInfo fi = new FileInfo(fileUrl);
                        // Overwrites any feed.xml left in TempDir by an earlier entry.
                        fi.CopyTo(tempFile, true);

                        fileUrl = fileUrl.Replace("\\", "\\\\");

                        serverCon.SendMessage(ViewerType + ": Load: Copy " + fileUrl);
                        serverCon.SendMessage(ViewerType + ": Load: To " + tempFile);
                    }
                    catch
                    {
                        serverCon.SendMessage(ViewerType + ": Load: Failed to find local file as url");
                        throw;
                    }

                    serverCon.SendMessage(ViewerType + ": Load: Use data url:" + fileUrl);
                }
                // Kept for StartTimer, which adds it to the start time to get the finish time.
                this.duration = mediaFile.Duration;

                // The MOVIE type makes PlayDone end playback on the timer alone.
                this.type = FLASH_TYPE.MOVIE;
                // The movie is looked up relative to the working directory.
                this.fInfo = new FileInfo("ticker.swf");

                FileInfo flashFile = new FileInfo(Path.Combine(TempDir.FullName, fInfo.Name));
                // The temp copy is made only when it is missing, so a copy already in TempDir is
                // reused as it is.
                if (!flashFile.Exists)
                {
                    fInfo.CopyTo(flashFile.FullName, true);
                    flashFile.Refresh();
                    flashFile.LastWriteTime = DateTime.Now;
                    flashFile.Refresh();

                }
                // From now on fInfo points at the TempDir copy, which StartPlayback loads.
                fInfo = flashFile;
                serverCon.SendMessage(ViewerType + ": Load: file:" + fInfo.FullName);

                serverCon.SendMessage(ViewerType + ": Load: Version : " + this.swfPlayer.FlashVersion());

                #region Parse settings

                serverCon.SendMessage(ViewerType + ": Load: Prepare settings file");

                // The template is read from the working directory; if it is missing, the reader
                // throws and the load fails.
                FileInfo xmlTemplateFile = new FileInfo("data.xml");
                string fileXml = null;
                using (StreamReader sr = new StreamReader(xmlTemplateFile.FullName))
                {
                    fileXml = sr.ReadToEnd();
                }

                serverCon.SendMessage(ViewerType + ": LOAD: " + mediaFile.CustomBookingData);

                // Booking properties override the defaults set below; each one is parsed on its
                // own, so one bad value leaves the others in effect.
                Dictionary<string, string> props = mediaFile.GetCustomProperties();

                foreach (string key in props.Keys)
                {
                    serverCon.SendMessage(ViewerType + ": LOAD: " + key + "=" + props[key]);
                }

                //STart values
                Color c = this.regionDisplaySettings.BackColor;
                // Default font size is half the region height, truncated: a height of 75 gives
                // "37".
                string fontSize = ((int)(Height * 0.5)).ToString();
                string numEntries = "6";
                // Alpha is masked off to give the value as RGB: a grey of 128,128,128 has ARGB
                // 0xFF808080 and becomes "0x808080".
                string backgroundColor = "0x" + ((this.regionDisplaySettings.BackColor.ToArgb()) & 0x00FFFFFF).ToString("X");
                // Keeps the alpha byte; it is used only in the log line below.
                uint bgColor = (uint)this.regionDisplaySettings.BackColor.ToArgb();

                uint backColor = (uint)(this.regionDisplaySettings.BackColor.ToArgb() & 0x00FFFFFF);
                serverCon.SendMessage(ViewerType + ": LOAD: background=" + bgColor.ToString("X") + " back2=" + backColor.ToString("X"));
                string headerColor = "0xFFFFFF";
                // The test is on the packed RGB integer, so the red byte counts most: black (0)
                // keeps a white header, and white (16777215) gets a black one.
                if (backColor >= 5592405)
                {
                    headerColor = "0x000000";
                }
                string entryDuration = "6"; // Six seconds

                // A value ending in "%" is taken as a share of the region height; any other value
                // is used as given, and a parse error keeps the default.
                if (props.ContainsKey("FontSize"))
                {
                    string val = props["FontSize"];
                    try
                    {
                        // We recieve size in % since the RSS RegionAreaDataProvider has no idea what size the region has, we have to tell the browser the actual value
                        if (val.EndsWith("%"))
                        {
                            int perc = int.Parse(val.Substring(0, val.Length - 1));
                            // Multiplies before dividing so that integer division does not lose
                            // the percentage: "25%" at a height of 80 gives 80*25/100 = "20".
                            fontSize = (Height * perc / 100).ToString();
                        }
                        else
                        {
                            fontSize = val;
                        }
                    }
                    catch { }
                }
                if (props.ContainsKey("NumEntries"))
                {
                    try
                    {
                        // Round-tripping through int.Parse turns " 8" into "8", and a non-number
                        // keeps "6".
                        numEntries = int.Parse(props["NumEntries"]).ToString();
                    }
                    catch { }
                }
                if (props.ContainsKey("BackgroundColor"))
                {
                    try
                    {
                        // "FF" is added for full opacity: "336699" becomes "FF336699", which
                        // parses as hex into a negative int, and Color.FromArgb accepts that.
                        string sVal = "FF" + props["BackgroundColor"];
                        serverCon.SendMessage(ViewerType + ": LOAD: sVal=" + sVal);
                        int argb = int.Parse(sVal, System.Globalization.NumberStyles.AllowHexSpecifier);
                        serverCon.SendMessage(ViewerType + ": LOAD: argb=" + argb.ToString("X"));
                        // The parsed colour later sets the control's BGColor, while the settings
                        // file gets the booking text as written with "0x" in front.
                        c = Color.FromArgb(argb);
                        serverCon.SendMessage(ViewerType + ": LOAD: Parsed backgroundColor=" + c.ToString());
                        // Set only after a successful parse, so a value that is not hex keeps the
                        // default from the region.
                        backgroundColor = "0x" + props["BackgroundColor"];
                    }
                    catch (Exception exc)
                    {
                        serverCon.SendMessage(ViewerType + ": LOAD: Error" + exc.Message);
                    }
                }
                if (props.ContainsKey("HeaderColor"))
                {
                    try
                    {
                        string sVal = "FF" + props["HeaderColor"];
                        serverCon.SendMessage(ViewerType + ": LOAD: sVal=" + sVal);
                        int argb = int.Parse(sVal, System.Globalization.NumberStyles.AllowHexSpecifier);
                        serverCon.SendMessage(ViewerType + ": LOAD: argb=" + argb.ToString("X"));
                        // Parsed only to reject text that is not hex; the colour object itself is
                        // only logged.
                        Color headC = Color.FromArgb(argb);
                        serverCon.SendMessage(ViewerType + ": LOAD: Parsed headColor=" + headC.ToString());
                        headerColor = "0x" + props["HeaderColor"];
                    }
                    catch (Exception exc)
                    {
                        serverCon.SendMessage(ViewerType + ": LOAD: Error" + exc.Message);
                    }
                }
                if (props.ContainsKey("EntryDuration"))
                {
                    try
                    {
                        // The parse only checks the value; the original string is what gets
                        // written.
                        int dummy = int.Parse(props["EntryDuration"]);

                        entryDuration = props["EntryDuration"];
                    }
                    catch
                    {
                    }
                }
                serverCon.SendMessage(ViewerType + ": LOAD: fonSize=" + fontSize);
                serverCon.SendMessage(ViewerType + ": LOAD: Backcolor=" + backgroundColor);
                serverCon.SendMessage(ViewerType + ": LOAD: HeaderColor=" + headerColor);
                serverCon.SendMessage(ViewerType + ": LOAD: NumEntries=" + numEntries);
                serverCon.SendMessage(ViewerType + ": LOAD: EntryDuration=" + entryDuration);

                // Plain text replacement of every placeholder; a placeholder missing from the
                // template is skipped without error.
                fileXml = fileXml.Replace("[SHOW_TIME]", entryDuration);
                fileXml = fileXml.Replace("[BACK_COLOR]", backgroundColor);
                fileXml = fileXml.Replace("[HEADER_COLOR]", headerColor);
                fileXml = fileXml.Replace("[FONT_SIZE]", fontSize);
                fileXml = fileXml.Replace("[NUM_ENTRIES]", numEntries);
                // Uses the bare file name, so the movie must find feed.xml relative to the staged
                // files in TempDir.
                fileXml = fileXml.Replace("[URL]", FeedName);
                fileXml = fileXml.Replace("[ANIMATION_TYPE]", "slide");

                // Matches the control's background to the ticker background, from a booked
                // BackgroundColor or else from the region.
                this.swfPlayer.BGColor = "#" + (c.ToArgb() & 0x00FFFFFF).ToString("X");

                #endregion

                // Save the new data xml
                serverCon.SendMessage(ViewerType + ": Load: Using following url: " + fileUrl);
                // Written under the template's own name beside ticker.swf and feed.xml in TempDir,
                // replacing any earlier file.
                string xmlFile = Path.Combine(TempDir.FullName, xmlTemplateFile.Name);
                serverCon.SendMessage(ViewerType + ": Load: Saving settings to file: " + xmlFile);
                using (StreamWriter sw = new StreamWriter(xmlFile))
                {
                    sw.Write(fileXml);
                }                
                serverCon.SendMessage(ViewerType + ": Load: file loaded.");

                // LOAD_WAIT ends the load after WaitDone; the movie itself is loaded later, in StartPlayback.
                this.state = LORSADEX.Plugins.STATE.LOAD_WAIT;

                this.swfPlayer.Focus();

            }
            catch (Exception e)
            {
                serverCon.SendMessage(ViewerType + ": Load: Failed: " + e.Message + e.StackTrace);
                this.state = STATE.LOAD_FAILED;
            }

            #endregion
        }

        #endregion

        #region StopPlayback

        /// <summary>
        /// Base for stopping playback
        /// </summary>
        protected override  void StopPlayback()
        {

            // The state becomes PLAY_STOP even when stopping the control throws.
            try
            {
                serverCon.SendMessage(ViewerType + ": Stop: Stopping playback");
                this.swfPlayer.Stop();
                serverCon.SendMessage(ViewerType + ": Stop: playback stopped");
            }
            catch (Exception e)
            {
                serverCon.SendMessage(ViewerType + ": Stop: Failed: " + e.Message + e.StackTrace);
            }
            this.state = STATE.PLAY_STOP;
        }

        #endregion




        #region Start Playback

        /// <summary>
        /// Handler to start playback
        /// </summary>
        protected override  void StartPlayback()
        {
            #region Start Playing
            // Relies on LoadEntry having set fInfo; if it is unset, LoadMovie throws and the state
            // becomes PLAY_FAILED.
            try
            {
                this.SetOpacity();
                serverCon.SendMessage(ViewerType + ": Start: Starting playback");
            
                // Clearing waitTime makes the next WaitDone call start a fresh wait instead of
                // reusing an expired one.
                this.waitTime = DateTime.MinValue;
                // The movie goes into layer 0, replacing whatever that layer held, and is read
                // from the TempDir copy.
                this.swfPlayer.LoadMovie(0, this.fInfo.FullName);
                this.swfPlayer.Focus();
                // The finish time is set only after the movie has been loaded, so load time does
                // not reduce the booked duration.
                StartTimer();
                serverCon.SendMessage(ViewerType + ": Play: Started!");
                this.state = STATE.PLAY_START;
            }
            catch (Exception e)
            {
                serverCon.SendMessage(ViewerType + ": Play failed " + e.Message);
                this.state = STATE.PLAY_FAILED;
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Shut down the viewer
        /// </summary>
        protected override  void Shutdown()
        {
            // The base shutdown runs first, and only then is the Flash control released.
            base.Shutdown();

            DisposeFlash();            
        }

        /// <summary>
        /// Handler to dispose flash content
        /// </summary>
        private void DisposeFlash()
        {
            // Checks the control rather than the form, then re-enters on the form's thread through
            // Invoke and returns.
            if (this.swfPlayer.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.DisposeFlash));
                return;
            }
            // Each release step has its own try, so a failed Stop does not stop the handlers being
            // detached or the control being disposed.
            try
            { this.swfPlayer.Stop(); }
            catch { }
            if (eventAdded)
            {
                try
                {
                    // A new delegate for the same method and target is equal to the one attached,
                    // so this removal works.
                    this.swfPlayer.FlashCall -= new AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEventHandler(this.swfPlayer_FlashCall);
                    this.swfPlayer.FSCommand -= new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(this.swfPlayer_FSCommand);
                }
                catch { }
            }
            try
            { this.swfPlayer.Dispose(); }
            catch
            { }
        }

        #region PlayDone
        /// <summary>
        /// Called to check if we are done rendering
        /// </summary>
        protected override  bool PlayDone()
        {
            #region body

            try
            {
                // Any exception counts as done, so a broken control cannot keep an entry on screen
                // forever.
                switch (this.type)
                {
                    // Timed content ends once the clock reaches finishTime.
                    case FLASH_TYPE.MOVIE:
                        if (DateTime.Now >= this.finishTime)
                            return true;
                        break;
                    // Dynamic content ends as soon as the movie stops playing, or at finishTime,
                    // whichever comes first.
                    case FLASH_TYPE.TIMELINE:
                        int dummy = this.swfPlayer.FrameNum;

                        if (!this.swfPlayer.Playing)
                            return true;
                        if (DateTime.Now >= this.finishTime)
                            return true;                           
                        break;
                }
            }
            catch (Exception e)
            {
                serverCon.SendMessage(ViewerType + ": Progress: Failed " + e.Message);
                return true;
            }

            return false;
            #endregion
        }
        #endregion

        /// <summary>
        /// Sets the end point that PlayDone compares the clock with.
        /// </summary>
        private void StartTimer()
        {
            #region body
            try
            {
                // For example, a 30-second duration started now gives a finish time 30 seconds
                // from now; if the addition throws, the fallback below is used.
                this.finishTime = DateTime.Now.Add(this.duration);
                serverCon.SendMessage(ViewerType + ": Finishtime " + this.finishTime.ToString());
            }
            catch
            {
                // Fallback if adding the duration throws: playback still ends, three seconds from
                // now.
                this.finishTime = DateTime.Now.AddSeconds(3);
            }

            #endregion
        }

        /// <summary>
        /// Stops between playback
        /// </summary>
        /// <returns></returns>
        protected override  bool WaitDone()
        {
            #region WaitTime/PlayLimit timer
            // Two-phase timer: the first call after StartPlayback sets the deadline and returns
            // false, and later calls return true once the clock passes it.
            try
            {
                if (this.waitTime == DateTime.MinValue)
                {
                    this.waitTime = DateTime.Now.Add(Definitions.WaitInterval);
                }
                else if (DateTime.Now >= waitTime)
                    return true;
                // Also reached on the call that sets the deadline, so waiting can never end on
                // that first check.
                return false;
            }
            catch { return true; }
            #endregion
        }

        /// <summary>
        /// Handler to set display settings to the browser
        /// </summary>
        protected override  void SetDisplaySettings()
        {
            #region body

            // Re-runs on the form's thread through Invoke when called from another thread, then
            // returns.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.SetDisplaySettings));
                return;
            }
            
            // The base settings are applied first; the Flash-specific colour is handled after
            // them.
            base.SetDisplaySettings();
            // With a transparency colour set, only the flag is set and the control keeps its
            // current BGColor.
            if (this.regionDisplaySettings.TransparencyColor != Color.Empty)
            {
                this.transparentBackgrund = true;
                return;
            }
            else
            {
                // Alpha is dropped to give "#" plus hex RGB: an orange of 255,128,0 gives
                // "#FF8000".
                this.swfPlayer.BGColor = "#" + (this.regionDisplaySettings.BackColor.ToArgb() & 0x00FFFFFF).ToString("X");
            }            

            #endregion
        }

        /// <summary>
        /// Disposes the components
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container only on an explicit dispose, and only when one
            // exists.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Init
        /// <summary>
        /// Inits the form
        /// </summary>
        private void InitializeComponent()
        {
            #region body
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(100, 100);
            this.ControlBox = false;
            this.ForeColor = Color.Transparent;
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
            this.FormClosed += new FormClosedEventHandler(Viewer_FormClosed);
            #endregion
        }
        #endregion



        #region Members

        /// <summary>
        /// Swfplayer
        /// </summary>
        private AxShockwaveFlashObjects.AxShockwaveFlash swfPlayer;
        /// <summary>
        /// Background transparent
        /// </summary>
        private bool transparentBackgrund = false;
        /// <summary>
        /// Event added
        /// </summary>
        private bool eventAdded = false;
        /// <summary>
        /// Info about current file
        /// </summary>
        private FileInfo fInfo;
        /// <summary>
        /// Media type to render
        /// </summary>
        private FLASH_TYPE type = FLASH_TYPE.TIMELINE;
        /// <summary>
        /// Finish time
        /// </summary>
        private DateTime finishTime;
        /// <summary>
        /// Wait time
        /// </summary>
        private DateTime waitTime = DateTime.MinValue;
        /// <summary>
        /// Components
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion

    }
}
