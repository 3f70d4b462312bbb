/*
 * Loads the player's own configuration, conversion, module, viewer, layout, file and feed managers
 * into the test process and checks each one directly. PlayerParts is shared by every test in the
 * class. It moves any existing player data folder aside and points the viewer and module folders
 * at the built player's plugins and modules. On Dispose it deletes the data folder and restores
 * the moved one. Some tests use reflection to redirect folders, clear cached folder lookups or
 * hold a manager's internal lock. Tests that change the shared configuration restore it in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using LORSADEX.Configuration;
using LORSADEX.Core;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using LORSADEX.IPComm.Events;
using LORSADEX.Plugins;
using LorvoDex.Entities;
using Feed = LORSADEX.Definitions.Feed;
using Player.src.Configuration;
using Player.src.Core;
using Xunit;

namespace Tests.Player
{
    /// <summary>
    /// The player's configuration, loaded in this process from a fresh player data folder (an existing
    /// one is moved aside and brought back, as PlayerRun does), with plugins/ and modules/ in the built
    /// player's folder.
    /// </summary>
    public class PlayerParts : IDisposable
    {
        private static readonly string Backup = PlayerRun.Company + ".parts-backup";
        /// <summary>
        /// The built player's Debug folder, reached by climbing three levels from the test
        /// binaries' folder.
        /// </summary>
        private static readonly string PlayerFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "Player", "bin", "Debug"));
        public readonly PlayerConfiguration Conf;

        public PlayerParts()
        {
            // Existing data is moved rather than deleted, so it survives the tests and comes back
            // in Dispose.
            if (Directory.Exists(PlayerRun.Company))
            {
                Directory.Move(PlayerRun.Company, Backup);
            }
            Conf = PlayerConfiguration.Instance;
            ((DirectorySettings)Conf.DirectorySettings).Viewers = Path.Combine(PlayerFolder, "plugins");
            ((DirectorySettings)Conf.DirectorySettings).Modules = Path.Combine(PlayerFolder, "modules");
        }

        public void Dispose()
        {
            // Removes whatever data folder the tests created before the backup is moved back into
            // its place.
            Directory.Delete(PlayerRun.Company, true);
            if (Directory.Exists(Backup))
            {
                Directory.Move(Backup, PlayerRun.Company);
            }
        }
    }

    [Collection("Player")]
    public class PlaybackPartsTests : IClassFixture<PlayerParts>
    {
        private readonly PlayerParts parts;

        public PlaybackPartsTests(PlayerParts parts)
        {
            this.parts = parts;
        }

        /// <summary>No viewer registers in these tests</summary>
        private class NoServer : IServer
        {
            public event RegisteredClient RegisteredClientEvent;
            public event Message MessageEvent;
            public string ChannelName { get; set; }
        }

        /// <summary>
        /// Each row gives the fit mode, the expected result size and the colour expected two pixels
        /// in from the left edge at mid-height.
        /// </summary>
        [Theory]
        [InlineData(FitModes.Meet, 90, 45, 255, 0, 0)]
        [InlineData(FitModes.Fill, 90, 90, 255, 0, 0)]
        [InlineData(FitModes.Crop, 90, 90, 0, 255, 0)]
        public void AnImageLargerThanItsRegionIsConvertedToTheRegionWithTheBookingsFitMode(FitModes fit, int width, int height, int r, int g, int b)
        {
            // 400x200: red left quarter, green half, blue right quarter; the region is 90x90
            string image = Path.Combine(parts.Conf.DirectorySettings.GetFolder(FOLDERS.Media).FullName, "wide.png");
            using (Bitmap bitmap = new Bitmap(400, 200))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Lime);
                    graphics.FillRectangle(Brushes.Red, 0, 0, 100, 200);
                    graphics.FillRectangle(Brushes.Blue, 300, 0, 100, 200);
                }
                bitmap.Save(image, ImageFormat.Png);
            }
            IMediaFile source = ObjFactory.CreateMediaFile(new FileInfo(image));
            source.Identifier = "wide";
            // FitMode on the region's display settings decides how the 2:1 image goes into the
            // square 90x90 region.
            RegionDisplaySettings region = new RegionDisplaySettings { Width = 90, Height = 90, FitMode = fit };

            // What ImagePlugin.xml declares
            ConvertInfo png = new ConvertInfo { SourceMediaType = "IMAGE", DestinationMediaType = "IMAGE", SourceFileType = "*", DestinationFileType = "png" };
            // Assert.Single requires the conversion to produce exactly one file, and its FileURL
            // must be a path Bitmap can open.
            IMediaFile converted = Assert.Single(new ConvertManager(parts.Conf).Convert(source, png, region));
            using (Bitmap result = new Bitmap(converted.FileURL))
            {
                // Meet scales 400x200 by 90/400 to 90x45 and keeps the ratio, while Fill stretches
                // it to 90x90. Crop's expected green fits scaling to 180x90 and keeping the middle
                // columns 45 to 135, which lie exactly inside the green band.
                Assert.Equal(new Size(width, height), result.Size);
                // Meet and Fill keep the red left edge, Crop cuts it off
                Assert.Equal(Color.FromArgb(r, g, b), result.GetPixel(2, height / 2));
            }
        }

        [Fact]
        public void TheCalendarModuleDropsAnEntryOutsideItsBookingAndKeepsOneInside()
        {
            // LoadModules reads the modules folder the fixture set.
            ModuleManager modules = new ModuleManager();
            Assert.True(modules.LoadModules(parts.Conf, null));
            IPlayListEntry inside = ObjFactory.CreatePlayListEntry();
            inside.AddSegment(new BookingSegment(DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1)));
            IPlayListEntry outside = ObjFactory.CreatePlayListEntry();
            outside.AddSegment(new BookingSegment(DateTime.Now.AddMinutes(1), DateTime.Now.AddMinutes(2)));

            // The entry whose segment spans now passes the condition modules, while the one whose
            // only segment starts in a minute fails them.
            Assert.True(modules.RunConditionModules(inside));
            Assert.False(modules.RunConditionModules(outside));
        }

        [Fact]
        public void ViewerManagerFindsTheImageHandlerAndReadsPluginMappings()
        {
            // NoServer lets the manager be built without a live IPC channel.
            ViewerManager viewers = new ViewerManager(parts.Conf, new NoServer());
            // Only ImagePlugin is loaded, through the filter, so no other plugin can answer the
            // lookup below.
            viewers.LoadViewers("ImagePlugin");
            IPlayListEntry entry = ObjFactory.CreatePlayListEntry();
            entry.MediaType = "IMAGE";
            entry.MediaExtension = ".png";
            Assert.Equal("ImagePlugin", viewers.GetHandlerByPlayListEntry(entry).AssemblyFileName);

            // A key as ViewerManager reads it from PluginSettings (upper-cased), with a three-letter extension
            PluginMapping flash = new PluginMapping("PLUGIN_FLASH-SWF", "FlashPlugin");
            // After the prefix, the key splits at the hyphen into media type FLASH and extension
            // SWF.
            Assert.Equal("FLASH", flash.MediaType);
            Assert.Equal("SWF", flash.FileExtension);
        }

        /// <summary>
        /// A plugin folder holding a DLL that is no assembly, ImagePlugin declaring two media entries and
        /// FlashPlugin declaring PICTURE too (a media type that no PluginSettings mapping names).
        /// </summary>
        private ViewerManager LoadViewersFromFolder()
        {
            DirectorySettings dirs = (DirectorySettings)parts.Conf.DirectorySettings;
            // GetFolder keeps the folder that it found first
            System.Collections.IDictionary resolved = (System.Collections.IDictionary)typeof(DirectorySettings).GetField("resolvedFolders", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dirs);
            string plugins = dirs.Viewers;
            string folder = Path.Combine(Path.GetTempPath(), "viewers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The file starts with MZ but is not a real assembly, so loading must get past it.
            File.WriteAllText(Path.Combine(folder, "Native.dll"), "MZ no assembly");
            foreach (string plugin in new[] { "ImagePlugin", "FlashPlugin" })
            {
                File.Copy(Path.Combine(plugins, plugin + ".dll"), Path.Combine(folder, plugin + ".dll"));
                // The plugin name serves as both the process folder and the executable name in
                // each generated config.
                File.WriteAllText(Path.Combine(folder, plugin + ".xml"), "<config><key name=\"ProcessDirectory\" value=\"" + plugin
                    + "\" /><key name=\"ProcessName\" value=\"" + plugin + ".exe\" /><supportedMedia><media type=\"PICTURE\" filetype=\"*\" />"
                    + (plugin == "ImagePlugin" ? "<media type=\"IMAGE\" filetype=\"*\" />" : "") + "</supportedMedia></config>");
            }
            dirs.Viewers = folder;
            resolved.Remove(FOLDERS.Viewers);
            try
            {
                // The manager is built while the temporary folder is current, and LoadViewers must
                // still report success despite Native.dll.
                ViewerManager viewers = new ViewerManager(parts.Conf, new NoServer());
                Assert.True(viewers.LoadViewers());
                return viewers;
            }
            finally
            {
                // Restores the original folder and clears the cached lookup again even if loading
                // failed, so later tests resolve the real plugins.
                dirs.Viewers = plugins;
                resolved.Remove(FOLDERS.Viewers);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ViewerManagerLoadsPastABadDllAndFindsHandlersByViewerAndByUnmappedMediaType()
        {
            ViewerManager viewers = LoadViewersFromFolder();
            // A handler can be found by assembly name or by its Name, here Flash.
            Assert.Equal("ImagePlugin", viewers.GetHandlerByViewerType("ImagePlugin").AssemblyFileName);
            Assert.Equal("Flash", viewers.GetHandlerByViewerType("Flash").Name);
            // No mapping names PICTURE, so this lookup depends on the media types declared in the
            // plugin configs.
            Assert.NotNull(viewers.GetHandlerByMediaType("PICTURE"));
        }

        [Fact]
        public void ViewerManagerWithNoPluginsSettingLoadsTheViewersActiveByDefault()
        {
            string active = parts.Conf.PluginsSettings.Plugins;
            // With the Plugins setting null, LoadViewers must fall back to the viewers active by
            // default. Conf is shared by the class, so the value is put back in finally.
            parts.Conf.PluginsSettings.Plugins = null;
            try
            {
                Assert.Equal("ImagePlugin", LoadViewersFromFolder().GetHandlerByViewerType("ImagePlugin").AssemblyFileName);
            }
            finally
            {
                parts.Conf.PluginsSettings.Plugins = active;
            }
        }

        private static ScreenLayerDTO Layer(int id, LayerProfileDTO profile)
        {
            // The layer id doubles as the item id, the name is L plus the id, and the profile may
            // be null.
            return new ScreenLayerDTO(id, new LayerItemDTO(id) { Name = "L" + id }, new RenderPropertiesDTO(), profile, 0, TriggerActions.None, null);
        }

        [Fact]
        public void AScreenWithoutMasterLayerLeavesTheOtherLayersOfAnEarlierScreenAsTheyAre()
        {
            PlayerConfigurationBase configuration = Managers.Configuration;
            // The layout is built against the fixture's configuration through the global Managers
            // slot, and the previous value is restored in finally.
            Managers.Configuration = parts.Conf;
            try
            {
                ScreenDTO first = new ScreenDTO { ID = 1, Name = "first", Activated = true, RenderProperties = new RenderPropertiesDTO() };
                first.ScreenLayers.Add(Layer(11, new LayerProfileDTO(1, "master", LayerProfileTypes.Primary, null, true)));
                first.ScreenLayers.Add(Layer(12, new LayerProfileDTO(2, "other", LayerProfileTypes.Dependent, null, false)));
                ScreenDTO second = new ScreenDTO { ID = 2, Name = "second", Activated = true, RenderProperties = new RenderPropertiesDTO { ZIndex = 1 } };
                // The second screen's only layer has no profile, so that screen has no master
                // layer.
                second.ScreenLayers.Add(Layer(21, null));
                PlayerDTO player = new PlayerDTO { Screens = new List<ScreenDTO> { first, second } };

                PlayerLayout layout = LayoutBuilder.Instance.CreateLayout(player);
                // Layer 12 must stay Dependent as the earlier screen set it, while layer 21, which
                // has no profile, becomes Primary.
                Assert.Equal(REGION_TYPES.Dependent, layout.Regions.Single(a => a.Id == 12).RegionType);
                Assert.Equal(REGION_TYPES.Primary, layout.Regions.Single(a => a.Id == 21).RegionType);
            }
            finally
            {
                Managers.Configuration = configuration;
            }
        }

        /// <summary>Runs register on another thread while this one holds the lock that the manager's own thread takes</summary>
        private static void RegistersUnderLock(object managerLock, Func<bool> register)
        {
            // register must not finish within 300 ms while the lock is held, showing it waits on
            // the same lock. Once the lock is released, it must finish within 5 seconds and return
            // true.
            Task<bool> registered;
            lock (managerLock)
            {
                registered = Task.Run(register);
                Assert.False(registered.Wait(300));
            }
            Assert.True(registered.Wait(5000));
            Assert.True(registered.Result);
        }

        private class FeedHandler : GenericViewerHandler
        {
            public override IFeed[] ExtractFeeds(IPlayListEntry entry)
            {
                // Returns the same single feed for any entry: the local FeedSource address with a
                // five-minute refresh.
                return new IFeed[] { new Feed { Uri = new Uri(FeedSource.Url), Name = "news.xml", RefreshInterval = TimeSpan.FromMinutes(5) } };
            }
        }

        [Fact]
        public void FileAndFeedManagersRegisterUnderTheLockThatTheirThreadsTake()
        {
            MediaItemDTO item = new MediaItemDTO { BaseDetail = new BaseDetailDTO { Identifier = "page" }, MediaType = new MediaTypeDTO { MediaCode = "URL" } };
            // LOCK is a private static object read by reflection, and Register must block while
            // the test holds it.
            object fileLock = typeof(FileManager).GetField("LOCK", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            RegistersUnderLock(fileLock, () => { FileManager.Instance.Register(item, DateTime.Now, DateTime.Now.AddHours(1)); return true; });

            FeedManager feeds = new FeedManager();
            typeof(FeedManager).GetField("dataDir", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(feeds, parts.Conf.DirectorySettings.GetFolder(FOLDERS.ConfCache).FullName);
            // The private newFeeds queue serves as the lock here, so RegisterFeed must wait while
            // the test holds it.
            object queue = typeof(FeedManager).GetField("newFeeds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(feeds);
            IPlayListEntry entry = ObjFactory.CreatePlayListEntry();
            // A ten-minute segment starting now gives the entry a current booking to register the
            // feed against.
            entry.AddSegment(new BookingSegment(DateTime.Now, DateTime.Now.AddMinutes(10)));
            RegistersUnderLock(queue, () => feeds.RegisterFeed(entry, new FeedHandler()));
        }
    }
}
