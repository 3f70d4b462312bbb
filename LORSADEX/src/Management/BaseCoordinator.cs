/*
 * The player's main loop. Run signs in to the server and registers the player, loads the player's
 * settings and layout, its triggers and its playlist (from the disk caches while the server is
 * down), then polls the server for events and reports the player's status every server check
 * interval, and runs the periodic checks the player overrides. After the server comes back the
 * player registers again and reloads everything. Coordinator supplies the server-, guardian- and
 * operating-system-specific parts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;
using LorvoDex.Entities;
using LORSADEX.Configuration;
using LORSADEX.Core;
using LORSADEX.Core.Events;
using SolriTro.Connection;

namespace LORSADEX.Management
{
    /// <summary>
    /// What the main loop is doing; every name but SCREEN_OFF and SLIDESHOW_PAUSE is also a PLAYER_STATUS
    /// </summary>
    public enum RUN_MODE
    {
        LOGIN,
        REGISTER,
        UPDATE,
        NEW_PLAYLIST,
        TRIGGER,
        RUN,
        SCREEN_OFF,
        SLIDESHOW_PAUSE
    }

    public abstract class BaseCoordinator : ICoordinator
    {
        /// <summary>
        /// Shared by all coordinators and returned by Instance; the base class never assigns it, so
        /// Instance is null until a derived coordinator does.
        /// </summary>
        protected static ICoordinator coord;
        protected ILog log = LogManager.GetLogger(typeof(BaseCoordinator));
        protected PlayerConfigurationBase configuration;
        protected Connection connection;
        protected bool run;
        protected bool runAsScreensaver;
        protected bool screensaverActive;
        protected bool isMakingScreenshot;
        protected bool isUpgrading;
        protected DateTime checkWatchGuardTime = DateTime.MinValue;
        protected DateTime firstAcceptTimeForUpgrade = DateTime.MinValue;
        protected DateTime updgradeTextTime = DateTime.MinValue;
        /// <summary>
        /// MaxValue keeps CheckPlayList idle until a derived class sets a real time.
        /// </summary>
        protected DateTime nextCheckPlayListTime = DateTime.MaxValue;
        protected TimeSpan checkWatchGuardInterval = new TimeSpan(0, 1, 0);
        protected TimeSpan upgradeTextWaitTime = new TimeSpan(0, 1, 0);
        protected int upgradeRetryCount;
        /// <summary>
        /// Run overwrites this on its first pass, so LOGIN only shows before the loop starts.
        /// </summary>
        protected RUN_MODE rMode = RUN_MODE.LOGIN;
        /// <summary>
        /// With registered false, the next online pass registers; with loaded false, the next pass
        /// reloads settings, triggers and playlist.
        /// </summary>
        private bool registered;
        private bool loaded;

        public event LayoutChange LayoutChangeEvent;

        public static ICoordinator Instance
        {
            get { return coord; }
        }

        /// <summary>
        /// Must run before Start and Run, which use connection and configuration. The cast throws
        /// InvalidCastException unless PlayerSettings is a PlayerSettings. The accept time is fixed
        /// from now: ten minutes after Init for a ten-minute UpgradeAcceptTime.
        /// </summary>
        public virtual void Init(bool runAsScreensaver, Connection connection, PlayerConfigurationBase configuration)
        {
            this.runAsScreensaver = runAsScreensaver;
            this.connection = connection;
            this.configuration = configuration;
            firstAcceptTimeForUpgrade = DateTime.Now.Add(((PlayerSettings)configuration.PlayerSettings).UpgradeAcceptTime);
        }

        public virtual void Start()
        {
            // run is set first, so a failure in trigger hosting, which is only logged, still
            // leaves Run free to loop.
            run = true;
            try
            {
                StartTriggerHosting();
            }
            catch (Exception ex)
            {
                log.Warn("Failed to start trigger hosting", ex);
            }
        }

        /// <summary>
        /// Blocks the calling thread until Stop clears run; the wait at the end of each pass paces
        /// the loop.
        /// </summary>
        public virtual void Run()
        {
            while (run)
            {
                // Read once, so every step of this pass sees the same status even if the
                // connection changes midway.
                bool online = connection.Status.OK;
                // Trace, online from the start: registered is false, so the player registers and
                // then loads all three; if the registration and both loads succeed, the next pass
                // polls events instead. Offline at start: registration is skipped, the loads still
                // run, and registered stays false until the server answers.
                if (online && !registered)
                {
                    rMode = RUN_MODE.REGISTER;
                    registered = RegisterPlayer();
                    // Cleared after every attempt, even a failed one, so this same pass reloads.
                    loaded = false;
                }
                if (!loaded)
                {
                    rMode = RUN_MODE.UPDATE;
                    loaded = UpdatePlayer();
                    rMode = RUN_MODE.TRIGGER;
                    UpdateTriggers();
                    rMode = RUN_MODE.NEW_PLAYLIST;
                    // NewPlayList is evaluated first, so it runs even when UpdatePlayer failed;
                    // written as loaded && NewPlayList() it would be skipped. UpdateTriggers
                    // returns nothing and never affects loaded.
                    loaded = NewPlayList() && loaded;
                    // e.g. a new server host: sign in to it and load again
                    registered = registered && loaded;
                }
                else if (online)
                {
                    // Polling and status reports happen only on a pass that did not load, so a
                    // pass that just loaded skips them.
                    CheckServerEvents();
                    ReportStatus();
                }
                // A pass spent offline clears registered, so the first pass after an outage
                // registers and reloads.
                registered = registered && online;
                rMode = RUN_MODE.RUN;

                CheckPlayList();
                CheckOnlineStatus();
                CheckScreenSaver();
                MuteWindows();
                CheckWatchGuard();
                ReportToGuardian();

                // The wait counts from the end of the pass, so the period is the interval plus the
                // pass's own time; Stop cuts it short within about 100 ms.
                WaitUntil(DateTime.Now.Add(online ? configuration.PlayerSettings.ServerCheckInterval : configuration.PlayerSettings.ServerRetryInterval));
            }
        }

        public virtual void Stop()
        {
            run = false;
        }

        public bool IsRun
        {
            get { return run; }
        }

        /// <summary>
        /// Returns true only if the server gives a non-null answer; any exception is logged and
        /// gives false, and EndCall runs in both cases.
        /// </summary>
        public virtual bool RegisterPlayer()
        {
            try
            {
                log.Info("Register player to server");
                RegisterPlayerDTO player = new RegisterPlayerDTO(configuration.PlayerSettings.Identifier);
                player.Name = configuration.PlayerSettings.Name;
                player.IpAddress = configuration.PlayerSettings.IPAddress.ToString();
                player.Version = configuration.PlayerSettings.Version;
                player.Model = configuration.PlayerSettings.Model;
                player.OS = configuration.PlayerSettings.OsVersion;
                player.Settings = GetPlayerSettings().ToXmlString();
                connection.StartCall();
                return connection.PlayerServices.RegisterPlayer(connection.UserToken, player) != null;
            }
            catch (Exception ex)
            {
                log.Warn("Failed to register player to server", ex);
            }
            finally
            {
                connection.EndCall();
            }
            return false;
        }

        /// <summary>
        /// Returns true only if at least one event arrived; a failed fetch returns false with
        /// nothing handled, and a null list counts as empty.
        /// </summary>
        public virtual bool CheckServerEvents()
        {
            List<PlayerEventDTO> events;
            try
            {
                connection.StartCall();
                events = connection.PlayerServices.GetPlayerEvents(connection.UserToken, configuration.PlayerSettings.Identifier);
            }
            catch (Exception ex)
            {
                log.Warn("Failed to get events from server", ex);
                return false;
            }
            finally
            {
                connection.EndCall();
            }
            foreach (PlayerEventDTO ev in events ?? new List<PlayerEventDTO>())
            {
                log.Info("Server event " + ev.GetEvent());
                // Events run in server order on the caller's thread, each handler finishing before
                // the next starts; unknown types fall through the switch and are ignored.
                switch (ev.GetEvent())
                {
                    case PlayerEventTypes.PlayerChanged:
                        rMode = RUN_MODE.UPDATE;
                        // The results of UpdatePlayer and NewPlayList are dropped here, so a
                        // failed reload on an event does not clear loaded.
                        UpdatePlayer();
                        break;
                    case PlayerEventTypes.PlaylistChanged:
                        rMode = RUN_MODE.NEW_PLAYLIST;
                        NewPlayList();
                        break;
                    case PlayerEventTypes.TriggerChanged:
                        rMode = RUN_MODE.TRIGGER;
                        UpdateTriggers();
                        break;
                    case PlayerEventTypes.PlayerUpgrade:
                        Upgrade();
                        break;
                    case PlayerEventTypes.PlayerRestart:
                        Restart();
                        break;
                    case PlayerEventTypes.ComputerRestart:
                        RestartComputer();
                        break;
                    case PlayerEventTypes.ComputerShutdown:
                        ShutdownComputer();
                        break;
                    case PlayerEventTypes.CreateSnapshot:
                        CreateScreenshot();
                        break;
                }
            }
            return events != null && events.Count > 0;
        }

        public virtual void CheckPlayList()
        {
            // The base class never moves nextCheckPlayListTime, so once reached it stays due on
            // every pass until a derived class sets a later time.
            if (DateTime.Now >= nextCheckPlayListTime)
            {
                NewPlayList();
            }
        }

        public virtual void ReportStatus()
        {
            // Runs only when reporting is enabled; a failed report is logged and the loop goes on.
            if (configuration.PlayerSettings.ReportPlayerStatus)
            {
                try
                {
                    connection.StartCall();
                    connection.PlayerServices.UpdatePlayerLastSeen(connection.UserToken, configuration.PlayerSettings.Identifier);
                }
                catch (Exception ex)
                {
                    log.Warn("Failed to report status to server", ex);
                }
                finally
                {
                    connection.EndCall();
                }
            }
        }

        /// <summary>
        /// Checks the connection itself and does nothing while offline; the status goes to the
        /// server as its integer value.
        /// </summary>
        public virtual void SendStatus(PlayerStatus status)
        {
            if (connection.Status.OK)
            {
                try
                {
                    connection.StartCall();
                    connection.PlayerServices.SetPlayerStatus(connection.UserToken, configuration.PlayerSettings.Identifier, (int)status);
                }
                catch (Exception ex)
                {
                    log.Warn("Failed to send status " + status + " to server", ex);
                }
                finally
                {
                    connection.EndCall();
                }
            }
        }

        public string GetUserToken()
        {
            return connection.UserToken;
        }

        public void WaitUntil(DateTime dateTime)
        {
            // Polls every 100 ms, so Stop ends the wait within about that long; a time already
            // passed returns at once.
            while (run && DateTime.Now < dateTime)
            {
                Thread.Sleep(100);
            }
        }

        protected void TriggerLayoutChangeEvent()
        {
            // The local copy keeps a handler removed on another thread, between the check and the
            // call, from causing a NullReferenceException.
            LayoutChange handler = LayoutChangeEvent;
            if (handler != null)
            {
                handler(this, new LayoutChangeEventArgs());
            }
        }

        public abstract void StartTriggerHosting();

        protected abstract void CheckScreenSaver();

        protected abstract void MuteWindows();

        protected abstract void RegisterSettingsToGuardian(bool force);

        protected abstract void ReportToGuardian();

        public abstract BaseSettings GetPlayerSettings();

        public abstract void UpdateTriggers();

        public abstract void CheckWatchGuard();

        public abstract void CreateScreenshot();

        public abstract void RestartComputer();

        public abstract void ShutdownComputer();

        public abstract bool Upgrade();

        public abstract void Restart();

        public abstract PLAYER_STATUS Status { get; }

        /// <summary>
        /// Run counts the player as loaded only when both NewPlayList and UpdatePlayer return true.
        /// </summary>
        public abstract bool NewPlayList();

        public abstract bool UpdatePlayer();

        public abstract void CheckOnlineStatus();

        public abstract void SavePlayer(PlayerDTO player);
    }
}
