using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using CentralServer;
using Xunit;

namespace Tests.Player
{
    /// <summary>
    /// Runs Player.exe as a user would, against the stand-in central server hosted here on the port the
    /// player's default config names, with a copy of its sample data and a fresh player data folder.
    /// An existing player data folder is moved aside and brought back.
    /// </summary>
    public class PlayerRun : IDisposable
    {
        public static readonly string Company = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Valvavel AB");
        public static readonly string Folder = Path.Combine(Company, "Valvavel Player");
        private static readonly string Backup = Company + ".tests-backup";
        private static readonly string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..");
        private static readonly string Sample = Path.Combine(Root, "stubs", "CentralServer", "sample");
        // The player's folder as the build lays it out, with its plug-ins, modules and viewers
        public static readonly string Installed = Path.GetFullPath(Path.Combine(Root, "Player", "bin", "Debug"));

        public readonly string Data = Path.Combine(Path.GetTempPath(), "central-" + Guid.NewGuid());
        private CentralServerHost server;
        private Process player;

        public PlayerRun(Action<XElement> editData = null)
        {
            // A backup left by a run that died is kept; the folder beside it is that run's
            if (Directory.Exists(Company) && Directory.Exists(Backup))
            {
                Directory.Delete(Company, true);
            }
            else if (Directory.Exists(Company))
            {
                Directory.Move(Company, Backup);
            }
            Directory.CreateDirectory(Folder);
            foreach (string file in Directory.GetFiles(Sample, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Data, file.Substring(Sample.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            XElement central = XElement.Load(Path.Combine(Data, "central.xml"));
            editData?.Invoke(central);
            central.Save(Path.Combine(Data, "central.xml"));
            StartServer();
        }

        public void StartServer()
        {
            server = new CentralServerHost();
            server.Start(Data, 8090);
        }

        public void StopServer()
        {
            server.Stop();
        }

        public void EditData(Action<XElement> edit)
        {
            XElement central = XElement.Load(Path.Combine(Data, "central.xml"));
            edit(central);
            central.Save(Path.Combine(Data, "central.xml"));
        }

        /// <summary>
        /// Replaces the bookings with one on the left layer holding the media, each "TYPE|file|name[|extension]"
        /// (the file under media/, its name without extension the identifier)
        /// </summary>
        public static void BookLeft(XElement data, int duration, params string[] media)
        {
            data.Elements("booking").Remove();
            XElement booking = new XElement("booking", new XAttribute("id", 1), new XAttribute("layer", 1), new XAttribute("duration", duration));
            foreach (string[] m in media.Select(a => a.Split('|')))
            {
                data.Add(new XElement("media", new XAttribute("identifier", Path.GetFileNameWithoutExtension(m[1])), new XAttribute("name", m[2]),
                    new XAttribute("file", "media/" + m[1]), new XAttribute("type", m[0]), m.Length > 3 ? new XAttribute("extension", m[3]) : null));
                booking.Add(new XElement("item", new XAttribute("media", Path.GetFileNameWithoutExtension(m[1]))));
            }
            data.Add(booking);
        }

        public void StartPlayer(string args = "")
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Installed, "Player.exe") + "\" " + args);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // The stand-in cmd.exe for the Screensaver module's scripts
            start.EnvironmentVariables["PATH"] = Path.GetFullPath(Path.Combine(Root, "stubs", "cmd")) + ":" + start.EnvironmentVariables["PATH"];
            // Input, so that the X screen saver starts counting anew
            Input("mousemove_relative 1 1");
            player = Process.Start(start);
            player.OutputDataReceived += (s, e) => { };
            player.BeginOutputReadLine();
        }

        public static void Input(string xdotool)
        {
            Process.Start("xdotool", xdotool).WaitForExit();
        }

        public void StopPlayer()
        {
            if (player != null && !player.HasExited)
            {
                player.Kill();
                // Its viewers and WatchGuard hold its output open: only its exit is awaited
                player.WaitForExit(10000);
                // and its viewers, which would otherwise linger on the screen for a while
                Process.Start("pkill", "-9 -f " + Path.Combine(Installed, "Viewers")).WaitForExit();
            }
        }

        public string Log
        {
            get
            {
                string file = Path.Combine(Folder, "logs", "player.log");
                if (!File.Exists(file))
                {
                    return "";
                }
                using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>The times the log says the media started playing</summary>
        public DateTime[] Plays(string media)
        {
            return Regex.Matches(Log, @"^(\S+ \S+) .* Play " + Regex.Escape(media) + @" in viewer \d+", RegexOptions.Multiline).Cast<Match>()
                .Select(m => DateTime.Parse(m.Groups[1].Value.Replace(',', '.'))).ToArray();
        }

        /// <summary>Stops the player, replaces text in its config (pairs of from, to) and starts it again with a new log</summary>
        public void Reconfigure(params string[] replace)
        {
            StopPlayer();
            string config = Path.Combine(Folder, "player9.9.config");
            for (int i = 0; i < replace.Length; i += 2)
            {
                File.WriteAllText(config, File.ReadAllText(config).Replace(replace[i], replace[i + 1]));
            }
            File.Delete(Path.Combine(Folder, "logs", "player.log"));
            StartPlayer();
        }

        public string Config
        {
            get { return File.ReadAllText(Path.Combine(Folder, "player9.9.config")); }
        }

        /// <summary>
        /// The files the server stored under state/ that match the pattern
        /// </summary>
        public string[] State(string folder, string pattern)
        {
            string path = Path.Combine(Data, "state", folder);
            return Directory.Exists(path) ? Directory.GetFiles(path, pattern) : new string[0];
        }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 40)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < until)
            {
                Thread.Sleep(250);
            }
            Assert.True(condition(), "Timed out waiting for: " + what);
        }

        public void Dispose()
        {
            // The WatchGuard the player started first, so that it starts no player again, then a player it started
            Process.Start("pkill", "-9 -f " + Path.Combine(Installed, "Guardian")).WaitForExit();
            StopPlayer();
            Process.Start("pkill", "-9 -f " + Path.Combine(Installed, "Player.exe")).WaitForExit();
            StopServer();
            Directory.Delete(Company, true);
            if (Directory.Exists(Backup))
            {
                Directory.Move(Backup, Company);
            }
            Directory.Delete(Data, true);
        }
    }
}
