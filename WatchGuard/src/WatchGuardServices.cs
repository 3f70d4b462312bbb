/*
 * Does in the user's session what the guardian service cannot: starts and stops Player.exe (one
 * folder up) and covers the screens with a blank window while the player restarts. It serves
 * IPlayerWatchGuardServices over BasicHttp on the first of WatchGuardConnection's ports it can open,
 * and every second takes the events the guardian queued for it. Calls run on the window's thread.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;
using GuardianService.Contract.Entities.Events;
using GuardianService.Core;
using log4net;
using WatchGuard.Contract;
using WatchGuard.Core;

namespace WatchGuard
{
    /// <summary>
    /// Every call is served by this one form, since the host is built around it. With
    /// UseSynchronizationContext off, WCF calls arrive on WCF's own threads, which is why the
    /// methods that touch the window go through Invoke.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class WatchGuardServices : Form, IPlayerWatchGuardServices
    {
        private static ILog log = LogManager.GetLogger(typeof(WatchGuardServices));

        /// <summary>
        /// BaseDirectory ends with a separator, so it is trimmed first: ...\Player\Guardian\
        /// becomes ...\Player\Guardian, whose parent is ...\Player. Untrimmed, GetDirectoryName
        /// would return the Guardian folder itself.
        /// </summary>
        private static readonly string PlayerFolder = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));

        /// <summary>
        /// This is a Windows Forms timer, so Poll runs on the window's thread and only while a
        /// message loop is running.
        /// </summary>
        private readonly Timer poll = new Timer();
        private ServiceHost host;

        public WatchGuardServices()
        {
            FormBorderStyle = FormBorderStyle.None;
            BackColor = Color.Black;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Bounds = SystemInformation.VirtualScreen;
            // Creates the window handle without showing the form, so Invoke from service threads
            // works before the blank screen is first shown.
            CreateHandle();

            foreach (int port in WatchGuardConnection.PortNumbers)
            {
                try
                {
                    // A fresh host is made for each port, since one whose Open threw cannot be
                    // opened again. If no port opens, nothing is served, but polling still starts.
                    host = new ServiceHost(this);
                    host.AddServiceEndpoint(typeof(IPlayerWatchGuardServices), new BasicHttpBinding(), "http://localhost:" + port + "/PlayerWatchGuard");
                    host.Open();
                    log.Info("WatchGuard serves http://localhost:" + port + "/PlayerWatchGuard");
                    break;
                }
                catch (Exception ex)
                {
                    log.Debug("Could not serve on port " + port + ": " + ex.Message);
                }
            }

            poll.Interval = 1000;
            poll.Tick += Poll;
            poll.Start();
        }

        private void Poll(object sender, EventArgs e)
        {
            try
            {
                // Events whose type is not listed in the switch are skipped.
                foreach (WatchGuardEventDTO guardianEvent in GuardianConnection.PlayerGuardianServicesInstance.GetWatchGuardEvents("WatchGuard"))
                {
                    switch (guardianEvent.GetEvent())
                    {
                        case WatchGuardEventTypes.ShowBlankScreen:
                            ShowBlankScreen();
                            break;
                        case WatchGuardEventTypes.HideBlankScreen:
                            HideBlankScreen();
                            break;
                        case WatchGuardEventTypes.StartPlayer:
                            StartPlayer();
                            break;
                        case WatchGuardEventTypes.StopPlayer:
                            StopPlayer();
                            break;
                        case WatchGuardEventTypes.StopWatchGuard:
                            StopWatchGuard();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure stops handling of this batch, clears GuardianConnection and is
                // retried on the next tick, a second later.
                GuardianConnection.Clear();
                log.Debug("Failed to get the guardian's events: " + ex.Message);
            }
        }

        public void StartPlayer()
        {
            log.Info("Starting the player");
            // The player is started without waiting, with its own folder as the working directory
            // so its relative paths resolve there.
            Process.Start(new ProcessStartInfo(Path.Combine(PlayerFolder, "Player.exe")) { WorkingDirectory = PlayerFolder });
        }

        public void StopPlayer()
        {
            // Kills every process FindProcesses returns for Player and waits for each to exit.
            // When called from Poll, this holds the window's thread until they are gone.
            foreach (Process player in WatchGuardConnection.FindProcesses("Player"))
            {
                log.Info("Stopping the player, process " + player.Id);
                player.Kill();
                player.WaitForExit();
            }
        }

        public void ShowBlankScreen()
        {
            // Invoke blocks the caller until the window has been shown and raised on its own
            // thread.
            Invoke(new MethodInvoker(() => { Show(); BringToFront(); }));
        }

        public void HideBlankScreen()
        {
            Invoke(new MethodInvoker(Hide));
        }

        public void StopWatchGuard()
        {
            log.Info("Stopping WatchGuard");
            // Ends the message loop, which lets Application.Run return.
            Invoke(new MethodInvoker(Application.Exit));
        }
    }
}
