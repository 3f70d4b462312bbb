/*
 * Keeps a digital-signage player in step with its server: playlist segments, player settings and
 * triggers are fetched through `connection` when its status is OK, and read back from XML caches
 * in the ConfCache folder when it is not. Those caches are written only when the RunOffline
 * setting is on. Fetched or cached data is handed to the managers (PlayListManager, FileManager,
 * TriggerManager), and restart, shutdown and upgrade installation are passed to the Guardian
 * service. Screenshots and upgrades run on the thread pool, guarded by the isMakingScreenshot and
 * isUpgrading flags, which the Status property also reads. Server calls run between StartCall and
 * EndCall, with EndCall in a finally block.
 */
using System;
using System.Collections.Generic;
using LORSADEX.Core;
using LorvoDex.Entities;
using SolriTro;
using LorvoDex.Messages;
using LORSADEX.Management;
using LORSADEX.Definitions;
using System.ServiceModel;
using Player.src.Configuration;
using System.Security.Principal;
using System.Runtime.Serialization;
using System.Xml;
using System.IO;
using GuardianService.Core;
using System.Threading;
using WatchGuard.Core;
using Player.src.Core.Screenshot;
using System.Diagnostics;
using SolriTro.Configuration;
using SolriTro.Tools;
using System.Runtime.InteropServices;
using LORSADEX.Configuration;

namespace Player.src.Core
{
	/// <summary>
	/// Singleton that can only be built through Instance; it works on inherited state such as
	/// connection, configuration, runAsScreensaver, coord and the scheduling times.
	/// </summary>
	public class Coordinator : BaseCoordinator
	{

        /// <summary>
        /// Declaration of the user32 SendMessageW function, used only by MuteWindows to send an
        /// app-command message to this process's main window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessageW(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The command values passed as lParam with WM_APPCOMMAND by MuteWindows.
        /// </summary>
        private const int APPCOMMAND_VOLUME_MUTE= 0x80000;
        private const int APPCOMMAND_VOLUME_DOWN= 0x90000;
        private const int WM_APPCOMMAND = 0x319;

        /// <summary>
        /// Records whether MuteWindows last sent the mute command, so a message is sent only when
        /// the Mute setting differs from this flag, not on every call.
        /// </summary>
        private bool PlayerMuteOS = false;

		/// <summary>
		/// Starts true, so the first CheckOnlineStatus call notifies the hook only if the
		/// connection is not OK at that time.
		/// </summary>
		private bool isOnline = true;

		/// <summary>
		/// Private, so Instance is the only way to create the object.
		/// </summary>
		private Coordinator()
        {
            //Needs to be set here so it gets the guide/core namespace.
            log = log4net.LogManager.GetLogger(typeof(Coordinator));
        }

		/// <summary>
		/// Hides the base Instance. On first access it creates the inherited static coord, and
		/// later calls return that same object.
		/// </summary>
		public static new ICoordinator Instance
		{
			get
			{
				if (coord == null)
				{
					coord = new Coordinator();
				}

				return coord;
			}
		}

        public override void StartTriggerHosting()
        {
            Managers.TriggerManager.StartHosting();
        }

        /// <summary>
        /// Sends a status only when the screensaver state changes. For example, the cached value is
        /// false and the manager reports true: Standby is sent once, and later calls that still see
        /// true send nothing until it flips back to Playing.
        /// </summary>
        protected override void CheckScreenSaver()
        {
            //Checks if the screensaver has been activated or not, send proper player status
            if (screensaverActive != Managers.ScreenSaverActive)
            {
                if (Managers.ScreenSaverActive == true)
                {
                    SendStatus(PlayerStatus.Standby);
                }
                else
                {
                    SendStatus(PlayerStatus.Playing);
                }
                // The cache is updated after sending, so the next call compares against the state
                // just reported.
                screensaverActive = Managers.ScreenSaverActive;
            }
        }

        /// <summary>
        /// Mutes/Unmutes the player.
        /// </summary>
        protected override void MuteWindows()
        {
            // SendMessageW is in user32, which only Windows has
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // On any non-NT platform, mute requests are silently ignored and PlayerMuteOS
                // keeps its value.
                return;
            }
            // Mute is sent only when the setting asks for it and this class has not already muted.
            // When both flags already match, the call does nothing.
            if (PlayerMuteOS == false && PlayerConfiguration.Instance.PlayerSettings.Mute == true)
            {
                // Mute
                IntPtr hwnd = Process.GetCurrentProcess().MainWindowHandle;
                // The main window handle is passed both as the target and as the wParam source
                // window.
                SendMessageW(hwnd, WM_APPCOMMAND, hwnd, new IntPtr(APPCOMMAND_VOLUME_MUTE));
                PlayerMuteOS = true;
            }

            // The unmute branch reads the setting again. After the mute branch sets PlayerMuteOS
            // to true, this branch runs only if Mute is false.
            if (PlayerMuteOS == true && PlayerConfiguration.Instance.PlayerSettings.Mute == false)
            {
                // Unmute
                IntPtr hwnd = Process.GetCurrentProcess().MainWindowHandle;
                SendMessageW(hwnd, WM_APPCOMMAND, hwnd, new IntPtr(APPCOMMAND_VOLUME_DOWN));
                PlayerMuteOS = false;
            }
        }

		/// <summary>
		/// Registers the player with Guardian, sending the settings XML built with
		/// ToBaseSettings(true). When force is true, the Unregistering check is skipped;
		/// UpdatePlayer passes true. Nothing is sent in screensaver mode.
		/// </summary>
		protected override void RegisterSettingsToGuardian(bool force)
		{
			try
			{
				if (force || !GuardianService.Core.GuardianConnection.Unregistering)
                {
                    if (!runAsScreensaver)
                    {
                        //Send Player Settings to Guardian
                        string playerSettings = (configuration as PlayerConfiguration).ToBaseSettings(true).ToXmlString();
                        GuardianConnection.PlayerGuardianServicesInstance.RegisterPlayer(WindowsIdentity.GetCurrent().Name, runAsScreensaver, playerSettings);
                        // Runs only after RegisterPlayer returns without throwing.
                        GuardianConnection.PlayerGuardianServicesInstance.HideBlankScreen();
                    }
				}
			}
			catch (Exception ex)
			{
				// Any failure, including getting PlayerGuardianServicesInstance, ends here. The
				// Guardian connection is cleared and the failure is only logged, so callers such
				// as UpdatePlayer carry on.
				GuardianConnection.Clear();

				log.Warn("Failed to connect to Player guardian service. Please check if service is running.", ex);
			}
		}

		/// <summary>
		/// Uses the false flag, unlike RegisterSettingsToGuardian, which uses true.
		/// </summary>
		public override BaseSettings GetPlayerSettings()
		{
			return (configuration as PlayerConfiguration).ToBaseSettings(false);
        }

		/// <summary>
		/// Lighter registration than RegisterSettingsToGuardian: it sends only the user name and
		/// the screensaver flag. It runs only while the coordinator is running, Guardian is not
		/// unregistering, and the player is not a screensaver.
		/// </summary>
		protected override void ReportToGuardian()
		{
			try
			{
				if (this.IsRun && 
                    !GuardianConnection.Unregistering &&
                    !runAsScreensaver)
				{
					string userName = WindowsIdentity.GetCurrent().Name;
					GuardianService.Contract.IPlayerGuardianServices guardian = null;
					// A failure to get the instance is swallowed, leaving guardian null so the
					// call below is skipped. Errors from RegisterPlayer itself reach the outer
					// catch.
					try
					{
						guardian = GuardianConnection.PlayerGuardianServicesInstance;
					}
					catch (Exception)
					{
					}

					if (guardian != null)
					{
						guardian.RegisterPlayer(userName, runAsScreensaver);
					}
				}
			}
			catch (Exception ex)
			{
				GuardianConnection.Clear();
				// The warning carries no exception; the details go to the debug log only.
				log.Warn("Failed to report to Guardian Service with exception: ");
				log.Debug("", ex);
			}
		}

		/// <summary>
		/// Online, triggers are fetched, cached and passed on. Offline, the cached list is used. If
		/// the fetch throws, triggers stays null, and that null is still handed to TriggerManager.
		/// A missing cache file also yields null.
		/// </summary>
		public override void UpdateTriggers()
		{
			List<TriggerItemDTO> triggers = null;
			if (connection.Status.OK)
			{
				try
				{
					log.Debug("Read Triggers from server");
					connection.StartCall();
					triggers = connection.PlayerServices.GetPlayerTriggers(connection.UserToken, PlayerConfiguration.Instance.PlayerSettings.Identifier);
					// Runs before EndCall. SaveTriggers catches its own errors, so a failed cache
					// write does not lose the fetched list.
					SaveTriggers(triggers);
				}
				catch (Exception ex)
				{
					log.Warn("Failed to process triggers from server. connection seems down.");
					log.Debug("", ex);
				}
				finally
				{
					// Closes the call even when GetPlayerTriggers throws.
					connection.EndCall();
				}
			}
			else
			{
				// This load is outside any try, so a cache read or deserialization error
				// propagates out of UpdateTriggers.
				triggers = LoadTriggers();
			}

			try
			{
				// Runs for both the online and the offline path; a failure here is only logged.
				LORSADEX.Core.Managers.TriggerManager.UpdateTriggers(triggers);
			}
			catch (Exception ex)
			{
				log.Warn("Failed to update trigger settings", ex);
			}
		}

		/// <summary>
		/// Throttled by checkWatchGuardTime. For example, with a one-minute interval, a call after
		/// the due time starts WatchGuard if needed and sets the next check a minute later; calls
		/// before then do nothing. The time is pushed forward even in screensaver mode.
		/// </summary>
		public override void CheckWatchGuard()
		{
            // Start WatchGuard if it isnt running
            if (DateTime.Now > checkWatchGuardTime)
			{
                if (!runAsScreensaver)
                {
                    WatchGuardConnection.StartWatchGuardIfNotRunning();
                }
				checkWatchGuardTime = DateTime.Now.Add(checkWatchGuardInterval);
			}
		}

		public override void CreateScreenshot()
		{
			// The flag blocks a second job while one is queued or running; ScreenshotJob clears it
			// when it finishes.
			if (!isMakingScreenshot)
			{
				isMakingScreenshot = true;
				ThreadPool.QueueUserWorkItem(ScreenshotJob);
			}
		}

		/// <summary>
		/// Saves a PNG in the Temp folder, named with the first five characters of a new GUID plus
		/// "_screenshot.png". It uploads the file as a SCREENSHOT media item, attaches the first
		/// returned item to a ScreenshotDTO, and saves that for this player's identifier.
		/// </summary>
		private void ScreenshotJob(object state)
		{
			try
			{
				log.Info("Create a screenshot and send it to server");
				FileInfo screenshotFile = new FileInfo(Path.Combine(PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.Temp).FullName, Guid.NewGuid().ToString().Substring(0, 5) + "_screenshot.png"));
				log.Debug("Path to screenshot file: " + screenshotFile.FullName);
                ScreenshotService.TakeScreenshot(screenshotFile);

				List<MediaItemDTO> mediaItemList = null;
				// The StreamReader only wraps the file stream; its BaseStream is uploaded, and
				// disposing it closes the file before Delete runs.
				using (StreamReader fs = new StreamReader(screenshotFile.OpenRead()))
                {
					mediaItemList = connection.FileServices.AddMediaItem(new UploadStreamMessage(
                        connection.UserToken, 
                        screenshotFile.Name, 
                        MediaBookingModules.SCREENSHOT, 
                        fs.BaseStream)).mediaItemDTOs;
                }

				// An empty or null upload result skips SaveScreenshot and is logged as an error.
				if (mediaItemList != null && mediaItemList.Count > 0)
                {
					ScreenshotDTO screenshot = new ScreenshotDTO();
					screenshot.CreateDate = DateTime.Now;
					screenshot.Name = "Player Screenshot";
					screenshot.MediaItem = mediaItemList[0];
					screenshot.PlayerIdentifier = PlayerConfiguration.Instance.PlayerSettings.Identifier;
					connection.PlayerServices.SaveScreenshot(connection.UserToken, screenshot);
                }
				else
                {
					log.Error("Failed to upload media item to server");
                }

				// Reached only when no earlier step threw; after an exception, the catch skips
				// this line and the file stays in Temp.
				screenshotFile.Delete();
			}
            catch (Exception ex)
			{
				log.Error("Failed to take screenshot with exception: " + ex);
			}
			// Cleared after the catch, so a failed job still allows the next screenshot and stops
			// Status from reporting CREATE_SNAPSHOT.
			isMakingScreenshot = false;
		}

		/// <summary>
		/// Sends the ComputerRestarting status before asking Guardian. Both happen inside the try,
		/// so a failure in either is only logged. In screensaver mode nothing is sent.
		/// </summary>
		public override void RestartComputer()
		{
			try
            {
                if (!runAsScreensaver)
                {
                    log.Info("Sending command to restart computer");
                    SendStatus(PlayerStatus.ComputerRestarting);
                    GuardianConnection.PlayerGuardianServicesInstance.RestartComputer();
                }
			}
			catch (Exception ex)
			{
				log.Error("Failed to restart the computer with the following exception: " + ex);
			}
		}

		/// <summary>
		/// Same sequence as RestartComputer, with the ComputerShuttingdown status and Guardian's
		/// ShutdownComputer.
		/// </summary>
		public override void ShutdownComputer()
		{
			try
            {
                if (!runAsScreensaver)
                {
                    log.Info("Sending command to shutdown computer");
                    SendStatus(PlayerStatus.ComputerShuttingdown);
                    GuardianConnection.PlayerGuardianServicesInstance.ShutdownComputer();
                }
			}
			catch (Exception ex)
			{
				log.Error("Failed to restart the computer with the following exception: " + ex);
			}
		}

		/// <summary>
		/// Returns true when an upgrade is started or already running. It returns false while the
		/// time is still before firstAcceptTimeForUpgrade.
		/// </summary>
		public override bool Upgrade()
		{
			if (!isUpgrading)
			{
                if (firstAcceptTimeForUpgrade <= DateTime.Now)
                {
                    // Set before the job is queued, so Status reports START_UPGRADE at once and a
                    // repeated call returns true without queueing a second job.
                    isUpgrading = true;
                    SendStatus(PlayerStatus.Upgrading);
                    ThreadPool.QueueUserWorkItem(UpgradeJob);
                    return true;
                }
                else
                {
                    // Limits the refusal warning to once per upgradeTextWaitTime, however often
                    // Upgrade is called.
                    if (updgradeTextTime < DateTime.Now)
                    {
                        log.Warn("player will not accept new upgrade commands directly after start/restart");
                        updgradeTextTime = DateTime.Now.Add(upgradeTextWaitTime);

                    }
                }
            }
			else
            {
				return true;
            }
			return false;
		}

		/// <summary>
		/// Gets the latest version from the server, downloads its media item into a GUID-named .msi
		/// file in Temp, and gives that file to Guardian's UpgradePlayer. success feeds isUpgrading
		/// in the finally block: on success the flag stays true, so Upgrade keeps returning true;
		/// on any failure it becomes false, so the next Upgrade call can start again.
		/// </summary>
		private void UpgradeJob(object state)
		{
			bool success = true;

            if (!runAsScreensaver)
            {
                WatchGuardConnection.StartWatchGuardIfNotRunning();
            }

			try
			{
				// Counts every attempt; the count is reset to zero only after a non-empty
				// download.
				upgradeRetryCount++;
			    connection.StartCall();
				PlayerVersionDTO playerVersion = connection.PlayerServices.GetLatestPlayerVersion(connection.UserToken);
				if (playerVersion == null)
                {
					log.Error("Failed to upgrade, got no player version from the server");
					success = false;
					// The early return still runs the finally block, which calls EndCall and
					// clears isUpgrading.
					return;
				}

				log.Info("Upgrading Valvavel Player to version " + playerVersion.Version);
				FileInfo msiFile = new FileInfo(Path.Combine(PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.Temp).FullName, Guid.NewGuid().ToString() + ".msi"));

				DownloadResponseMessage msg = connection.FileServices.DownloadMediaItem(new DownloadStreamMessage(connection.UserToken, playerVersion.MediaIdentifier));
				using (FileStream fileStream = new FileStream(msiFile.FullName, FileMode.Create, FileAccess.Write))
                {
					using (Stream stream = msg.stream)
					{
						// A null stream writes nothing. The file was already created by
						// FileMode.Create, so it exists with length zero and the check below
						// treats that as a failed download.
						if (stream != null)
						{
							byte[] buffer = new byte[4096];
							int size = 0;
							int read = 0;
							// MinValue makes the first chunk send KeepAlive at once; after that it
							// is sent at most every ten seconds. For example, chunks at 0, 4 and
							// 11 seconds send KeepAlive at 0 and 11.
							DateTime keepAliveTime = DateTime.MinValue;
                            while ((read = msg.stream.Read(buffer, 0, 4096)) > 0)
                            {
                                size += read;
                                fileStream.Write(buffer, 0, read);

                                //Update Guardian alive check (every ten seconds), so Guardian is not killed while trying to download
                                try
                                {
                                    // Keep-alive failures are swallowed, so losing Guardian does
                                    // not abort the download.
                                    if (run && !GuardianConnection.Unregistering &&
                                        !runAsScreensaver && DateTime.Now > keepAliveTime)
                                    {
                                        GuardianConnection.PlayerGuardianServicesInstance.KeepAlive();
                                        keepAliveTime = DateTime.Now.AddSeconds(10);
                                    }
                                }
                                catch (Exception)
                                {
                                    //do nothing, we do not have guardian connection
                                }
							}
						}
					}
                }

				// FileInfo holds Exists and Length from before the file was written, so it must be
				// refreshed before they are checked.
				msiFile.Refresh();
				if (!msiFile.Exists || msiFile.Length == 0)
				{
					log.Error("Failed to upgrade Valvavel Player, failed to download msi from server.");
					success = false;
				}
				else
				{
					log.Debug("Successfully downloaded new MSI");

					log.Info("Calling Valvavel Player Guardian, asking for an upgrade");
                    upgradeRetryCount = 0;
                    if (!runAsScreensaver)
                    {
					    // In screensaver mode the MSI is downloaded but not handed to Guardian,
					    // and success stays true.
					    GuardianConnection.PlayerGuardianServicesInstance.UpgradePlayer(msiFile);
                    }
				}
			}
            catch (Exception ex)
			{
				log.Warn("Failed to execute upgrade. Will retry again in one minute:", ex);
				success = false;
			}
            finally
            {
                connection.EndCall();
                // Copies the outcome into isUpgrading; see the rule at the top of UpgradeJob.
                isUpgrading = success;
            }
		}

		public override void Restart()
		{
			log.Info("Calling Valvavel Player Guardian, asking for a restart");
			// Sent outside the try and before the screensaver check, so this status goes out in
			// every mode.
			SendStatus(PlayerStatus.PlayerRestarting);

            try
            {
                if (!runAsScreensaver)
                {
                    WatchGuardConnection.StartWatchGuardIfNotRunning();

                    GuardianConnection.PlayerGuardianServicesInstance.RestartPlayer();
                }
            }
			catch (Exception ex)
			{
				log.Error("Failed to restart the player with the following exception: " + ex);
			}
		}

		/// <summary>
		/// Checks are made in priority order: offline, then upgrading, then screenshot, then
		/// downloading. Downloading is reported unless the run mode is SCREEN_OFF or
		/// SLIDESHOW_PAUSE. For example, when downloading with the screen off, the run mode name is
		/// returned instead.
		/// </summary>
		public override PLAYER_STATUS Status
		{
			get
			{
				if (connection == null || !connection.Status.OK)
				{
					return PLAYER_STATUS.OFFLINE;
				}
				else if (isUpgrading)
				{
					return PLAYER_STATUS.START_UPGRADE;
				}
				else if (isMakingScreenshot)
				{
					return PLAYER_STATUS.CREATE_SNAPSHOT;
				}
				else if (Managers.FileManager.IsDownloading() &&
					rMode != RUN_MODE.SCREEN_OFF &&
                    rMode != RUN_MODE.SLIDESHOW_PAUSE)
				{
					return PLAYER_STATUS.DOWNLOAD;
				}
				else
				{
					// Needs a PLAYER_STATUS member named exactly like each RUN_MODE value;
					// otherwise Enum.Parse throws ArgumentException.
					return (PLAYER_STATUS)Enum.Parse(typeof(PLAYER_STATUS), rMode.ToString());
				}
			}
		}

        /// <summary>
        /// Returns true once segments are fetched or loaded from the cache, even if building the
        /// playlist fails. It returns false only when the fetch or the cache load throws. With no
        /// cache file, segments is null and the method returns true without changing anything.
        /// </summary>
        public override bool NewPlayList()
        {
            List<PlaylistSegmentDTO> segments = null;

			log.Debug("Load new playlist from server");

			TimeSpan lookAhead;
            try
            {
				if (connection.Status.OK)
				{
					lookAhead = PlayerConfiguration.Instance.PlayerSettings.PlayListLookAhead;
					// Enforces a minimum lookahead of two days: a setting of one day becomes two,
					// while five days stays five. The request covers today at midnight to that
					// many days later.
					if (lookAhead < new TimeSpan(2,0,0,0))
					{
						lookAhead = new TimeSpan(2,0,0,0);
					}
                    log.Debug("Send status " + PlayerStatus.AskingForPlaylist + " to server");
					SendStatus(PlayerStatus.AskingForPlaylist);

                    log.Debug("Get playlist from server with lookahead of " + lookAhead.ToString());
					connection.StartCall();
					segments = connection.PlayerServices.GetSegmentedPlaylist(
                        connection.UserToken, 
                        PlayerConfiguration.Instance.PlayerSettings.Identifier, 
                        DateTime.Today, 
                        DateTime.Today.Add(lookAhead));
					SavePlayList(segments);

					// set new playlist date im future
					nextCheckPlayListTime = DateTime.Today.AddDays(1);
					log.Debug("Next scheduled playlist check is " + nextCheckPlayListTime);
				}
				else
				{
					//load disk cached playlist
					segments = LoadPlaylist();
				}

				if (segments != null)
				{
					try
					{
						log.Debug("Create new playlist from data");
						LORSADEX.Definitions.PlayList pl = PlayListBuilder.Instance.CreatePlayList(segments);

						log.Debug("Register new playlist to fileManager");
						// FileManager receives the segments even when CreatePlayList returns null.
						Managers.FileManager.Register(segments);
						if (pl != null)
						{
							log.Debug("Register new playlist to player");
                            LORSADEX.Core.Managers.PlayListManager.AddNewPlayList(pl);
						}
					}
					catch (Exception ex)
					{
						log.Warn("Failed to create new playlist. Retry again in 30 seconds", ex);
						nextCheckPlayListTime = DateTime.Now.AddSeconds(30);
					}
				}

				return true;
            }
            catch (Exception ex)
            {
                log.Warn("Failed to get new playlist. Will retry in "+this.configuration.PlayerSettings.ServerRetryInterval);
                log.Debug("", ex);
            }
			finally
			{
                // Runs on the offline path too, where StartCall was never called.
                connection.EndCall();
			}
            return false;
        }

		/// <summary>
		/// Online, it fetches the player, copies the server settings into the local configuration,
		/// writes the effective display values back, and saves the player to the server. Offline,
		/// it loads the cached player. In both cases it rebuilds the layout and re-registers with
		/// Guardian using force. It returns false when the host changed or an exception occurred,
		/// and true otherwise.
		/// </summary>
		public override bool UpdatePlayer()
		{
			log.Info("Update player settings from server");
			PlayerLayout pl = null;
			PlayerDTO player = null;
			string oldHost = null;
			string newHost = null;

			try
			{
				if (connection.Status.OK)
				{
					// Get new player settings from server
					log.Debug("Send status " + PlayerStatus.UpdatedPlayerSettings + " to server");
					SendStatus(PlayerStatus.UpdatedPlayerSettings);
					log.Debug("Get player settings from server");
					connection.StartCall();
					player = connection.PlayerServices.GetPlayer(connection.UserToken, PlayerConfiguration.Instance.PlayerSettings.Identifier);

					// update player name
					PlayerConfiguration.Instance.PlayerSettings.Name = player.Name;
					// A failed save of the name is ignored; the full save further down tries
					// again.
					try
					{
						log.Debug("Update player name to settings");
                        PlayerConfiguration.Instance.Save();
					}
					catch
					{
					}

					//add some values to server player, send back to client...
					log.Debug("Update ipaddress and version to server");
					player.IpAddress = PlayerConfiguration.Instance.PlayerSettings.IPAddress.ToString();
					player.Version = PlayerConfiguration.Instance.PlayerSettings.Version;

					if (player.Settings != null)
					{
                        // update player settings
						BaseSettings settings = new BaseSettings();
						settings.ParseXml(player.Settings);
						oldHost = PlayerConfiguration.Instance.ServerConnectionSection.Host; // remember old host
						newHost = oldHost;

						//update player settings
						log.Debug("Update player settings with values from server");
						// Each server setting is written into every configuration section that
						// defines a setting with the same name, so one name can update several
						// sections.
						foreach (SmartSettings ss in settings.InternalSettings.Values)
						{
							string settingName = ss.Name;
							if (settingName == "Host")
							{
								// An empty Host from the server is replaced by the current host
								// before it is copied, so newHost keeps the old value.
								if (ss.Value == "")
								{
									//don't overwrite host with emptystring
									ss.Value = oldHost;
									log.Warn("Server is trying to update host to an empty string. Please check server settings.");
								}
								else
								{
									newHost = ss.Value;
								}
							}

							foreach (ConfigBaseSection configSection in PlayerConfiguration.Instance.Sections)
							{
								if (configSection.Settings[settingName] != null)
								{
									configSection.SetValue(settingName, ss.Value);
								}
							}
						}

						//update displaySettings
						log.Debug("Update display settings");
						// Each value is parsed on its own; a missing or non-numeric value leaves
						// that local value unchanged.
						try
						{
							PlayerConfiguration.Instance.DisplaySettings.X = int.Parse(player.RenderProperties.PositionX);
						}
						catch
						{
						}
						try
						{
							PlayerConfiguration.Instance.DisplaySettings.Y = int.Parse(player.RenderProperties.PositionY);
						}
						catch
						{

						}
						try
						{
							PlayerConfiguration.Instance.DisplaySettings.Width = int.Parse(player.RenderProperties.Width);
						}
						catch
						{

						}
						try
						{

							PlayerConfiguration.Instance.DisplaySettings.Height = int.Parse(player.RenderProperties.Height);
						}
						catch
						{

						}
						// Sends the effective local geometry back to the server, including values
						// that failed to parse.
						player.RenderProperties.PositionX = PlayerConfiguration.Instance.DisplaySettings.X.ToString();
						player.RenderProperties.PositionY = PlayerConfiguration.Instance.DisplaySettings.Y.ToString();
						player.RenderProperties.Width = PlayerConfiguration.Instance.DisplaySettings.Width.ToString();
						player.RenderProperties.Height = PlayerConfiguration.Instance.DisplaySettings.Height.ToString();

						// store player settings to file
						log.Debug("Save changes to player settings file.");
                        PlayerConfiguration.Instance.Save();

                        if (!runAsScreensaver)
                        {
                            // update screensaver
                            try
                            {
                                Utils.ScreenSaver.SetScreenSaverTimeout(PlayerConfiguration.Instance.DisplaySettings.InactivePowerOff);
                            }
                            catch
                            {
                                // Not important if this fails, the sceen might start a screensaver when its not supposed to :( 
                            }
                        }
					}

					log.Debug("Update system settings");
					CheckSystemProperties(player);

					log.Debug("Save changes to server");
					ResultDTO result = connection.PlayerServices.SavePlayer(connection.UserToken, player);
					// The player is cached locally when the save succeeds, and also when the
					// server returns no result.
					if (result == null || result.Success)
					{
						SavePlayer(player);
					}
				}
				else
				{
					//get settings from disk
					player = LoadPlayer();
				}

				//trigger layout change to reset things like video frameworks.
				TriggerLayoutChangeEvent();

                if (player != null)
                {
                    log.Info("Create a new layout with new settings");
					pl = LayoutBuilder.Instance.CreateLayout(player);
				}

                if (pl != null)
                {
                    log.Info("Send the new layout to player");
                    LORSADEX.Core.Managers.PlayListManager.AddNewLayout(pl);
                }

                // Register
                log.Info("Register new settings to guardian");
                // Used only for the debug log; RegisterSettingsToGuardian builds its own string
                // with the true flag.
                string xmlString = PlayerConfiguration.Instance.ToBaseSettings(false).ToXmlString();
                log.Debug("Settings sent to guardian=" + xmlString);
                RegisterSettingsToGuardian(true);

                // Example: the old host is "primary" and the server sends "backup", so false is
                // returned and the caller reconnects. Offline, or without settings, both values
                // are null and true is returned.
                if (oldHost != newHost && newHost != "")
				{
					return false; //send server check for artist and playlist to force reconnect to primary/backup server
				}
				return true;
			}
            catch (Exception ex)
			{
				log.Warn("Failed to update player. Connection to server semms down.");
				log.Debug("", ex);
			}
			finally
			{
                connection.EndCall();
			}
			return false;
		}

		/// <summary>
		/// Creates SystemProperties when missing. It then records total size and free space for the
		/// drive whose root path exactly matches the root of the Root folder. If no drive matches,
		/// the values are left as they were.
		/// </summary>
		private void CheckSystemProperties(PlayerDTO updatedPlayer)
		{
			if (updatedPlayer.SystemProperties == null)
			{
				updatedPlayer.SystemProperties = new SystemPropertiesDTO();
			}
			SystemPropertiesDTO sp = updatedPlayer.SystemProperties;

            DriveInfo[] drives = DriveInfo.GetDrives();
            DirectoryInfo infoFolder = PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.Root);
			foreach (DriveInfo drive in drives)
			{
                if (infoFolder.Root.FullName == (drive.RootDirectory.FullName))
				{
					sp.TotalCapacity = drive.TotalSize;
					sp.TotalFreeSpace = drive.TotalFreeSpace;
				}
			}
		}

		/// <summary>
		/// Returns null when Player.xml is absent. Deserialization errors propagate to
		/// UpdatePlayer, which catches them.
		/// </summary>
		private PlayerDTO LoadPlayer()
		{
			log.Debug("Load player settings from disk cache");
			PlayerDTO player = null;
			DataContractSerializer ser = new DataContractSerializer(typeof(PlayerDTO));
			FileInfo fi = new FileInfo(Path.Combine(PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.ConfCache).FullName, "Player.xml"));
			if (fi.Exists)
			{
				XmlReader reader = XmlReader.Create(fi.FullName);
				player = (PlayerDTO)ser.ReadObject(reader);
				reader.Close();
			}
			return player;
		}

		/// <summary>
		/// Returns null when Triggers.xml is absent; the file is written by SaveTriggers.
		/// </summary>
		private List<TriggerItemDTO> LoadTriggers()
		{
			log.Debug("Load triggers from disk cache");
			List<TriggerItemDTO> triggers = null;
			DataContractSerializer ser = new DataContractSerializer(typeof(List<TriggerItemDTO>));
			FileInfo fi = new FileInfo(Path.Combine(PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.ConfCache).FullName, "Triggers.xml"));
			if (fi.Exists)
			{
				XmlReader reader = XmlReader.Create(fi.FullName);
				triggers = (List<TriggerItemDTO>)ser.ReadObject(reader);
				reader.Close();
			}
			return triggers;
		}

		/// <summary>
		/// Returns null when Playlist.xml is absent; NewPlayList then returns true without changing
		/// anything.
		/// </summary>
		private List<PlaylistSegmentDTO> LoadPlaylist()
		{
			log.Debug("Load playlist from disk cache");
			List<PlaylistSegmentDTO> segments = null;
			DataContractSerializer ser = new DataContractSerializer(typeof(List<PlaylistSegmentDTO>));
			FileInfo fi = new FileInfo(Path.Combine(PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.ConfCache).FullName, "Playlist.xml"));
			if (fi.Exists)
			{
				XmlReader reader = XmlReader.Create(fi.FullName);
				segments = (List<PlaylistSegmentDTO>)ser.ReadObject(reader);
				reader.Close();
			}
			return segments;
		}

		/// <summary>
		/// Notifies pHook only on a change between OK and not OK, and only when a hook is set.
		/// </summary>
		public override void CheckOnlineStatus()
		{
			if (connection.Status.OK != isOnline)
			{
				isOnline = connection.Status.OK;

				if (Managers.pHook != null)
                {
					Managers.pHook.OnlineStatusChange(isOnline);
                }
			}
		}

		/// <summary>
		/// Writes the cache only when RunOffline is on. UpdatePlayer calls it after the server
		/// accepts the player.
		/// </summary>
		public override void SavePlayer(PlayerDTO player)
		{
			if (PlayerConfiguration.Instance.PlayerSettings.RunOffline)
			{
				try
				{
					log.Info("Save player settings to disk cache");
					DataContractSerializer ser = new DataContractSerializer(typeof(PlayerDTO));
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Indent = true;
					FileInfo fi = new FileInfo(Path.Combine(PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.ConfCache).FullName, "Player.xml"));

                    if (fi.Exists)
                    {
                        // The old file is deleted before writing. If writing then fails, no cache
                        // remains and LoadPlayer returns null.
                        fi.Delete();
                    }

					XmlWriter writer = XmlWriter.Create(fi.FullName, settings);
					ser.WriteObject(writer, player);
					writer.Flush();
                    writer.Close();
                    writer = null;
					// Called on the finished file so its access rules are adjusted after it is
					// written.
					Files.AllowAllUsersAccess(fi);
				}
				catch (Exception ex)
				{
					log.Warn("Failed to save player to disk. Offline mode will not work", ex);
				}
			}
		}

		/// <summary>
		/// Same delete-then-write pattern as SavePlayer, for Triggers.xml; failures are only
		/// logged.
		/// </summary>
		private void SaveTriggers(List<TriggerItemDTO> triggers)
		{
			if (PlayerConfiguration.Instance.PlayerSettings.RunOffline)
			{
				try
				{
					log.Info("Save triggers to disk cache");
					DataContractSerializer ser = new DataContractSerializer(typeof(List<TriggerItemDTO>));
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Indent = true;
					FileInfo fi = new FileInfo(Path.Combine(PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.ConfCache).FullName, "Triggers.xml"));
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }
					XmlWriter writer = XmlWriter.Create(fi.FullName, settings);
					ser.WriteObject(writer, triggers);
					writer.Flush();
                    writer.Close();
                    writer = null;
					Files.AllowAllUsersAccess(fi);
				}
				catch (Exception ex)
				{
					log.Warn("Failed to save triggers to disk. Offline mode will nor work.");
					log.Warn("", ex);
				}
			}
		}

		/// <summary>
		/// Same pattern for Playlist.xml, called by NewPlayList before the playlist is built.
		/// </summary>
		private void SavePlayList(List<PlaylistSegmentDTO> playList)
		{
			if (PlayerConfiguration.Instance.PlayerSettings.RunOffline)
			{
				try
				{
					log.Info("Save playlist to disk cache");
					DataContractSerializer ser = new DataContractSerializer(typeof(List<PlaylistSegmentDTO>));
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Indent = true;
					FileInfo fi = new FileInfo(Path.Combine(PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.ConfCache).FullName, "Playlist.xml"));
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }
					XmlWriter writer = XmlWriter.Create(fi.FullName, settings);
					ser.WriteObject(writer, playList);
					writer.Flush();
                    writer.Close();
                    writer = null;
					Files.AllowAllUsersAccess(fi);
				}
				catch (Exception ex)
				{
					log.Warn("Failed to save playlist to disk. Offline mode will nor work.");
					log.Warn("", ex);
				}
			}
		}
    }
}
