/*
 * Covers the player's start and its exchanges with the central server. This includes creating and
 * filling its config, downloading and cleaning media, and acting on server events. It also covers
 * running offline from caches, taking over a version 8 installation, and running as screen saver.
 * Results are read from the config file, the log, the player's media folder, and the files the
 * server stores under its state folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace Tests.Player
{
    /// <summary>
    /// Every class marked Collection("Player") runs in this one collection with parallel runs off.
    /// Each PlayerRun moves the shared player folder aside, and all runs share the screen and fixed
    /// ports.
    /// </summary>
    [CollectionDefinition("Player", DisableParallelization = true)]
    public class PlayerCollection
    {
    }

    [Collection("Player")]
    public class PlayerStartTests
    {
        /// <summary>
        /// Points into the player's own media folder, not the server's copy under run.Data.
        /// </summary>
        private static string Media(string name)
        {
            return Path.Combine(PlayerRun.Folder, "media", name);
        }

        [Fact]
        public void FirstStartCreatesTheConfigSignsInAndReportsItsStatus()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.StartPlayer();
                // Waits until the server has stored a status file that records when the player was
                // last seen.
                PlayerRun.WaitFor(() => run.State("players", "*.status.xml").Any(f => File.ReadAllText(f).Contains("lastSeen")), "status and last seen on the server");
                XElement server = XElement.Load(Path.Combine(PlayerRun.Folder, "player9.9.config")).Element("ServerConnectionSection");
                // 8090 is the port PlayerRun starts the server on.
                Assert.Contains(server.Elements("add"), a => (string)a.Attribute("name") == "port" && (string)a.Attribute("value") == "8090");
                // Single throws unless exactly one status file exists. Its name without
                // ".status.xml" is the player identifier, which the config must also hold.
                string identifier = Path.GetFileName(run.State("players", "*.status.xml").Single()).Replace(".status.xml", "");
                Assert.Contains("value=\"" + identifier + "\"", run.Config);
            }
        }

        [Fact]
        public void ServerSettingsAndPlaylistAreAppliedAndItsMediaDownloaded()
        {
            // A one-second retry timeout lets the download that fails at first be retried well
            // inside the wait.
            using (PlayerRun run = new PlayerRun(data => data.Element("player").Add(
                new XElement("setting", new XAttribute("name", "Player_DownloadRetryTimeout"), new XAttribute("value", "00:00:01")))))
            {
                // A file booked no more and older than the keep time goes; one the server lacks at first is retried
                Directory.CreateDirectory(Path.Combine(PlayerRun.Folder, "media"));
                File.WriteAllText(Media("old.png"), "old");
                // Dated eight days back and booked by nothing, so the player's cleanup should
                // delete it.
                File.SetLastWriteTime(Media("old.png"), DateTime.Now.AddDays(-8));
                // Books a media item whose file the server does not have yet, so its first
                // download fails.
                run.EditData(data => data.Element("booking").Add(new XElement("item", new XAttribute("media", "late"))));
                // The size of 4 matches the four bytes of "late" written further down.
                run.EditData(data => data.Add(new XElement("media", new XAttribute("identifier", "late"), new XAttribute("file", "media/late.png"),
                    new XAttribute("type", "IMAGE"), new XAttribute("extension", ".png"), new XAttribute("size", "4"))));
                run.StartPlayer();

                PlayerRun.WaitFor(() => File.Exists(Media("blue.png")) && !File.Exists(Media("old.png")), "media downloaded and cleaned");
                // The downloaded file must match the server's file byte for byte.
                Assert.Equal(File.ReadAllBytes(Path.Combine(run.Data, "media", "red.png")), File.ReadAllBytes(Media("red.png")));
                // These values and counts come from the sample data as the server sends it.
                Assert.Contains("name=\"PlayListLookAhead\" value=\"2\"", run.Config);
                Assert.Contains("name=\"Display_Width\" value=\"1280\"", run.Config);
                Assert.Contains("New layout with 3 regions", run.Log);
                Assert.Contains("New playlist with 2 layers", run.Log);
                Assert.True(File.Exists(Path.Combine(PlayerRun.Folder, "confcache", "Playlist.xml")));
                // SavePlayer sends the player back with its system properties
                PlayerRun.WaitFor(() => run.State("players", "*-*.xml").Any(f => File.ReadAllText(f).Contains("TotalCapacity")), "player saved back");

                // Before the server has the file, the failed download must leave nothing behind.
                Assert.False(File.Exists(Media("late.png")));
                File.WriteAllText(Path.Combine(run.Data, "media", "late.png"), "late");
                PlayerRun.WaitFor(() => File.Exists(Media("late.png")), "failed download retried");
            }
        }

        [Fact]
        public void ServerEventsRunTheirActions()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.StartPlayer();
                PlayerRun.WaitFor(() => run.Log.Contains("New playlist with 2 layers"), "playlist");
                run.EditData(data => data.Element("player").SetAttributeValue("name", "Renamed player"));
                PlayerRun.WaitFor(() => run.Config.Contains("value=\"Renamed player\""), "PlayerChanged updates the player");
                // Removing the last booking leaves one layer, and the player logs it as "1
                // layers".
                run.EditData(data => data.Elements("booking").Last().Remove());
                PlayerRun.WaitFor(() => run.Log.Contains("New playlist with 1 layers"), "PlaylistChanged loads the playlist");
                Directory.CreateDirectory(Path.Combine(run.Data, "commands"));
                // An empty file named CreateSnapshot in the commands folder is the command the
                // server passes on.
                File.WriteAllText(Path.Combine(run.Data, "commands", "CreateSnapshot"), "");
                PlayerRun.WaitFor(() => File.Exists(Path.Combine(run.Data, "state", "screenshots.xml")), "screenshot saved");
                // The screenshot must arrive as a non-empty PNG under the server's state.
                Assert.Contains(run.State("media", "*.png"), f => new FileInfo(f).Length > 0);
            }
        }

        [Fact]
        public void WithoutTheServerARestartedPlayerUsesItsCaches()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.StartPlayer();
                PlayerRun.WaitFor(() => File.Exists(Media("blue.png")), "first run online");
                // Both are stopped, so the restart finds no server. The old log stays in place.
                run.StopPlayer();
                run.StopServer();
                // Remembers the log length, so that only lines written after the restart are
                // searched.
                int before = run.Log.Length;
                run.StartPlayer();
                PlayerRun.WaitFor(() => run.Log.Substring(before).Contains("New playlist with 2 layers"), "playlist from the cache");
                string log = run.Log.Substring(before);
                Assert.Contains("Server localhost is not reachable", log);
                Assert.Contains("New layout with 3 regions", log);
                // Brings the server back before Dispose stops it.
                run.StartServer();
            }
        }

        /// <summary>
        /// The client section written into the old config. Bindings b and f both use
        /// basicHttpBinding, but f streams transfers and only the file endpoint uses it.
        /// </summary>
        private const string Endpoints = "<system.serviceModel><bindings><basicHttpBinding><binding name=\"b\" /><binding name=\"f\" transferMode=\"Streamed\" /></basicHttpBinding></bindings><client>" +
            "<endpoint address=\"http://localhost/CoreServices\" binding=\"basicHttpBinding\" bindingConfiguration=\"b\" contract=\"LorvoDex.Services.ICoreServices\" />" +
            "<endpoint address=\"http://localhost/PlayerServices\" binding=\"basicHttpBinding\" bindingConfiguration=\"b\" contract=\"LorvoDex.Services.IPlayerServices\" />" +
            "<endpoint address=\"http://localhost/FileServices\" binding=\"basicHttpBinding\" bindingConfiguration=\"f\" contract=\"LorvoDex.Services.IFileServices\" />" +
            "</client></system.serviceModel>\n";

        [Fact]
        public void AVersion8InstallationIsTakenOver()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // The old installation sits in its own folder beside the current player folder.
                string old = Path.Combine(PlayerRun.Company, "Valvavel Player 8");
                Directory.CreateDirectory(old);
                // Written with a byte order mark, as Windows programs do
                File.WriteAllText(Path.Combine(old, "player.config"),
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <configSections>\n" +
                    "    <section name=\"ServerSection\" type=\"SS7Utils.Configuration.ServerSection, SS7Utils, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null\" />\n" +
                    "    <section name=\"PlayerSection\" type=\"Player.src.Configuration.PlayerSettings, Player\" />\n  </configSections>\n" +
                    "  <ServerSection>\n    <add name=\"Host\" value=\"localhost\" />\n    <add name=\"port\" value=\"8090\" />\n  </ServerSection>\n" +
                    "  <PlayerSection>\n    <add name=\"Player_Identifier\" value=\"player-8\" />\n  </PlayerSection>\n" + Endpoints + "</configuration>\n", new UTF8Encoding(true));
                // A monitor script in the old folder. The takeover is expected to copy it into the
                // current folder.
                File.WriteAllText(Path.Combine(old, "MonitorOFF.cmd"), "echo off");
                run.StartPlayer();
                // The player registers under the identifier from the old config, not a new one.
                PlayerRun.WaitFor(() => run.State("players", "player-8.xml").Length == 1, "the old player registers");
                // The new config must use the current section type in place of the old
                // ServerSection.
                Assert.Contains("SolriTro.Configuration.ServerConnectionSection", run.Config);
                Assert.True(File.Exists(Path.Combine(PlayerRun.Folder, "MonitorOFF.cmd")));
            }
        }

        [Fact]
        public void AsScreenSaverThePlayerCallsNoGuardian()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // "/s" starts the player in screen saver mode.
                run.StartPlayer("/s");
                PlayerRun.WaitFor(() => run.Log.Contains("New playlist with 2 layers") && run.State("players", "*.status.xml").Length == 1, "the player runs");
                Assert.Contains("as screen saver", run.Log);
                // In this mode the log names neither the guardian nor WatchGuard.
                Assert.DoesNotContain("PlayerGuardian", run.Log);
                Assert.DoesNotContain("WatchGuard", run.Log);
            }
        }
    }
}
