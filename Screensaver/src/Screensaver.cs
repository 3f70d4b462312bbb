/*
 * Watches the host's screensaver flag and runs command scripts from the root folder to switch the
 * monitor off or on. Run first creates the four scripts, empty, where they are missing, then polls
 * once per RunInterval. A change in the flag runs MonitorOff or MonitorOn. An unchanged flag
 * reruns the matching repeat script once RepeatIntervalOff or RepeatIntervalOn has passed. Each
 * script runs through cmd.exe, is waited on for up to ten seconds or until run clears, and is
 * killed if it is still alive. Stop runs MonitorOn before the base stop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Security.Principal;
using System.Security.AccessControl;

using SolriTro.Configuration;
using log4net;

using LORSADEX.Configuration;
using LORSADEX.Definitions;
using LORSADEX.Modules;
namespace Screensaver
{
    public class Screensaver: GenericModule, IRunModule
    {
        /// <summary>
        /// Last screensaver state acted on. It starts false, so if the screensaver is already
        /// active on the first pass, MonitorOff runs at once.
        /// </summary>
        private bool screensaverActive;
        private DirectoryInfo workingDir;
        /// <summary>
        /// Pause between loop passes. It defaults to one second and is replaced from the
        /// RunInterval setting in Init and again at the start of Run.
        /// </summary>
        private TimeSpan runInterval = new TimeSpan(0, 0, 1);

        private readonly ILog log = LogManager.GetLogger(typeof(Screensaver));

		public Screensaver()
		{
		}

		public override void Init(ConfigBaseSection settings)
        {
			base.Init(settings);
			// TimeSpan.Parse expects text such as "00:00:01", and a malformed setting throws here.
			runInterval = TimeSpan.Parse(Settings.GetValue("RunInterval", new TimeSpan(0, 0, 1).ToString()));
            // The return value is not used, and RepeatIntervalOff is read again on every loop
            // pass.
            Settings.GetValue("RepeatIntervalOff", new TimeSpan(0, 0, 0).ToString());
        }

        public override void Run()
        {
            // Get path to working directory
            workingDir = LORSADEX.Core.Managers.Configuration.DirectorySettings.GetFolder(FOLDERS.Root);

            // Create files if they doesn't exist
            CreateFile(Settings.GetValue("MonitorOff", "MonitorOFF.cmd"));
            // Existing scripts are left as they are, so user edits survive restarts.
            CreateFile(Settings.GetValue("MonitorOn", "MonitorON.cmd"));
            CreateFile(Settings.GetValue("MonitorRepeatOn", "MonitorRepeatOn.cmd"));
            CreateFile(Settings.GetValue("MonitorRepeatOff", "MonitorRepeatOff.cmd"));

            DateTime prevStatusUpdated = DateTime.Now;

            // Time of the last command run. Both repeat timers share it, and it is reset on each
            // state change, so the first repeat waits a full interval after MonitorOff or
            // MonitorOn.
            DateTime prevRepeatUpdateTime = DateTime.Now;
            runInterval = TimeSpan.Parse(Settings.GetValue("RunInterval", new TimeSpan(0, 0, 1).ToString()));
            while (run)
            {
                // Edge detection: a command runs only when the flag differs from the last state
                // acted on, not on every pass.
                if (screensaverActive != LORSADEX.Core.Managers.ScreenSaverActive)
                {
                    screensaverActive = LORSADEX.Core.Managers.ScreenSaverActive;
                    RunScreensaverCommand();
                    prevRepeatUpdateTime = DateTime.Now;
                    prevStatusUpdated = DateTime.Now;
                }
                else // Screensaver running, turn off monitor again when RepeatIntervalOff has passed.
                if (screensaverActive == true)
                {
                    // A zero interval, the default, disables repeats. With 00:05:00,
                    // MonitorRepeatOff runs about five minutes after MonitorOff and then every
                    // five minutes, late by up to one RunInterval.
                    if (TimeSpan.Parse(Settings.GetValue("RepeatIntervalOff", new TimeSpan(0, 0, 0).ToString())).TotalMilliseconds > 0)
                    {
                        if (prevRepeatUpdateTime.Add(TimeSpan.Parse(Settings.GetValue("RepeatIntervalOff", new TimeSpan(0, 0, 0).ToString()))) < DateTime.Now)
                        {
                            prevRepeatUpdateTime = DateTime.Now;
                            ExecuteCommand(Settings.GetValue("MonitorRepeatOff", "MonitorRepeatOff.cmd"));
                        }
                    }
                }
                else
                {
                    // Same scheme for the inactive state: MonitorRepeatOn reruns each
                    // RepeatIntervalOn for as long as the screensaver stays off.
                    if (TimeSpan.Parse(Settings.GetValue("RepeatIntervalOn", new TimeSpan(0, 0, 0).ToString())).TotalMilliseconds > 0)
                    {
                        if (prevRepeatUpdateTime.Add(TimeSpan.Parse(Settings.GetValue("RepeatIntervalOn", new TimeSpan(0, 0, 0).ToString()))) < DateTime.Now)
                        {
                            prevRepeatUpdateTime= DateTime.Now;
                            ExecuteCommand(Settings.GetValue("MonitorRepeatOn", "MonitorRepeatOn.cmd"));
                        }
                    }
                }
                // WaitUntil returns early once run clears, so the loop ends soon after a stop
                // request.
                WaitUntil(runInterval);
            }
        }


        public override void Stop()
        {
            // Switches the monitor back on, so stopping the module does not leave the screen dark.
            ExecuteCommand(Settings.GetValue("MonitorOn", "MonitorON.cmd"));
            base.Stop();
        }

        private void RunScreensaverCommand()
        {
            FileInfo file = null;
            try
            {
                if (screensaverActive == true)
                {
                    ExecuteCommand(Settings.GetValue("MonitorOff", "MonitorOFF.cmd"));
                }
                else
                {
                    ExecuteCommand(Settings.GetValue("MonitorOn", "MonitorON.cmd"));
                }
            }
            catch (Exception exc)
            {
                log.Warn("Unknown error. Failed to run command " + (file != null ? file.FullName : string.Empty));
                log.Warn("", exc);
            }
		}

        private void CreateFile(string file)
        {
            // Paths are built from workingDir, which is set at the start of Run.
            FileInfo fileInfo = new FileInfo(Path.Combine(workingDir.FullName, file));
            if (!fileInfo.Exists)
            {
                // Create returns an open FileStream, and disposing it closes the handle so the
                // script can later be run and edited.
                fileInfo.Create().Dispose();
                // Built-in Users get full control where the file system has access lists
                SolriTro.Tools.Files.AllowAllUsersAccess(fileInfo);
            }
        }

        private void ExecuteCommand(string file)
        {
            FileInfo executable = new FileInfo(Path.Combine(workingDir.FullName, file));
            log.Debug("Run " + executable.FullName);

            ProcessStartInfo info = new ProcessStartInfo("cmd.exe");
            // cmd /c runs the script and then exits, and the quotes keep a path with spaces as one
            // argument.
            info.Arguments = "/c \"" + executable.FullName + "\"";
            info.WorkingDirectory = executable.Directory.FullName;
            info.ErrorDialog = false;
            info.RedirectStandardOutput = false;
            info.RedirectStandardError = false;
            info.RedirectStandardInput = false;
            info.UseShellExecute = true;
            info.CreateNoWindow = true;
            info.WindowStyle = ProcessWindowStyle.Hidden;

            Process proc = new Process();
            proc.StartInfo = info;
            proc.ErrorDataReceived += new DataReceivedEventHandler(proc_ErrorDataReceived);
            proc.OutputDataReceived += new DataReceivedEventHandler(proc_OutputDataReceived);

            try
            {
                proc.Start();
                // Make sure process ends
                DateTime killTime = DateTime.Now.AddSeconds(10);
                // Polls in 100 ms steps, so a cleared run flag ends the wait within about 100 ms,
                // and killTime caps the wait at ten seconds.
                while (!proc.WaitForExit(100))
                {
                    // Stop waiting if process hasn't stopped in given time
                    if (proc.HasExited || killTime < DateTime.Now || run == false)
                    {
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                log.Warn("Failed to execute script. Check script for errors");
                log.Warn("", exc);
            }

            // Removing a fresh delegate works because delegates compare equal by target and
            // method.
            proc.ErrorDataReceived -= new DataReceivedEventHandler(proc_ErrorDataReceived);
            proc.OutputDataReceived -= new DataReceivedEventHandler(proc_OutputDataReceived);

            // A script still running after the wait is killed, and a failed kill is only logged.
            if (!proc.HasExited)
            {
                try
                {

                    log.Warn("Kill " + executable.FullName + ". It has not terminated correctly");
                    proc.Kill();
                }
                catch (Exception exc)
                {
                    log.Warn("Failed to kill screensaver command");
                    log.Warn("", exc);
                }
             }
        }
        void proc_OutputDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            log.Debug(e.Data);
        }

        void proc_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            log.Warn(e.Data);
        }

        /// <summary>
        /// Sleeps in 10 ms steps rather than once for the whole interval, so a stop is noticed
        /// within about 10 ms.
        /// </summary>
        private void WaitUntil(TimeSpan runInterval)
        {
            DateTime target = DateTime.Now.Add(runInterval);
            while (run == true && target > DateTime.Now)
            {
                System.Threading.Thread.Sleep(10);
            }
        }


        #region IRunModule Members

        public void RunModule(IPlayListEntry entry)
        {
        }

        #endregion
    }
}
