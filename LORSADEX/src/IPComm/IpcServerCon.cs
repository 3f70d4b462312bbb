/*
 * Connects a process to a central .NET Remoting IPC server and keeps that link alive. The private
 * constructor registers a client channel for calling the server and a server channel exposing a
 * callback object, then registers that object's URI with the server. Commands arriving on the
 * callback object are put in Messages for the process to read, while status and debug text go into
 * OutBox. A timer drains OutBox to the server, sends a TICK every five seconds and renews the
 * callback object's lease; a failed send queues one SHUTDOWN command, and a failed lease check
 * ends the process. There is one instance per process, created through CreateServerConnection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using LORSADEX.Core;

namespace LORSADEX.IPComm
{
    /// <summary>
    /// .NET Remoting client for communication to the .NET Remoting Service
    /// </summary>
    public class IpcServerCon : IClientServer, IDisposable
    {
        #region structures

        #endregion

        #region Class Variables

        /// <summary>
        /// Single shared connection, set by the first CreateServerConnection call and returned by
        /// Instance.
        /// </summary>
        private static IClientServer m_server = null;
        /// <summary>
        /// Starts as the remoting process id, then holds the full callback URI once registration
        /// has been attempted.
        /// </summary>
        private String name;

        #endregion

        #region Class Properties
        private IpcClientChannel cChannel;
        private IpcServerChannel sChannel;
        private IClientServerMethods serverMethods;
        private IpcClientRemoteObject clientObject;

        public static string ChannelName="SS6PChannel";
        /// <summary>
        /// Only the exact value DEBUG lets SendMessage queue text.
        /// </summary>
        public static string LogLevel="DEBUG";
        public static string WindowParameters = "WS_EX_NOACTIVATE|WS_EX_TOOLWINDOW|WS_EX_TOPMOST";
        /// <summary>
        /// Wraps the numeric process id rather than a handle and is sent with every status so the
        /// server can tell senders apart.
        /// </summary>
        IntPtr process;
        
        System.Threading.Timer tickTimer;
        
        #endregion
        
        #region Constructors
        /// <summary>
        /// Queues are created first because the timer and the command event both write into them.
        /// </summary>
        private IpcServerCon(string type)
        {
            Messages = new MessageQueue<IIpcMessage>();
            OutBox = new MessageQueue<IpcStatus>();


           
            name = RemotingConfiguration.ProcessId;
                        
            
            
            //get client connection for us to call the services

            
            //each channel needs its own name (Mono names both "unix" by default); Mono cannot secure an IPC channel
            cChannel = new IpcClientChannel(new Hashtable { { "name", "client" + name } }, null);
            System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(cChannel, false);

            

            //the main server
            serverMethods = (IClientServerMethods)Activator.GetObject(typeof(IClientServerMethods), "ipc://" + ChannelName + "/ServerRemoteMethods");

            //setup our server channel

            //IPC support
            sChannel = new IpcServerChannel(name, name);

            ChannelServices.RegisterChannel(sChannel, false);

            //client callback object

            clientObject = new IpcClientRemoteObject();
            clientObject.ClientType = type; 
            clientObject.CommandEvent += new LORSADEX.IPComm.Events.Command(clientObj_CommandEvent);
            
           
            


            //register the client along with their identifier
            ObjRef objRef = RemotingServices.Marshal(clientObject, "ClientRemoteMethods", typeof(IServerClientMethods));
            objRef.URI = name + "/ClientRemoteMethods";
            String uri = "ipc://" + objRef.URI;
            // A failed registration is ignored; the connection is still built, and later status
            // sends that fail are handled in TimerTick.
            try
            {
                serverMethods.Register(uri);
            }
            catch { }
            name = uri;
            
            

            process = new IntPtr(System.Diagnostics.Process.GetCurrentProcess().Id);

            TimerCallback tcb = TimerTick;
            // Fires after 10 ms and then every 5 ms, so queued statuses reach the server quickly
            // while the five-second work is gated by nextCheck.
            tickTimer = new System.Threading.Timer(tcb,null,TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(5));
            
        }

        #endregion

        #region Destructors

        /// <summary>
        /// Only detaches the command handler, so later commands from the server no longer reach
        /// Messages.
        /// </summary>
        public void Dispose()
        {
            if (clientObject != null)
            {
                try
                {
                    clientObject.CommandEvent -= clientObj_CommandEvent;
                }
                catch { }

            }

        }

        #endregion

        #region Command Execution Methods

        #endregion

        #region IClientServer Members

        /// <summary>
        /// Create a server connection using the given parameters, registers a ViewerPlayerHandler implementation to be called for viewer processes from given server
        /// Should only be used for viewer processes
        /// 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public static IClientServer CreateServerConnection(string type, Plugins.IViewerPluginHandler handler, bool test=false)
        {
            // The handler goes to whatever instance the shared connection already holds.
            IClientServer server = CreateServerConnection(type, test);
            server.SetHandler(handler);

            return server;

        }

        /// <summary>
        /// Create a server connet it for non viewer processes.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IClientServer CreateServerConnection(string type, bool test=false)
        {
            // Only the first call builds the connection; later calls return it unchanged whatever
            // type or test flag they pass.
            if (m_server == null)
            {

                if (!test)
                    m_server = new IpcServerCon(type);
                else
                    m_server = new TestIpcServerCon(type);
                

            }

            return m_server;
        }

        public static IClientServer Instance
        {
            get { return m_server; }
        }

        public MessageQueue<IIpcMessage> Messages
        {
            get;
            set;
        }


        

        public MessageQueue<IpcStatus> OutBox
        {
            get;
            set;
        }

        /// <summary>
        /// Cleared after the first failed send so at most one SHUTDOWN command is queued.
        /// </summary>
        private bool running = true;
        private DateTime shutdownWaitTime = DateTime.MaxValue;

        /// <summary>
        /// Time of the next TICK and lease check, first five seconds after construction.
        /// </summary>
        DateTime nextCheck = DateTime.Now.AddSeconds(5);
        private void TimerTick(Object obj)
        { 
            ILease lease;

            //setup by time interval rather than processing time.
            if (nextCheck <= DateTime.Now)
            {
                OutBox.Add(new IpcStatus(EVENT_TYPE.TICK));
                    //keep sure we are alive
                try
                {
                    lease =
                        (ILease)RemotingServices.GetLifetimeService(clientObject);
                    if (lease != null &&
                        lease.CurrentState == LeaseState.Active)
                    {
                        // Renews only when under a minute is left, extending the lease to five
                        // minutes, so the server's reference to the callback object does not
                        // expire while this process runs.
                        if(lease.CurrentLeaseTime < TimeSpan.FromSeconds(60))
                        {
                            lease.Renew(TimeSpan.FromMinutes(5));

                        }

                    }
                }
                catch 
                {
                    //basically clean the process here as our service is done with us.
                    System.Environment.Exit(-1);
                }

                nextCheck = DateTime.Now.AddSeconds(5);
            }
                


            if (OutBox.HasEntries)
            {
                try
                {
                    List<IpcStatus> events = OutBox.EmptyQueue();

                    // Statuses are sent one at a time; a failure on one still lets the rest of the
                    // batch be tried.
                    foreach (IpcStatus ev in events)
                    {
                        try
                        {
                            if (ev != null)
                            {
                                serverMethods.Status(process, ev.Status, ev.Message);
                            }
                        }
                        catch
                        {
                            if (running)
                            {
                                Messages.Add(new IpcMessage(COMMAND_TYPE.SHUTDOWN));
                                running = false;
                            }
                        }


                    }

                }
                catch
                {
                }
            }

            


        }

        public void Status(EVENT_TYPE type)
        {
            IpcStatus ipcStatus = new IpcStatus(type);
            OutBox.Add(ipcStatus);
        }

        public void SendMessage(string message)
        {
            // Plain string comparison, so a level of debug in lower case queues nothing.
            if (LogLevel == "DEBUG")
            {
                IpcStatus ipcStatus = new IpcStatus(EVENT_TYPE.MESSAGE);
                ipcStatus.Message = message;
                OutBox.Add(ipcStatus);
            }
        }

        public void Status(EVENT_TYPE type, string message)
        {
            IpcStatus ipcStatus = new IpcStatus(type);
            ipcStatus.Message = message;

            OutBox.Add(ipcStatus);
        }

        void  clientObj_CommandEvent(object sender, LORSADEX.IPComm.Events.CommandEventArgs args)
        {

            
            // Commands from the server are only queued here, in the order the event fires, and not
            // acted on.
            Messages.Add(args.Command);
        }

        /// <summary>
        /// Reads startup arguments in order: channel name (required, otherwise throws), then log
        /// level, then window parameters; missing optional ones keep their defaults.
        /// </summary>
        public static void AddArgumentData(string[] args)
        {
            if (args.Length > 0)
            {
                ChannelName = args[0];
            }
            else
                throw new System.Exception("Missing channel name");

            if (args.Length > 1)
            {
                LogLevel = args[1];
            }


            if (args.Length > 2)
            {
                WindowParameters = args[2];
            }


        }

        public void SetHandler(Plugins.IViewerPluginHandler handler)
        {

        }

        #endregion




    }
}
