/*
 * The logged-in connection to the central server. The service wrappers serve one call each, so
 * every access to PlayerServices or FileServices builds a new channel from the configuration,
 * which also picks up a server address changed since the last call. Status tells whether the
 * server answers: it is checked again after the check interval while online and after the retry
 * interval while offline, signing in with the player's identifier when no valid token is held.
 * No check runs while a call is open between StartCall and EndCall.
 */
using System;
using log4net;
using LorvoDex.Services;
using SolriTro.Configuration;

namespace SolriTro.Connection
{
    public class ConnectionStatus
    {
        public bool OK { get; internal set; }
        public DateTime LastCheck { get; internal set; }
    }

    public class Connection
    {
        private static ILog log = LogManager.GetLogger(typeof(Connection));
        private ConfigurationBase conf;
        private string identifier;
        private TimeSpan checkInterval;
        private TimeSpan retryInterval;
        private ConnectionStatus status = new ConnectionStatus();
        private DateTime nextCheck = DateTime.MinValue;
        private int openCalls = 0;
        private object LOCK = new object();

        public Connection(ConfigurationBase conf, string identifier, TimeSpan checkInterval, TimeSpan retryInterval)
        {
            this.conf = conf;
            this.identifier = identifier;
            this.checkInterval = checkInterval;
            this.retryInterval = retryInterval;
        }

        public string UserToken { get; private set; }

        public ConnectionStatus Status
        {
            get
            {
                lock (LOCK)
                {
                    if (openCalls == 0 && DateTime.Now >= nextCheck)
                    {
                        Check();
                    }
                    return status;
                }
            }
        }

        public PlayerServices PlayerServices
        {
            get { return new PlayerServices(new SS7ClientChannel<IPlayerServices>(conf, WcfProfile).CreateChannel()); }
        }

        public FileServices FileServices
        {
            get { return new FileServices(new SS7ClientChannel<IFileServices>(conf, WcfProfile).CreateChannel()); }
        }

        public CoreServices CoreServices
        {
            get { return new CoreServices(new SS7ClientChannel<ICoreServices>(conf, WcfProfile).CreateChannel()); }
        }

        public void StartCall()
        {
            lock (LOCK)
            {
                openCalls++;
            }
        }

        public void EndCall()
        {
            lock (LOCK)
            {
                if (openCalls > 0)
                {
                    openCalls--;
                }
            }
        }

        private string WcfProfile
        {
            get
            {
                string profile = conf.ServerConnectionSection.WCFProfile;
                return string.IsNullOrEmpty(profile) ? null : profile;
            }
        }

        private void Check()
        {
            try
            {
                if (UserToken == null || !CoreServices.IsLoggedIn(UserToken))
                {
                    LorvoDex.Entities.LoginResultDTO result = CoreServices.Login(identifier, "", LoginMode.Standard);
                    UserToken = (result != null && result.Success) ? result.UserToken : null;
                }
                status.OK = UserToken != null;
            }
            catch (Exception e)
            {
                log.Warn("Server connection check failed: " + e.Message);
                UserToken = null;
                status.OK = false;
            }
            if (!status.OK)
            {
                log.Info("Server " + conf.ServerConnectionSection.Host + " is not reachable");
            }
            status.LastCheck = DateTime.Now;
            nextCheck = status.LastCheck.Add(status.OK ? checkInterval : retryInterval);
        }
    }
}
