/*
 * The guardian itself, the one object that the service host runs and WCF serves. It keeps the
 * player's registration and last heartbeat and has the player restarted when it stops reporting.
 * Restarts go through WatchGuard in the user's session, which fetches the queued events. Restart,
 * shutdown, upgrade and elevated runs go to the operating system's programs.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;
using GuardianService.Contract;
using GuardianService.Contract.Entities.Events;
using GuardianService.Core.Cron;
using LorvoDex.Entities;

namespace GuardianService.Core
{
    /// <summary>
    /// ServiceHost(this) hosts this existing object, which WCF allows only in single instance mode,
    /// so every client call runs on this one object and shares its fields.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class GuardianCore : IPlayerGuardianServices
    {
        #region Members

        private static ILog log = LogManager.GetLogger(typeof(GuardianCore));

        /// <summary>
        /// A registered player that has not reported for this long is restarted.
        /// </summary>
        public static TimeSpan PlayerTimeout = new TimeSpan(0, 2, 0);

        private readonly CronManager cronManager = new CronManager();
        /// <summary>
        /// Also used as the lock for playerUser and lastSeen, which the timer thread and the
        /// service calls both read and write.
        /// </summary>
        private readonly List<WatchGuardEventDTO> events = new List<WatchGuardEventDTO>();
        private ServiceHost host;
        private Timer watchdog;
        private string playerUser;
        private DateTime lastSeen;

        #endregion Members

        public void Start()
        {
            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(IPlayerGuardianServices), GuardianConnection.CreateBinding(), GuardianConnection.RemoteAddress);
            host.Open();
            // The first check runs one second after Start and then every second on a thread-pool
            // thread.
            watchdog = new Timer(CheckPlayer, null, 1000, 1000);
            log.Info("Guardian serves " + GuardianConnection.RemoteAddress);
        }

        public void Stop()
        {
            // Stop depends on Start having set the timer and host; the timer goes first so no
            // further check runs.
            watchdog.Dispose();
            cronManager.Stop();
            host.Close();
            log.Info("Guardian stopped");
        }

        private void CheckPlayer(object state)
        {
            lock (events)
            {
                // No check fires while no player is registered. With the two-minute timeout, a
                // player last seen at t is restarted on the first check after t+2m.
                if (playerUser != null && DateTime.Now - lastSeen > PlayerTimeout)
                {
                    log.Warn("Player has not reported since " + lastSeen + ", restarting it");
                    // RestartPlayer resets lastSeen, so a player that stays silent is restarted
                    // again only after another full timeout; taking the same lock again inside is
                    // allowed in C#.
                    RestartPlayer();
                }
            }
        }

        private void Queue(params WatchGuardEventTypes[] types)
        {
            lock (events)
            {
                foreach (WatchGuardEventTypes type in types)
                {
                    events.Add(new WatchGuardEventDTO(type));
                }
            }
        }

        private void Run(string fileName, string arguments)
        {
            log.Info("Running " + fileName + " " + arguments);
            // With UseShellExecute false the file is started directly as a process, and the call
            // does not wait for it to exit.
            Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false });
        }

        #region IPlayerGuardianServices

        public void RegisterPlayer(string username, bool screensaver, string settings)
        {
            RegisterPlayer(username, screensaver);
            log.Info("Player of " + username + " registered its settings");
            // Every registration that carries settings hands them to the cron manager again.
            cronManager.Init(new BaseSettings(settings));
        }

        public void RegisterPlayer(string username, bool screensaver)
        {
            lock (events)
            {
                playerUser = username;
                lastSeen = DateTime.Now;
            }
        }

        public void UnRegisterPlayer()
        {
            log.Info("Player of " + playerUser + " unregistered");
            playerUser = null;
        }

        public void RestartPlayer()
        {
            log.Info("Restarting the player");
            lock (events)
            {
                lastSeen = DateTime.Now;
                // The three events are queued in this order, and GetWatchGuardEvents returns them
                // in that same order.
                Queue(WatchGuardEventTypes.StopPlayer, WatchGuardEventTypes.ShowBlankScreen, WatchGuardEventTypes.StartPlayer);
            }
        }

        public void RestartComputer()
        {
            // "/r /t 0" restarts at once; ShutdownComputer uses "/s" to power off instead.
            Run("shutdown.exe", "/r /t 0");
        }

        public void ShutdownComputer()
        {
            Run("shutdown.exe", "/s /t 0");
        }

        public void KeepAlive()
        {
            lastSeen = DateTime.Now;
        }

        public void UpgradePlayer(FileInfo newVersionMsi)
        {
            // The quotes keep a path with spaces as one argument, and /qn runs the installer with
            // no user interface.
            Run("msiexec.exe", "/i \"" + newVersionMsi.FullName + "\" /qn");
        }

        public void RunElevated(string fileName, string argument)
        {
            Run(fileName, argument);
        }

        public List<WatchGuardEventDTO> GetWatchGuardEvents(string identifier)
        {
            lock (events)
            {
                // The queue is copied and then cleared under the lock, so each event is handed out
                // once, to whichever caller drains it first.
                List<WatchGuardEventDTO> pending = new List<WatchGuardEventDTO>(events);
                events.Clear();
                return pending;
            }
        }

        public void HideBlankScreen()
        {
            Queue(WatchGuardEventTypes.HideBlankScreen);
        }

        #endregion IPlayerGuardianServices
    }
}
