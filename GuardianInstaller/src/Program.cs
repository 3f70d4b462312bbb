/*
 * Installs, upgrades or removes a Windows service that runs the guardian executable, copying it,
 * its libraries and WatchGuard.exe from the installer's own folder into a "Guardian" subfolder.
 * Main first sets up log4net from an embedded template, then chooses by the first argument: "/u"
 * uninstalls, "/s" upgrades, and anything else installs unless the service already exists. Running
 * WatchGuard processes are killed before files are touched, and a file that cannot be overwritten
 * is moved aside under a GUID-based ".old" name. Most failures are logged and not rethrown, so a
 * run usually ends normally even when a step failed.
 */
using log4net;
using GuardianInstaller.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace GuardianInstaller
{
    class Program
    {
        /// <summary>
        /// Created before log4net is configured; InitLogger fetches it again once the configuration
        /// is loaded.
        /// </summary>
        static ILog log = LogManager.GetLogger(typeof(Program));
        /// <summary>
        /// Used as both the service name and its display name at install, and for every installed
        /// check.
        /// </summary>
        public static string ServiceName = "Valvavel Player Guardian";
        public Program()
        {

        }

        static void InitLogger()
        {
            try
            {
                FileInfo logFile = null;
                DirectoryInfo logFolder = null;
                // The log folder is the folder of the running executable, which the template's
                // [LOG_DIR] placeholder is set to.
                logFolder = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                if (!logFolder.Exists)
                {
                    logFolder.Create();
                }
                logFile = new FileInfo(Path.Combine(logFolder.FullName, "log.config"));
                if (logFile.Exists)
                {
                    try
                    {
                        logFile.Delete();
                    }
                    catch (Exception e)
                    {
                        // When the old log.config cannot be deleted, a new GUID-named subfolder
                        // takes its place, and the logs then go there too.
                        logFolder = new DirectoryInfo(Path.Combine(logFolder.FullName, "TempLogFolder_" + Guid.NewGuid().ToString()));
                        if (!logFolder.Exists)
                        {
                            logFolder.Create();
                        }
                        logFile = new FileInfo(Path.Combine(logFolder.FullName, "log.config"));
                    }
                }
                string log4netConfigFileString = Resources.log;
                log4netConfigFileString = log4netConfigFileString.Replace("[LOG_DIR]", logFolder.FullName);
                // The level is fixed at INFO; no argument changes it.
                log4netConfigFileString = log4netConfigFileString.Replace("[LOG_LEVEL]", "INFO");
                try
                {
                    // Any failure to write the event log entry is ignored so the logger setup
                    // still goes on.
                    EventLog.WriteEntry("NorleVex", "Logging initated to " + logFile.FullName);
                }
                catch
                {

                }
                var fs = logFile.Create();
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(log4netConfigFileString);
                sw.Close();
                fs.Close();
                sw = null;
                fs = null;
                log4net.Config.XmlConfigurator.Configure(logFile);
                // Fetched again after Configure so later calls use the loaded configuration.
                log = LogManager.GetLogger(typeof(Program));
                log.Info("Logger initalized and started with Log level: INFO");
            }
            catch (Exception e)
            {
                try
                {
                    // If setup fails, the event log holds the only record and log stays the logger
                    // created before configuration.
                    EventLog.WriteEntry("NorleVex", "Failed to start logging with exception: " + e);
                }
                catch
                {

                }
            }
        }

        static void Main(string[] args)
        {
            InitLogger();
            if (args != null && args.Length > 0)
            {
                log.Info("Got following arguments:");

                foreach (var arg in args)
                {
                    log.Info(arg);
                }
            }
            else
            {
                log.Info("No arguments");
            }
            log.Info("Service name: " + ServiceName);
            // With no arguments this falls through to the install branch.
            if(args.Length > 0 && args[0] == "/u")
            {
                UninstallGuardian();
            }
            else if (args.Length > 0 && args[0] == "/s")
            {
                UpgradeGuardianService();
            }
            else
            {
                log.Info("Installing new Guardian Service...");
                bool serviceInstalled = false;
                try
                {
                    // An exception from the check counts as not installed, so the install is
                    // attempted.
                    serviceInstalled = ServiceTools.ServiceInstaller.ServiceIsInstalled(ServiceName);
                }
                catch
                {

                }
                if (!serviceInstalled)
                {
                    InstallGuardian();
                }
                else
                {
                    log.Info("Guardian Service is already installed, will do nothing.");
                }
            }
        }

        private static void UpgradeGuardianService()
        {
            try
            {
                log.Info("Upgrading Guardian Service...");
                DirectoryInfo guardianDir = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Guardian"));
                // The old service is stopped and removed first, before its files are replaced.
                UninstallService();
                bool watchGuardRenamed = false;
                int tries = 0;
                // Up to five attempts, each followed by a two-second wait on failure; if all fail,
                // about ten seconds pass and the upgrade continues without the rename.
                while (!watchGuardRenamed && tries < 5)
                {
                    try
                    {
                        StopWatchGuard();
                        FileInfo currentWatchGuard = new FileInfo(Path.Combine(guardianDir.FullName, "WatchGuard.exe"));
                        // Moving the current file to a unique ".old" name frees the WatchGuard.exe
                        // path for the copy at the end.
                        currentWatchGuard.MoveTo(Path.Combine(guardianDir.FullName, "WatchGuard-" + Guid.NewGuid().ToString() + ".old"));
                        watchGuardRenamed = true;
                    }
                    catch(Exception e) 
                    {
                        log.Warn("Failed to stop and rename watchguard.exe. Wait and try again");
                        System.Threading.Thread.Sleep(2000);
                        tries += 1;
                    }
                }
                log.Info("Will now copy and replace the Guardian Service exe file");

                String newExePath = CopyGuardianExe(guardianDir);
                CopyDependencies(guardianDir);
                System.Threading.Thread.Sleep(1000);
                log.Info("Will now install and start the Guardian Service");

                // The new service is installed and started before the new WatchGuard.exe is copied
                // into the Guardian folder.
                ServiceTools.ServiceInstaller.InstallAndStart(ServiceName, ServiceName, newExePath);
                FileInfo watchGuard = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "WatchGuard.exe"));
                watchGuard.CopyTo(Path.Combine(guardianDir.FullName, watchGuard.Name), true);

            }
            catch (Exception e)
            {
                log.Error("Failed to upgrade with exception: " + e);
            }
        }

        private static void UninstallService()
        {
            log.Info("Uninstall Guardian Service...");
            // Stops, waits five seconds, uninstalls and waits twenty seconds more, so an installed
            // service costs at least 25 seconds; a service still present is only logged, not
            // thrown.
            if (ServiceTools.ServiceInstaller.ServiceIsInstalled(ServiceName))
            {

                log.Info("Stopping Guardian Service...");
                ServiceTools.ServiceInstaller.StopService(ServiceName);
                System.Threading.Thread.Sleep(5000);
                log.Info("Uninstalling Guardian Service...");

                ServiceTools.ServiceInstaller.Uninstall(ServiceName);
                System.Threading.Thread.Sleep(20000);

                if (ServiceTools.ServiceInstaller.ServiceIsInstalled(ServiceName))
                {
                    log.Error("Failed to uninstall Guardian Service");
                }
                else
                {
                    log.Info("Successfully uninstalled Guardian Service");
                }
            }
            else
            {
                log.Info("Guardian Service was not found installed on this computer. Will not stop it or uninstall it.");
            }
        }

        private static void UninstallGuardian()
        {
            try
            {
                log.Info("Uninstalling Guardian...");
                // An exception from removing the service reaches the outer catch and skips the
                // directory cleanup.
                UninstallService();
                StopWatchGuard();
                System.Threading.Thread.Sleep(500);
                DirectoryInfo guardianDir = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Guardian"));
                try
                {
                    if (guardianDir.Exists)
                    {
                        log.Info("Deleting guardian directory: " + guardianDir.FullName);
                        bool deleteGuardian = true;
                        // Every file is deleted except those whose extension ends in CMD; if any
                        // of those is present the folder is kept, and subfolders are only removed
                        // with a recursive delete of the whole folder.
                        foreach (var guardianDirFile in guardianDir.GetFiles())
                        {
                            if (guardianDirFile.Extension.ToUpper().EndsWith("CMD"))
                            {
                                //skip the cmd files, these are from the valvavelplayer and we should not care about them
                                deleteGuardian = false;
                                continue;
                            }
                            guardianDirFile.Delete();
                        }
                        if (deleteGuardian)
                        {
                            guardianDir.Delete(true);
                        }
                    }
                    else
                    {
                        log.Error("Could not find Guardian Service directory: " + guardianDir.FullName);
                    }
                }
                catch (Exception e)
                {
                    // The first file that cannot be deleted ends the loop here, leaving it and the
                    // remaining files in place.
                    log.Warn("Failed to remove guardian directory", e);
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to uninstall: " + e);
            }

        }

        private static void StopWatchGuard()
        {
            log.Info("Stopping the WatchGuard...");
            // Each matching process is killed and given up to ten seconds to exit; Process.Kill
            // raises Win32Exception when the process cannot be ended and InvalidOperationException
            // when it has already exited, and both are logged, while any other exception goes to
            // the caller.
            List<Process> proccesses = WatchGuard.Core.WatchGuardConnection.FindProcesses("WatchGuard");
            foreach(var proc in proccesses)
            {
                log.Info("Trying to kill WatchGuard process...");
                try
                {
                    proc.Kill();
                    proc.WaitForExit(10000);
                }
                catch(System.ComponentModel.Win32Exception e)
                {
                    log.Warn("Failed to kill WatchGuard process with exception: " + e);
                }
                catch (System.InvalidOperationException e)
                {
                    log.Warn("Failed to kill WatchGuard process with exception: " + e);
                }
            }
        }

        /// <summary>
        /// This path has no catch of its own, so a failure in copying or installing leaves the
        /// method with the exception.
        /// </summary>
        private static void InstallGuardian()
        {
            log.Info("Installing guardian...");
            StopWatchGuard();
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Guardian"));
            // Create does nothing when the folder already exists, so a rerun reuses it.
            dir.Create();
            String exePath = CopyGuardianExe(dir);
            CopyDependencies(dir);
            FileInfo watchGuard = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "WatchGuard.exe"));
            // WatchGuard.exe is placed in the Guardian folder before the service is installed and
            // started.
            watchGuard.CopyTo(Path.Combine(dir.FullName, watchGuard.Name),true);
            log.Info("Installing Guardian Service and starting it...");
            ServiceTools.ServiceInstaller.InstallAndStart(ServiceName, ServiceName, exePath);
        }
        /// <summary>
        /// The six library files are copied from the installer's folder with overwrite; a file that
        /// fails is logged and the rest are still copied.
        /// </summary>
        private static void CopyDependencies(DirectoryInfo dir)
        {
            List<String> dependencies = new List<String>();
            dependencies.Add("log4net.dll");
            dependencies.Add("LorvoDex.dll");
            dependencies.Add("Quartz.dll");
            dependencies.Add("Common.Logging.dll");
            dependencies.Add("Common.Logging.Core.dll");
            dependencies.Add("GuardianContracts.dll");
            foreach (var dependency in dependencies)
            {
                FileInfo file = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), dependency));
                try
                {
                    file.CopyTo(Path.Combine(dir.FullName, file.Name), true);
                }
                catch (Exception e)
                {
                    log.Warn("Failed to copy critical dependency file " + dependency);
                    log.Warn("", e);
                }
            }
        }
        /// <summary>
        /// Copies the guardian executable with overwrite and returns the destination path for the
        /// service install. If the copy fails, the existing target is renamed, as in "Valvavel
        /// Player Guardian.exe_&lt;guid&gt;.old", and the copy is tried once more; a second failure
        /// is not caught.
        /// </summary>
        private static String CopyGuardianExe(DirectoryInfo dir)
        {
            FileInfo exe = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Valvavel Player Guardian.exe"));
            String destFilePath = Path.Combine(dir.FullName, exe.Name);
            log.Info("Copying exefile from " + exe.FullName + " to " + destFilePath);
            try
            {
                exe.CopyTo(destFilePath, true);
            }
            catch (Exception e)
            {
                log.Warn("Failed to copy exe file, will try to rename the old file");
                FileInfo destFile = new FileInfo(destFilePath);
                destFile.MoveTo(destFilePath + "_" + Guid.NewGuid() + ".old");
                exe.CopyTo(destFilePath, true);
            }
            return destFilePath;
        }
    }
}
