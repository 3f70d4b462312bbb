/*
 * Base class for a Windows service that hosts the WCF service type T and can also be started and
 * stopped from the command line. The static constructor creates one T instance per closed generic
 * type. That instance is hosted directly when T is marked with InstanceContextMode.Single;
 * otherwise WCF creates its own instances of T. When the host faults, the handler rebuilds it
 * through StopHosting and StartHosting, up to a configurable number of times per calendar day, and
 * then throws a CmdLineException. TraceInfo maps trace levels onto a log4net logger.
 */
using log4net;
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceProcess;

namespace System.ServiceProcess
{
    public abstract class CmdLineService<T> : ServiceBase, ICmdLineStarter
        where T : new()
    {
        #region
        /// <summary>
        /// Counts the restarts made on dtLastRetry's date. TryAutoRestart compares it with
        /// RetryNumberAuthorized and resets it to zero when the day changes.
        /// </summary>
        private int nbRestartRequested;
        /// <summary>
        /// Built once per service object, so appSettings are read when the service is constructed,
        /// not at each restart.
        /// </summary>
        private readonly CmdLineServiceParameters myParameters = new CmdLineServiceParameters();

        /// <summary>
        /// Holds only the date part, so the comparison in TryAutoRestart detects the first fault on
        /// a later day.
        /// </summary>
        private DateTime dtLastRetry = DateTime.Now.Date; // BugFix 1257
        #endregion

        #region
        public abstract String ServiceName { get; }

        /// <summary>
        /// The shared instance made by the static constructor. It exists even when T is hosted per
        /// call or per session, and it is the instance served only in Single mode.
        /// </summary>
        public static T RefObject
        {
            get { return m_refObject; }
        }

        private ServiceHost m_myServiceHost;
        public ServiceHost MyServiceHost
        {
            get { return m_myServiceHost; }
            set { m_myServiceHost = value; }
        }

        /// <summary>
        /// Démarrage en mode Hosting par WCF
        /// </summary>
        public virtual void StartHosting()
        {
            TraceInfo(System.Diagnostics.TraceLevel.Verbose, "StartHosting");

            // Si l'objet m_myServiceHost n'est pas instancié ou dans un état autre qu'Opened, on démarre ce dernier
            // Si l'objet m_myServiceHost est instancié mais dans un état incohérent (Faulted), on l'arrete avant de redémarrer
            if (m_myServiceHost == null || m_myServiceHost.State != CommunicationState.Opened)
            {
                if (m_myServiceHost != null) { StopHosting(); }  // Si m_myServiceHost était instancié, on le stop totalement
                try
                {
                    // A host built from an instance requires Single instance mode, so the instance
                    // is passed only when T's ServiceBehavior says so. Types without the attribute
                    // are hosted by type.
                    if (Attribute.IsDefined(typeof(T), typeof(ServiceBehaviorAttribute)))
                    {
                        ServiceBehaviorAttribute seBhav = (ServiceBehaviorAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ServiceBehaviorAttribute));
                        InstanceContextMode mcm = seBhav.InstanceContextMode;
                        switch (mcm)
                        {
                            case InstanceContextMode.Single:
                                // The base-address array is empty, so addresses and endpoints are
                                // taken from the application's configuration.
                                m_myServiceHost = new ServiceHost(m_refObject, new Uri[] { });
                                break;
                            default:
                                m_myServiceHost = new ServiceHost(typeof(T), new Uri[] { });
                                break;
                        }
                    }
                    else
                    {
                        m_myServiceHost = new ServiceHost(typeof(T), new Uri[] { });
                    }
                    m_myServiceHost.Open();
                    // Once this handler is attached, any later fault of this host triggers
                    // TryAutoRestart.
                    m_myServiceHost.Faulted += new EventHandler(m_myServiceHost_Faulted);
                }
                catch (Exception ex)
                {
                    // On annule l'instanciation du ServiceHost en cas d'erreur
                    m_myServiceHost = null;
                    // Pour une erreur aussi grave que celle-ci, on remonte une exception
                    if (ex.InnerException != null)
                        TraceInfo(System.Diagnostics.TraceLevel.Error, String.Format("Err = {0}\r\nInnerErr = {1}", ex.Message, ex.InnerException.Message));
                    else
                        TraceInfo(System.Diagnostics.TraceLevel.Error, String.Format("Err = {0}", ex.Message));
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Arrêt du mode Hosting par WCF
        /// </summary>
        public virtual void StopHosting()
        {
            TraceInfo(System.Diagnostics.TraceLevel.Verbose, "StopHosting");
            if (MyServiceHost != null)
            {
                // A Closed host needs no call. A Faulted host is aborted because Close on a
                // faulted communication object throws.
                if (MyServiceHost.State != CommunicationState.Closed)
                {
                    if (MyServiceHost.State == CommunicationState.Faulted)
                        MyServiceHost.Abort();
                    else
                        MyServiceHost.Close();
                }
                // Clearing the property lets the null check in StartHosting build a fresh host
                // next time.
                MyServiceHost = null;
            }
        }

        /// <summary>
        /// Redémarrage du mode Hosting par WCF
        /// </summary>
        public virtual void ReStartHosting()
        {
            TraceInfo(System.Diagnostics.TraceLevel.Verbose, "ReStartHosting");
            // Stopping first forces StartHosting to create a new host even if the old one still
            // reports Opened.
            StopHosting();
            StartHosting();
        }

        /// <summary>
        /// Méthode appelée lors de la détection d'une intégrité corrompue sur l'objet ServiceHost
        /// </summary>
        private void m_myServiceHost_Faulted(object sender, EventArgs e)
        {
            TraceInfo(System.Diagnostics.TraceLevel.Warning, String.Format("Object {0} enterred in Faulted status\r\nerrInfo : {1}", m_refObject, e));
            // On tente de redémarrer le service WCF
            TryAutoRestart();
        }

        // Méthodes de trace à despécifier à une classe de log pour pouvoir utiliser les outils du framework
        public virtual void TraceInfo(System.Diagnostics.TraceLevel lvlTrace, String raisonDuBug)
        {
            // Verbose maps to Debug, while Off and any other value write nothing.
            switch (lvlTrace)
            {
                case System.Diagnostics.TraceLevel.Error:
                    log.Error(raisonDuBug);
                    break;

                case System.Diagnostics.TraceLevel.Info:
                    log.Info(raisonDuBug);
                    break;

                case System.Diagnostics.TraceLevel.Verbose:
                    log.Debug(raisonDuBug);
                    break;

                case System.Diagnostics.TraceLevel.Warning:
                    log.Warn(raisonDuBug);
                    break;

                case System.Diagnostics.TraceLevel.Off:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Méthode de tentative de redémarrage de l'objet serviceHost
        /// </summary>
        private void TryAutoRestart()
        {
            // BugFix 1257 : On regarde si la dernière tentative date d'un jour différent de ce jour : Si oui, on réinitialise la ligne de compte des tentatives
            if (dtLastRetry < DateTime.Now.Date)
            {
                lock (this)
                {
                    dtLastRetry = DateTime.Now.Date;
                    nbRestartRequested = 0;
                }
            }

            // On regarde si l'application a épuisé le nombre de redémarrages autorisés
            if (nbRestartRequested < myParameters.RetryNumberAuthorized)
            {
                // The attempt is counted before the restart, so a restart whose StartHosting
                // throws still uses one up. With the default of 3, the fourth fault on the same
                // day reaches the throw below.
                nbRestartRequested++;
                TraceInfo(System.Diagnostics.TraceLevel.Info, String.Format("restarting WCF service #{0}", nbRestartRequested));
                ReStartHosting();
                return;
            }

            // Dans le cas contraire, on remonte une erreur car la situation est trop grave pour être résolue
            TraceInfo(System.Diagnostics.TraceLevel.Error, "Max threshold of restarts overcome :\r\nTo change it, please modify the 'CmdLineService.retryNumberAuthorized' key in your configuration file");
            // Until the date changes, every further fault ends here, because the counter is reset
            // only at the top of this method on a new day.
            throw new CmdLineException("Cannot reconnect the server, check log for mode details");
        }
        #endregion

        #region Command line methods
        /// <summary>
        /// Lets a command-line host run the same OnStart and OnStop logic that the service control
        /// manager would trigger, with args passed through unchanged.
        /// </summary>
        public void CmdStart(string[] args)
        {
            TraceInfo(System.Diagnostics.TraceLevel.Info, "Starting the service...");
            OnStart(args);
        }

        public void CmdStop()
        {
            TraceInfo(System.Diagnostics.TraceLevel.Info, "Ending the service...");
            OnStop();
        }
        #endregion

        #region

        /// <summary>
        /// Reads the service's tuning values from appSettings on construction, falling back to the
        /// constants for anything missing or unparsable.
        /// </summary>
        private class CmdLineServiceParameters
        {
            #region

            public const Int32 DEFAULT_RETRYNUMBERAUTHORIZED = 3;

            /// <summary>
            /// Error is TraceLevel value 1, so by default the switch passes only errors.
            /// </summary>
            public const Int32 DEFAULT_LOGLEVELREQUIRED = (Int32)System.Diagnostics.TraceLevel.Error;

            public static readonly String DEFAULT_CATEGORY = String.Empty;
            #endregion

            #region
            private Int32 retryNumberAuthorized;

            public Int32 RetryNumberAuthorized
            {
                get { return retryNumberAuthorized; }
                set { retryNumberAuthorized = value; }
            }

            private Int32 logLevelRequired;

            public Int32 LogLevelRequired
            {
                get { return logLevelRequired; }
                set { logLevelRequired = value; }
            }

            private System.Diagnostics.TraceSwitch traceSwitch;

            public System.Diagnostics.TraceSwitch TraceSwitch
            {
                get { return traceSwitch; }
                set { traceSwitch = value; }
            }

            private string traceCategory;

            public String TraceCategory
            {
                get { return traceCategory; }
                set { traceCategory = value; }
            }
            #endregion

            #region

            public CmdLineServiceParameters()
            {
                UpdateConf();
            }

            /// <summary>
            /// Every value is reset to its default first, so a key removed from configuration
            /// reverts to the default rather than keeping an older value.
            /// </summary>
            public void UpdateConf()
            {
                // Initialisation des paramètres "externes"
                retryNumberAuthorized = DEFAULT_RETRYNUMBERAUTHORIZED;
                logLevelRequired = DEFAULT_LOGLEVELREQUIRED;

                // Initialisation des paramètres "externes"
                traceSwitch = new System.Diagnostics.TraceSwitch("CmdLineSwitch", "inner TraceSwitch");
                traceSwitch.Level = (System.Diagnostics.TraceLevel)logLevelRequired;
                traceCategory = DEFAULT_CATEGORY;


                // Parcours des noms de chaque clef du fichier config
                String tmpString = String.Empty;
                // Iterating AppSettings yields key names; unknown keys are skipped and each
                // recognised key is read by name.
                foreach (String nmeVar in ConfigurationManager.AppSettings)
                {
                    // Détermination du type de paramètre éventuelle
                    switch (nmeVar)
                    {
                        case "CmdLineService.retryNumberAuthorized":
                            tmpString = ConfigurationManager.AppSettings[nmeVar];
                            if (!String.IsNullOrEmpty(tmpString))
                            {
                                // TryParse writes 0 into the field on failure, so the default is
                                // restored explicitly: "three" gives 3. A value of "0" disables
                                // automatic restarts, since 0 < 0 fails in TryAutoRestart.
                                if (!Int32.TryParse(tmpString, out retryNumberAuthorized))
                                    retryNumberAuthorized = DEFAULT_RETRYNUMBERAUTHORIZED;
                            }
                            continue;
                        case "CmdLineService.logLevelRequired":
                            tmpString = ConfigurationManager.AppSettings[nmeVar];
                            if (!String.IsNullOrEmpty(tmpString))
                            {
                                if (!Int32.TryParse(tmpString, out logLevelRequired))
                                    logLevelRequired = DEFAULT_LOGLEVELREQUIRED;
                            }
                            // The switch level is reapplied because logLevelRequired may have
                            // changed. Values follow TraceLevel from 0 Off through 4 Verbose, and
                            // an empty setting keeps the default.
                            traceSwitch.Level = (System.Diagnostics.TraceLevel)logLevelRequired;
                            continue;
                        case "CmdLineService.traceCategory":
                            tmpString = ConfigurationManager.AppSettings[nmeVar];
                            if (!String.IsNullOrEmpty(tmpString))
                            {
                                traceCategory = tmpString;
                            }
                            continue;
                        default:
                            continue;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region

        private static readonly T m_refObject;

        protected static ILog log;
        #endregion

        protected CmdLineService()
        {
        }

        #region

        /// <summary>
        /// Static fields of a generic class exist once per type argument, so this runs once for
        /// each CmdLineService&lt;T&gt;. It gives each one its own instance of T, built with the
        /// parameterless constructor that the new() constraint requires, and its own logger.
        /// </summary>
        static CmdLineService()
        {
            m_refObject = new T();
            log = LogManager.GetLogger(typeof(CmdLineServiceParameters));
        }
        #endregion
    }
}
