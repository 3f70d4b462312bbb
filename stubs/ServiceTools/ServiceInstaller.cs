/*
 * Stand-in for ServiceTools.ServiceInstaller, the installer's helper over the Windows service control
 * manager (advapi32), which Linux has not. A service is installed while <temp>/<name>.service holds
 * its executable's path; it runs under mono-service with the lock file <temp>/<name>.lock, which
 * holds its pid, and stops on SIGTERM.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ServiceTools
{
    public static class ServiceInstaller
    {
        private static string Registration(string serviceName)
        {
            return Path.Combine(Path.GetTempPath(), serviceName + ".service");
        }

        private static string Lock(string serviceName)
        {
            return Path.Combine(Path.GetTempPath(), serviceName + ".lock");
        }

        public static bool ServiceIsInstalled(string serviceName)
        {
            return File.Exists(Registration(serviceName));
        }

        public static void InstallAndStart(string serviceName, string displayName, string fileName)
        {
            File.WriteAllText(Registration(serviceName), fileName);
            string monoService = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "mono-service.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"-l:{1}\" \"-d:{2}\" \"{3}\"",
                monoService, Lock(serviceName), Path.GetDirectoryName(fileName), fileName));
            start.UseShellExecute = false;
            Process.Start(start);
        }

        public static void StopService(string serviceName)
        {
            if (File.Exists(Lock(serviceName)))
            {
                Process.Start("kill", "-TERM " + File.ReadAllText(Lock(serviceName)).Trim()).WaitForExit();
                // mono-service removes its lock file when the service has stopped
                while (File.Exists(Lock(serviceName)))
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public static void Uninstall(string serviceName)
        {
            File.Delete(Registration(serviceName));
        }
    }
}
