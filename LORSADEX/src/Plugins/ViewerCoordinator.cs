/*
 * Hosts one viewer plugin inside its own process and drives it from commands that a controlling
 * server sends over IPC. Start connects, then starts a worker thread that loops every 10 ms. Each
 * pass drains the connection's message queue, turning each command into a viewer call and a new
 * state. It then runs DurationTick, which reports one status event per settled state back to the
 * server and sends periodic ticks. Command handling and DurationTick share the state field, and
 * the run flag ends the loop. After the loop the viewer is cleaned up and closed, and its
 * temporary folder is deleted.
 */
using log4net;
using LORSADEX.Definitions;
using static LORSADEX.Definitions.Conf;
using LORSADEX.IPComm;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace LORSADEX.Plugins
{
    public class ViewerCoordinator
    {
        private ILog log;
        /// <summary>
        /// Time the next TICK status is due; MinValue means not yet scheduled, and DoTickCall then
        /// only schedules it.
        /// </summary>
        private DateTime nextTickTime = DateTime.MinValue;
        private bool run = true;
        /// <summary>
        /// Deadline used by InitWaitDone, set three seconds ahead on its first call and reset to
        /// MinValue once it reports done.
        /// </summary>
        private DateTime initWaitTime = DateTime.MinValue;
        /// <summary>
        /// While waitForShutdown is set, CheckWait ends the worker once this time has passed;
        /// WaitForShutdown sets it 15 seconds ahead.
        /// </summary>
        private DateTime shutdownTime = DateTime.MinValue;
        private DirectoryInfo _tempDir;
        private IViewer viewer;
        private IRegionDisplaySettings regionDisplaySettings;
        private IPlayListEntry entry;
        private IClientServer serverCon;
        private Thread runThread;
        private bool waitForShutdown = false;
        /// <summary>
        /// Written by command handling and DurationTick on the worker thread, and by SetState from
        /// outside.
        /// </summary>
        private STATE state;
        private bool isTest = false;

        /// <summary>
        /// The viewer object must implement IViewer or the cast throws. The viewer's Init receives
        /// this coordinator before ViewerType is read from it, and the command-line args are handed
        /// to IpcServerCon.
        /// </summary>
        public ViewerCoordinator(string[] args, object viewer, bool test = false)
        {
            InitLogger();
            this.viewer = (IViewer)viewer;
            this.isTest = test;
            this.viewer.Init(this);
            ViewerType = this.viewer.Identifier;
            IpcServerCon.AddArgumentData(args);
        }

        private void InitLogger()
        {
            log = LogManager.GetLogger(typeof(ViewerCoordinator));
            log.Info("Logger initialized for viewer");
        }

        /// <summary>
        /// Same as the three-argument constructor with test set to false.
        /// </summary>
        public ViewerCoordinator(string[] args, object viewer) : this(args, viewer, false) { }

        /// <summary>
        /// Sends the text to the server prefixed with ViewerType and a colon, and logs it without
        /// the prefix. Each part is skipped while its target is null, so this works before Connect
        /// and after Disconnect.
        /// </summary>
        public void SendMessage(string message)
        {

            if (serverCon != null)
            {
                serverCon.SendMessage(ViewerType + ": " + message);
            }
            if (log != null)
            {
                log.Info(message);
            }

        }

        /// <summary>
        /// Lets the viewer or another caller move the state machine; DurationTick acts on the new
        /// value on the worker's next pass. This is the only way the STOP and PLAY_STOP states are
        /// entered.
        /// </summary>
        public void SetState(STATE state)
        {
            this.state = state;
        }

        public string ViewerType { get; set; }

        /// <summary>
        /// Creates the folder on first read: a new GUID-named subfolder of the configured temp
        /// directory, so each coordinator gets its own. Until INIT has delivered settings and a
        /// connection exists, it returns null without caching, so a later read can still create the
        /// folder.
        /// </summary>
        public DirectoryInfo TempDir
        {
            get
            {
                if (_tempDir == null)
                {
                    if (regionDisplaySettings != null && serverCon != null)
                    {
                        string tempBase = regionDisplaySettings.Configuration.GetStringValue(SYSTEM_KEYS.Directory_Temp);
                        SendMessage(ViewerType + " Load: Tempfolder=" + tempBase);
                        string tempName = Guid.NewGuid().ToString();
                        _tempDir = new DirectoryInfo(Path.Combine(tempBase, tempName));
                        _tempDir.Create();
                        SendMessage(ViewerType + " Load: temp=" + _tempDir.FullName);
                        SendMessage(ViewerType + " Load: Tempdir exists " + _tempDir.Exists);
                    }
                }
                return _tempDir;
            }
        }

        /// <summary>
        /// On success the state is WAIT and the 15-second shutdown timer runs, so a viewer that
        /// gets no INIT or WAIT command in time is closed by CheckWait. Any failure leaves
        /// serverCon unset and the state SHUTDOWN.
        /// </summary>
        protected void Connect()
        {
            try
            {
                serverCon = IpcServerCon.CreateServerConnection(viewer.Identifier, viewer.GetHandler(), isTest);
                state = STATE.WAIT;
                WaitForShutdown();
            }
            catch
            {
                state = STATE.SHUTDOWN;
            }
        }

        /// <summary>
        /// On a good connection, the LOADED state makes DurationTick's first pass send REGISTER to
        /// the server and return to WAIT. After a failed connect, the worker's first pass fails on
        /// the missing connection and exits through the cleanup at the end of DoWork.
        /// </summary>
        public void Start(string name)
        {
            Connect();
            // a failed connection has set SHUTDOWN: keep it, so that the worker closes the viewer
            if (state != STATE.SHUTDOWN)
                SetState(STATE.LOADED);

            runThread = new Thread(new ThreadStart(DoWork));
            runThread.Start();
        }

        /// <summary>
        /// Each pass handles all queued commands, runs one DurationTick, then sleeps 10 ms unless
        /// the state is NONE, which means the loop is about to end. Once run is false, the viewer
        /// is cleaned up, the temp folder deleted, the window closed and Exit called. Each viewer
        /// call is guarded, so a failing one does not skip the rest.
        /// </summary>
        private void DoWork()
        {
            try
            {
                while (run)
                {
                    try
                    {
                        // The queue is emptied as one batch; run is checked again for each
                        // message, so commands after a SHUTDOWN in the same batch are ignored.
                        if (serverCon.Messages.HasEntries && run)
                        {
                            List<IIpcMessage> msgs = serverCon.Messages.EmptyQueue();

                            foreach (IIpcMessage msg in msgs)
                            {
                                if (msg != null && run)
                                {
                                    switch (msg.CommandType)
                                    {
                                        // INIT stores the settings that TempDir needs, clears the
                                        // shutdown flag and enters INIT_WAIT, where DurationTick
                                        // waits up to three seconds for the viewer to report no
                                        // error.
                                        case COMMAND_TYPE.INIT:
                                            regionDisplaySettings = msg.ViewerSettings;
                                            waitForShutdown = false;
                                            viewer.InitViewer(regionDisplaySettings);

                                            state = STATE.INIT_WAIT;
                                            break;
                                        // Each viewer call's outcome is read from NoError after it
                                        // returns; DurationTick reports the resulting state to the
                                        // server later.
                                        case COMMAND_TYPE.LOAD:
                                            entry = msg.PlayList;
                                            viewer.LoadEntry(entry);
                                            if (viewer.NoError)
                                                state = STATE.LOAD_WAIT;
                                            else
                                                state = STATE.LOAD_FAILED;
                                            break;
                                        case COMMAND_TYPE.PLAY:
                                            viewer.StartPlayBack();
                                            if (viewer.NoError)
                                                state = STATE.PLAY_START;
                                            else
                                                state = STATE.PLAY_FAILED;
                                            break;
                                        // A failed stop ends the worker through SHUTDOWN instead
                                        // of reporting a failure.
                                        case COMMAND_TYPE.STOP:
                                            viewer.StopPlayBack();
                                            if (viewer.NoError)
                                                state = STATE.WAIT;
                                            else
                                                state = STATE.SHUTDOWN;
                                            break;
                                        // Ends the loop directly; NONE also skips the sleep and
                                        // the tick.
                                        case COMMAND_TYPE.SHUTDOWN:
                                            state = STATE.NONE;
                                            run = false;
                                            break;
                                        // Echoes the text back to the server, prefixed with
                                        // ViewerType.
                                        case COMMAND_TYPE.MESSAGE:
                                            serverCon.SendMessage(ViewerType + " " + msg.Message);
                                            break;
                                        // Clean hands the viewer the point from GetTopLeft, which
                                        // lies outside every screen.
                                        case COMMAND_TYPE.HIDE:
                                            Clean();
                                            state = STATE.WAIT;
                                            break;
                                        // Cancels a pending shutdown timer, which failures, play
                                        // done and stops start, keeping the viewer alive.
                                        case COMMAND_TYPE.WAIT:
                                            waitForShutdown = false;
                                            shutdownTime = DateTime.MinValue;
                                            break;
                                        case COMMAND_TYPE.BRING_TO_FRONT:
                                            viewer.BringToFront();
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error while handling commands becomes SHUTDOWN, which DurationTick
                        // turns into NONE and run=false in this same pass, so the worker exits.
                        // The handler is wrapped again because logging or sending can throw too.
                        try
                        {
                            log.Info("Recieved error from managing messages. shutting down", ex);
                            SendMessage(ViewerType + ": Recieved error. " + ex.Message + ex.StackTrace);
                            state = STATE.SHUTDOWN;
                        }
                        catch { }
                    }
                    // DurationTick catches its own errors; this outer catch only keeps the loop
                    // going.
                    try
                    {
                        DurationTick();
                    }
                    catch { }
                    if (state != STATE.NONE)
                    {
                        Thread.Sleep(10);
                    }
                }
            }
            catch { }

            try
            {
                viewer.Cleanup();
            }
            catch { }
            CleanTemp();

            try
            {
                viewer.CloseWindow();
            }
            catch { }
            Exit();
        }


        /// <summary>
        /// Clears run, gives the loop 20 ms to notice, then aborts the thread if it is still alive,
        /// ignoring abort errors. Does nothing while there is no connection.
        /// </summary>
        protected void Disconnect()
        {
            log.Info("Disconnecting. Shutting down thread");
            if (serverCon != null)
            {
                run = false;
                Thread.Sleep(20);
                try
                {
                    if (runThread.IsAlive)
                        runThread.Abort();
                }
                catch
                {

                }
                serverCon = null;

            }
        }

        /// <summary>
        /// Advances the state machine by at most one step per pass. Transitional states (LOADED,
        /// the DONE and FAILED states, PLAY_START) report one status event and move on, so each
        /// event is sent once. WAIT, INIT_WAIT, LOAD_WAIT and RUNNING poll until their condition
        /// holds.
        /// </summary>
        private void DurationTick()
        {
            try
            {
                if (state != STATE.NONE)
                {
                    // Ticks go out in every state but NONE, including while waiting or playing.
                    DoTickCall();
                }
                switch (state)
                {
                    case STATE.WAIT:
                        CheckWait();
                        break;
                    case STATE.LOADED:
                        state = STATE.WAIT;
                        // The state changes before Status is called, so a failed send is not
                        // retried; the catch below shuts down instead.
                        serverCon.Status(EVENT_TYPE.REGISTER);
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
                    // Example: a viewer that keeps reporting errors makes InitWaitDone return true
                    // after three seconds with NoError false, giving INIT_FAILED. The next pass
                    // reports it, and the viewer closes about 15 seconds later unless a new INIT
                    // or WAIT arrives.
                    case STATE.INIT_WAIT:
                        if (InitWaitDone())
                        {
                            if (viewer.NoError)
                            {
                                state = STATE.INIT_DONE;
                            }
                            else
                            {
                                state = STATE.INIT_FAILED;
                            }
                        }
                        break;
                    case STATE.LOAD_WAIT:
                        if (viewer.LoadWaitDone())
                        {
                            log.Info("LOAD DONE");
                            state = STATE.LOAD_DONE;
                        }
                        break;
                    case STATE.LOAD_DONE:
                        state = STATE.WAIT;
                        // The duration is sent as its Ticks count in decimal, so 30 seconds
                        // becomes 300000000.
                        serverCon.Status(EVENT_TYPE.LOAD_DONE, viewer.Duration.Ticks.ToString());
                        break;
                    case STATE.LOAD_FAILED:
                        state = STATE.WAIT;
                        serverCon.Status(EVENT_TYPE.LOAD_FAILED);
                        WaitForShutdown();
                        break;
                    case STATE.PLAY_START:
                        state = STATE.RUNNING;
                        serverCon.Status(EVENT_TYPE.PLAY_STARTED, viewer.Duration.Ticks.ToString());
                        break;
                    case STATE.PLAY_FAILED:
                        state = STATE.WAIT;
                        serverCon.Status(EVENT_TYPE.PLAY_FAILED);
                        WaitForShutdown();
                        break;
                    case STATE.PLAY_DONE:
                        SendMessage(ViewerType + ": Play Done");
                        state = STATE.WAIT;
                        serverCon.Status(EVENT_TYPE.PLAY_DONE);
                        WaitForShutdown();
                        break;
                    case STATE.PLAY_STOP:
                        viewer.StopPlayBack();
                        state = STATE.WAIT;
                        serverCon.Status(EVENT_TYPE.PLAY_STOPPED);
                        WaitForShutdown();
                        break;
                    // Polled on every pass until the viewer reports that playback has ended.
                    case STATE.RUNNING:
                        if (viewer.PlayDone())
                            state = STATE.PLAY_DONE;
                        break;
                    // Unlike PLAY_STOP, STOP sends no status and does not call StopPlayBack.
                    case STATE.STOP:
                        state = STATE.WAIT;
                        WaitForShutdown();
                        break;
                    // Reached from handling errors or a failed STOP command; ends the loop on this
                    // pass.
                    case STATE.SHUTDOWN:
                        state = STATE.NONE;
                        run = false;
                        break;

                }
            }
            catch (Exception ex)
            {
                // Any error in this method, including a missing connection, shuts the worker down.
                log.Info("Failed to run DurationTick. Shutting all down", ex);
                SendMessage("Failed to run " + ex.Message + ex.StackTrace);
                state = STATE.SHUTDOWN;
                run = false;
            }
        }

        /// <summary>
        /// Ends the worker when the shutdown timer is armed and has expired. It is called only in
        /// WAIT, so a viewer that is loading or playing is not closed by it.
        /// </summary>
        protected virtual void CheckWait()
        {
            if (waitForShutdown && shutdownTime <= DateTime.Now)
            {
                log.Info("Check wait has timed out. Shutting down");
                state = STATE.NONE;
                run = false;
            }
        }

        /// <summary>
        /// Returns true at once if the viewer has no error, otherwise only once three seconds have
        /// passed since the first call. The deadline is cleared on true, so the next INIT gets a
        /// fresh three seconds.
        /// </summary>
        protected virtual bool InitWaitDone()
        {
            if (initWaitTime == DateTime.MinValue)
            {
                initWaitTime = DateTime.Now.AddSeconds(3);
            }
            if (viewer.NoError || DateTime.Now >= initWaitTime)
            {
                initWaitTime = DateTime.MinValue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends TICK to the server every Definitions.TickInterval. The first call only schedules,
        /// so the first tick comes one interval after the loop starts. A failed send is ignored and
        /// the next tick is still scheduled, so tick errors never stop the worker.
        /// </summary>
        private void DoTickCall()
        {
            if (nextTickTime == DateTime.MinValue)
            {
                nextTickTime = DateTime.Now.Add(Definitions.TickInterval);
            }
            if (DateTime.Now >= nextTickTime)
            {
                try
                {
                    serverCon.Status(EVENT_TYPE.TICK);
                }
                catch { }
                nextTickTime = DateTime.Now.Add(Definitions.TickInterval);
            }
        }

        /// <summary>
        /// Takes the smallest left and the smallest top over all screens and moves 100 pixels
        /// further up and left, giving a point outside every screen. Example: screens at (0,0) and
        /// (-1920,200) give left -1920 and top 0, so the result is (-2020,-100).
        /// </summary>
        public Point GetTopLeft()
        {
            Screen[] screens = Screen.AllScreens;
            int left = Int32.MaxValue;
            int top = Int32.MaxValue;

            foreach (Screen screen in screens)
            {
                if (screen.Bounds.Left < left)
                    left = screen.Bounds.Left;
                if (screen.Bounds.Top < top)
                    top = screen.Bounds.Top;
            }
            return new Point(left - 100, top - 100);
        }

        protected virtual void Clean()
        {
            viewer.Clean(GetTopLeft());
        }

        /// <summary>
        /// Called last by DoWork after its own CleanTemp; subclasses can override it to add exit
        /// steps.
        /// </summary>
        protected virtual void Exit()
        {
            CleanTemp();
        }

        /// <summary>
        /// Deletes the temp folder with its contents. If that throws, it backdates the folder's
        /// last write and access times by seven days instead. Does nothing if TempDir never created
        /// the folder.
        /// </summary>
        private void CleanTemp()
        {
            if (_tempDir != null && _tempDir.Exists)
            {
                try
                {
                    _tempDir.Delete(true);
                }
                catch (Exception)
                {
                    try
                    {
                        _tempDir.LastWriteTime = DateTime.Now.Subtract(new TimeSpan(7, 0, 0, 0));
                        _tempDir.LastAccessTime = DateTime.Now.Subtract(new TimeSpan(7, 0, 0, 0));
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Arms the timer that CheckWait reads: the worker ends 15 seconds from now unless an INIT
        /// or WAIT command clears it first.
        /// </summary>
        private void WaitForShutdown()
        {
            waitForShutdown = true;
            shutdownTime = DateTime.Now.AddSeconds(15);
        }
    }
}
