/*
 * Plays non-image media through the player's plug-ins, booking every item on the left layer. The
 * log lines show which plug-in closed a viewer. Run copies a placeholder file for each item and
 * replaces the .zwf and .wgt files with zip packages whose single feed points at the local
 * FeedSource. Two tests call PlayerRun.Reconfigure to switch the plug-in mapping in the config and
 * start the player again with a fresh log. Dispose stops the feed source after each test.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Xunit;

namespace Tests.Player
{
    /// <summary>
    /// Widget, web, VLC and PowerPoint bookings played by Player.exe through their plug-ins and the
    /// stand-in viewer, from a single booking on the left layer; widget feeds from a local HTTP source.
    /// </summary>
    [Collection("Player")]
    public class StandInViewersTests : IDisposable
    {
        /// <summary>
        /// The feed address written into every package's settings.xml.
        /// </summary>
        private const string Feed = FeedSource.Url;
        private readonly FeedSource feed = new FeedSource();

        public void Dispose()
        {
            feed.Dispose();
        }

        /// <summary>A run whose left layer books the media ("TYPE|file|name|extension"); a file named .zwf or .wgt is a package with one feed</summary>
        private static PlayerRun Run(params string[] media)
        {
            // Each item is booked with a duration of 4.
            PlayerRun run = new PlayerRun(data => PlayerRun.BookLeft(data, 4, media));
            foreach (string[] m in media.Select(a => a.Split('|')))
            {
                // Every booked file first gets the placeholder text "media". This is enough for
                // the plug-ins that do not open their file.
                File.WriteAllText(Path.Combine(run.Data, "media", m[1]), "media");
            }
            // Only entries with a fourth part of .zwf or .wgt become packages. A media string
            // without that fourth part would throw here.
            foreach (string[] m in media.Select(a => a.Split('|')).Where(m => m[3] == ".zwf" || m[3] == ".wgt"))
            {
                using (ZipFile zip = new ZipFile())
                {
                    // The .zwf settings carry version 2.0 on the content element. The .wgt
                    // settings carry no version.
                    zip.AddEntry("settings.xml", m[3] == ".zwf" ? "<content version='2.0'><feeds><feed name='News' filename='n.xml'>" + Feed + "</feed></feeds></content>"
                        : "<content><feeds><feed name='News' filename='n.xml'>" + Feed + "</feed></feeds></content>");
                    zip.Save(Path.Combine(run.Data, "media", m[1]));
                }
            }
            return run;
        }

        /// <summary>The plug-ins whose viewers played, from their closing lines</summary>
        private static bool PlayedBy(PlayerRun run, string plugin)
        {
            // Only a viewer's closing line names its plug-in, so a viewer that has not yet closed
            // does not count.
            return run.Log.Contains("Close viewer " + plugin);
        }

        [Fact]
        public void ContentPackageFeedsAreFetchedAndItPlays()
        {
            using (PlayerRun run = Run("CONTENTPACKAGE|pack.zwf|Package|.zwf"))
            {
                run.StartPlayer();
                // Two plays and a closed ContentPackage viewer show that the package went through
                // a full cycle.
                PlayerRun.WaitFor(() => run.Plays("Package").Length >= 2 && PlayedBy(run, "ContentPackage"), "the package played twice", 90);
                // The fetched feed is cached under confcache.
                PlayerRun.WaitFor(() => File.Exists(Path.Combine(PlayerRun.Folder, "confcache", "pack_1.rss")), "its feed fetched");
            }
        }

        [Fact]
        public void AContentPackageItemWithoutAPackageFilePlaysWithNoFeedAndLeavesNoTemporaryFolder()
        {
            using (PlayerRun run = Run("CONTENTPACKAGE|pack.txt|Package|.txt"))
            {
                run.StartPlayer();
                PlayerRun.WaitFor(() => run.Plays("Package").Length >= 2 && PlayedBy(run, "ContentPackage"), "the package played twice", 90);
                Assert.DoesNotContain("Failed to register feed", run.Log);
                string temp = Path.Combine(PlayerRun.Folder, "temp");
                // Only folders whose names parse as a GUID count. Other folders in temp are
                // ignored, and a missing temp folder counts as empty.
                Assert.Empty(Directory.Exists(temp) ? Directory.GetDirectories(temp).Where(d => Guid.TryParse(Path.GetFileName(d), out Guid g)) : new string[0]);
            }
        }

        [Fact]
        public void WidgetsPlayThroughWebbrowserPluginAndCEFPluginWithTheirFeeds()
        {
            using (PlayerRun run = Run("HTML_WIDGET|widget.wgt|Widget|.wgt"))
            {
                run.StartPlayer();
                PlayerRun.WaitFor(() => run.Plays("Widget").Length >= 1 && PlayedBy(run, "WebbrowserPlugin"), "the widget in WebbrowserPlugin", 90);
                // FeedSource's Plain counter must reach at least one alongside the cached feed
                // file.
                PlayerRun.WaitFor(() => feed.Plain >= 1 && File.Exists(Path.Combine(PlayerRun.Folder, "confcache", "widget_1.rss")), "its feed fetched");
                // Reconfigure replaces exact text. If the mapping is written differently in the
                // config, nothing changes and the next wait times out.
                run.Reconfigure("\"Plugin_HTML_WIDGET-*\" value=\"WebbrowserPlugin\"", "\"Plugin_HTML_WIDGET-*\" value=\"CEFPlugin\"");
                PlayerRun.WaitFor(() => run.Plays("Widget").Length >= 1 && PlayedBy(run, "CEFPlugin"), "the widget in CEFPlugin", 90);
            }
        }

        [Fact]
        public void DefaultMappingsTakeVideoSoundAndUrlAndAListedPowerPointPluginTakesPresentations()
        {
            // The URL item's name holds its address, and the other items use plain names.
            using (PlayerRun run = Run("VIDEO|clip.mp4|Clip|.mp4", "SOUND|tone.mp3|Tone|.mp3", "URL|site.url|http://127.0.0.1:8095/|.url", "POWERPOINT|slides.ppt|Slides|.ppt"))
            {
                run.StartPlayer();
                PlayerRun.WaitFor(() => PlayedBy(run, "VLCPlugin") && PlayedBy(run, "WebbrowserPlugin"), "video and sound in VLCPlugin, the URL in WebbrowserPlugin", 90);
                // Adds PowerPointPlugin to the plug-in list, then maps presentations to it instead
                // of ImagePlugin.
                run.Reconfigure("ZWFPlugin;CEFPlugin\" />", "ZWFPlugin;CEFPlugin;PowerPointPlugin\" />",
                    "\"Plugin_POWERPOINT-*\" value=\"ImagePlugin\"", "\"Plugin_POWERPOINT-*\" value=\"PowerPointPlugin\"");
                PlayerRun.WaitFor(() => run.Plays("Slides").Length >= 1 && PlayedBy(run, "PowerPointPlugin"), "the presentation in PowerPointPlugin", 90);
            }
        }
    }
}
