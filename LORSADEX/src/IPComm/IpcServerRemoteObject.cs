/*
 * Runs the server side of the IPC link: a single remotable object that clients call to register
 * and to report status. Remote calls only queue a ServerEventObject; a thread started by the
 * constructor drains the queue every 5 ms and raises RegisterClientEvent for registrations,
 * LogMessageEvent for MESSAGE events and MessageEvent for other types. Handler exceptions are
 * logged and do not stop the loop. IpcStatus is the status record clients queue before sending,
 * and LeaseProperties holds the lease lengths in minutes applied when the object's lifetime lease
 * is created.
 */
using System;
using System.Collections.Generic;
using LORSADEX.IPComm;
using LORSADEX.Core;
using LORSADEX.Definitions;

using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Lifetime;
using System.Threading;

namespace LORSADEX.IPComm
{
    /// <summary>
    /// .NET Remoting server that waits for connection from client
    /// 
    /// </summary>
    public class IpcServerRemoteObject : MarshalByRefObject, IClientServerMethods, IServerClientEvents
    {

        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(IpcServerRemoteObject));


        #region Class Variables

        /// <summary>
        /// Set by the constructor as well as by Instance, so one object serves every remote call.
        /// </summary>
        static IpcServerRemoteObject m_remoteObj;
        public event Events.RegisterClient RegisterClientEvent;
        public event Events.Message MessageEvent;
        public event Events.LogMessage LogMessageEvent;
        /// <summary>
        /// Written by remote calls and drained by the CheckEvents thread.
        /// </summary>
        public MessageQueue<ServerEventObject> events;
        /// <summary>
        /// Cleared by Stop; the loop sees it at the start of its next pass.
        /// </summary>
        bool runThread = true;
        #endregion

        #region Constructors

        private IpcServerRemoteObject()
        {
            m_remoteObj = this;
            events = new MessageQueue<ServerEventObject>();

            // The thread is not a background thread, so it keeps the process running until Stop is
            // called.
            Thread eventsThread = new Thread(CheckEvents);
            eventsThread.Start();
        }

        #endregion

        #region ObjRef

        /// <summary>
        /// Keep our proc alive as long as we are active.
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            // Lease times can only be changed while the lease is still Initial; with the defaults
            // each becomes five minutes.
            if (lease.CurrentState == LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.FromMinutes(LeaseProperties.InitialLeaseTime);
                lease.RenewOnCallTime = TimeSpan.FromMinutes(LeaseProperties.RenewOnCallTime);
                lease.SponsorshipTimeout = TimeSpan.FromMinutes(LeaseProperties.SponsorshipTimeout);
            }
            return lease;
        }

        #endregion

        #region Class Properties

        public static IpcServerRemoteObject Instance
        {
            get
            {
                if (m_remoteObj == null)
                {
                    m_remoteObj = new IpcServerRemoteObject();
                }

                return m_remoteObj;
            }
        }

        /// <summary>
        /// Polls rather than blocking; each pass hands the current batch to subscribers in the
        /// order of the returned list, then sleeps 5 ms.
        /// </summary>
        private void CheckEvents()
        {
            while (runThread)
            {
                if (events.HasEntries)
                {
                    try
                    {
                        List<ServerEventObject> serverEvents = events.EmptyQueue();

                        foreach (ServerEventObject evObject in serverEvents)
                        {
                            try
                            {

                                // REGISTER passes only the client URI, MESSAGE passes the whole
                                // event object, and any other type passes process, type and text.
                                switch (evObject.EventType)
                                {
                                    case EVENT_TYPE.REGISTER:
                                        //call register client event
                                        if (RegisterClientEvent != null)
                                        {
                                            RegisterClientEvent(this, new LORSADEX.IPComm.Events.RegisterClientEventArgs(evObject.Client));
                                        }
                                        break;
                                    case EVENT_TYPE.MESSAGE:
                                        //call event
                                        if (LogMessageEvent != null)
                                        {
                                            LogMessageEvent(this, new LORSADEX.IPComm.Events.ClientLogArgs(evObject));
                                        }
                                        break;
                                    default:
                                        //call event
                                        if (MessageEvent != null)
                                        {
                                            MessageEvent(this, new LORSADEX.IPComm.Events.ClientEventArgs(evObject.Process, evObject.EventType, evObject.Data));
                                        }
                                        break;
                                }
                            }
                            catch(Exception e)
                            {
                                // One failing handler only skips that event; the rest of the batch
                                // still runs.
                                log.Warn("Failed to process event. " + e.Message);
                                log.Warn("",e);
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        log.Warn("Failed to process events. " + e.Message);
                        log.Warn("", e);
                    }
                }

                Thread.Sleep(5);
            }
        }
        
        
        /// <summary>
        /// Does not wait; the thread ends after its current pass and sleep.
        /// </summary>
        public void Stop()
        {
            runThread = false;
        }

        #endregion

        #region IIpcServerMethods Members

        /// <summary>
        /// Register a new client
        /// </summary>
        /// <param name="client"></param>
        public void Register(string client)
        {
                ServerEventObject evObject = new ServerEventObject();
                evObject.Client = client;
                evObject.EventType = EVENT_TYPE.REGISTER;

                // Remoting calls can arrive on several threads at once, so adds to the queue are
                // serialized on the queue object.
                lock (events)
                {
                    events.Add(evObject);
                }
        }

        public void Status(IntPtr process, EVENT_TYPE type, string message)
        {
            ServerEventObject evObject = new ServerEventObject();
            evObject.Process = process;
            evObject.EventType = type;
            evObject.Data = message;
            
            lock (events)
            {
                events.Add(evObject);
            }

        }

        public void Status(IntPtr process, EVENT_TYPE type)
        {
            // A status without text reaches handlers with null Data.
            Status(process, type, null);


        }

        public void SendMessage(IntPtr process, String message)
        {
            // Uses the MESSAGE type, so this text goes to LogMessageEvent rather than
            // MessageEvent.
            Status(process, EVENT_TYPE.MESSAGE, message);
        }

        #endregion

    }

    /// <summary>
    /// Status record a client queues in its OutBox; Message stays null unless set.
    /// </summary>
    public class IpcStatus
    {
        public IpcStatus(EVENT_TYPE status)
        {
            Status = status;
        }

        #region IIpcMessage Members

        public EVENT_TYPE Status
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        #endregion
    }



    /// <summary>
    /// Values are minutes and are read when a lease is first created, so changes affect only leases
    /// created afterwards.
    /// </summary>
    public class LeaseProperties
    {
        public static double InitialLeaseTime = 5;
        public static double RenewOnCallTime = 5;
        public static double SponsorshipTimeout = 5;
    }


}
