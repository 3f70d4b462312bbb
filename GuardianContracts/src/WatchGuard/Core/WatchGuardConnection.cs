/*
 * Finds or launches the WatchGuard process and keeps one cached WCF channel to it over basic HTTP.
 * StartWatchGuardIfNotRunning asks FindProcesses whether WatchGuard runs, and starts
 * Guardian/WatchGuard.exe next to this assembly if it does not. PlayerWatchGuardServicesInstance
 * probes each port in PortNumbers in order, keeps the first channel it builds and throws if none
 * works. The Faulted handler clears that channel, so the next access probes the ports again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using log4net;
using WatchGuard.Contract;
using System.IO;
using System.Threading;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace WatchGuard.Core
{
    public class WatchGuardConnection
    {
        protected static ILog log = LogManager.GetLogger(typeof(WatchGuardConnection));

        private static IPlayerWatchGuardServices _playerWatchGuardServicesInstance = null;


        private WatchGuardConnection()
        {
        }

        /// <summary>
        /// Ports are tried in list order and the first that accepts a TCP connection wins. For
        /// example, if nothing listens on 80 but 34890 answers, 34890 is used.
        /// </summary>
        public static List<int> PortNumbers = new List<int>() { 80, 34890, 34892, 34895, 34900 };

        public static void StartWatchGuardIfNotRunning()
        {
            try
            {
                bool exist = false;

                try
                {
                    // If the lookup fails, exist stays false and WatchGuard is started.
                    exist = FindProcesses("WatchGuard").Count > 0;
                }
                catch { }

                if (!exist)
                {
                    // The path is the directory of the executing assembly plus Guardian and
                    // WatchGuard.exe.
                    string watchGuardFullPath = Path.Combine(
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                        Path.Combine("Guardian", "WatchGuard.exe"));
                    log.Info("Starting WatchGuard: " + watchGuardFullPath);

                    Process.Start(watchGuardFullPath);

                    //Wait a bit as it might take a while for service to come real
                    Thread.Sleep(500);
                }
                else
                {
                    log.Debug("WatchGuard is already running");
                }
               
            }
            catch (Exception ex)
            {
                // Any failure, including a failed Process.Start, is only logged; callers get no
                // exception.
                log.Warn("Failed to check if watchguard is running with exception: " + ex.ToString());
            }
        }


        /// <summary>
        /// The running processes of the program name. A managed exe started by mono is named after mono, so
        /// there its command line is matched.
        /// </summary>
        public static List<Process> FindProcesses(string name)
        {
            // Direct name matches come first; the loop below adds processes hosted by mono.
            List<Process> found = new List<Process>(Process.GetProcessesByName(name));
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    // The /proc/<pid>/cmdline file holds NUL-separated arguments, and a mono
                    // process matches if any argument's file name equals name plus ".exe". Errors
                    // such as a missing /proc or an exited process are swallowed, so one bad
                    // process cannot stop the scan.
                    if (process.ProcessName.StartsWith("mono") &&
                        Array.Exists(File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0'), a => Path.GetFileName(a) == name + ".exe"))
                    {
                        found.Add(process);
                    }
                }
                catch { }
            }
            return found;
        }

        public static IPlayerWatchGuardServices PlayerWatchGuardServicesInstance 
        {
            get
            {
                if (_playerWatchGuardServicesInstance == null)
                {
                    foreach (var port in PortNumbers)
                    {
                        try
                        {
                            var remoteAddress = "http://localhost:" + port + "/PlayerWatchGuard";
                            log.Info("Trying to connect to " + remoteAddress);
                            // Opening the factory and creating the channel do not reach WatchGuard: a port that it
                            // does not listen on fails here, and the next one is tried
                            new TcpClient("localhost", port).Close();
                            // Uses BasicHttpBinding with its default settings, unlike the
                            // size-tuned bindings of the guardian connection.
                            BasicHttpBinding binding = new BasicHttpBinding();
                            ChannelFactory<IPlayerWatchGuardServices> serviceProxy =
                                new ChannelFactory<IPlayerWatchGuardServices>(binding, new EndpointAddress(remoteAddress));
                            serviceProxy.Open();
                            _playerWatchGuardServicesInstance = serviceProxy.CreateChannel();
                            ((ICommunicationObject)_playerWatchGuardServicesInstance).Faulted += serviceProxy_Faulted;
                            log.Info("Connection succeeded at " + remoteAddress);
                            // Stop at the first reachable port; the field is now set, so the check
                            // below passes.
                            break;
                        }
                        catch (Exception ex)
                        {
                            // A failure on one port is logged at Debug, and the loop moves on to
                            // the next port.
                            log.Debug("Failed to connect with exception: " + ex.ToString());
                        }
                    }

                    if (_playerWatchGuardServicesInstance == null)
                    {
                        throw new Exception("Failed to connect to remote address");
                    }
                }

                return _playerWatchGuardServicesInstance;
            }
        }


        static void serviceProxy_Faulted(object sender, EventArgs e)
        {
            log.Warn("Connection failed: " + e.ToString());
            log.Info("Will remove this faulting connection.");
            _playerWatchGuardServicesInstance = null;
        }
    }
}
