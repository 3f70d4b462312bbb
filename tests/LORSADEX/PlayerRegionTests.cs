/*
 * Drives a player region and its maintain thread inside the test process. Each test swaps the
 * global configuration and viewer manager on Managers, and Dispose puts both back. The constructor
 * loads a configuration from a new, empty temporary folder. NoHandlers answers every lookup with
 * no handler, so entries the thread adds never become ready, and it can fire one test-supplied
 * action on its first lookup. Helpers build bookings valid for the current hour, mark region
 * entries ready, wrap bookings in a single-layer playlist and poll a condition for up to three
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using LORSADEX.Configuration;
using LORSADEX.Core;
using LORSADEX.Definitions;
using LORSADEX.Plugins;
using LorvoDex.Entities;
using Xunit;

namespace Tests.LORSADEX
{
    /// <summary>
    /// A region and its maintain thread, used directly: the configuration is a bare one (no folders),
    /// and no viewer handler is found unless a test stands one in.
    /// </summary>
    [Collection("Player")]
    public class PlayerRegionTests : IDisposable
    {
        /// <summary>
        /// A new Guid folder per test instance, so runs do not share a player.config. Dispose
        /// deletes it recursively.
        /// </summary>
        private readonly DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        /// <summary>
        /// Captured before the constructor replaces it, so Dispose can restore the process-wide
        /// managers for the other tests in the collection.
        /// </summary>
        private readonly PlayerConfigurationBase configuration = Managers.Configuration;
        private readonly IViewerManager viewers = Managers.ViewerManager;

        public PlayerRegionTests()
        {
            PlayerConfigurationBase conf = new PlayerConfigurationBase();
            // Managers.Configuration is assigned only after Load returns, so region code does not
            // see a half-loaded configuration.
            conf.Load(new FileInfo(Path.Combine(dir.FullName, "player.config")));
            Managers.Configuration = conf;
        }

        public void Dispose()
        {
            Managers.Configuration = configuration;
            Managers.ViewerManager = viewers;
            dir.Delete(true);
        }

        /// <summary>Finds no handler; the first time it is asked, it runs a step of the test</summary>
        private class NoHandlers : IViewerManager
        {
            public Action FirstCall;
            public IViewerPluginHandler GetHandlerByPlayListEntry(IPlayListEntry entry)
            {
                // Interlocked.Exchange takes the action and clears the field in one atomic step.
                // If the maintain thread and another caller ask at the same moment, the action
                // still runs at most once.
                Action call = Interlocked.Exchange(ref FirstCall, null);
                call?.Invoke();
                return null;
            }
            public void Destroy(IViewerRemote remote) { }
            public void Destroy(IntPtr process) { }
            public IViewerPluginHandler GetHandlerByFileType(string fileType) { return null; }
            public IViewerPluginHandler GetHandlerByMediaType(string mediaType) { return null; }
            public IViewerPluginHandler GetHandlerByViewerType(string viewerType) { return null; }
            public ISupportedMedia[] GetSupportedMedia() { return new ISupportedMedia[0]; }
            public bool LoadViewers(string filter) { return true; }
            public SortedList<string, IViewerPluginHandler> Handlers { get { return new SortedList<string, IViewerPluginHandler>(); } }
            public bool LoadViewers() { return true; }
            public void StartViewerHandlers() { }
            public void StopViewerHandlers() { }
        }

        private static IPlayListEntry Booking(string id, int order)
        {
            IPlayListEntry entry = ObjFactory.CreatePlayListEntry();
            entry.Id = id;
            entry.Order = order;
            entry.MediaType = "IMAGE";
            // Each booking spans one hour either side of the moment it is built, so it is current
            // while the test runs.
            entry.AddSegment(new BookingSegment(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)));
            return entry;
        }

        private static PlayerRegion.RegionEntry Ready(PlayerRegion region, IPlayListEntry entry)
        {
            // IsReady is set here so GetNextItem can hand the entry out without the region having
            // to prepare it.
            return new PlayerRegion.RegionEntry(entry, region) { Entry = entry, IsReady = true };
        }

        private static IPlayList PlayList(int layer, params IPlayListEntry[] bookings)
        {
            PlayList pl = new PlayList();
            // Every booking goes into a single layer with the given id, which is the shape
            // AddPlayList receives.
            LayerPlaylist lp = new LayerPlaylist(new PlaylistLayerDTO { LayerId = layer });
            lp.Bookings.AddRange(bookings);
            pl.PlayListEntries.Add(lp);
            return pl;
        }

        private static bool WaitFor(Func<bool> done)
        {
            // Polls every 20 ms until the three-second deadline and returns one final check, so a
            // condition that turns true right at the deadline still counts.
            DateTime until = DateTime.Now.AddSeconds(3);
            while (!done() && DateTime.Now < until)
            {
                Thread.Sleep(20);
            }
            return done();
        }

        [Fact]
        public void TheCurrentItemIsTheOneGetNextItemHandedOut()
        {
            PlayerRegion region = new PlayerRegion();
            // Entries 1 to 3 get orders 1 to 3. Each GetNextItem call must return the next one,
            // and GetCurrentItem must then report that same entry, not the one after it.
            for (int i = 1; i <= 3; i++)
            {
                region.entries.Add(Ready(region, Booking(i.ToString(), i)));
            }
            for (int i = 1; i <= 3; i++)
            {
                Assert.Equal(i.ToString(), region.GetNextItem(DateTime.Now).Id);
                Assert.Equal(i.ToString(), region.GetCurrentItem().Id);
            }
        }

        [Fact]
        public void ABackgroundRegionWhoseFileCouldNotBeMadeShowsNothing()
        {
            // the bare configuration has no folders, so the background file cannot be created
            PlayerRegion region = new PlayerRegion(1, 0, 0, 0, 10, 10, "region", "layer", "region", REGION_TYPES.Background,
                                                   new RegionDisplaySettings { BackColor = Color.Blue }, null, 0, TriggerActions.None);
            // The test expects a failed background file to give an empty entry list and a null
            // item rather than an error.
            Assert.Empty(region.Entries);
            Assert.Null(region.GetNextItem(DateTime.Now));
        }

        [Fact]
        public void AChangedBookingKeepsPlayingUntilItsReplacementIsReady()
        {
            Managers.ViewerManager = new NoHandlers();
            PlayerRegion region = new PlayerRegion { Id = 1 };
            region.entries.Add(Ready(region, Booking("5", 1)));
            // Start launches the maintain thread that handles playlists added afterwards. The
            // finally block stops it even if an assertion fails.
            region.Start();
            try
            {
                // The new playlist carries a booking with the same id 5, which the test treats as
                // a changed booking.
                region.AddPlayList(PlayList(1, Booking("5", 1)));
                // the replacement is added (and, with no handler, never gets ready)
                Assert.True(WaitFor(() => region.entries.Exists(a => !a.IsReady)));
                // After a pause, the public Entries list must still hold exactly the one entry
                // with id 5, showing that the unready replacement has not taken the old entry's
                // place.
                Thread.Sleep(200);
                Assert.Equal("5", Assert.Single(region.Entries).Id);
            }
            finally
            {
                region.Stop();
            }
        }

        [Fact]
        public void APlayListThatArrivesWhileTheLastIsHandledIsHandledToo()
        {
            NoHandlers handlers = new NoHandlers();
            Managers.ViewerManager = handlers;
            PlayerRegion region = new PlayerRegion { Id = 1 };
            // On the thread's first handler lookup, while it is still handling the first playlist,
            // this adds a second playlist holding bookings 1 and 2.
            handlers.FirstCall = () => region.AddPlayList(PlayList(1, Booking("1", 1), Booking("2", 2)));
            region.Start();
            try
            {
                region.AddPlayList(PlayList(1, Booking("1", 1)));
                // Booking 2 appears only if the playlist that arrived mid-handling is processed as
                // well.
                Assert.True(WaitFor(() => region.entries.Exists(a => a.Id == "2")));
            }
            finally
            {
                region.Stop();
            }
        }
    }
}
