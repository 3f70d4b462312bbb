/*
 * Reads an export document whose root children are serialized DTOs, sorts them by element name
 * into dictionaries keyed by their exported IDs, then writes them into the current installation
 * through the service facades held by ImportConfiguration. Import saves in a fixed order (folders,
 * user profiles, layers, media, screen layouts, bookings, settings), because later steps resolve
 * references through entries that earlier steps have already updated. Each save step loads the
 * items that already exist, builds identifier-to-ID and ID-to-ID lookups, and passes every
 * imported DTO to ImportDTO. ImportDTO decides whether to match, create or skip, and overwrites
 * the DTO's ID with the target installation's ID. After that, a dictionary key still holds the
 * exported ID while the stored DTO holds the new ID, and that pair is how later steps translate
 * references. GetImportResult only parses the document and lists what it holds, without saving
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Web;
using LorvoDex.Entities;
using LorvoDex.Entities.Import;
using LorvoDex.Interfaces;
using LorvoDex.Messages;
using Ionic.Zip;

using System.Xml;
using System.CodeDom.Compiler;

using log4net;
namespace SolriTro.Export.Import
{
    /// <summary>
    /// Deserialization of each XML fragment is inherited from ValvavelImporterBase through
    /// ImportDTOFromXmlString, and ContractsNameSpace is overridden for that base.
    /// </summary>
    public class Valvavel8Importer : ValvavelImporterBase
    {
        /// <summary>
        /// Only stores its inputs; the document is not parsed until Import or GetImportResult is
        /// called.
        /// </summary>
        public Valvavel8Importer(string userToken, XmlDocument xdoc, ImportConfigurationDTO ImportConfiguration)
        {
            this.ImportConfiguration = ImportConfiguration;
            this.userToken = userToken;
            this.xdoc = xdoc;
        }

        #region Members
        protected static ILog log = LogManager.GetLogger(typeof(Valvavel8Importer));
        private ImportConfigurationDTO ImportConfiguration;
        private string userToken;
        private XmlDocument xdoc;
        /// <summary>
        /// Set only when the document holds a BaseSettings element; while it is null, SaveSettings
        /// logs and returns without touching the server.
        /// </summary>
        private BaseSettings oldSettings;
        /// <summary>
        /// Each of these dictionaries is keyed by the ID the item had in the export file. ImportDTO
        /// later rewrites the value's own ID to the target ID: the matched ID, the saved ObjectId,
        /// or -1 when skipped.
        /// </summary>
        private Dictionary<int, GroupDetailDTO> groups = new Dictionary<int, GroupDetailDTO>();
        private Dictionary<int, UserDetailDTO> users = new Dictionary<int, UserDetailDTO>();
        private Dictionary<int, LayerDetailDTO> layers = new Dictionary<int, LayerDetailDTO>();
        private Dictionary<int, ScreenLayoutDetailDTO> screenLayouts = new Dictionary<int, ScreenLayoutDetailDTO>();
        private Dictionary<int, PlayerDetailDTO> players = new Dictionary<int, PlayerDetailDTO>();
        private Dictionary<int, MediaServerDetailDTO> mediaServers = new Dictionary<int, MediaServerDetailDTO>();
        private Dictionary<int, ScreenDetailDTO> screens = new Dictionary<int, ScreenDetailDTO>();
        private Dictionary<int, BookingDTO> bookings = new Dictionary<int, BookingDTO>();
        /// <summary>
        /// Keyed by ChannelId rather than by an ID, unlike the other dictionaries.
        /// </summary>
        private Dictionary<int, LayerMappingDTO> layerMappings = new Dictionary<int, LayerMappingDTO>();
        private Dictionary<int, MediaItemDTO> mediaItems = new Dictionary<int, MediaItemDTO>();
        private Dictionary<int, FolderDetailDTO> folders = new Dictionary<int, FolderDetailDTO>();
        /// <summary>
        /// Keyed by the target-installation ID of an original media item. The value holds the
        /// server's derived items for it, in server order and without the first entry.
        /// CreateNewBooking reads it to repoint non-original booking elements.
        /// </summary>
        private Dictionary<int, List<MediaItemDTO>> childMediaItems = new Dictionary<int,List<MediaItemDTO>>();
        private Dictionary<int, UserProfileDetailDTO> userProfiles = new Dictionary<int, UserProfileDetailDTO>();
        #endregion

        #region Public Methods
        public override string ContractsNameSpace { get { return "LorvoDex"; } }
        /// <summary>
        /// Every step only logs its per-item failures, so the returned ResultDTO is the same
        /// whether or not any item was saved. The order matters: folders before media and layers,
        /// layers before screen layouts and bookings, and media before screen layouts and bookings,
        /// because those later steps look up IDs that the earlier steps rewrote.
        /// </summary>
        public override ResultDTO Import()
        {
            //Deserialize 
            ParseDTOs(xdoc);

            //Folders
            SaveFolders();

            SaveUserProfiles();

            SaveLayers();

            SaveMedia();

            SaveScreenLayouts();

            SaveBookings();

            SaveSettings();

            return new ResultDTO();
        }

        /// <summary>
        /// Parses the document into the same dictionaries that Import uses and lists folders,
        /// users, media items (derived ones included), layers, screen layouts, bookings, players
        /// and screens, in that order. Groups, media servers, layer mappings, user profiles and
        /// settings are parsed but not listed.
        /// </summary>
        public override List<ImportContentDTO> GetImportResult()
        {
            List<ImportContentDTO> items = new List<ImportContentDTO>();
            ParseDTOs(xdoc);

            foreach (FolderDetailDTO folder in folders.Values)
            {
                items.Add(new ImportContentDTO(folder.BaseDetail.Identifier, folder.Name, TreeViewItemTypes.MediaLibraryFolder));
            }

            foreach (UserDetailDTO user in users.Values)
            {
                items.Add(new ImportContentDTO(user.BaseDetail.Identifier, user.Name, TreeViewItemTypes.User));
            }

            foreach (MediaItemDTO mediaItem in mediaItems.Values)
            {
                items.Add(new ImportContentDTO(mediaItem.BaseDetail.Identifier, mediaItem.Name, TreeViewItemTypes.MediaItem));
            }
            
            foreach (LayerDetailDTO layer in layers.Values)
            {
                items.Add(new ImportContentDTO(layer.BaseDetail.Identifier, layer.Name, TreeViewItemTypes.Layer));
            }

            foreach (ScreenLayoutDetailDTO screenLayout in screenLayouts.Values)
            {
                items.Add(new ImportContentDTO(screenLayout.BaseDetail.Identifier, screenLayout.Name, TreeViewItemTypes.Template));
            }

            foreach (BookingDTO booking in bookings.Values)
            {
                items.Add(new ImportContentDTO(booking.BaseDetail.Identifier, booking.Name, TreeViewItemTypes.Booking));
            }

            foreach (PlayerDetailDTO p in players.Values)
            {
                items.Add(new ImportContentDTO(p.BaseDetail.Identifier, p.Name, TreeViewItemTypes.Player));
            }

            foreach (ScreenDetailDTO p in screens.Values)
            {
                items.Add(new ImportContentDTO(p.BaseDetail.Identifier, p.Name, TreeViewItemTypes.Screen));
            }

            return items;
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// The element name picks the type: for example, an element named LayerDetailDTO is
        /// deserialized as LorvoDex.Entities.LayerDetailDTO. Deserialization runs before the name
        /// is checked, so unknown elements are still passed to ImportDTOFromXmlString before the
        /// warning is logged. Duplicate IDs are handled two ways: indexer assignment keeps the last
        /// occurrence, while the ContainsKey-guarded types (layers, bookings and all media kinds)
        /// keep the first.
        /// </summary>
        private void ParseDTOs(XmlDocument xdoc)
        {
            foreach (XmlNode node in xdoc.DocumentElement.ChildNodes)
            {
                // OuterXml includes the element's own tag, so the fragment handed to the
                // deserializer is a complete document root for that type.
                string content = node.OuterXml ?? "";
                string name = node.Name;
                string fullName = "LorvoDex.Entities." + name;
                object instance = this.ImportDTOFromXmlString(content, fullName);

                if ("GroupDetailDTO" == name)
                {
                    GroupDetailDTO group = instance as GroupDetailDTO;
                    groups[group.ID] = group;
                }
                else if ("UserDetailDTO" == name)
                {
                    UserDetailDTO user = instance as UserDetailDTO;
                    users[user.ID] = user;
                }
                else if ("LayerDetailDTO" == name)
                {
                    LayerDetailDTO dto = instance as LayerDetailDTO;
                    if (!layers.ContainsKey(dto.ID))
                    {
                        layers.Add(dto.ID, dto);
                    }
                }
                else if ("ScreenLayoutDetailDTO" == name)
                {
                    ScreenLayoutDetailDTO dto = instance as ScreenLayoutDetailDTO;
                    screenLayouts[dto.ID] = dto;
                }
                else if ("MediaServerDetailDTO" == name)
                {
                    MediaServerDetailDTO dto = instance as MediaServerDetailDTO;
                    mediaServers[dto.ID] = dto;
                }
                else if ("PlayerDetailDTO" == name)
                {
                    PlayerDetailDTO dto = instance as PlayerDetailDTO;
                    players[dto.ID] = dto;
                }
                else if ("ScreenDetailDTO" == name)
                {
                    ScreenDetailDTO dto = instance as ScreenDetailDTO;
                    screens[dto.ID] = dto;
                }
                else if ("BookingDTO" == name)
                {
                    BookingDTO dto = instance as BookingDTO;
                    // Bookings are keyed by BookingId rather than by ID.
                    if (!bookings.ContainsKey(dto.BookingId))
                    {
                        bookings.Add(dto.BookingId, dto);
                    }
                }
                else if ("LayerMappingDTO" == name)
                {
                    LayerMappingDTO dto = instance as LayerMappingDTO;
                    layerMappings[dto.ChannelId] = dto;
                }
                else if ("MediaItemDTO" == name)
                {
                    // Plain, video and sound media items share one dictionary, so their IDs share
                    // one key space and the first item wins on a clash.
                    MediaItemDTO dto = instance as MediaItemDTO;
                    if (!mediaItems.ContainsKey(dto.ID))
                        mediaItems.Add(dto.ID, dto);
                }
                else if ("VideoMediaItemDTO" == name)
                {
                    VideoMediaItemDTO dto = instance as VideoMediaItemDTO;
                    if (!mediaItems.ContainsKey(dto.ID))
                        mediaItems.Add(dto.ID, dto);
                }
                else if ("SoundMediaItemDTO" == name)
                {
                    SoundMediaItemDTO dto = instance as SoundMediaItemDTO;
                    if (!mediaItems.ContainsKey(dto.ID)) 
                        mediaItems.Add(dto.ID, dto);
                }
                else if ("FolderDetailDTO" == name)
                {
                    FolderDetailDTO dto = instance as FolderDetailDTO;
                    folders[dto.ID] = dto;
                }
                else if ("BaseSettings" == name)
                {
                    // A direct cast, so an instance of another type throws here instead of
                    // becoming null; if several BaseSettings elements appear, the last one is
                    // kept.
                    oldSettings = (BaseSettings)instance;
                }
                else if ("UserProfileDetailDTO" == name)
                {
                    UserProfileDetailDTO dto = instance as UserProfileDetailDTO;
                    userProfiles[dto.ID] = dto;
                }
                else
                {
                    log.Warn("Found not supported data in the file: " + name);
                }
            }
        }

        /// <summary>
        /// Runs last in Import. It starts from the server's current settings and overlays only the
        /// groups present in the file, so settings missing from the export keep their present
        /// values.
        /// </summary>
        private void SaveSettings()
        {
            if(oldSettings == null)
            {
                log.Info("Found no server settings to import.");
                return;
            }

            BaseSettings settings = ImportConfiguration.CoreServices.GetServerSettings(userToken);
            // Each entry in InternalSettings is handed as a whole to SetValue; the key itself is
            // used only to look the entry up.
            foreach( string group in oldSettings.InternalSettings.Keys ) {
                settings.SetValue(oldSettings.InternalSettings[group]);
            }

            SaveResultDTO dto = ImportConfiguration.PublisherAdminServices.SaveServerSettings(userToken, settings);
            if (!dto.Success)
            {
                log.Warn("Failed to save server settings with error: " + dto.Name);
            }
        }

        /// <summary>
        /// The lookups cover every node of the current folder tree that has a BaseItem, since the
        /// identifier is read from it. ToDictionary throws if two current folders share an
        /// identifier.
        /// </summary>
        private void SaveFolders()
        {
            log.Info("Found " + folders.Count + " folders in this import.");
            FolderItemDTO folderTree = ImportConfiguration.PublisherServices.GetMediaLibraryFolderTree(userToken);
            // FlattenFolderTree runs once here; the Where filter is deferred and is evaluated
            // again by each ToDictionary below over the same list.
            var currentFolders =
                FlattenFolderTree(folderTree)
                .Where(a => a.BaseItem != null);

            Dictionary<string, int> identifierToId =
                currentFolders
                .ToDictionary(
                    a => a.BaseItem.Identifier,
                    a => a.ID);

            Dictionary<int, int> idsToIds =
                currentFolders
                .ToDictionary(a => a.ID, a => a.ID);

            foreach (FolderDetailDTO folder in folders.Values)
            {
                ImportDTO("Folder", identifierToId, idsToIds, folder, CreateNewFolder);
            }
        }

        /// <summary>
        /// The parent is cleared, so a newly created folder is saved without its exported parent
        /// link. The folder's ID is set from ObjectId even when the save reports failure. Any
        /// exception is logged and turned into a "Failed" result instead of stopping the import.
        /// </summary>
        private ResultDTO CreateNewFolder(IDetailDTO detail, string oldIdentifier)
        {
            try
            {
                FolderDetailDTO folder = detail as FolderDetailDTO;

                folder.ID = 0;
                folder.Parent = null;

                ClearBaseDetail(folder.BaseDetail);

                SaveResultDTO res = ImportConfiguration.PublisherAdminServices.SaveFolder(userToken, folder);

                if (!res.Success)
                {
                    log.Warn("SaveFolder: Failed to save folder with error message " + res.Name + " and error code: " + res.ErrorCode);
                }
                else
                {
                    log.Info("Successfully imported folder: " + folder.Name);
                }
                folder.ID = res.ObjectId;

                return new ResultDTO(res.Success, "", 0);
            }
            catch (Exception ex)
            {
                log.Warn("SaveFolder: Failed to add folder with exception " + ex);
            }

            return new ResultDTO("Failed", 0);
        }

        /// <summary>
        /// Pre-order walk: a node, then each child's whole subtree. For example, a root with
        /// children A (which holds A1) and B gives [root, A, A1, B].
        /// </summary>
        private List<FolderItemDTO> FlattenFolderTree(FolderItemDTO folderTree)
        {
            List<FolderItemDTO> result = new List<FolderItemDTO>();
            result.Add(folderTree);
            foreach (FolderItemDTO child in folderTree.Children)
            {
                result.AddRange(FlattenFolderTree(child));
            }
            return result;
        }

        /// <summary>
        /// Progress counters for the log lines in CreateNewMedia; SaveMedia resets them before each
        /// run.
        /// </summary>
        private int totalMediaCount;
        private int mediaCounter;
        /// <summary>
        /// Only items flagged IsOriginal are imported; derived items are expected to come back from
        /// the server. After an original ends up with a positive ID, whether matched or created,
        /// its server-side list is fetched. Everything after the first entry is recorded as its
        /// children. Skipped items (-1) and uploads that returned nothing (ID left at 0) are not
        /// fetched.
        /// </summary>
        private void SaveMedia()
        {
            totalMediaCount = mediaItems.Values.Count(a => a.IsOriginal);
            mediaCounter = 0;
            log.Info("Found " + totalMediaCount + " media items in this import.");

            List<MediaItemDTO> currentMediaItems = ImportConfiguration.PublisherAdminServices.GetAllMediaItemDetails(userToken);

            Dictionary<string, int> identifierToId =
                currentMediaItems.ToDictionary(
                    a => a.BaseDetail.Identifier,
                    a => a.ID);

            Dictionary<int, int> idsToIds =
                currentMediaItems.ToDictionary(a => a.ID, a => a.ID);

            // The same IsOriginal filter as the count above, so totalMediaCount equals the number
            // of items passed to ImportDTO here.
            foreach (MediaItemDTO mediaItem in mediaItems.Values.Where(a => a.IsOriginal))
            {
                ImportDTO("Media", identifierToId, idsToIds, mediaItem, CreateNewMedia);

                if (mediaItem.ID > 0)
                {
                    List<MediaItemDTO> children = 
                        ImportConfiguration.PublisherServices.GetMediaItem(
                            userToken, 
                            mediaItem.ID);

                    // A list of one holds only the original itself, so nothing is recorded for it.
                    if (children != null && children.Count > 1)
                    {
                        childMediaItems.Add(mediaItem.ID, children.Skip(1).ToList());
                    }
                }
            }
        }

        /// <summary>
        /// URL, RSS and VIDEO_STREAMING items are registered by uploading a one-byte stream under
        /// the matching module. Every other type is read from the media folder as the old
        /// identifier plus the extension: identifier abc with extension .jpg resolves to
        /// MediaFolder/abc.jpg. Without a file, or with a path outside the folder, the upload never
        /// happens and the failure result is returned.
        /// </summary>
        private ResultDTO CreateNewMedia(IDetailDTO detail, string oldIdentifier)
        {
            MediaItemDTO mi = detail as MediaItemDTO;
            UploadResponseMessage res = null;

            log.Info("************************************************");
            log.Info("*** Importing media \"" + detail.Name + "\" " + (++mediaCounter) + " of " + totalMediaCount);
            log.Info("************************************************");

            // One zero-filled byte shared by the three non-file branches; each branch wraps it in
            // its own stream.
            byte[] placeholderBytes = new byte[1];
            if (mi.MediaType.MediaCode == "URL")
            {
                
                using (System.IO.Stream stream = new MemoryStream(placeholderBytes))
                {
                    res = ImportConfiguration.FileServices.AddMediaItem(
                        new UploadStreamMessage(userToken, mi.Name, MediaBookingModules.URL, stream));
                }
            }
            else if (mi.MediaType.MediaCode == "RSS")
            {
                
                using (System.IO.Stream stream = new MemoryStream(placeholderBytes))
                {
                    res = ImportConfiguration.FileServices.AddMediaItem(
                        new UploadStreamMessage(userToken, mi.Name, MediaBookingModules.RSS, stream));
                }
            }
            else if (mi.MediaType.MediaCode == "VIDEO_STREAMING")
            {
                
                using (System.IO.Stream stream = new MemoryStream(placeholderBytes))
                {
                    res = ImportConfiguration.FileServices.AddMediaItem(
                        new UploadStreamMessage(userToken, mi.Name, MediaBookingModules.VIDEO_STREAM, stream));
                }
            }
            else
            {
                // Both paths are made absolute and normalized so that segments such as ".." in the
                // identifier are resolved before IsInFolder compares them.
                string mediaFolderPath = Path.GetFullPath(ImportConfiguration.MediaFolder.FullName);
                string mediaFilePath = Path.GetFullPath(Path.Combine(mediaFolderPath, oldIdentifier + mi.Extension));
                FileInfo info = new FileInfo(mediaFilePath);

                if (!IsInFolder(mediaFolderPath, info.FullName))
                {
                    log.Warn("Media file path for " + mi.Name + " is outside the media folder: " + info.FullName);
                }
                else if (info.Exists)
                {
                    using (Stream stream = info.OpenRead())
                    {
                        res = ImportConfiguration.FileServices.AddMediaItem(
                            new UploadStreamMessage(userToken, mi.Name, MediaBookingModules.LOCAL_FILE, stream));
                    }
                }
                else
                {
                    log.Warn("Could not find the file at: " + info.FullName);
                }
            }

            // The upload may return several DTOs. The first one is taken as the new original, and
            // any others are derived items such as pages.
            if (res != null && res.mediaItemDTOs != null && res.mediaItemDTOs.Count > 0)
            {
                mi.ID = res.mediaItemDTOs.First().ID;

                // PowerPoint and PDF uploads are expected to produce derived items; when they
                // produce none, this only logs and the import continues.
                if (res.mediaItemDTOs.Count <= 1 &&
                    (mi.MediaType.Id == (int)MediaTypes.PowerPoint ||
                    mi.MediaType.Id == (int)MediaTypes.Pdf))
                {
                    log.Warn("Got no child files when importing file " + mi.Name);
                }

                // The media item's Folder ID is still the exported folder ID. Looking it up in
                // folders gives the stored folder, whose ID SaveFolders has already rewritten to
                // the target ID.
                if (mi.Folder != null)
                {
                    FolderItemDTO folderItem = mi.Folder;
                    if (folders.ContainsKey(folderItem.ID))
                    {
                        folderItem.ID = folders[folderItem.ID].ID;
                    }
                    else
                    {
                        log.Warn("Could not find matching folder (" + folderItem.Name + ") for media item " + mi.Name);
                        mi.Folder = null;
                    }
                }

                //Prepare for import
                mi.CreatedBy = null;

                //Clear non used foreign keys
                ClearBaseDetail(mi.BaseDetail);

                //Save
                SaveResultDTO mediaResult = ImportConfiguration.PublisherServices.SaveMediaItem(userToken, mi, true);

                if (mediaResult.Success)
                {
                    log.Info("Successfully imported media: " + mi.Name);
                }
                else
                {
                    log.Warn("Failed to import media " + mi.Name + " with error " + mediaResult.Name);
                }

                return new ResultDTO(mediaResult.Success, "", 0);
            }
            // The failure message includes the creator's username when that user was in the
            // import, to help identify the item.
            log.Warn("Got no response from upload, will not add this media: " + mi.Name);
            string msg = mi.Name + " - ";
            if (mi.CreatedBy != null && users.ContainsKey(mi.CreatedBy.ID))
            {
                msg += users[mi.CreatedBy.ID].Username;
            }
            return new ResultDTO("Failed to import media with error " + msg, 0);
        }

        /// <summary>
        /// Same pattern as the other save steps, built from the booking items that already exist on
        /// the server.
        /// </summary>
        private void SaveBookings()
        {
            log.Info("Found " + bookings.Count + " bookings in this import.");

            List<BookingItemDTO> bookingItems = ImportConfiguration.PublisherServices.GetAllBookingItems(userToken);

            Dictionary<string, int> identifierToId =
                bookingItems.ToDictionary(
                    a => a.BaseItem.Identifier,
                    a => a.ID);

            Dictionary<int, int> idsToIds =
                bookingItems.ToDictionary(a => a.ID, a => a.ID);

            foreach (BookingDTO booking in bookings.Values)
            {
                ImportDTO("Booking", identifierToId, idsToIds, booking, CreateNewBooking);
            }
        }

        /// <summary>
        /// Global layers are translated through the layers dictionary, and any not in the import
        /// are dropped. Local layers are emptied. Media booking elements are repointed to the
        /// imported originals and their server-side children. Exceptions are logged and returned as
        /// a "Failed" result.
        /// </summary>
        private ResultDTO CreateNewBooking(IDetailDTO detail, string oldIdentifier)
        {
            BookingDTO booking = detail as BookingDTO;

            try
            {

            
            if (booking.Layers.Count == 0 && booking.GlobalLayers.Count == 0)
            {
                log.Warn("SaveBooking: This booking is not booked on any layers, export failed?");
            }

            // Reset so the save creates a booking instead of overwriting one with the exported
            // BookingId.
            booking.BookingId = 0;

            List<int> convertedGlobalLayers = new List<int>();
            var noOfOldGlobalLayers = booking.GlobalLayers.Count;
            // Example: GlobalLayers [5, 9], where layers has key 5 whose stored layer now has ID
            // 42 and has no key 9. This yields [42] and logs a decrease from 2 to 1.
            booking.GlobalLayers.Where(a => layers.ContainsKey(a)).ToList().ForEach(a=> convertedGlobalLayers.Add(layers[a].ID));
            
            booking.GlobalLayers = convertedGlobalLayers;
            if(booking.GlobalLayers.Count != noOfOldGlobalLayers)
            {
                log.Warn("SaveBooking: Number of global layers for this booking has decreased from " + noOfOldGlobalLayers + " to " + booking.GlobalLayers.Count);
            }
            
            // Layers is always emptied, so this second warning fires exactly when no global layer
            // survived the translation.
            booking.Layers = new List<int>();
            if (booking.Layers.Count == 0 && booking.GlobalLayers.Count == 0)
            {
                log.Warn("SaveBooking: This booking has no matching layers.");
            }

            // Originals are moved to the front of each element list. The LINQ orderby is stable,
            // so elements keep their relative order within each of the two groups.
            booking.MediaBookings.ForEach(a => a.MediaBookingElements = (from b in a.MediaBookingElements orderby b.MediaItem.IsOriginal ? 0 : 1 select b).ToList());

            foreach (MediaBookingDTO mediaBooking in booking.MediaBookings)
            {
                mediaBooking.ID = 0;
                int originalMediaId = 0;
                // When several originals match, originalMediaId ends up as the last one's new ID;
                // if none match, it stays 0, and that key is then looked up in childMediaItems.
                foreach (MediaBookingElementDTO mediaItem in mediaBooking.MediaBookingElements.Where(a => a.MediaItem.IsOriginal))
                {
                    if (mediaItems.ContainsKey(mediaItem.MediaItem.ID))
                    {
                        mediaItem.MediaItem = mediaItems[mediaItem.MediaItem.ID];
                        originalMediaId = mediaItem.MediaItem.ID;
                    }
                }

                int childIndex = 0;
                // Non-original elements take the children in order, with the index clamped to the
                // last child. With three elements and two children, they get children[0],
                // children[1] and children[1].
                foreach (MediaBookingElementDTO mediaItem in mediaBooking.MediaBookingElements.Where(a => !a.MediaItem.IsOriginal))
                {
                    if (childMediaItems.ContainsKey(originalMediaId))
                    {
                        List<MediaItemDTO> children = childMediaItems[originalMediaId];
                        mediaItem.MediaItem = children[Math.Min(childIndex, children.Count - 1)];
                        childIndex++;
                    }
                    else
                    {
                        log.Warn("SaveBooking: Could not find child media item for " + mediaItem.MediaItem.Name + " in media booking " + mediaBooking.Name);
                    }
                }
            }

            //Clear non used foreign keys
            ClearBaseDetail(booking.BaseDetail);

            SaveResultDTO res = ImportConfiguration.PublisherServices.SaveBooking(userToken, booking);
            if (!res.Success)
            {
                log.Warn("SaveBooking: Failed to save booking \"" + booking.Name + "\" with error message " + res.Name + " and error code: " + res.ErrorCode);
            }
            else
            {
                log.Info("Successfully imported booking: " + booking.Name);
            }
            // Written back from ObjectId whether or not the save succeeded.
            booking.BookingId = res.ObjectId;

            return new ResultDTO(res.Success, "", 0);
            }
            catch (Exception ex)
            {
                log.Warn("SaveBooking: Failed to add booking with exception " + ex);
            }
            return new ResultDTO("Failed", 0);
        }

        /// <summary>
        /// Runs after layers and media, because CreateNewScreenLayout reads the rewritten IDs in
        /// layers and mediaItems.
        /// </summary>
        private void SaveScreenLayouts()
        {
            log.Info("Found " + screenLayouts.Count + " screen layouts in this import.");
            List<ScreenLayoutItemDTO> currentScreenLayouts = ImportConfiguration.PublisherAdminServices.GetAllVisibleScreenLayouts(userToken);

            Dictionary<string, int> identifierToId =
                currentScreenLayouts.ToDictionary(
                    a => a.BaseItem.Identifier,
                    a => a.ID);

            Dictionary<int, int> idsToIds =
                currentScreenLayouts.ToDictionary(a => a.ID, a => a.ID);

            foreach (var screenLayout in screenLayouts.Values)
            {
                ImportDTO("Screen Layout", identifierToId, idsToIds, screenLayout, CreateNewScreenLayout);
            }
        }

        /// <summary>
        /// Walks the layout's layers backwards so that RemoveAt(i) only shifts entries already
        /// visited. Layer profiles are matched by ProfileType, triggers by identifier (cleared when
        /// absent) and default layers through layers (cleared when absent). Each layer is resolved
        /// first through layers and then by identifier among the current layers. A layer that ends
        /// without a positive ID is removed, which includes imported layers that were skipped and
        /// therefore hold -1.
        /// </summary>
        private ResultDTO CreateNewScreenLayout(IDetailDTO detail, string oldIdentifier)
        {
            ScreenLayoutDetailDTO screenLayout = detail as ScreenLayoutDetailDTO;

            List<LayerProfileDTO> layerProfiles = ImportConfiguration.PublisherAdminServices.GetAllLayerProfiles(userToken);

            for (int i = screenLayout.ScreenLayoutLayers.Count - 1; i >= 0; i--)
            {
                ScreenLayoutLayerDTO templateLayer = screenLayout.ScreenLayoutLayers[i];
                //Layer profile
                if (templateLayer.LayerProfile != null)
                {
                    // Fetched again on each pass that has a profile.
                    var layerProfiles2 = ImportConfiguration.PublisherAdminServices.GetAllLayerProfiles(userToken);
                    LayerProfileDTO tp = layerProfiles2.FirstOrDefault(a => a.ProfileType == templateLayer.LayerProfile.ProfileType);
                    if (tp != null)
                    {
                        templateLayer.LayerProfile = tp;
                    }
                }

                //Trigger
                if (templateLayer.Trigger != null)
                {
                    var triggerItemDTOs = ImportConfiguration.PublisherServices.GetAllTriggers(userToken);
                    TriggerItemDTO td = triggerItemDTOs.FirstOrDefault(a => a.BaseItem.Identifier == templateLayer.Trigger.BaseItem.Identifier);
                    if (td != null)
                    {
                        templateLayer.Trigger = td;
                    }
                    else
                    {
                        templateLayer.Trigger = null;
                    }
                }

                //DefaultLayer, dropped when the import file does not hold it
                if (templateLayer.DefaultLayer != null)
                {
                    templateLayer.DefaultLayer = this.layers.ContainsKey(templateLayer.DefaultLayer.ID) ? new LayerItemDTO(this.layers[templateLayer.DefaultLayer.ID].ID) : null;
                }

                //Layer mappings
                LayerItemDTO mappedLayer = null;
                // The stored DTO's ID is the target ID, so a layer that was matched, created or
                // skipped maps here.
                if (this.layers.ContainsKey(templateLayer.Layer.ID))
                {
                    mappedLayer = new LayerItemDTO(this.layers[templateLayer.Layer.ID].ID);
                }

                //Layer by identifier
                if (mappedLayer == null)
                {
                    // Fallback for layers that were not in the import: match them by identifier
                    // against the layers already on the server.
                    var lis = ImportConfiguration.PublisherAdminServices.GetAllLayers(userToken);
                    LayerItemDTO ld = lis.FirstOrDefault(a => a.BaseItem.Identifier == templateLayer.Layer.BaseItem.Identifier);
                    if (ld != null)
                    {
                        mappedLayer = ld;
                    }
                }

                if (mappedLayer != null)
                {
                    templateLayer.Layer = mappedLayer;
                }

                // If neither lookup matched, the exported layer stays in place with its old ID and
                // is removed only when that ID is not positive.
                if (templateLayer.Layer == null || templateLayer.Layer.ID <= 0)
                {
                    screenLayout.ScreenLayoutLayers.RemoveAt(i);
                }
            }

            // Screen and group assignments from the export are dropped before saving.
            screenLayout.Screens.Clear();
            screenLayout.Groups.Clear();
            
            ClearBaseDetail(screenLayout.BaseDetail);

            // Find returns null when no current screen type has the same TypeCode, and that null
            // is what gets saved.
            screenLayout.ScreenType =
                ImportConfiguration.CoreServices.GetScreenTypes(userToken)
                .Find(a => a.TypeCode == screenLayout.ScreenType.TypeCode);

            if (screenLayout.ExampleImage != null)
            {
                if (mediaItems.ContainsKey(screenLayout.ExampleImage.ID))
                {
                    // Replaced with the imported media DTO, whose ID SaveMedia has rewritten; an
                    // image that was not in the import keeps its exported reference.
                    screenLayout.ExampleImage = mediaItems[screenLayout.ExampleImage.ID];
                }
            }

            SaveResultDTO res = ImportConfiguration.PublisherAdminServices.SaveScreenLayout(userToken, screenLayout);

            if (!res.Success)
            {
                log.Warn("Failed to import screen layer " + res.Name + ", the save failed. Please read the server log for more information.");
            }
            else
            {
                log.Info("Successfully imported screen layout: " + screenLayout.Name);
            }
            // The new ID and identifier are written back onto the stored DTO for any later
            // lookups.
            screenLayout.ID = res.ObjectId;
            screenLayout.BaseDetail.Identifier = res.ObjectIdentifier;

            return new ResultDTO(res.Success, "", 0);
        }

        /// <summary>
        /// Must run before SaveScreenLayouts and SaveBookings, and after SaveFolders, which
        /// CreateNewLayer reads for global layers.
        /// </summary>
        private void SaveLayers()
        {
            log.Info("Found " + layers.Count + " layers in this import.");

            List<LayerItemDTO> currentLayers = ImportConfiguration.PublisherAdminServices.GetAllLayers(userToken);

            Dictionary<string, int> identifierToId =
                currentLayers.ToDictionary(
                    a => a.BaseItem.Identifier,
                    a => a.ID);

            Dictionary<int, int> idsToIds =
                currentLayers.ToDictionary(a => a.ID, a => a.ID);

            foreach (LayerDetailDTO layer in layers.Values)
            {
                ImportDTO("Layer", identifierToId, idsToIds, layer, CreateNewLayer);
            }
        }

        /// <summary>
        /// Falls back to MatchIdentifier when ImportConfiguration has no entry for the identifier.
        /// A MatchIdentifier with no current item of that identifier, or a MatchId whose target
        /// does not exist, falls back to CreateNew. Example: identifier X with no configured match
        /// and no current item X becomes CreateNew, keeps X, and the create method receives X as
        /// oldIdentifier. The create method's result is discarded; callers see only the rewritten
        /// ID.
        /// </summary>
        private void ImportDTO(
            string dtoType,
            Dictionary<string, int> currentIdentifiers,
            Dictionary<int, int> currentIds,
            IDetailDTO detailDTO,
            Func<IDetailDTO, string, ResultDTO> createNewMethod
            )
        {
            // Figure out what kind of choice we have
            ImportChoices choice = ImportChoices.MatchIdentifier;
            ImportMatchDTO match = null;
            if (ImportConfiguration.Matches.TryGetValue(detailDTO.BaseDetail.Identifier, out match))
            {
                choice = match.ImportChoice;
            }

            // The original choice decides below whether the exported identifier is kept on create.
            ImportChoices origChoice = choice; //in case we need to clear the global identifier

            // Convert match identifier to match id if there is no match on identifier
            if (choice == ImportChoices.MatchIdentifier && !currentIdentifiers.ContainsKey(detailDTO.BaseDetail.Identifier))
            {
                log.Info("Import choice was match identifier but no match was found, will create a new " + dtoType);
                choice = ImportChoices.CreateNew;
            }
            // match cannot be null here, since choice only becomes MatchId when a configured match
            // supplied it.
            if (choice == ImportChoices.MatchId && !currentIds.ContainsKey(match.MatchId))
            {
                log.Warn("Import choice was match id " + match.MatchId + " but no match was found, will create a new " + dtoType);
                choice = ImportChoices.CreateNew;
            }

            // Create new, match or skip
            switch (choice)
            {
                case ImportChoices.MatchIdentifier:
                    log.Info(dtoType + " \"" + detailDTO.Name + "\" already exists in this installation, will not add it again.");
                    detailDTO.ID = currentIdentifiers[detailDTO.BaseDetail.Identifier];
                    break;
                case ImportChoices.MatchId:
                    log.Info(dtoType + " \"" + detailDTO.Name + "\" will be matched against " + match.MatchId);
                    detailDTO.ID = match.MatchId;
                    break;
                case ImportChoices.CreateNew:
                    detailDTO.ID = 0;

                    string oldIdentifier = detailDTO.BaseDetail.Identifier;

                    // Clear the identifier in order to make the importer create a new one for us
                    if(origChoice != ImportChoices.MatchIdentifier)
                    {
                        detailDTO.BaseDetail.Identifier = null;
                    }

                    createNewMethod(detailDTO, oldIdentifier);
                    break;
                case ImportChoices.Skip:
                    log.Info("Skip importing this " + dtoType + " since import choice was \"skip\"");
                    // -1 marks the item as skipped for later lookups, which then treat it as
                    // having no usable target ID.
                    detailDTO.ID = -1;
                    break;
            }
        }

        /// <summary>
        /// Layer profiles are matched by ProfileType and triggers by identifier; when none matches,
        /// the exported one is kept. Screen layout links and access entries are cleared. For a
        /// global layer whose media item sits in a folder, the folder is translated through
        /// folders, and the media item is dropped when that folder was not imported. The new ID and
        /// identifier are written back afterwards.
        /// </summary>
        private ResultDTO CreateNewLayer(IDetailDTO detail, string oldIdentifier)
        {
            LayerDetailDTO layer = detail as LayerDetailDTO;
            if (layer.LayerProfile != null)
            {
                var layerProfiles = ImportConfiguration.PublisherAdminServices.GetAllLayerProfiles(userToken);
                LayerProfileDTO lp = layerProfiles.FirstOrDefault(a => a.ProfileType == layer.LayerProfile.ProfileType);
                if (lp != null)
                {
                    layer.LayerProfile = lp;
                }
            }

            if (layer.Trigger != null)
            {
                var triggerItems = ImportConfiguration.PublisherServices.GetAllTriggers(userToken);
                TriggerItemDTO td = triggerItems.FirstOrDefault(a => a.BaseItem.Identifier == layer.Trigger.BaseItem.Identifier);
                if (td != null)
                {
                    layer.Trigger = td;
                }
            }

            ClearBaseDetail(layer.BaseDetail);

            layer.ScreenLayouts.Clear();
            layer.LayerAccess.Clear();

            if (layer.IsGlobal && layer.MediaItem != null && layer.MediaItem.Folder != null)
            {
                if (folders.ContainsKey(layer.MediaItem.Folder.ID))
                {
                    layer.MediaItem.Folder.ID = folders[layer.MediaItem.Folder.ID].ID;
                }
                else
                {
                    log.Debug("Folder " + layer.MediaItem.Folder.Name + " not found, will add this channel to the root");
                    layer.MediaItem = null;
                }
            }

            SaveResultDTO res = ImportConfiguration.PublisherAdminServices.SaveLayer(userToken, layer);

            if (!res.Success)
            {
                log.Warn("Failed to import layer " + res.Name + ", the save failed. Please read the server log for more information.");
            }
            else
            {
                log.Info("Successfully imported layer: " + layer.Name);
            }

            layer.ID = res.ObjectId;
            layer.BaseDetail.Identifier = res.ObjectIdentifier;

            return new ResultDTO(res.Success, "", 0);
        }

        /// <summary>
        /// The trailing separator stops a sibling folder with a longer name from passing. For
        /// example, C:\media does not accept C:\media2\x. The comparison ignores case.
        /// </summary>
        private static bool IsInFolder(string folderPath, string filePath)
        {
            string root = folderPath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? folderPath
                : folderPath + Path.DirectorySeparatorChar;
            return filePath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Clears the site owner and sharing list so that the saved item carries no site references
        /// from the exporting installation.
        /// </summary>
        private static void ClearBaseDetail(BaseDetailDTO baseDetailDTO)
        {
            baseDetailDTO.SiteOwner = null;
            baseDetailDTO.SharedToTheseSites = new List<SiteItemDTO>();
        }

        /// <summary>
        /// Depth-first search in pre-order that returns the first node with the given Type, or -1
        /// when no node in the tree has it.
        /// </summary>
        private static int FindPermissionID(PermissionItemDTO permissionTree, int type)
        {
            if (permissionTree.Type == type)
            {
                return permissionTree.ID;
            }
            foreach (PermissionItemDTO child in permissionTree.Children)
            {
                int id = FindPermissionID(child, type);
                if(id != -1)
                {
                    return id;
                }
            }
            return -1;
        }

        /// <summary>
        /// The dashboard is kept when a current dashboard has the same ID, and otherwise replaced
        /// by the current dashboard with the lowest ID, which is null if none exist. User links are
        /// cleared. Each permission takes the ID of the node with the same Type in the target
        /// permission tree, or -1 when there is no such node.
        /// </summary>
        private ResultDTO CreateNewUserProfile(IDetailDTO detail, string oldIdentifier)
        {
            UserProfileDetailDTO userProfile = detail as UserProfileDetailDTO;

            if (userProfile.Dashboard != null)
            {
                DashboardItemDTO currentDashboard = ImportConfiguration.PublisherAdminServices.GetAllDashboards(userToken).FirstOrDefault(a => a.ID == userProfile.Dashboard.ID);
                if (currentDashboard != null)
                {
                    userProfile.Dashboard = currentDashboard;
                }
                else
                {
                    userProfile.Dashboard = ImportConfiguration.PublisherAdminServices.GetAllDashboards(userToken).OrderBy(a => a.ID).FirstOrDefault();
                }
            }

            ClearBaseDetail(userProfile.BaseDetail);

            userProfile.Users.Clear();

            var permissionTree = ImportConfiguration.PublisherAdminServices.GetPermissionTree(userToken);
            foreach(PermissionItemDTO p in userProfile.Permissions)
            {
                p.ID = FindPermissionID(permissionTree, p.Type);
            }

            SaveResultDTO res = ImportConfiguration.PublisherAdminServices.SaveUserProfile(userToken, userProfile);

            if (!res.Success)
            {
                log.Warn("Failed to import user profile " + res.Name + ", the save failed. Please read the server log for more information.");
            }
            else
            {
                log.Info("Successfully imported user profile: " + userProfile.Name);
            }

            userProfile.ID = res.ObjectId;
            userProfile.BaseDetail.Identifier = res.ObjectIdentifier;
            return new ResultDTO(res.Success, "", 0);
        }

        /// <summary>
        /// Runs before layers, media and bookings; none of the later steps read userProfiles.
        /// </summary>
        private void SaveUserProfiles()
        {
            log.Info("Found " + userProfiles.Count + " user profiles in this import.");

            List<UserProfileItemDTO> currentProfiles = ImportConfiguration.PublisherAdminServices.GetAllUserProfiles(userToken);

            Dictionary<string, int> identifierToId =
                currentProfiles.ToDictionary(
                    a => a.BaseItem.Identifier,
                    a => a.ID);

            Dictionary<int, int> idsToIds =
                currentProfiles.ToDictionary(a => a.ID, a => a.ID);

            foreach (UserProfileDetailDTO userProfile in userProfiles.Values)
            {
                ImportDTO("UserProfile", identifierToId, idsToIds, userProfile, CreateNewUserProfile);
            }
        }

        #endregion Private Methods
    }
}
