/*
 * Keeps one process-wide WCF channel to the guardian service, created on first access to
 * PlayerGuardianServicesInstance and cached in a static field. A new channel is kept only if a
 * KeepAlive call on it succeeds; otherwise the getter throws, and the next access tries again.
 * Clear and the factory's Faulted handler drop the cached channel, so the following access
 * reconnects. Connection warnings share one timestamp, which limits them to one per minute.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using GuardianService.Contract;
using log4net;

namespace GuardianService.Core
{
    public class GuardianConnection
    {
        protected static ILog log = LogManager.GetLogger(typeof(GuardianConnection));

        /// <summary>
        /// Time of the last logged connection warning. With errorReportInterval it holds back
        /// repeats, so a failure 30 seconds after a logged one is not logged.
        /// </summary>
        static DateTime lastErrorReport = DateTime.MinValue;
        static TimeSpan errorReportInterval = new TimeSpan(0, 1, 0);
        private static IPlayerGuardianServices _playerGuardianServicesInstance = null;

        public static bool Unregistering = false;
        private GuardianConnection()
        {
        }

        /// <summary>
        /// Named pipes do not work under Mono: there the guardian is reached over NetTcp on loopback.
        /// The guardian hosts on the same address and binding.
        /// </summary>
        public static readonly bool NamedPipe = Type.GetType("Mono.Runtime") == null;

        /// <summary>
        /// Both endpoints use the same path; only the scheme differs, and TCP also adds port 34910.
        /// </summary>
        public static readonly string RemoteAddress = NamedPipe ? "net.pipe://localhost/PlayerGuardian" : "net.tcp://localhost:34910/PlayerGuardian";

        /// <summary>
        /// Both bindings get the same limits: 1048576 bytes per message and buffer, and 65000
        /// characters per string. The TCP binding is built with SecurityMode.None.
        /// </summary>
        public static Binding CreateBinding()
        {
            if (NamedPipe)
            {
                NetNamedPipeBinding pipe = new NetNamedPipeBinding();
                pipe.MaxReceivedMessageSize = 1048576;
                pipe.MaxBufferSize = 1048576;
                pipe.ReaderQuotas.MaxStringContentLength = 65000;
                return pipe;
            }
            NetTcpBinding tcp = new NetTcpBinding(SecurityMode.None);
            tcp.MaxReceivedMessageSize = 1048576;
            tcp.MaxBufferSize = 1048576;
            tcp.ReaderQuotas.MaxStringContentLength = 65000;
            return tcp;
        }

        public static IPlayerGuardianServices PlayerGuardianServicesInstance
        {
            get
            {
                if (_playerGuardianServicesInstance == null)
                {
                    try
                    {
                        log.Info("Trying to connect to " + RemoteAddress);
                        ChannelFactory<IPlayerGuardianServices> serviceProxy = 
                            new ChannelFactory<IPlayerGuardianServices>(CreateBinding(), new EndpointAddress(RemoteAddress));                            
                        serviceProxy.Open();
                        serviceProxy.Faulted += serviceProxy_Faulted;
                        _playerGuardianServicesInstance = serviceProxy.CreateChannel();

                        // Opening the factory and creating the channel do not contact the service,
                        // so KeepAlive is the first real round trip and decides whether the
                        // channel is kept.
                        bool success = false;
                        try
                        {
                            _playerGuardianServicesInstance.KeepAlive();
                            success = true;
                        }
                        catch (Exception)
                        {
                            // Warn at most once per interval. The outer catch uses the same
                            // timestamp, so both kinds of failure count toward one limit.
                            if (GuardianConnection.lastErrorReport.Add(GuardianConnection.errorReportInterval) < DateTime.Now)
                            {
                                log.Warn("Failed to call KeepAlive. Check if Player Guardian Service is running");
                                GuardianConnection.lastErrorReport = DateTime.Now;
                            }
                        }

                        if (success)
                        {
                            log.Info("Connection succeeded at " + RemoteAddress);
                        }
                        else
                        {
                            // Discarding the channel makes the check below throw, and the next
                            // access starts over.
                            _playerGuardianServicesInstance = null;
                        }

                    }
                    catch (Exception ex)
                    {
                        if (GuardianConnection.lastErrorReport.Add(GuardianConnection.errorReportInterval) < DateTime.Now)
                        {
                            log.Warn("Failed to connect with exception: " + ex.ToString());
                            GuardianConnection.lastErrorReport = DateTime.Now;
                        }
                    }

                    // Both failure paths arrive here with null, so callers get an exception
                    // instead of a null channel.
                    if (_playerGuardianServicesInstance == null)
                    {
                        throw new Exception("Failed to connect to remote address");
                    }
                }

                return _playerGuardianServicesInstance;
            }
        }


        /// <summary>
        /// Drops the cached channel without closing it; the next property access connects again.
        /// </summary>
        public static void Clear()
        {
            _playerGuardianServicesInstance = null;
        }

        /// <summary>
        /// The cached field may already be null after Clear, in which case Abort throws and the
        /// catch logs it. The field is reset either way, so the next access reconnects.
        /// </summary>
        static void serviceProxy_Faulted(object sender, EventArgs e)
        {
            log.Warn("Connection failed: " + e.ToString());
            log.Info("Will remove this faulting connection.");

            try
            {
                var faultedService = _playerGuardianServicesInstance as IClientChannel;
                faultedService.Abort();
            }
            catch (Exception exc)
            {
                log.Warn("Failed to abort connection to guardian service", exc);
            }

            _playerGuardianServicesInstance = null;
        }
    }
}
