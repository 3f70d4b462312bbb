using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml;
using CentralServer;
using LorvoDex.Entities;
using LorvoDex.Entities.Import;
using LorvoDex.Services;
using SolriTro.Export.Import;
using Xunit;
using V7 = SS7Contracts.Entities;

namespace Tests.Import
{
    /// <summary>Exports of both server versions imported through the importers into the stand-in server, hosted here on a free port.</summary>
    public class ImporterTests : IDisposable
    {
        /// <summary>
        /// Written as a media file and compared byte for byte with what the server stores.
        /// </summary>
        private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
        /// <summary>
        /// Holds the server's data folder and the media folder the importers read from; deleted
        /// with everything in it in Dispose.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid());
        private readonly CentralServerHost server = new CentralServerHost();
        /// <summary>
        /// Every channel Client opens, so that Dispose can abort them all.
        /// </summary>
        private readonly List<ICommunicationObject> channels = new List<ICommunicationObject>();
        private readonly string url, token;
        private readonly DirectoryInfo media;
        private readonly DataFolder stored;

        public ImporterTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "data"));
            // A bare central root gives the server an empty data file to start from.
            File.WriteAllText(Path.Combine(root, "data", DataFolder.DataFileName), "<central/>");
            media = Directory.CreateDirectory(Path.Combine(root, "media"));
            // Binding to port 0 lets the OS pick a free port; the listener is stopped again so
            // that the server can take that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server.Start(Path.Combine(root, "data"), port);
            url = "http://127.0.0.1:" + port + "/";
            // Admin with an empty password; every importer below is given this token.
            token = Client<ICoreServices>("CoreServices").Login("admin", "", LoginMode.Standard).UserToken;
            stored = new DataFolder(Path.Combine(root, "data"));
        }

        public void Dispose()
        {
            // Abort ends each channel without the close handshake, so a faulted channel cannot
            // throw here and skip stopping the server and deleting the folder.
            channels.ForEach(c => c.Abort());
            server.Stop();
            Directory.Delete(root, true);
        }

        private T Client<T>(string path, TransferMode mode = TransferMode.Buffered)
        {
            // Message size and reader quotas are raised to their maximum, so large DTO lists and
            // media bodies pass.
            BasicHttpBinding binding = new BasicHttpBinding { TransferMode = mode, MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
            T channel = new ChannelFactory<T>(binding, new EndpointAddress(url + path)).CreateChannel();
            channels.Add((ICommunicationObject)channel);
            return channel;
        }

        private ImportConfigurationDTO Configuration()
        {
            // Four clients, one per service, with FileServices streamed for media; the fifth
            // argument is null, and MediaFolder is where the importers find files to upload.
            return new ImportConfigurationDTO(Client<ICoreServices>("CoreServices"), Client<IPublisherAdminServices>("PublisherAdminServices"),
                Client<IPublisherServices>("PublisherServices"), Client<IFileServices>("FileServices", TransferMode.Streamed), null) { MediaFolder = media };
        }

        /// <summary>An export file: a declaration, then a root holding each DTO as its data contract serializer writes it.</summary>
        private static XmlDocument Export(params object[] dtos)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlNode export = doc.AppendChild(doc.CreateElement("export"));
            foreach (object dto in dtos)
            {
                // The writer appends into the export element, and disposing it at the end of each
                // using flushes that DTO's element into the document, one element per DTO, in
                // argument order.
                using (XmlWriter w = export.CreateNavigator().AppendChild())
                {
                    // Made for the runtime type, so each DTO gets its own element name and
                    // namespace.
                    new DataContractSerializer(dto.GetType()).WriteObject(w, dto);
                }
            }
            return doc;
        }

        private static string Listed(ValvavelImporterBase importer)
        {
            // Each result as item type and name, comma-joined in the importer's order, so a single
            // string assertion checks both what was found and its order.
            return string.Join(", ", importer.GetImportResult().Select(a => a.ItemType + " " + a.Name));
        }

        [Fact]
        public void Version8ExportIsListedThenImportedWithMediaUploadedAndMatchedItemsReused()
        {
            // Named after the logo's identifier m-logo; the stored copy must match these bytes.
            File.WriteAllBytes(Path.Combine(media.FullName, "m-logo.png"), Png);
            BaseSettings settings = new BaseSettings();
            // Section Player; after import the server's internal settings hold the key
            // Player#Volume.
            settings.SetValue("Volume", "7", "Player");
            FolderDetailDTO folder = new FolderDetailDTO { ID = 11, Name = "Campaigns", BaseDetail = new BaseDetailDTO { Identifier = "f-campaigns" } };
            // Refers to folder 11 by its old ID, which must become the new folder's ID.
            MediaItemDTO logo = new MediaItemDTO(21) { Name = "logo.png", IsOriginal = true, Extension = ".png", Folder = new FolderItemDTO(11), BaseDetail = new BaseDetailDTO { Identifier = "m-logo" },
                MediaType = new MediaTypeDTO(1, "Image", "", new List<MediaExtensionDTO>(), MediaBookingModules.LOCAL_FILE, "IMAGE") };
            // A URL item, with no file in the media folder.
            MediaItemDTO site = new MediaItemDTO(22) { Name = "news site", IsOriginal = true, BaseDetail = new BaseDetailDTO { Identifier = "m-url" },
                MediaType = new MediaTypeDTO(2, "Url", "", new List<MediaExtensionDTO>(), MediaBookingModules.URL, "URL") };
            LayerProfileDTO primary = new LayerProfileDTO(9, "Primary", LayerProfileTypes.Primary, new List<MediaTypeDTO>(), true);
            LayerDetailDTO layer = new LayerDetailDTO { ID = 31, Name = "Main", IsGlobal = true, LayerProfile = primary, BaseDetail = new BaseDetailDTO { Identifier = "l-main" } };
            ScreenLayoutDetailDTO layout = new ScreenLayoutDetailDTO { ID = 41, Name = "Full screen", ScreenType = new ScreenTypeDTO(1, "Landscape", 4, "LANDSCAPE"), BaseDetail = new BaseDetailDTO { Identifier = "s-full" } };
            // Its default layer was left out of the export
            layout.ScreenLayoutLayers.Add(new ScreenLayoutLayerDTO { Layer = new LayerItemDTO(31) { BaseItem = new BaseItemDTO { Identifier = "l-main" } }, LayerProfile = primary, RenderProperties = new RenderPropertiesDTO(),
                DefaultLayer = new LayerItemDTO(39) });
            // Refers to layer 31 by its old ID and to the logo DTO, and both must be rewritten to
            // new IDs.
            BookingDTO booking = new BookingDTO { BookingId = 51, Name = "Morning", GlobalLayers = new List<int> { 31 }, BaseDetail = new BaseDetailDTO { Identifier = "b-morning" },
                MediaBookings = new List<MediaBookingDTO> { new MediaBookingDTO(0, "logo.png", TimeSpan.FromSeconds(10), new List<MediaBookingElementDTO> { new MediaBookingElementDTO(false, TimeSpan.FromSeconds(10), logo) }, 1, Png.Length) } };
            // The settings are exported too but are not named in the listing, which has only the
            // six other items.
            XmlDocument export = Export(settings, folder, logo, site, layer, layout, booking);

            // Listing uses an importer of its own, so the import below starts from a fresh one.
            Assert.Equal("MediaLibraryFolder Campaigns, MediaItem logo.png, MediaItem news site, Layer Main, Template Full screen, Booking Morning",
                Listed(new Valvavel8Importer(token, export, Configuration())));
            Valvavel8Importer importer = new Valvavel8Importer(token, export, Configuration());
            importer.Import();
            // One result per listed item.
            Assert.Equal(6, importer.GetImportResult().Count);
            // A second import of the same export: the Single calls below prove that it reuses what
            // the first import made instead of adding copies.
            new Valvavel8Importer(token, export, Configuration()).Import();

            FolderDetailDTO newFolder = stored.Stored<FolderDetailDTO>().Single(a => a.Name == "Campaigns");
            List<MediaItemDTO> newMedia = stored.Stored<MediaItemDTO>();
            Assert.Equal(new[] { "logo.png", "news site" }, newMedia.Select(a => a.Name));
            // The logo's old folder reference, 11, now carries the new folder's ID.
            Assert.Equal(newFolder.ID, newMedia[0].Folder.ID);
            // Two stored files, only one of them a .png, and that one holds the uploaded bytes.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(root, "data", "state", "media")).Length);
            Assert.Equal(Png, File.ReadAllBytes(Directory.GetFiles(Path.Combine(root, "data", "state", "media"), "*.png").Single()));
            LayerDetailDTO newLayer = stored.Stored<LayerDetailDTO>().Single();
            Assert.Equal(newLayer.ID, stored.Stored<ScreenLayoutDetailDTO>().Single().ScreenLayoutLayers.Single().Layer.ID);
            // Layer 39 was not exported, so the default layer reference is dropped.
            Assert.Null(stored.Stored<ScreenLayoutDetailDTO>().Single().ScreenLayoutLayers.Single().DefaultLayer);
            BookingDTO newBooking = stored.Stored<BookingDTO>().Single();
            Assert.Equal(new[] { newLayer.ID }, newBooking.GlobalLayers);
            Assert.Equal(newMedia[0].ID, newBooking.MediaBookings.Single().MediaBookingElements.Single().MediaItem.ID);
            // Section and name are joined with # in the stored key.
            Assert.True(Client<ICoreServices>("CoreServices").GetServerSettings(token).InternalSettings.ContainsKey("Player#Volume"));
        }

        private static V7.GroupDetailDTO Group(int id, string name, V7.GroupTypes type, V7.GroupDetailDTO parent, bool inMediaLibrary = false)
        {
            // Path joins the IDs from the root down with dots: root 1 gives "1", Acme 2 under it
            // gives "1.2", and Acme North 3 under Acme gives "1.2.3". Parent copies the parent's
            // ID, type and path.
            return new V7.GroupDetailDTO { ID = id, Name = name, Type = type, Path = parent == null ? "" + id : parent.Path + "." + id, ShowInMediaLibrary = inMediaLibrary,
                Parent = parent == null ? null : new V7.GroupItemDTO { ID = parent.ID, Type = parent.Type, Path = parent.Path } };
        }

        private static V7.BookingDTO Weekly(int id, string name, bool saturday, bool sunday)
        {
            // Weekly on global layer 31 from 8:00 to 17:00, with only the Saturday and Sunday
            // flags taken from the caller.
            V7.BookingDTO booking = new V7.BookingDTO { BookingId = id, Name = name, GlobalLayers = { 31 }, RecurranceInterval = V7.BookingDTO.BookingInterval.WEEKLY, Saturday = saturday, Sunday = sunday,
                RecurringStartTime = new DateTime(2026, 1, 1, 8, 0, 0), RecurringEndTime = new DateTime(2026, 1, 1, 17, 0, 0) };
            // Its single element refers to media item 21, the poster, by ID.
            booking.MediaBookings.Add(new V7.MediaBookingDTO { Name = "poster.png", Duration = TimeSpan.FromSeconds(10), MediaType = 1,
                MediaBookingElements = { new V7.MediaBookingElementDTO { MediaItem = new V7.MediaItemDTO(21) { IsOriginal = true }, Settings = "" } } });
            return booking;
        }

        [Fact]
        public void Version7ExportIsListedThenImportedIntoSitesGroupsAndFoldersWithRecurringBookings()
        {
            // For version 7 the media file is named after the item's ID, 21, plus its extension.
            File.WriteAllBytes(Path.Combine(media.FullName, "21.png"), Png);
            // sites is the site root; Acme and Beta, directly under it, become sites, while Acme
            // North, one level down and shown in the media library, becomes a group under Acme and
            // also a folder.
            V7.GroupDetailDTO sites = Group(1, "sites", V7.GroupTypes.SITEROOT, null);
            V7.GroupDetailDTO acme = Group(2, "Acme", V7.GroupTypes.GROUP, sites), beta = Group(4, "Beta", V7.GroupTypes.GROUP, sites);
            V7.GroupDetailDTO north = Group(3, "Acme North", V7.GroupTypes.GROUP, acme, true);
            V7.GroupItemDTO northItem = new V7.GroupItemDTO { ID = 3, Name = north.Name, Type = V7.GroupTypes.GROUP, Path = north.Path, ShowInMediaLibrary = true };
            // Its group, Acme North, decides both its folder and its site owner after import.
            V7.MediaItemDTO poster = new V7.MediaItemDTO(21) { Name = "poster.png", IsOriginal = true, Extension = ".png", MediaType = new V7.MediaTypeDTO { Id = 1, MediaCode = "IMAGE" }, Groups = { northItem } };
            V7.GroupItemDTO acmeItem = new V7.GroupItemDTO { ID = 2, Type = V7.GroupTypes.GROUP, Path = acme.Path };
            // Both layers give Acme access; Main is global and Local is not, and template 41 uses
            // both.
            V7.LayerDetailDTO layer = new V7.LayerDetailDTO { ID = 31, Name = "Main", IsGlobal = true, Templates = { new V7.TemplateDetailDTO { ID = 41 } }, LayerAccess = { acmeItem } };
            V7.LayerDetailDTO local = new V7.LayerDetailDTO { ID = 32, Name = "Local", Templates = { new V7.TemplateDetailDTO { ID = 41 } }, LayerAccess = { acmeItem } };
            V7.TemplateDetailDTO template = new V7.TemplateDetailDTO { ID = 41, Name = "Full screen", ScreenType = new V7.ScreenTypeDTO { TypeCode = "LANDSCAPE" }, RenderProperties = new V7.RenderPropertiesDTO() };
            // Layers 31 and 32 in that order, each with profile type None cast to the version 7
            // integer.
            template.TemplateLayers.AddRange(new[] { 31, 32 }.Select(id => new V7.TemplateLayerDTO { Layer = new V7.LayerDetailDTO { ID = id }, RenderProperties = new V7.RenderPropertiesDTO(), LayerProfile = new V7.LayerProfileDTO { ProfileType = (int)LayerProfileTypes.None } }));
            V7.PlayerDetailDTO player = new V7.PlayerDetailDTO { ID = 71, Name = "Lobby", Identifier = "lobby-1", Type = new V7.PlayerTypeDTO { Module = "PLAYER", TypeCode = "PC" }, RenderProperties = new V7.RenderPropertiesDTO(), Groups = { acmeItem } };
            V7.ScreenDetailDTO screen = new V7.ScreenDetailDTO { ID = 81, Name = "Lobby screen", Template = new V7.TemplateDetailDTO { ID = 41 }, Player = new V7.PlayerDetailDTO { ID = 71 },
                ScreenType = new V7.ScreenTypeDTO { TypeCode = "LANDSCAPE" }, RenderProperties = new V7.RenderPropertiesDTO(), Groups = { acmeItem } };
            V7.BookingDTO onScreen = Weekly(53, "Lobby", false, false);
            // Channel 91 is resolved through the layer mapping below (channel 91, screen 81, layer
            // 32) to the Local layer.
            onScreen.Layers.Add(91);
            // Acme, her only group, becomes both her site owner and her group.
            V7.UserDetailDTO admin = new V7.UserDetailDTO { ID = 61, Name = "Ann", Username = "ann", UserType = V7.UserTypes.SITEADMIN, Groups = { new V7.GroupItemDTO { ID = 2, Type = V7.GroupTypes.GROUP, Path = acme.Path } } };
            V7.BaseSettings settings = new V7.BaseSettings { InternalSettings = { { "Volume", "7" } } };
            XmlDocument export = Export(settings, sites, acme, north, beta, admin, poster, layer, local, template, player, screen, new V7.LayerMappingDTO { ChannelId = 91, ScreenId = 81, LayerId = 32 },
                Weekly(51, "Saturdays", true, false), Weekly(52, "Sundays", false, true), onScreen);

            // Groups, user, media, layers, template and bookings come first, then player and
            // screen, although the export puts the bookings last; settings and the layer mapping
            // are not listed.
            Assert.Equal("Group sites, Group Acme, Group Acme North, Group Beta, User Ann, MediaItem poster.png, Layer Main, Layer Local, Template Full screen, Booking Saturdays, Booking Sundays, Booking Lobby, "
                + "Player Lobby, Screen Lobby screen",
                Listed(new Valvavel7Importer(token, export, Configuration())));
            new Valvavel7Importer(token, export, Configuration()).Import();

            List<SiteDetailDTO> newSites = stored.Stored<SiteDetailDTO>();
            // The site root is stored as a site named Root, and Beta becomes a site although
            // nothing refers to it.
            Assert.Equal(new[] { "Root", "Acme", "Beta" }, newSites.Select(a => a.Name));
            // Acme's site, second in the stored order.
            int acmeSite = newSites[1].ID;
            GroupDetailDTO acmeGroup = stored.Stored<GroupDetailDTO>().Single(a => a.Name == "Acme"), northGroup = stored.Stored<GroupDetailDTO>().Single(a => a.Name == "Acme North");
            Assert.Equal(acmeGroup.ID, northGroup.Parent.ID);
            UserDetailDTO ann = stored.Stored<UserDetailDTO>().Single();
            Assert.Equal(new[] { acmeSite, acmeGroup.ID }, new[] { ann.BaseDetail.SiteOwner.ID, ann.Groups.Single().ID });
            FolderDetailDTO acmeFolder = stored.Stored<FolderDetailDTO>().Single(a => a.Name == "Acme"), northFolder = stored.Stored<FolderDetailDTO>().Single(a => a.Name == "Acme North");
            Assert.Equal(new[] { acmeFolder.ID, acmeSite }, new[] { northFolder.Parent.ID, northFolder.BaseDetail.SiteOwner.ID });
            MediaItemDTO newPoster = stored.Stored<MediaItemDTO>().Single();
            Assert.Equal(new[] { northFolder.ID, acmeSite }, new[] { newPoster.Folder.ID, newPoster.BaseDetail.SiteOwner.ID });
            Assert.Equal(Png, File.ReadAllBytes(Directory.GetFiles(Path.Combine(root, "data", "state", "media")).Single()));
            LayerDetailDTO newLayer = stored.Stored<LayerDetailDTO>().Single(a => a.Name == "Main"), localLayer = stored.Stored<LayerDetailDTO>().Single(a => a.Name == "Local");
            Assert.Equal(new[] { acmeSite, acmeGroup.ID }, new[] { newLayer.BaseDetail.SiteOwner.ID, newLayer.LayerAccess.Single().ID });
            ScreenLayoutDetailDTO newLayout = stored.Stored<ScreenLayoutDetailDTO>().Single();
            Assert.Equal(new[] { newLayer.ID, localLayer.ID }, newLayout.ScreenLayoutLayers.Select(a => a.Layer.ID));
            PlayerDetailDTO newPlayer = stored.Stored<PlayerDetailDTO>().Single();
            ScreenDetailDTO newScreen = stored.Stored<ScreenDetailDTO>().Single();
            Assert.Equal(new[] { acmeSite, newLayout.ID, newPlayer.ID }, new[] { newPlayer.BaseDetail.SiteOwner.ID, newScreen.ScreenLayout.ID, newScreen.Player.ID });
            List<BookingDTO> bookings = stored.Stored<BookingDTO>();
            // Hours 8-17 come from the 8:00 start and 17:00 end, and the days from the flags: SAT
            // for Saturday only, SUN for Sunday only, and all seven days when neither flag is set.
            Assert.Equal(new[] { "Saturdays 0 0/0 8-17/0 ? 1/1 SAT/1 1/1", "Sundays 0 0/0 8-17/0 ? 1/1 SUN/1 1/1", "Lobby 0 0/0 8-17/0 ? 1/1 MON,TUE,WED,THU,FRI,SUN,SAT/1 1/1" },
                bookings.Select(a => a.Name + " " + a.CronLimit));
            // The Lobby booking's channel 91 has become the new Local layer's ID.
            Assert.Equal(localLayer.ID, bookings[2].Layers.Single());
            // Layer 31 and media item 21 are rewritten to the new Main layer and poster in every
            // booking.
            Assert.All(bookings, a => Assert.Equal(new[] { newLayer.ID, newPoster.ID }, new[] { a.GlobalLayers.Single(), a.MediaBookings.Single().MediaBookingElements.Single().MediaItem.ID }));
        }

        [Fact]
        public void Version7ExportWithAnUnknownProfileALayerWithoutProfileAndAMissingMediaFileIsImported()
        {
            V7.GroupDetailDTO sites = Group(1, "sites", V7.GroupTypes.SITEROOT, null), acme = Group(2, "Acme", V7.GroupTypes.GROUP, sites);
            V7.GroupItemDTO acmeItem = new V7.GroupItemDTO { ID = 2, Type = V7.GroupTypes.GROUP, Path = acme.Path };
            // Bob is also in user profile group 5, which the export does not hold, and he is
            // imported all the same.
            V7.UserDetailDTO bob = new V7.UserDetailDTO { ID = 62, Name = "Bob", Username = "bob", UserType = V7.UserTypes.SITEADMIN,
                Groups = { acmeItem, new V7.GroupItemDTO { ID = 5, Name = "Kiosk operators", Type = V7.GroupTypes.USERPROFILE } } };
            // No file is written for it to the media folder, so its upload fails.
            V7.MediaItemDTO lost = new V7.MediaItemDTO(21) { Name = "lost.png", IsOriginal = true, Extension = ".png", MediaType = new V7.MediaTypeDTO { Id = 1, MediaCode = "IMAGE" } };
            V7.LayerDetailDTO ticker = new V7.LayerDetailDTO { ID = 31, Name = "Ticker", IsGlobal = true, Templates = { new V7.TemplateDetailDTO { ID = 41 } }, LayerAccess = { acmeItem } };
            // The template layer carries no LayerProfile at all, and it must come out as profile
            // type None.
            V7.TemplateDetailDTO template = new V7.TemplateDetailDTO { ID = 41, Name = "Ticker only", ScreenType = new V7.ScreenTypeDTO { TypeCode = "LANDSCAPE" }, RenderProperties = new V7.RenderPropertiesDTO(),
                TemplateLayers = { new V7.TemplateLayerDTO { Layer = new V7.LayerDetailDTO { ID = 31 }, RenderProperties = new V7.RenderPropertiesDTO() } } };
            XmlDocument export = Export(sites, acme, bob, lost, ticker, template, Weekly(51, "Weekdays", false, false));
            // Lists already in the working folder, so that only those this import adds are deleted
            // afterwards.
            string[] failedMediaLists = Directory.GetFiles(".", "failed_media_*.txt");

            new Valvavel7Importer(token, export, Configuration()).Import();
            // The importer lists the media it could not upload in the working folder
            Directory.GetFiles(".", "failed_media_*.txt").Except(failedMediaLists).ToList().ForEach(File.Delete);

            Assert.Equal("bob", stored.Stored<UserDetailDTO>().Single().Username);
            LayerDetailDTO newTicker = stored.Stored<LayerDetailDTO>().Single();
            Assert.Equal(LayerProfileTypes.None, newTicker.LayerProfile.GetProfileType());
            Assert.Equal(newTicker.ID, stored.Stored<ScreenLayoutDetailDTO>().Single().ScreenLayoutLayers.Single().Layer.ID);
            // The item whose file was missing is not stored.
            Assert.Empty(stored.Stored<MediaItemDTO>());
            // The booking keeps its media booking, but no element points at the media that never arrived
            Assert.Empty(stored.Stored<BookingDTO>().Single().MediaBookings.Single().MediaBookingElements);
        }
    }
}
