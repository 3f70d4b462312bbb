/*
 * Runs the installed player as a separate process against a generated data folder and checks, from
 * the play times it reports, how long Flash, RSS, video and sound items stay on screen. Run books
 * the given items on the left layer with a feed refresh setting, copies the shared test media into
 * the run's media folder and adds two placeholder files. Each test may then edit the data further,
 * starts the player and polls until enough plays are logged.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests.Player
{
    /// <summary>
    /// Flash, RSS, video and sound bookings played by Player.exe through their plug-ins and viewers
    /// (FlashViewer, RSSFlashViewer, VideoViewer), from a single booking on the left layer.
    /// </summary>
    [Collection("Player")]
    public class MediaViewersTests
    {
        /// <summary>
        /// The test media sit three levels above the installed player folder, under
        /// tests/Player/media.
        /// </summary>
        private static readonly string Media = Path.Combine(PlayerRun.Installed, "..", "..", "..", "tests", "Player", "media");

        private static PlayerRun Run(int duration, params string[] media)
        {
            PlayerRun run = new PlayerRun(data =>
            {
                PlayerRun.BookLeft(data, duration, media);
                // The short Feed_Refresh value lets the RSS test see a conditional refresh within
                // its wait.
                data.Element("player").Add(new XElement("setting", new XAttribute("name", "Feed_Refresh"), new XAttribute("value", "2")));
            });
            foreach (string f in Directory.GetFiles(Media))
            {
                File.Copy(f, Path.Combine(run.Data, "media", Path.GetFileName(f)));
            }
            // Text saved under a .swf name gives the Flash test a movie that cannot load.
            File.WriteAllText(Path.Combine(run.Data, "media", "broken.swf"), "no movie");
            // Placeholder content for the RSS booking. The RSS test checks what the player fetches
            // from FeedSource, not this file.
            File.WriteAllText(Path.Combine(run.Data, "media", "news.rss"), "feed");
            return run;
        }

        [Fact]
        public void FlashMoviePlaysForItsDurationAndABrokenOneFails()
        {
            using (PlayerRun run = Run(4, "FLASH|clip.swf|Clip", "FLASH|broken.swf|Broken"))
            {
                run.StartPlayer();
                PlayerRun.WaitFor(() => run.Plays("Clip").Length >= 2, "clip, broken, clip", 90);
                // Each Plays entry is a start time, and Broken plays between the two plays of
                // Clip.
                DateTime clip = run.Plays("Clip")[0], broken = run.Plays("Broken")[0], again = run.Plays("Clip")[1];
                // With a 4-second booking, the next item should start 4 to 9 seconds later, which
                // allows for load time.
                Assert.InRange((broken - clip).TotalSeconds, 4, 9);
                // The movie that cannot load fails at once
                Assert.InRange((again - broken).TotalSeconds, 0, 3.9);
            }
        }

        [Fact]
        public void RssFeedIsFetchedRefreshedStagedAndPlayed()
        {
            const string url = FeedSource.Url;
            using (FeedSource feed = new FeedSource())
            {
                using (PlayerRun run = Run(4, "RSS|news.rss|" + url))
                {
                    string temp = Path.Combine(PlayerRun.Folder, "temp");
                    // NumEntries 3 on the booking must reach the staged data.xml as entries="3".
                    run.EditData(d => d.Element("booking").Element("item").Add(new XElement("param", new XAttribute("name", "NumEntries"), new XAttribute("value", "3"))));
                    run.StartPlayer();
                    // The staged data.xml must point at feed.xml in its own folder, and that file
                    // must exist beside it.
                    PlayerRun.WaitFor(() => Directory.Exists(temp) && Directory.GetFiles(temp, "data.xml", SearchOption.AllDirectories)
                        .Any(f => File.ReadAllText(f).Contains("url=\"feed.xml\" entries=\"3\"") && File.Exists(Path.Combine(Path.GetDirectoryName(f), "feed.xml"))), "the ticker staged", 90);
                    PlayerRun.WaitFor(() => run.Plays(url).Length >= 2, "the ticker played twice", 90);
                    Assert.InRange((run.Plays(url)[1] - run.Plays(url)[0]).TotalSeconds, 4, 9);
                    PlayerRun.WaitFor(() => feed.Conditional >= 1, "a conditional refresh");
                    // Exactly one plain request means every later refresh was conditional. The
                    // cached news.rss must still hold the item title from that one full response.
                    Assert.Equal(1, feed.Plain);
                    Assert.Contains("First", File.ReadAllText(Path.Combine(PlayerRun.Folder, "confcache", "news.rss")));
                }
            }
        }

        [Fact]
        public void VideoAndSoundPlayToTheirEndThroughVideoPlugin()
        {
            using (PlayerRun run = Run(30, "VIDEO|clip.mp4|Clip", "SOUND|tone.mp3|Tone"))
            {
                // VideoPlugin is off by default: listed and mapped in VLCPlugin's place, then a restart
                // One viewer per item: VideoViewer plays only the first file of a looping video playlist
                run.EditData(d => d.Element("player").Add(new XElement("setting", new XAttribute("name", "UseVideoOnlyOptimization"), new XAttribute("value", "False"))));
                run.StartPlayer();
                PlayerRun.WaitFor(() => run.Log.Contains("New playlist"), "the first start done");
                run.Reconfigure("VLCPlugin", "VideoPlugin");
                PlayerRun.WaitFor(() => run.Plays("Clip").Length >= 2 && run.Plays("Tone").Length >= 1, "video, sound, video", 90);
                DateTime video = run.Plays("Clip")[0], sound = run.Plays("Tone")[0], again = run.Plays("Clip")[1];
                // With 30-second bookings, moving to the next item 3 to 8 seconds later shows that
                // the media's end, not the booking's duration, ends each item.
                Assert.InRange((sound - video).TotalSeconds, 3, 8);
                Assert.InRange((again - sound).TotalSeconds, 3, 8);
            }
        }
    }
}
