/*
 * WatchGuard, started by the player from the player's Guardian folder: it runs in the user's session
 * until StopWatchGuard, logging to the guardian's log.config beside it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using log4net.Config;

namespace WatchGuard
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.config")));
            using (new WatchGuardServices())
            {
                Application.Run();
            }
            // WCF's listener threads would keep the process alive
            Environment.Exit(0);
        }
    }
}
