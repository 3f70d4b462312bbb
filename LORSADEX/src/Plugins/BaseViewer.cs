/*
 * Hosts a viewer plugin as a hidden, borderless-style form that an engine drives over an IPC
 * connection. The constructor reads a size limit and a top-window flag from the arguments. Init
 * hides the form and creates the worker thread, and Connect opens the connection and starts that
 * thread. The worker (DoWork) drains queued commands every 10 ms, runs most of them on the UI
 * thread through Invoke, and then advances the state machine in DurationTick, which reports status
 * events back. The fields state, run, waitForShutdown and shutdownTime are shared by the worker,
 * the UI thread and the derived class, which supplies the abstract load and play steps.
 */
using System;
using System.Windows.Forms;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Drawing;

namespace LORSADEX.Plugins
{
    /// <summary>
    /// Abstract form base for viewers. LOAD_WAIT, PLAY_START, PLAY_STOP, PLAY_FAILED and
    /// LOAD_FAILED are never assigned in this class, so DurationTick only reacts to them once a
    /// derived class sets state.
    /// </summary>
    public abstract class BaseViewer : Form
    {
        #region Variables
        /// <summary>
        /// Set by Connect and cleared by Disconnect. Clean checks it for null because Init calls
        /// Clean before any connection exists.
        /// </summary>
        protected IClientServer serverCon;
        /// <summary>
        /// Arrives with the INIT command. It is read by SetDisplaySettings, CheckCursor,
        /// KeepTempData and TempDir.
        /// </summary>
        protected IRegionDisplaySettings regionDisplaySettings;
        /// <summary>
        /// Replaced by each LOAD command just before LoadEntry runs.
        /// </summary>
        protected IPlayListEntry entry;

        // duration is a hardcoded default - The engine will update it based on the Play Node duration
        protected TimeSpan duration = new TimeSpan(0, 0, 12);
        /// <summary>
        /// MinValue means no tick is scheduled yet, so the first DoTickCall only schedules one.
        /// </summary>
        protected DateTime nextTickTime = DateTime.MinValue;
        /// <summary>
        /// Cached target opacity, filled from the display settings and applied to the form by
        /// SetOpacity.
        /// </summary>
        protected double opacity = 1.0;
        /// <summary>
        /// Loop flag for DoWork. It is cleared by the SHUTDOWN state or by Disconnect, and once
        /// false the remaining queued messages are skipped.
        /// </summary>
        protected bool run = true;
        /// <summary>
        /// Written by the UI thread (InitViewer, ShutdownViewer) and by the worker thread in
        /// DurationTick.
        /// </summary>
        protected STATE state = STATE.NONE;
        protected Thread runThread = null;
        /// <summary>
        /// Together with shutdownTime this forms a deadline; CheckWait moves to SHUTDOWN once it
        /// has passed. INIT and WAIT commands clear it.
        /// </summary>
        protected bool waitForShutdown = false;
        /// <summary>
        /// Set from CreateParams when the window parameters do not ask for WS_EX_NOACTIVATE.
        /// </summary>
        protected bool setFocus = false;
        protected DateTime shutdownTime = DateTime.MinValue;
        /// <summary>
        /// Taken from args[6]. When true, SetFocus also starts a timer that reactivates the window
        /// every 10 seconds.
        /// </summary>
        protected bool isTopWindow = false;
        protected string windowParameters = "";
        private System.Threading.Timer focusTimer;
        /// <summary>
        /// Created lazily by TempDir and cleared by CleanTempData.
        /// </summary>
        private DirectoryInfo _tempDir;
        /// <summary>
        /// Time of the last touch of the temp directory; DoWork refreshes its timestamp at most
        /// once a minute.
        /// </summary>
        DateTime _lastDirectoryCheck = DateTime.Now;
        /// <summary>
        /// Value returned by the MaximumSize override, parsed from args[3] or set to a fallback.
        /// </summary>
        Size _MaximumSize = Size.Empty;
        private Thread fileSystemWatcherThread = null;
        bool runfileSystemWatcherThread = true;
        /// <summary>
        /// Watches the directory of the first feed. It is created by SubscribeToFeeds and disposed
        /// by UnSubscribeToFeeds.
        /// </summary>
        FileSystemWatcher watcher;
        /// <summary>
        /// Feeds whose files CheckFile copies into the temp directory when they change.
        /// </summary>
        List<IFeed> feeds;
        #endregion

        #region Constructor
        public BaseViewer(string[] args)
        {
            // Set before anything else because every status message is prefixed with it.
            ViewerType = "BaseViewer";
            try
            {
                // Expects a value such as "1920x1080", which becomes Size(1920, 1080). A missing
                // argument, a missing "x" part or a non-number all fall into the catch.
                string[] maximumSizeArgs = args[3].Split("x".ToCharArray());
                _MaximumSize = new Size(Int32.Parse(maximumSizeArgs[0]), Int32.Parse(maximumSizeArgs[1]));
            }
            catch
            {
                // Fallback limit of 15360 by 8640 pixels when args[3] cannot be parsed.
                _MaximumSize = new Size(15360, 8640);
            }
            try
            {
                // Boolean.Parse accepts "true" or "false" in any case. A missing or invalid
                // argument leaves isTopWindow false.
                isTopWindow = Boolean.Parse(args[6]);
            }
            catch { }
        }

        /// <summary>
        /// Must run before Connect, because Connect starts runThread and this method creates it.
        /// </summary>
        protected void Init()
        {
            string processName = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
            // Name should equal the started PID. 
            // This one is used to identify the windows
            this.Name = processName;
            // Set to the same PID - is overwritten by the Load smil command.
            // This one should be KORRECT for all tasks in the engine
            this.Text = processName;

            // The form starts invisible, fully transparent, hidden from the taskbar and topmost,
            // so nothing shows until the engine sends display settings.
            this.SuspendLayout();
            Cursor.Hide();
            this.Visible = false;
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            this.TopMost = true;

            // Parks the form off screen. serverCon is still null here, so no position message is
            // sent.
            Clean();

            this.ResumeLayout(true);
            // Created first: Mono raises Shown (and so Connect, which starts it) inside Visible = true
            runThread = new Thread(DoWork);
            this.Visible = true;
        }

        /// <summary>
        /// WinForms reads this when the window handle is created. It adds the extended style bits
        /// named in the IPC window parameters and, as a side effect, turns on setFocus.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= Tools.WinCodes.GetEXCode(LORSADEX.IPComm.IpcServerCon.WindowParameters);
                if (!LORSADEX.IPComm.IpcServerCon.WindowParameters.Contains("WS_EX_NOACTIVATE"))  // If no wish for noactivate than set focus anyway. 
                {
                    setFocus = true;
                }
                return createParams;

            }
        }

        /// <summary>
        /// The getter returns the parsed limit, so WinForms clamps the form's size to it.
        /// </summary>
        public override Size MaximumSize
        {
            get
            {
                return _MaximumSize;
            }
            set
            {
                base.MaximumSize = MaximumSize;
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke from the INIT command. It only sets state; the
        /// worker reports INIT_DONE or INIT_FAILED on its next DurationTick.
        /// </summary>
        protected virtual void InitViewer()
        {
            try
            {
                //intial settings
                serverCon.SendMessage(ViewerType + ": Init ");
                this.ResumeLayout(false);
                SetDisplaySettings();
                CheckCursor();
                this.ResumeLayout(true);

                serverCon.SendMessage(ViewerType + ": Display settings loaded");
                serverCon.SendMessage(ViewerType + ": Init Position (" + this.Left + "," + this.Top + ")(" + this.Width + "," + this.Height + ")");
                serverCon.SendMessage(ViewerType + " isTopWindow=" + isTopWindow);
                state = STATE.INIT_DONE;
            }
            catch (Exception exc)
            {
                // Nested try, because the connection itself may be what failed; the state still
                // becomes INIT_FAILED.
                try
                {
                    serverCon.SendMessage(ViewerType + ": Init Failed: " + exc.Message + exc.StackTrace);
                    serverCon.SendMessage(ViewerType + ": Shutting down");
                }
                catch { }
                state = STATE.INIT_FAILED;
            }
        }

        /// <summary>
        /// Worker loop. Each pass dispatches queued commands, advances the state machine and
        /// touches the temp directory, then sleeps. When run turns false it hands Exit to the UI
        /// thread.
        /// </summary>
        private void DoWork()
        {
            try
            {
                while (run)
                {
                    //Is there any messages to be retrieved on the patform?
                    try
                    {
                        if (serverCon.Messages.HasEntries)
                        {
                            // run is checked again here and per message, so a shutdown during a
                            // batch stops dispatch of the rest of that batch.
                            if (run)
                            {
                                // Takes the whole queue at once. An exception from any handler is
                                // caught outside the foreach, which ends the batch, so the other
                                // dequeued messages are not handled.
                                List<IIpcMessage> messages = serverCon.Messages.EmptyQueue();
                                foreach (IIpcMessage msg in messages)
                                {
                                    if (msg != null)
                                    {
                                        if (run)
                                        {
                                            switch (msg.CommandType)
                                            {
                                                // The settings are stored and any pending shutdown
                                                // is cancelled before InitViewer runs, since
                                                // InitViewer reads the settings.
                                                case COMMAND_TYPE.INIT:
                                                    regionDisplaySettings = msg.ViewerSettings;
                                                    waitForShutdown = false;
                                                    // Invoke blocks the worker until the UI thread has
                                                    // finished, so the commands run in the order they
                                                    // were queued.
                                                    this.Invoke((MethodInvoker)delegate { InitViewer(); });
                                                    break;

                                                case COMMAND_TYPE.LOAD:
                                                    entry = msg.PlayList;
                                                    this.Invoke((MethodInvoker)delegate { LoadEntry(); });
                                                    break;

                                                case COMMAND_TYPE.PLAY:
                                                    this.Invoke((MethodInvoker)delegate { StartPlayback(); });
                                                    break;

                                                case COMMAND_TYPE.STOP:
                                                    this.Invoke((MethodInvoker)delegate { StopPlayback(); });
                                                    // Runs on the worker after StopPlayback, so the
                                                    // repeating focus calls stop with playback.
                                                    StopFocusTimer();
                                                    break;

                                                case COMMAND_TYPE.SHUTDOWN:
                                                    this.Invoke((MethodInvoker)delegate { ShutdownViewer(); });
                                                    break;
                                                // Echoes the text back to the engine with the viewer
                                                // type prefixed.
                                                case COMMAND_TYPE.MESSAGE:
                                                    serverCon.SendMessage(ViewerType + " " + msg.Message);
                                                    break;
                                                case COMMAND_TYPE.HIDE:
                                                    // Called from the worker thread; Clean marshals
                                                    // itself to the UI thread, and it also deletes the
                                                    // temp data.
                                                    Clean();
                                                    break;
                                                // Cancels the pending shutdown deadline, keeping the
                                                // viewer alive in WAIT.
                                                case COMMAND_TYPE.WAIT:
                                                    waitForShutdown = false;
                                                    shutdownTime = DateTime.MinValue;
                                                    break;
                                                case COMMAND_TYPE.BRING_TO_FRONT:
                                                    this.Invoke((MethodInvoker)delegate { BringToFront(); });
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }

                    try
                    {
                        // The state machine advances once per pass, about every 10 ms.
                        DurationTick();
                    }
                    catch { }

                    try
                    {
                        if (_tempDir != null)
                        {
                            // Once more than one minute has passed since the last touch, the
                            // directory's LastWriteTime is set to now. A touch at 10:00:00 leads
                            // to the next one on the first pass after 10:01:00.
                            if (_lastDirectoryCheck.Add(new TimeSpan(0, 1, 0)) < DateTime.Now)
                            {
                                _tempDir.LastWriteTime = DateTime.Now;
                                _lastDirectoryCheck = DateTime.Now;
                            }
                        }
                    }
                    catch { }

                    // With a 10 ms sleep the loop makes up to about 100 passes per second.
                    System.Threading.Thread.Sleep(10);
                }
            }
            catch { }
            try
            {
                // BeginInvoke lets the worker end without waiting; Exit then runs on the UI
                // thread.
                this.BeginInvoke((MethodInvoker)delegate { Exit(); });
            }
            catch { }
        }

        /// <summary>
        /// Ends the process with code 0 after shutdown and temp cleanup. On a normal shutdown
        /// Shutdown has already run in DurationTick, so overrides are called twice; the base
        /// version does nothing the second time because watcher is already null.
        /// </summary>
        protected virtual void Exit()
        {
            Shutdown();
            CleanTempData();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Environment.Exit(0);
        }

        /// <summary>
        /// The reference is cleared even when the directory is kept, so a later TempDir access
        /// creates a new directory. Delete failures are ignored.
        /// </summary>
        private void CleanTempData()
        {
            if (_tempDir != null)
            {
                if (!KeepTempData)
                {
                    try
                    {
                        _tempDir.Delete(true);
                    }
                    catch (Exception)
                    {
                    }
                }
                _tempDir = null;
            }
        }

        /// <summary>
        /// True only when the KeepTempData key exists and its value is "true" in any case. A
        /// missing key gives false. It needs regionDisplaySettings to be set.
        /// </summary>
        protected bool KeepTempData
        {
            get
            {
                if (!regionDisplaySettings.Configuration.Contains("KeepTempData"))
                    return false;
                return regionDisplaySettings.Configuration.GetStringValue("KeepTempData").ToLower() == "true";
            }
        }

        /// <summary>
        /// Only sets state; the next DurationTick calls Shutdown and stops the loop.
        /// </summary>
        protected virtual void ShutdownViewer()
        {
            this.state = STATE.SHUTDOWN;
        }

        public string ViewerType
        {
            get;
            set;
        }

        /// <summary>
        /// Shrinks the form to 0 by 0 and places it 100 px beyond the top-left corner of all
        /// screens. For screens at (0,0) and (-1920,0) the form goes to (-2020,-100). Calls from
        /// other threads are re-run on the UI thread.
        /// </summary>
        protected virtual void Clean()
        {
            if (!this.InvokeRequired)
            {
                Screen[] screens = Screen.AllScreens;
                int left = int.MaxValue, top = int.MaxValue;
                foreach (Screen screen in screens)
                {
                    // find the screen (of all the monitors) with the left-most X coordinate
                    if (screen.Bounds.Left < left) left = screen.Bounds.Left;

                    // find the screen (of all the monitors) with the top-most Y coordinate
                    if (screen.Bounds.Top < top) top = screen.Bounds.Top;
                }
                this.SuspendLayout();
                Size = new System.Drawing.Size(0, 0);
                this.Location = new System.Drawing.Point(left - 100, top - 100);
                this.Width = 0;
                this.Height = 0;
                this.Opacity = 0;
                this.ResumeLayout();
                if (serverCon != null)
                    serverCon.SendMessage(ViewerType + ": Clean Position (" + this.Left + "," + this.Top + ")(" + this.Width + "," + this.Height + ")");
                // Hiding also removes the temp directory, unless KeepTempData is set.
                CleanTempData();
            }
            else
            {
                this.Invoke((MethodInvoker)delegate { Clean(); });
            }
        }

        /// <summary>
        /// Starts the worker whether or not the connection succeeds. On failure the state is
        /// already SHUTDOWN, so the first pass shuts down. On success the 15 second deadline means
        /// the engine must send INIT or WAIT in time.
        /// </summary>
        protected void Connect(string identifier)
        {
            try
            {
                serverCon = IpcServerCon.CreateServerConnection(identifier, false);
                state = STATE.WAIT;
                WaitForShutdown();
            }
            catch
            {
                state = STATE.SHUTDOWN;
            }
            runThread.Start();
        }

        protected void Disconnect()
        {
            if (serverCon != null)
            {
                run = false;
                // Stopping run first and waiting 20 ms gives the loop, which sleeps 10 ms per
                // pass, a chance to end by itself before Abort is tried.
                System.Threading.Thread.Sleep(20);
                try
                {
                    if (runThread.IsAlive)
                    {
                        runThread.Abort();
                    }
                }
                catch { }
                serverCon = null;
            }
        }

        /// <summary>
        /// Transient states each report one status event and return to WAIT. DONE, FAILED and STOP
        /// outcomes also arm the 15 second shutdown deadline. Any exception forces SHUTDOWN.
        /// </summary>
        private void DurationTick()
        {
            try
            {
                switch (state)
                {
                    case STATE.WAIT:
                        CheckWait();
                        break;

                    case STATE.INIT_DONE:
                        state = STATE.WAIT;
                        serverCon.Status(EVENT_TYPE.INIT_DONE);
                        break;

                    case STATE.INIT_FAILED:
                        state = STATE.WAIT;
                        serverCon.Status(EVENT_TYPE.INIT_FAILED);
                        WaitForShutdown();
                        break;

                    case STATE.LOAD_WAIT:
                        // WaitDone is polled on the worker thread every pass until it returns
                        // true.
                        if (WaitDone())
                        {
                            state = STATE.LOAD_DONE;
                        }
                        break;

                    case STATE.LOAD_DONE:
                        state = STATE.WAIT;
                        // The duration is sent as a tick count; the 12 second default becomes
                        // "120000000".
                        serverCon.Status(EVENT_TYPE.LOAD_DONE, duration.Ticks.ToString());
                        break;

                    case STATE.LOAD_FAILED:
                        state = STATE.WAIT;
                        serverCon.Status(EVENT_TYPE.LOAD_FAILED);
                        WaitForShutdown();
                        break;

                    case STATE.PLAY_START:
                        state = STATE.RUNNING;
                        serverCon.Status(EVENT_TYPE.PLAY_STARTED, duration.Ticks.ToString());
                        break;

                    case STATE.PLAY_FAILED:
                        state = STATE.WAIT;
                        serverCon.Status(EVENT_TYPE.PLAY_FAILED);
                        WaitForShutdown();
                        break;

                    case STATE.PLAY_DONE:
                        serverCon.SendMessage(ViewerType + ": Play Done");
                        state = STATE.WAIT;
                        serverCon.Status(EVENT_TYPE.PLAY_DONE);
                        WaitForShutdown();
                        break;

                    case STATE.PLAY_STOP:
                        // The Stop hook runs before PLAY_STOPPED is reported.
                        this.Stop();
                        state = STATE.WAIT;
                        serverCon.Status(EVENT_TYPE.PLAY_STOPPED);
                        WaitForShutdown();
                        break;

                    case STATE.RUNNING:
                        // PlayDone is polled every pass. Its true result leads to one PLAY_DONE
                        // report on the next pass.
                        if (PlayDone())
                        {
                            state = STATE.PLAY_DONE;
                        }
                        break;

                    case STATE.STOP:
                        state = STATE.WAIT;
                        WaitForShutdown();
                        break;

                    case STATE.SHUTDOWN:
                        // Switching to NONE first makes this run only once, since NONE has no case
                        // here.
                        state = STATE.NONE;
                        Shutdown();
                        run = false;
                        break;
                }
            }
            catch
            {
                state = STATE.SHUTDOWN;
            }
        }

        /// <summary>
        /// Hook that derived viewers can override; it is called on the worker thread from the
        /// PLAY_STOP state.
        /// </summary>
        protected virtual void Stop()
        {
        }

        /// <summary>
        /// The base implementation only stops the feed watcher.
        /// </summary>
        protected virtual void Shutdown()
        {
            UnSubscribeToFeeds();
        }

        /// <summary>
        /// Moves to SHUTDOWN only when a deadline is armed and now is at or past shutdownTime.
        /// </summary>
        protected virtual void CheckWait()
        {
            if (waitForShutdown)
            {
                if (shutdownTime <= DateTime.Now)
                {
                    state = STATE.SHUTDOWN;
                }
            }
        }

        private void WaitForShutdown()
        {
            waitForShutdown = true;
            // Fixed 15 second grace period. A command set at 12:00:00 shuts down at 12:00:15
            // unless WAIT or INIT comes first.
            shutdownTime = DateTime.Now.AddSeconds(15.0);
        }

        /// <summary>
        /// The first call only schedules. After that a TICK status is sent at most once per
        /// TickInterval (5 seconds), and send failures are ignored.
        /// </summary>
        private void DoTickCall()
        {
            if (nextTickTime == DateTime.MinValue)
            {
                nextTickTime = DateTime.Now.Add(LORSADEX.Plugins.Definitions.TickInterval);
            }
            if (DateTime.Now >= nextTickTime)
            {
                try
                {
                    serverCon.Status(EVENT_TYPE.TICK);
                }
                catch { }
                nextTickTime = DateTime.Now.Add(LORSADEX.Plugins.Definitions.TickInterval);
            }
        }

        /// <summary>
        /// Marshals to the UI thread when needed and then applies the cached opacity field.
        /// </summary>
        protected void SetOpacity()
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate { SetOpacity(); });
            }
            else
            {
                this.Opacity = opacity;
            }
        }

        /// <summary>
        /// Does nothing unless CreateParams set setFocus. Top windows also get the repeating focus
        /// timer.
        /// </summary>
        protected void SetFocus()
        {
            if (setFocus)
            {
                InternalSetFocus(null);
                if (isTopWindow)
                {
                    StartFocusTimer();
                }
            }
        }

        /// <summary>
        /// Takes an object parameter so it can serve as the timer callback. Calls from timer
        /// threads are re-invoked on the UI thread.
        /// </summary>
        private void InternalSetFocus(object obj)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object>(InternalSetFocus), new object[] { null });
            }
            else
            {
                Activate();
                this.Focus();
                serverCon.SendMessage(ViewerType + ": Set focus returned: ");
            }
        }

        /// <summary>
        /// Disposing the timer stops further callbacks. The field is then reset so a later check
        /// sees no timer.
        /// </summary>
        private void StopFocusTimer()
        {
            if (focusTimer != null)
            {
                focusTimer.Dispose();
                focusTimer = null;
            }
        }

        private void StartFocusTimer()
        {
            // The first callback comes after 10 seconds and then every 10 seconds, until
            // StopFocusTimer runs.
            focusTimer = new System.Threading.Timer(InternalSetFocus, null, 10000, 10000);
        }

        /// <summary>
        /// A non-empty TransparencyColor becomes both the back color and the transparency key, so
        /// the whole background shows through. Otherwise the solid BackColor is used and no key is
        /// set. Exceptions are swallowed.
        /// </summary>
        protected virtual void SetDisplaySettings()
        {
            if (!this.InvokeRequired)
            {
                ResumeLayout(false);
                try
                {
                    this.opacity = regionDisplaySettings.Opacity;
                    // Position and size come straight from the region settings, still bounded by
                    // MaximumSize.
                    Bounds = new Rectangle(regionDisplaySettings.X, regionDisplaySettings.Y, regionDisplaySettings.Width, regionDisplaySettings.Height);
                    this.serverCon.SendMessage(ViewerType + ": DISPLAY: Back=" + regionDisplaySettings.BackColor.ToString() + " Transp=" + regionDisplaySettings.TransparencyColor.ToString() + " opacity=" + regionDisplaySettings.Opacity.ToString());
                    if (regionDisplaySettings.TransparencyColor != System.Drawing.Color.Empty)
                    {
                        BackColor = regionDisplaySettings.TransparencyColor;
                        TransparencyKey = regionDisplaySettings.TransparencyColor;
                    }
                    else
                    {

                        BackColor = regionDisplaySettings.BackColor;
                        TransparencyKey = System.Drawing.Color.Empty;
                    }
                }
                catch
                { }
                ResumeLayout(true);
            }
            else
            {
                this.Invoke((MethodInvoker)delegate { SetDisplaySettings(); });
            }
        }

        /// <summary>
        /// Init hides the cursor. It is shown again only when ShowCursor is "true" in any case.
        /// </summary>
        private void CheckCursor()
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate { CheckCursor(); });
            }
            else
            {
                if (regionDisplaySettings.Configuration.GetStringValue("ShowCursor").ToLower() == "true")
                {
                    serverCon.SendMessage("URL: Load: Show cursor");
                    Cursor.Show();
                }
            }
        }
        #endregion

        #region Feed Handling
        /// <summary>
        /// An empty list does nothing. One feed is watched by its exact file name, and several
        /// feeds by "*.xml". The existing files are copied into the temp directory before events
        /// are enabled.
        /// </summary>
        protected virtual void SubscribeToFeeds(List<IFeed> feeds)
        {
            if (feeds.Count > 0)
            {
                serverCon.SendMessage(ViewerType + " Load: feed: Set up feed listener");
                this.feeds = feeds;
                watcher = new FileSystemWatcher();

                if (feeds.Count == 1)
                {
                    serverCon.SendMessage(ViewerType + " Load: feed: Single feed. Listen only for " + feeds[0].LocalFile.Name);
                    watcher.Filter = feeds[0].LocalFile.Name;
                }
                else
                {
                    serverCon.SendMessage(ViewerType + " Load: feed: Multiple feed. Listen for all *.xml files");
                    watcher.Filter = "*.xml";
                }

                watcher.IncludeSubdirectories = false;
                // The path comes from the first feed only, so feeds in other directories raise no
                // events.
                watcher.Path = feeds[0].LocalFile.Directory.FullName;
                // 32 KB event buffer, which lowers the chance of losing events during bursts of
                // changes.
                watcher.InternalBufferSize = 32768;
                watcher.NotifyFilter = System.IO.NotifyFilters.FileName |
                                        System.IO.NotifyFilters.DirectoryName |
                                        System.IO.NotifyFilters.Size |
                                        System.IO.NotifyFilters.LastWrite |
                                        System.IO.NotifyFilters.LastAccess;

                watcher.Changed += new System.IO.FileSystemEventHandler(watcher_Changed);
                watcher.Created += new System.IO.FileSystemEventHandler(watcher_Created);
                watcher.Deleted += new System.IO.FileSystemEventHandler(watcher_Deleted);
                watcher.Renamed += new System.IO.RenamedEventHandler(watcher_Renamed);

                serverCon.SendMessage(ViewerType + " Load: feed: Copy initial feed data to temp folder");
                foreach (IFeed feed in feeds)
                {
                    if (feed.LocalFile.Exists)
                    {
                        // The copy is named after feed.Name, not the source file name, and
                        // overwrites any earlier copy.
                        string targetFilePath = System.IO.Path.Combine(TempDir.FullName, feed.Name);
                        serverCon.SendMessage(ViewerType + " Load: feed: Copy " + feed.LocalFile.Name + " to " + targetFilePath);
                        feed.LocalFile.CopyTo(targetFilePath, true);
                    }
                }
                serverCon.SendMessage(ViewerType + " Load: feed: Begin listening on feeds for changes");
                // Enabled last, so no change events arrive before the initial copies are made.
                watcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// Removing handlers with new delegate instances works because delegates compare equal by
        /// target and method.
        /// </summary>
        protected virtual void UnSubscribeToFeeds()
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Changed -= new System.IO.FileSystemEventHandler(watcher_Changed);
                watcher.Created -= new System.IO.FileSystemEventHandler(watcher_Created);
                watcher.Deleted -= new System.IO.FileSystemEventHandler(watcher_Deleted);
                watcher.Renamed -= new System.IO.RenamedEventHandler(watcher_Renamed);
                watcher.Dispose();
                watcher = null;
            }
        }

        /// <summary>
        /// On first use it creates a directory named by a new GUID under the configured temp root.
        /// It returns null while the settings or the connection are missing.
        /// </summary>
        public DirectoryInfo TempDir
        {
            get
            {
                if ((_tempDir == null) && (regionDisplaySettings != null) && (serverCon != null))
                {
                    string tempFolderRoot = regionDisplaySettings.Configuration.GetStringValue(Conf.SYSTEM_KEYS.Directory_Temp);
                    serverCon.SendMessage(ViewerType + " Load: Tempfolder=" + tempFolderRoot);
                    Guid tempDirGuid = System.Guid.NewGuid();
                    string tempDirName = tempDirGuid.ToString();
                    string tempDirPath = System.IO.Path.Combine(tempFolderRoot, tempDirName);
                    _tempDir = new DirectoryInfo(tempDirPath);
                    _tempDir.Create();
                    serverCon.SendMessage(ViewerType + " Load: temp=" + _tempDir.FullName);
                    serverCon.SendMessage(ViewerType + " Load: Tempdir exists " + _tempDir.Exists);
                }
                return _tempDir;
            }
        }

        /// <summary>
        /// Renames are ignored.
        /// </summary>
        void watcher_Renamed(object sender, RenamedEventArgs e)
        {
        }

        /// <summary>
        /// Deletions are ignored; the last copy stays in the temp directory.
        /// </summary>
        void watcher_Deleted(object sender, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Watcher events arrive on thread pool threads, not the UI thread.
        /// </summary>
        void watcher_Created(object sender, FileSystemEventArgs e)
        {
            CheckFile(e.Name);
        }

        void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            CheckFile(e.Name);
        }

        /// <summary>
        /// Looks up the feed by the changed file's name. For a feed named "a" whose local file
        /// changes, that file is copied over TempDir/a. Names with no matching feed are ignored,
        /// and copy errors are only reported.
        /// </summary>
        private void CheckFile(string fileName)
        {
            string feedTargetFile;

            IFeed feed = feeds.Find(a => a.LocalFile.Name == fileName);
            if (feed != null)
            {
                // Refresh is needed because FileInfo caches Exists from an earlier read.
                feed.LocalFile.Refresh();
                if (feed.LocalFile.Exists)
                {
                    feedTargetFile = Path.Combine(TempDir.FullName, feed.Name);
                    try
                    {
                        serverCon.SendMessage(ViewerType + " Run: Feed: Update file " + feedTargetFile);
                        feed.LocalFile.CopyTo(feedTargetFile, true);
                    }
                    catch (Exception exc)
                    {
                        serverCon.SendMessage(ViewerType + " Run: Feed: Failed to update file with error " + exc.Message + exc.StackTrace);
                    }
                }
            }
        }

        #endregion

        #region Execute Steps
        /// <summary>
        /// Runs on the UI thread after entry has been replaced by a LOAD command.
        /// </summary>
        protected abstract void LoadEntry();

        /// <summary>
        /// Polled on the worker thread while state is LOAD_WAIT; true leads to LOAD_DONE.
        /// </summary>
        protected abstract bool WaitDone();

        /// <summary>
        /// Runs on the UI thread for a PLAY command.
        /// </summary>
        protected abstract void StartPlayback();

        /// <summary>
        /// Polled on the worker thread while state is RUNNING; true leads to PLAY_DONE.
        /// </summary>
        protected abstract bool PlayDone();

        /// <summary>
        /// Runs on the UI thread for a STOP command, before the focus timer is stopped.
        /// </summary>
        protected abstract void StopPlayback();
        #endregion
    }
}
