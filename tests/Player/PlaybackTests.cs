/*
 * Checks what Player.exe shows in two ways: by sampling single screen pixels, and by reading
 * viewer process ids from its log. Each test opens a PlayerRun, which copies the sample data and
 * hosts the server. It then starts the player and polls with PlayerRun.WaitFor until the screen or
 * the log reaches the expected state. TriggerTests also uses ColourAt, so its thresholds decide
 * results in both classes. The left region is sampled near x 320 and the right near x 960, both at
 * y 360.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Tests.Player
{
    /// <summary>
    /// The sample bookings played by Player.exe, read off the screen: red and green alternate on the
    /// left half, blue shows on the right.
    /// </summary>
    [Collection("Player")]
    public class PlaybackTests
    {
        /// <summary>
        /// Copies one screen pixel into a 1x1 bitmap and names its colour. The tests run in order,
        /// so R 200, G 50, B 200 gives "red" before blue is ever checked.
        /// </summary>
        internal static string ColourAt(int x, int y)
        {
            using (Bitmap pixel = new Bitmap(1, 1))
            using (Graphics screen = Graphics.FromImage(pixel))
            {
                screen.CopyFromScreen(x, y, 0, 0, pixel.Size);
                Color c = pixel.GetPixel(0, 0);
                // A pixel is "black" only when its channels sum below 60. For example 20, 20, 19
                // sums to 59 and is black, while a grey of 120, 120, 120 falls through to "other".
                return c.R > 150 && c.G < 100 ? "red" : c.G > 150 && c.R < 100 ? "green" : c.B > 150 && c.R < 100 ? "blue" : c.R + c.G + c.B < 60 ? "black" : "other";
            }
        }

        /// <summary>
        /// Returns the viewer number from the last matching log line, or 0 if blue has not played
        /// yet. The last line is used because a replacement viewer logs a new one. The region and
        /// media text go into the pattern unescaped.
        /// </summary>
        private static int ViewerOf(PlayerRun run, string region, string media)
        {
            Match m = Regex.Matches(run.Log, region + @"\(\d+\) Play " + media + @" in viewer (\d+)").Cast<Match>().LastOrDefault();
            return m == null ? 0 : int.Parse(m.Groups[1].Value);
        }

        [Fact]
        public void ImageBookingsPlayInTheirRegionsAndAlternate()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.StartPlayer();
                // Allows 60 seconds for the first start and the media downloads before both
                // regions show.
                PlayerRun.WaitFor(() => ColourAt(320, 360) == "red" && ColourAt(960, 360) == "blue", "red left and blue right", 60);
                PlayerRun.WaitFor(() => ColourAt(320, 360) == "green", "green after red");
                Assert.Equal("blue", ColourAt(960, 360));
            }
        }

        [Fact]
        public void ChangedBookingsAndLayoutReachTheScreen()
        {
            // Sets the last booking to end 40 seconds from now, in the sortable "s" format without
            // a time zone.
            using (PlayerRun run = new PlayerRun(data => data.Elements("booking").Last().SetAttributeValue("end", DateTime.Now.AddSeconds(40).ToString("s"))))
            {
                run.StartPlayer();
                PlayerRun.WaitFor(() => ColourAt(960, 360) == "blue", "blue until its booking ends", 60);
                // The Calendar condition drops the booking once its time is over
                PlayerRun.WaitFor(() => ColourAt(960, 360) == "black", "the right region empty after the booking", 60);
                // A new playlist replaces what plays: red no more
                run.EditData(data => data.Element("booking").Elements("item").First().Remove());
                // A second "New playlist" line shows that the edited data was loaded after the
                // first playlist.
                PlayerRun.WaitFor(() => Regex.Matches(run.Log, "New playlist").Count == 2 && ColourAt(320, 360) == "green", "the new playlist");
                // Samples the left region as fast as it can for 12 seconds. A single red pixel
                // fails the test.
                DateTime until = DateTime.Now.AddSeconds(12);
                while (DateTime.Now < until)
                {
                    Assert.NotEqual("red", ColourAt(320, 360));
                }
                // A new layout moves the region
                run.EditData(data => data.Element("player").Element("screen").Element("layer").SetAttributeValue("width", "25%"));
                // With the layer at 25% width, x 160 still lies inside the left region and x 480
                // now lies outside it.
                PlayerRun.WaitFor(() => ColourAt(160, 360) == "green" && ColourAt(480, 360) == "black", "the left region narrower", 60);
            }
        }

        [Fact]
        public void EachStartedItemIsCounted()
        {
            using (PlayerRun run = new PlayerRun(data => data.Element("player").Add(
                new XElement("setting", new XAttribute("name", "statisticGoogleAnalyticsUserID"), new XAttribute("value", "UA-1")))))
            {
                run.StartPlayer();
                string statistics = Path.Combine(run.Data, "state", "statistics.xml");
                // The server writes statistics.xml under its own state folder, so the check waits
                // on a server-side file.
                PlayerRun.WaitFor(() => File.Exists(statistics) && File.ReadAllText(statistics).Contains("name=\"Blue\""), "blue counted", 60);
                Assert.Contains("user=\"UA-1\"", File.ReadAllText(statistics));
            }
        }

        [Fact]
        public void AViewerThatDiesOrHangsIsReplaced()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.StartPlayer();
                PlayerRun.WaitFor(() => ViewerOf(run, "Right", "Blue") != 0, "blue playing", 60);
                int dead = ViewerOf(run, "Right", "Blue");
                // Ends the viewer process outright, so the player must notice that it has gone.
                Process.GetProcessById(dead).Kill();
                PlayerRun.WaitFor(() => ViewerOf(run, "Right", "Blue") != dead, "a new viewer for the dead one", 60);
                int hung = ViewerOf(run, "Right", "Blue");
                // SIGSTOP suspends the viewer without ending it, so the player has to detect a
                // viewer that no longer responds.
                Process.Start("kill", "-STOP " + hung).WaitForExit();
                PlayerRun.WaitFor(() => ViewerOf(run, "Right", "Blue") != hung, "a new viewer for the hanging one", 60);
                // Being replaced is not enough: the suspended process must also be killed by the
                // player.
                PlayerRun.WaitFor(() => Process.GetProcesses().All(p => p.Id != hung), "the hanging viewer killed", 60);
            }
        }
    }
}
