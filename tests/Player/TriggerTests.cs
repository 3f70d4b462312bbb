/*
 * Tests triggers through the player's trigger service. That service answers HTTP GET requests on
 * port 8091 with text that the tests search. One test uses the watchdog class directly. The others
 * start a PlayerRun and drive triggers by service calls, simulated key input, or by stopping the
 * server. They also check the monitor scripts of the screensaver module and that triggers survive
 * in the cache. Assertions read the screen through PlaybackTests.ColourAt, the player log, and the
 * service's replies.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Tests.Player
{
    [Collection("Player")]
    public class TriggerTests
    {
        /// <summary>
        /// Returns the reply body as text. WebClient throws WebException when the service is not
        /// listening.
        /// </summary>
        private static string Get(string query)
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString("http://localhost:8091/trigger/" + query);
            }
        }

        private static bool Triggered(string name)
        {
            try
            {
                // Matches only when IsTriggered directly precedes a KeyMapping that starts with
                // the name, with no whitespace between. The name is a prefix, so "d" would also
                // match a mapping "dx".
                return Get("GetTriggers").Contains("<IsTriggered>true</IsTriggered><KeyMapping>" + name);
            }
            catch (WebException)
            {
                return false;
            }
        }

        private static XElement Trigger(int id, string name, string key)
        {
            return new XElement("trigger", new XAttribute("id", id), new XAttribute("name", name), new XAttribute("key", key));
        }

        [Fact]
        public void AWatchdogMadeWithoutAnIntervalRestarts()
        {
            // global:: keeps the name from being looked up inside the Tests namespaces first.
            using (global::TouchTrigger.WatchdogTimer watchdog = new global::TouchTrigger.WatchdogTimer())
            {
                double interval = watchdog.Interval;
                // Restarting a watchdog made without an interval must leave its interval
                // unchanged.
                watchdog.Restart();
                Assert.Equal(interval, watchdog.Interval);
            }
        }

        [Fact]
        public void TheTriggerServiceShowsAndHidesATriggerLayer()
        {
            using (PlayerRun run = new PlayerRun(data =>
            {
                // A 25% square at the top left, drawn above the other layers at z 5. It shows only
                // while trigger 1 is active.
                data.Element("player").Element("screen").Add(new XElement("layer", new XAttribute("id", 3), new XAttribute("name", "Door"), new XAttribute("x", 0),
                    new XAttribute("y", 0), new XAttribute("width", "25%"), new XAttribute("height", "25%"), new XAttribute("z", 5),
                    new XAttribute("trigger", 1), new XAttribute("triggerAction", "Show")));
                data.Add(new XElement("booking", new XAttribute("id", 3), new XAttribute("layer", 3), new XElement("item", new XAttribute("media", "blue"))));
            }))
            {
                // Counts the play lines of the Door layer, whose id is 3.
                Func<int> doorPlays = () => Regex.Matches(run.Log, @"Door\(3\) Play ").Count;
                run.StartPlayer();
                // Pixel 100, 100 lies both in the left region and in the trigger layer, so blue
                // there means the layer is shown.
                PlayerRun.WaitFor(() => PlaybackTests.ColourAt(100, 100) == "red" || PlaybackTests.ColourAt(100, 100) == "green", "the left region", 60);
                Thread.Sleep(2000);
                // After two seconds the untriggered layer has still played nothing.
                Assert.Equal(0, doorPlays());
                Assert.Contains("<Name>Door</Name>", Get("GetTriggers"));
                // Sets the trigger by name. Clearing it further down goes by its id, 1, which is
                // the layer's trigger attribute.
                Assert.Contains("true", Get("SetTriggerStatus?name=Door&isTriggered=true"));
                PlayerRun.WaitFor(() => PlaybackTests.ColourAt(100, 100) == "blue", "the trigger layer shown");
                Assert.Contains("true", Get("SetTriggerStatusById?id=1&isTriggered=false"));
                PlayerRun.WaitFor(() => PlaybackTests.ColourAt(100, 100) != "blue", "the trigger layer hidden");
                int plays = doorPlays();
                // Once hidden, the layer must stop playing: its play count stays the same across
                // two seconds.
                Thread.Sleep(2000);
                Assert.Equal(plays, doorPlays());
            }
        }

        [Fact]
        public void KeysAndTheServerConnectionFireTheirTriggers()
        {
            // Adds a trigger mapped to the OFFLINE key, which the player sets while the server
            // cannot be reached.
            using (PlayerRun run = new PlayerRun(data => data.Add(Trigger(2, "Offline", "OFFLINE"))))
            {
                run.StartPlayer();
                PlayerRun.WaitFor(() => run.Log.Contains("Trigger mappings updated"), "the mappings reach TouchTrigger", 60);
                // Holds the d key for 0.3 seconds through xdotool.
                PlayerRun.Input("keydown d sleep 0.3 keyup d");
                PlayerRun.WaitFor(() => Triggered("d"), "the key's trigger");
                run.StopServer();
                PlayerRun.WaitFor(() => Triggered("OFFLINE"), "OFFLINE without the server", 60);
                run.StartServer();
                // With the server back, OFFLINE must be cleared again.
                PlayerRun.WaitFor(() => !Triggered("OFFLINE"), "OFFLINE cleared with the server back", 60);
            }
        }

        [Fact]
        public void TheScreensaverModuleRunsItsScripts()
        {
            using (PlayerRun run = new PlayerRun(data => data.Element("player").Add(
                new XElement("setting", new XAttribute("name", "Display_Inactive_PowerOff"), new XAttribute("value", "2")))))
            {
                string monitor = Path.Combine(run.Data, "monitor.txt");
                // Each script appends a word to monitor.txt when run, so the file records the
                // order of the calls.
                File.WriteAllText(Path.Combine(PlayerRun.Folder, "MonitorOFF.cmd"), "echo off >> \"" + monitor + "\"\n");
                File.WriteAllText(Path.Combine(PlayerRun.Folder, "MonitorON.cmd"), "echo on >> \"" + monitor + "\"\n");
                run.StartPlayer();
                PlayerRun.WaitFor(() => File.Exists(monitor) && File.ReadAllText(monitor).Contains("off"), "MonitorOFF with the screen saver", 60);
                // Counts play lines in every region.
                Func<int> plays = () => Regex.Matches(run.Log, @"\) Play \S+ in viewer").Count;
                // Waits a second for plays already under way to log. After that, no new play may
                // start while the screen is off.
                Thread.Sleep(1000);
                int before = plays();
                Thread.Sleep(2000);
                Assert.Equal(before, plays());
                PlayerRun.Input("mousemove_relative 5 5");
                // "off" followed by "on" shows that the scripts ran in that order.
                PlayerRun.WaitFor(() => File.ReadAllText(monitor).Contains("off\non"), "MonitorON after input");
                PlayerRun.WaitFor(() => plays() > before, "the regions play again");
                // The X server keeps the two seconds: the next test's screen would go blank before its player sets its own
                global::Player.src.Utils.ScreenSaver.SetScreenSaverTimeout(0);
            }
        }

        [Fact]
        public void TriggersChangedOnTheServerReachThePlayerAndItsCache()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.StartPlayer();
                // "Door" is the trigger name in the server's sample data.
                PlayerRun.WaitFor(() => run.Log.Contains("Triggers: Door"), "the server's triggers", 60);
                run.EditData(data => data.Element("trigger").SetAttributeValue("name", "Gate"));
                PlayerRun.WaitFor(() => run.Log.Contains("Triggers: Gate"), "TriggerChanged");
                run.StopPlayer();
                run.StopServer();
                run.StartPlayer();
                // Right after the restart the service may not be listening yet, so a WebException
                // counts as not yet.
                PlayerRun.WaitFor(() => { try { return Get("GetTriggers").Contains("<Name>Gate</Name>"); } catch (WebException) { return false; } }, "the cached triggers offline", 60);
                // Brings the server back before Dispose stops it.
                run.StartServer();
            }
        }
    }
}
