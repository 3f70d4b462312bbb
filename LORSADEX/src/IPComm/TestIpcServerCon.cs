/*
 * Plays the server side of the viewer message exchange within one process. The constructor queues
 * an INIT command on Messages and starts a timer. The viewer answers through Status or
 * SendMessage, which put IpcStatus items on OutBox. Each tick drains OutBox and answers every
 * status with the next command: INIT_DONE leads to LOAD, LOAD_DONE to PLAY, and PLAY_DONE or any
 * failure to SHUTDOWN. InitSettings must be set before construction, and PlayListEntry before the
 * viewer reports INIT_DONE, because that is when each is read.
 */
using LORSADEX.IPComm.Events;
using LorvoDex.Entities;
using LORSADEX.Plugins;

namespace LORSADEX.IPComm
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Remoting;
    using System.Threading;

        using LORSADEX.IPComm;
    using LORSADEX.Definitions;
    using LORSADEX.Core;

    /// <summary>
	/// Test stand-in for the server connection that drives a viewer through init, load and play
	/// and shuts it down when done or on failure.
	/// </summary>
    public class TestIpcServerCon : IClientServer, IDisposable
    {
        #region Fields

        private string name;
        private IntPtr process;
          
        #endregion

        /// <summary>
        /// Shared by all instances; when it is null, the constructor falls back to a black 1280×720
        /// region at the screen origin.
        /// </summary>
        public static IRegionDisplaySettings InitSettings;
        /// <summary>
        /// The entry sent with LOAD; if it is null when INIT_DONE arrives, the viewer is shut down
        /// instead of loaded.
        /// </summary>
        public static IPlayListEntry PlayListEntry;

        /// <summary>
        /// One logger per instance, named after this type.
        /// </summary>
        protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(TestIpcServerCon));

        /// <summary>
        /// Holding the timer in a field keeps it reachable, and so ticking, for as long as this
        /// object is.
        /// </summary>
        private System.Threading.Timer tickTimer;
        private DateTime nextCheck = DateTime.Now.AddSeconds(5);

        public TestIpcServerCon(string type) 
	    {
		    // Create message queues
		    this.Messages = new MessageQueue<IIpcMessage>();
            this.OutBox = new MessageQueue<IpcStatus>();

		    // Set process
		    this.name = RemotingConfiguration.ProcessId;

            // INIT is the first command queued, so the viewer sees it before any other command.
            IIpcMessage initMessage = new IpcMessage(COMMAND_TYPE.INIT);
            
            if (InitSettings != null)
            {
                initMessage.ViewerSettings = InitSettings;
            }
            else
            {
                // Defaults: black background, Meet, fully opaque, 1280×720 as both the region
                // size and the screen size, placed at 0,0, with no transparency colour and an
                // empty configuration (viewers read keys such as ShowCursor from it).
                initMessage.ViewerSettings = new LORSADEX.Definitions.RegionDisplaySettings();
                initMessage.ViewerSettings.BackColor = System.Drawing.Color.Black;
                initMessage.ViewerSettings.FitMode = LorvoDex.Entities.FitModes.Meet;
                initMessage.ViewerSettings.Height = 720;
                initMessage.ViewerSettings.Opacity = 1d;
                initMessage.ViewerSettings.ScreenHeight = 720;
                initMessage.ViewerSettings.ScreenWidth = 1280;
                initMessage.ViewerSettings.ScreenX = 0;
                initMessage.ViewerSettings.ScreenY = 0;
                initMessage.ViewerSettings.TransparencyColor = System.Drawing.Color.Empty;
                initMessage.ViewerSettings.Width = 1280;
                initMessage.ViewerSettings.X =0;
                initMessage.ViewerSettings.Y=0;
                initMessage.ViewerSettings.Configuration = new LORSADEX.Definitions.Conf();
                
            }
            

            this.Messages.Add(initMessage);

            TimerCallback cb = new TimerCallback(TimerTick);
            // The first tick comes after 10 ms and then one every 5 ms on thread-pool threads, so
            // a tick can start before the previous one has finished.
            tickTimer = new Timer(cb, null, TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(5));



        }

        public void Dispose()
        {
            if (tickTimer != null)
                tickTimer.Dispose();
        }

        #region Methods

        public void SetProcessId(IntPtr process)
        {
        }

        #endregion


        #region IClientServer Members

        public MessageQueue<IIpcMessage> Messages { get; set; }
        public MessageQueue<IpcStatus> OutBox { get; set; }
        #endregion

        /// <summary>
        /// Does nothing while OutBox is empty. EmptyQueue takes all pending statuses at once and
        /// each is answered in order, so one tick can queue several commands.
        /// </summary>
        private void TimerTick(object obj)
        {
            if (OutBox.HasEntries)
            {
                
                
                // Errors outside the per-status handling, such as from EmptyQueue, are swallowed
                // and the tick simply ends.
                try
                {
                    System.Collections.Generic.List<IpcStatus> list = OutBox.EmptyQueue();

                    foreach (IpcStatus status in list)
                    {
                        try
                        {
                            switch (status.Status)
                            {
                                case EVENT_TYPE.INIT_DONE:
                                    
                                    log.Debug("INIT DONE");
                                    if (PlayListEntry != null)
                                    {
                                        IIpcMessage m = new IpcMessage(COMMAND_TYPE.LOAD);
                                        m.PlayList = PlayListEntry;
                                        Messages.Add(m);
                                    }
                                    else
                                    {
                                        // With no entry to show, the run ends right after
                                        // initialisation.
                                        Messages.Add(new IpcMessage(COMMAND_TYPE.SHUTDOWN));    
                                    }
                                    break;
                                case EVENT_TYPE.INIT_FAILED:
                                    log.Debug("INIT FAILED");
                                    Messages.Add(new IpcMessage(COMMAND_TYPE.SHUTDOWN));
                                    break;
                                case EVENT_TYPE.LOAD_DONE:
                                    log.Debug("LOAD DONE");
                                    this.Messages.Add(new IpcMessage(COMMAND_TYPE.PLAY));
                                    break;
                                case EVENT_TYPE.LOAD_FAILED:
                                    log.Debug("LOAD FAILED");
                                    this.Messages.Add(new IpcMessage(COMMAND_TYPE.SHUTDOWN));
                                    break;
                                // PLAY_STARTED is only logged; the shutdown waits for PLAY_DONE.
                                case EVENT_TYPE.PLAY_STARTED:
                                    log.Debug("PLAY STARTED");
                                    break;
                                case EVENT_TYPE.PLAY_DONE:
                                    log.Debug("PLAY_DONE");
                                    Messages.Add(new IpcMessage(COMMAND_TYPE.SHUTDOWN));
                                    break;
                                // Text sent through SendMessage ends up here and is only logged;
                                // event types not listed in this switch are ignored.
                                case EVENT_TYPE.MESSAGE:
                                    log.Debug(status.Message);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception while answering a status ends the whole process with
                            // exit code -1.
                            log.Debug("Got fatal error.", ex);
                            Environment.Exit(-1);
                        }

                    }
                    
                }
                catch {}
                
            }
        }

        /// <summary>
        /// Shorthand for Status with an empty message.
        /// </summary>
        public void Status(EVENT_TYPE type)
        {
            this.Status(type, "");
        }

        /// <summary>
        /// Same as Status(EVENT_TYPE.MESSAGE, message): the text is queued on OutBox and logged by
        /// the next tick.
        /// </summary>
        public void SendMessage(string message)
        {
            IpcStatus status = new IpcStatus(EVENT_TYPE.MESSAGE);
            status.Message = message;
            OutBox.Add(status);
        }

        /// <summary>
        /// Only queues the status; the reaction happens on a later timer tick, not during this
        /// call.
        /// </summary>
        public void Status(EVENT_TYPE type, string message)
        {
            IpcStatus status = new IpcStatus(type);
            status.Message = message;
            OutBox.Add(status);
        }

        /// <summary>
        /// Forwards a command raised by a client onto Messages, behind anything already queued.
        /// </summary>
        void clientObj_CommandEvent(object sender, CommandEventArgs args)
        {
            Messages.Add(args.Command);
        }


        #region IClientServer Members


        public void SetHandler(IViewerPluginHandler handler)
        {
        }

        #endregion
    }
}
