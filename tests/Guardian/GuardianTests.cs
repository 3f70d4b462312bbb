using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using GuardianService.Core;
using Tests.Player;
using WatchGuard.Core;
using Xunit;

namespace Tests.Guardian
{
    /// <summary>
    /// Runs the guardian core here, on the address the player reaches, with the operating system's
    /// programs taken from their stand-ins, against Player.exe and the WatchGuard it starts.
    /// </summary>
    [Collection("Player")]
    public class GuardianTests : IDisposable
    {
        /// <summary>
        /// Three folders up from the test binaries, then stubs/OsPrograms.
        /// </summary>
        private static readonly string OsPrograms = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "stubs", "OsPrograms"));
        /// <summary>
        /// Read by Called, which expects one call per line, starting with the program's name.
        /// </summary>
        private static readonly string Calls = Path.Combine(OsPrograms, "calls.log");

        private readonly GuardianCore core = new GuardianCore();
        private PlayerRun run;

        public GuardianTests()
        {
            Environment.SetEnvironmentVariable("PATH", OsPrograms + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // Cleared so that a call logged by an earlier test cannot satisfy Called in this one;
            // File.Delete does nothing when the file is absent.
            File.Delete(Calls);
            // The core must be serving before StartPlayer, which waits for the player's log to
            // report reaching the guardian's address.
            core.Start();
        }

        private void StartPlayer(params XElement[] settings)
        {
            // The callback adds the given setting elements to the player element of the player's
            // data before it starts.
            run = new PlayerRun(data => data.Element("player").Add(settings));
            run.StartPlayer();
            PlayerRun.WaitFor(() => run.Log.Contains("Connection succeeded at " + GuardianConnection.RemoteAddress), "the player reaching the guardian");
        }

        private static XElement Setting(string name, string value)
        {
            return new XElement("setting", new XAttribute("name", name), new XAttribute("value", value));
        }

        private static int[] Players()
        {
            return WatchGuardConnection.FindProcesses("Player").Select(p => p.Id).ToArray();
        }

        /// <summary>
        /// Creates the commands folder on first use and drops an empty file named after the server
        /// event that the test raises.
        /// </summary>
        private void Command(string name)
        {
            Directory.CreateDirectory(Path.Combine(run.Data, "commands"));
            File.WriteAllText(Path.Combine(run.Data, "commands", name), "");
        }

        /// <summary>
        /// Polls until the log mentions the program, then returns the first line starting with it,
        /// arguments included, so that the test can compare the whole command line.
        /// </summary>
        private static string Called(string program)
        {
            PlayerRun.WaitFor(() => File.Exists(Calls) && File.ReadAllText(Calls).Contains(program), program + " called");
            return File.ReadAllLines(Calls).First(l => l.StartsWith(program));
        }

        [Fact]
        public void TheCronScheduleFromThePlayersSettingsRestartsItThroughWatchGuard()
        {
            // Cron with a seconds field: 0/20 fires at seconds 0, 20 and 40 of each minute, so a
            // restart should come well inside the wait below.
            StartPlayer(Setting("RestartPlayerCronJob", "0/20 * * * * ?"), Setting("CronJobTimeRange", "00:00:00"));
            int[] first = Players();
            // Passes only when exactly one Player runs and its id was not there at first, so the
            // old player still running, or running beside a new one, keeps it waiting.
            PlayerRun.WaitFor(() => Players().Length == 1 && !first.Contains(Players()[0]), "the player restarted by WatchGuard", 60);
        }

        [Fact]
        public void AKilledPlayerIsStartedAgain()
        {
            // Static, so it is set back to two minutes in Dispose.
            GuardianCore.PlayerTimeout = TimeSpan.FromSeconds(15);
            StartPlayer();
            PlayerRun.WaitFor(() => WatchGuardConnection.FindProcesses("WatchGuard").Count == 1, "WatchGuard started by the player");
            run.StopPlayer();
            PlayerRun.WaitFor(() => Players().Length == 1, "the player started again", 60);
        }

        [Theory]
        [InlineData("ComputerRestart", "shutdown.exe /r /t 0")]
        [InlineData("ComputerShutdown", "shutdown.exe /s /t 0")]
        public void ComputerEventsReachTheOperatingSystem(string serverEvent, string call)
        {
            StartPlayer();
            Command(serverEvent);
            Assert.Equal(call, Called("shutdown.exe"));
        }

        [Fact]
        public void AnUpgradeWithoutAVersionCanBeRetriedAndThenInstallsTheDownloadedPackage()
        {
            StartPlayer(Setting("UpgradeAcceptTime", "00:00:00"));
            // the setting takes effect from the player's next start
            run.StopPlayer();
            run.StartPlayer();
            Command("PlayerUpgrade");
            // The data holds no version element yet, so this first upgrade must fail in a way that
            // lets it be sent again.
            PlayerRun.WaitFor(() => run.Log.Contains("got no player version"), "the upgrade without a version");
            // The version's media attribute names red, and the package handed to msiexec must be
            // that media file, byte for byte.
            run.EditData(data => data.Add(new XElement("version", new XAttribute("version", "9.9.1"), new XAttribute("media", "red"))));
            Command("PlayerUpgrade");
            // Strips the /i prefix and the /qn suffix to leave the package path.
            string msi = Called("msiexec.exe").Replace("msiexec.exe /i ", "").Replace(" /qn", "");
            Assert.Equal(File.ReadAllBytes(Path.Combine(run.Data, "media", "red.png")), File.ReadAllBytes(msi));
        }

        [Fact]
        public void WatchGuardIsReachedOnTheNextPortWhenItCannotServeTheFirst()
        {
            using (Socket first = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                // bound and not listening: WatchGuard cannot serve on the first port, and nothing answers there
                first.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                // The first entry of PortNumbers is held until the using block ends.
                first.Bind(new IPEndPoint(IPAddress.Any, WatchGuardConnection.PortNumbers[0]));
                Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(PlayerRun.Installed, "Guardian", "WatchGuard.exe") + "\"") { UseShellExecute = false });
                // HideBlankScreen throws while nothing answers; the first call that returns shows
                // that WatchGuard is serving on another port.
                PlayerRun.WaitFor(() => { try { WatchGuardConnection.PlayerWatchGuardServicesInstance.HideBlankScreen(); return true; } catch { return false; } }, "WatchGuard reached");
            }
        }

        public void Dispose()
        {
            foreach (string name in new[] { "WatchGuard", "Player", "ImageViewer" })
            {
                // Each process is waited for, so the next test starts with none left.
                foreach (Process process in WatchGuardConnection.FindProcesses(name))
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }
            core.Stop();
            GuardianCore.PlayerTimeout = TimeSpan.FromMinutes(2);
            GuardianConnection.Clear();
            // run stays null in tests that never start the player, such as the port test.
            run?.Dispose();
        }
    }

    /// <summary>
    /// Runs GuardianInstaller.exe as a user would, from a copy of its folder (the player's folder).
    /// </summary>
    [Collection("Player")]
    public class GuardianInstallerTests : IDisposable
    {
        private const string Service = "Valvavel Player Guardian";
        private static readonly string Built = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "GuardianInstaller", "bin", "Debug"));
        /// <summary>
        /// Serving returns its text, which the tests compare as the running guardian's identity.
        /// </summary>
        private static readonly string Lock = Path.Combine(Path.GetTempPath(), Service + ".lock");

        /// <summary>
        /// A fresh folder per test, deleted in Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid());
        private string Guardian => Path.Combine(folder, "Guardian");

        public GuardianInstallerTests()
        {
            Directory.CreateDirectory(folder);
            // Top-level files only, because GetFiles does not recurse; the installer makes the
            // Guardian subfolder itself.
            foreach (string file in Directory.GetFiles(Built))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
        }

        private void Install(string args = "")
        {
            // Waits for the installer to exit, so its work is done before anything is checked.
            Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "GuardianInstaller.exe") + "\" " + args) { UseShellExecute = false }).WaitForExit();
        }

        private static string Serving()
        {
            GuardianConnection.Clear();
            // KeepAlive is retried until a call returns; only then is the lock file read.
            PlayerRun.WaitFor(() => { try { GuardianConnection.PlayerGuardianServicesInstance.KeepAlive(); return true; } catch { return false; } }, "the guardian serving");
            return File.ReadAllText(Lock);
        }

        [Fact]
        public void InstallsAndStartsTheGuardianOnce()
        {
            Install();
            string pid = Serving();
            Assert.True(File.Exists(Path.Combine(Guardian, "WatchGuard.exe")) && File.Exists(Path.Combine(Guardian, "Common.Logging.Core.dll")));
            Install();
            // A second install with a guardian already running leaves it alone: the lock text is
            // unchanged.
            Assert.Equal(pid, Serving());
        }

        [Fact]
        public void UpgradeReplacesTheRunningGuardian()
        {
            Install();
            string pid = Serving();
            // With /s the running guardian is replaced: the lock text changes and exactly one
            // WatchGuard-*.old file remains.
            Install("/s");
            Assert.NotEqual(pid, Serving());
            Assert.Single(Directory.GetFiles(Guardian, "WatchGuard-*.old"));
        }

        [Fact]
        public void UninstallStopsGuardianAndWatchGuardAndKeepsThePlayersCmdFiles()
        {
            Install();
            Serving();
            // A .cmd file of the player's; uninstall must leave it as the folder's only file.
            File.WriteAllText(Path.Combine(Guardian, "MonitorON.cmd"), "");
            Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Guardian, "WatchGuard.exe") + "\"") { UseShellExecute = false });
            PlayerRun.WaitFor(() => WatchGuardConnection.FindProcesses("WatchGuard").Count == 1, "WatchGuard running");
            Install("/u");
            Assert.False(File.Exists(Lock) || ServiceTools.ServiceInstaller.ServiceIsInstalled(Service));
            Assert.Empty(WatchGuardConnection.FindProcesses("WatchGuard"));
            Assert.Equal(new[] { "MonitorON.cmd" }, Directory.GetFiles(Guardian).Select(Path.GetFileName));
        }

        [Fact]
        public void WithoutTheirLogConfigTheConsoleGuardianStopsAndTheInstallerInstallsIt()
        {
            // a folder in its place: the log configuration can be neither written nor read
            Directory.CreateDirectory(Path.Combine(folder, "log.config"));
            // /c runs the guardian as a console program; stdin is redirected so that the test can
            // close it.
            Process guardian = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(folder, Service + ".exe") + "\" /c") { UseShellExecute = false, RedirectStandardInput = true });
            // no key to wait for: console mode stops at once
            guardian.StandardInput.Close();
            // Sixty seconds at most, exit code 0: without its log configuration the guardian stops
            // cleanly instead of hanging.
            Assert.True(guardian.WaitForExit(60000));
            Assert.Equal(0, guardian.ExitCode);
            Install();
            Serving();
        }

        public void Dispose()
        {
            foreach (Process process in WatchGuardConnection.FindProcesses("WatchGuard"))
            {
                process.Kill();
                process.WaitForExit();
            }
            ServiceTools.ServiceInstaller.StopService(Service);
            ServiceTools.ServiceInstaller.Uninstall(Service);
            GuardianConnection.Clear();
            Directory.Delete(folder, true);
        }
    }
}
