using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using LORSADEX.Configuration;
using LORSADEX.Core;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using LORSADEX.IPComm.Events;
using LORSADEX.Plugins;
using LorvoDex.Entities;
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
        private static readonly string PlayerFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "011_Playersrc", "bin", "Debug"));
        public readonly PlayerConfiguration Conf;

        public PlayerParts()
        {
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
            RegionDisplaySettings region = new RegionDisplaySettings { Width = 90, Height = 90, FitMode = fit };

            // What ImagePlugin.xml declares
            ConvertInfo png = new ConvertInfo { SourceMediaType = "IMAGE", DestinationMediaType = "IMAGE", SourceFileType = "*", DestinationFileType = "png" };
            IMediaFile converted = Assert.Single(new ConvertManager(parts.Conf).Convert(source, png, region));
            using (Bitmap result = new Bitmap(converted.FileURL))
            {
                Assert.Equal(new Size(width, height), result.Size);
                // Meet and Fill keep the red left edge, Crop cuts it off
                Assert.Equal(Color.FromArgb(r, g, b), result.GetPixel(2, height / 2));
            }
        }

        [Fact]
        public void TheCalendarModuleDropsAnEntryOutsideItsBookingAndKeepsOneInside()
        {
            ModuleManager modules = new ModuleManager();
            Assert.True(modules.LoadModules(parts.Conf, null));
            IPlayListEntry inside = ObjFactory.CreatePlayListEntry();
            inside.AddSegment(new BookingSegment(DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1)));
            IPlayListEntry outside = ObjFactory.CreatePlayListEntry();
            outside.AddSegment(new BookingSegment(DateTime.Now.AddMinutes(1), DateTime.Now.AddMinutes(2)));

            Assert.True(modules.RunConditionModules(inside));
            Assert.False(modules.RunConditionModules(outside));
        }

        [Fact]
        public void ViewerManagerFindsTheImageHandlerAndReadsPluginMappings()
        {
            ViewerManager viewers = new ViewerManager(parts.Conf, new NoServer());
            viewers.LoadViewers("ImagePlugin");
            IPlayListEntry entry = ObjFactory.CreatePlayListEntry();
            entry.MediaType = "IMAGE";
            entry.MediaExtension = ".png";
            Assert.Equal("ImagePlugin", viewers.GetHandlerByPlayListEntry(entry).AssemblyFileName);

            // A key as ViewerManager reads it from PluginSettings (upper-cased), with a three-letter extension
            PluginMapping flash = new PluginMapping("PLUGIN_FLASH-SWF", "FlashPlugin");
            Assert.Equal("FLASH", flash.MediaType);
            Assert.Equal("SWF", flash.FileExtension);
        }
    }
}
