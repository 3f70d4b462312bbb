/*
 * Migrates content exported as XML from an older installation into a target installation, using
 * the service facades held on the import configuration. ParseDTOs turns each child element of the
 * XML root into a contract DTO and stores it in a dictionary keyed by its exported id.
 * GetImportResult only lists that content, while Import runs the whole migration in a fixed order:
 * settings, site detection, the group-to-site tree, then users, layers, screen layouts, media
 * servers, players, screens, media and bookings. Most save steps write the new object id back into
 * the stored DTO, so later steps translate old references by looking up the same dictionary entry.
 * Errors are mostly logged and skipped, and failed media and bookings are also written to text
 * files.
 */
using log4net;
using LorvoDex.Entities;
using LorvoDex.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using BaseSettings = SS7Contracts.Entities.BaseSettings;
using BookingDTO = SS7Contracts.Entities.BookingDTO;
using GroupDetailDTO = SS7Contracts.Entities.GroupDetailDTO;
using GroupItemDTO = SS7Contracts.Entities.GroupItemDTO;
using GroupTypes = SS7Contracts.Entities.GroupTypes;
using LayerDetailDTO = SS7Contracts.Entities.LayerDetailDTO;
using LayerMappingDTO = SS7Contracts.Entities.LayerMappingDTO;
using MediaBookingDTO = SS7Contracts.Entities.MediaBookingDTO;
using MediaBookingElementDTO = SS7Contracts.Entities.MediaBookingElementDTO;
using MediaItemDTO = SS7Contracts.Entities.MediaItemDTO;
using MediaServerDetailDTO = SS7Contracts.Entities.MediaServerDetailDTO;
using PlayerDetailDTO = SS7Contracts.Entities.PlayerDetailDTO;
using ScreenDetailDTO = SS7Contracts.Entities.ScreenDetailDTO;
using SoundMediaItemDTO = SS7Contracts.Entities.SoundMediaItemDTO;
using TemplateDetailDTO = SS7Contracts.Entities.TemplateDetailDTO;
using TemplateLayerDTO = SS7Contracts.Entities.TemplateLayerDTO;
using UserDetailDTO = SS7Contracts.Entities.UserDetailDTO;
using UserTypes = SS7Contracts.Entities.UserTypes;
using VideoMediaItemDTO = SS7Contracts.Entities.VideoMediaItemDTO;

namespace SolriTro.Export.Import
{
    /// <summary>
    /// Holds the state of one migration run. Each dictionary is keyed by the id found in the
    /// export. After the matching save step, the stored DTO's ID (or BookingId) holds the id
    /// assigned by the target installation, while the key keeps the old id. ParseDTOs refills the
    /// dictionaries on every call to GetImportResult or Import, replacing entries that have the
    /// same key.
    /// </summary>
    public class Valvavel7Importer : ValvavelImporterBase
    {
        /// <summary>
        /// Gives access to the core, admin, publisher and file services, to the folder that holds
        /// exported media files, and to the MoveMedia flag read in SaveMedia.
        /// </summary>
        LorvoDex.Entities.Import.ImportConfigurationDTO ImportConfiguration;
        protected static ILog log = LogManager.GetLogger(typeof(Valvavel7Importer));
        /// <summary>
        /// Passed unchanged to every service call made during the run.
        /// </summary>
        private string userToken;
        /// <summary>
        /// The export document; each child of its root element is one serialized DTO whose element
        /// name is its type name.
        /// </summary>
        private XmlDocument xdoc;
        /// <summary>
        /// Stays null when the export has no BaseSettings element, and SaveSettings then does
        /// nothing.
        /// </summary>
        private BaseSettings oldSettings;
        /// <summary>
        /// Holds every exported group type, including the sites root, normal groups and user
        /// profiles. Unlike most dictionaries here, its values are never given new ids; the tree
        /// helper carries the mapping to new groups instead.
        /// </summary>
        private Dictionary<int, GroupDetailDTO> groups = new Dictionary<int, GroupDetailDTO>();
        /// <summary>
        /// SaveUsers replaces each value's ID with the new user id, which lets SaveMedia turn an
        /// old creator id into a new one through users[oldId].ID.
        /// </summary>
        private Dictionary<int, UserDetailDTO> users = new Dictionary<int, UserDetailDTO>();
        /// <summary>
        /// SaveLayers writes the new layer id into each value; SaveScreenLayouts and SaveBookings
        /// then read layers[oldId].ID to reference the new layer.
        /// </summary>
        private Dictionary<int, LayerDetailDTO> layers = new Dictionary<int, LayerDetailDTO>();
        private Dictionary<int, TemplateDetailDTO> templates = new Dictionary<int, TemplateDetailDTO>();
        private Dictionary<int, PlayerDetailDTO> players = new Dictionary<int, PlayerDetailDTO>();
        private Dictionary<int, MediaServerDetailDTO> mediaServers = new Dictionary<int, MediaServerDetailDTO>();
        private Dictionary<int, ScreenDetailDTO> screens = new Dictionary<int, ScreenDetailDTO>();
        private Dictionary<int, BookingDTO> bookings = new Dictionary<int, BookingDTO>();
        /// <summary>
        /// Keyed by ChannelId rather than ID, because the entries of a booking's Layers list are
        /// looked up here to find the screen and layer they pair.
        /// </summary>
        private Dictionary<int, LayerMappingDTO> layerMappings = new Dictionary<int, LayerMappingDTO>();
        /// <summary>
        /// Holds plain, video and sound media items under one key space. For each original uploaded
        /// successfully, SaveMedia overwrites the ID with the new id while the key stays the old
        /// one.
        /// </summary>
        private Dictionary<int, MediaItemDTO> mediaItems = new Dictionary<int, MediaItemDTO>();
        /// <summary>
        /// DetectSites adds the sites root group's id first, followed by the ids of detected site
        /// groups ordered from shallowest to deepest path.
        /// </summary>
        private List<int> detectedSiteIds = new List<int>(); //Will contain all id's for the detected site roots
        /// <summary>
        /// Old ids of original media items whose upload produced no media, so that SaveBookings can
        /// leave them out of media bookings.
        /// </summary>
        private List<int> failedMediaItemIds = new List<int>();

        // will contain : [original id, List of child media items] 
        private Dictionary<int, List<LorvoDex.Entities.MediaItemDTO>> childMediaItems = new Dictionary<int, List<LorvoDex.Entities.MediaItemDTO>>();
        /// <summary>
        /// Stays null until Import reaches InitTreeImportHelper. Every later save step asks it for
        /// a node's new owner site and uses it to rewrite old group and folder ids.
        /// </summary>
        TreeImportHelper7 treeImportHelper;

        /// <summary>
        /// Only stores its arguments; the XML is not read until GetImportResult or Import calls
        /// ParseDTOs.
        /// </summary>
        public Valvavel7Importer(string userToken, XmlDocument xdoc, LorvoDex.Entities.Import.ImportConfigurationDTO ImportConfiguration)
        {
            this.ImportConfiguration = ImportConfiguration;
            this.userToken = userToken;
            this.xdoc = xdoc;
        }

        /// <summary>
        /// Parses the export and flattens it into one list of (old id as text, name, tree item
        /// type) entries, grouped by kind in a fixed order. Media servers, layer mappings and
        /// settings are parsed but not listed. Bookings use BookingId as their id. Nothing is sent
        /// to the target installation here.
        /// </summary>
        public override List<LorvoDex.Entities.Import.ImportContentDTO> GetImportResult()
        {
            ParseDTOs();
            List<LorvoDex.Entities.Import.ImportContentDTO> items = new List<LorvoDex.Entities.Import.ImportContentDTO>();
            items.AddRange(groups.Values.Select(a => new LorvoDex.Entities.Import.ImportContentDTO(a.ID.ToString(), a.Name, TreeViewItemTypes.Group)));
            items.AddRange(users.Values.Select(a => new LorvoDex.Entities.Import.ImportContentDTO(a.ID.ToString(), a.Name, TreeViewItemTypes.User)));
            items.AddRange(mediaItems.Values.Select(a => new LorvoDex.Entities.Import.ImportContentDTO(a.ID.ToString(), a.Name, TreeViewItemTypes.MediaItem)));
            items.AddRange(layers.Values.Select(a => new LorvoDex.Entities.Import.ImportContentDTO(a.ID.ToString(), a.Name, TreeViewItemTypes.Layer)));
            items.AddRange(templates.Values.Select(a => new LorvoDex.Entities.Import.ImportContentDTO(a.ID.ToString(), a.Name, TreeViewItemTypes.Template)));
            items.AddRange(bookings.Values.Select(a => new LorvoDex.Entities.Import.ImportContentDTO(a.BookingId.ToString(), a.Name, TreeViewItemTypes.Booking)));
            items.AddRange(players.Values.Select(a => new LorvoDex.Entities.Import.ImportContentDTO(a.ID.ToString(), a.Name, TreeViewItemTypes.Player)));
            items.AddRange(screens.Values.Select(a => new LorvoDex.Entities.Import.ImportContentDTO(a.ID.ToString(), a.Name, TreeViewItemTypes.Screen)));
            return items;
        }

        /// <summary>
        /// Takes the element name as the short type name and builds the full name from
        /// ContractsNameSpace, so an element named "UserDetailDTO" is deserialized as
        /// "SS7Contracts.Entities.UserDetailDTO". The chain of name checks then chooses the
        /// dictionary. If two elements of one kind share an id, the later one replaces the earlier.
        /// </summary>
        private void ParseDTOs()
        {
            foreach (XmlNode item in xdoc.DocumentElement.ChildNodes)
            {
                string xmlString = (item.OuterXml ?? "");
                string baseName = item.Name;
                string typeName = ContractsNameSpace + ".Entities." + baseName;
                // Deserialization runs before the name is checked, so an element that is not
                // supported is still deserialized before it is logged and dropped below.
                object obj = ImportDTOFromXmlString(xmlString, typeName);

                if ("GroupDetailDTO" == baseName)
                {
                    GroupDetailDTO g = obj as GroupDetailDTO;
                    groups[g.ID] = g;
                }
                else if ("UserDetailDTO" == baseName)
                {
                    UserDetailDTO u = obj as UserDetailDTO;
                    users[u.ID] = u;
                }
                else if ("LayerDetailDTO" == baseName)
                {
                    LayerDetailDTO l = obj as LayerDetailDTO;
                    layers[l.ID] = l;
                }
                else if ("TemplateDetailDTO" == baseName)
                {
                    TemplateDetailDTO t = obj as TemplateDetailDTO;
                    templates[t.ID] = t;
                }
                else if ("MediaServerDetailDTO" == baseName)
                {
                    MediaServerDetailDTO m = obj as MediaServerDetailDTO;
                    mediaServers[m.ID] = m;
                }
                else if ("PlayerDetailDTO" == baseName)
                {
                    PlayerDetailDTO p = obj as PlayerDetailDTO;
                    players[p.ID] = p;
                }
                else if ("ScreenDetailDTO" == baseName)
                {
                    ScreenDetailDTO s = obj as ScreenDetailDTO;
                    screens[s.ID] = s;
                }
                else if ("BookingDTO" == baseName)
                {
                    BookingDTO b = obj as BookingDTO;
                    bookings[b.BookingId] = b;
                }
                else if ("LayerMappingDTO" == baseName)
                {
                    LayerMappingDTO l = obj as LayerMappingDTO;
                    // Stored under ChannelId, the id that booking layer lists refer to.
                    layerMappings[l.ChannelId] = l;
                }
                else if ("MediaItemDTO" == baseName)
                {
                    MediaItemDTO m = obj as MediaItemDTO;
                    // The video and sound branches below write into this same dictionary, so a
                    // video or sound item whose id equals a plain item's id replaces it.
                    mediaItems[m.ID] = m;
                }
                else if ("VideoMediaItemDTO" == baseName)
                {
                    VideoMediaItemDTO v = obj as VideoMediaItemDTO;
                    mediaItems[v.ID] = v;
                }
                else if ("SoundMediaItemDTO" == baseName)
                {
                    SoundMediaItemDTO v = obj as SoundMediaItemDTO;
                    mediaItems[v.ID] = v;
                }
                else if ("BaseSettings" == baseName)
                {
                    // A direct cast rather than "as"; if the export has several BaseSettings
                    // elements, only the last one is kept.
                    oldSettings = (BaseSettings)obj;
                }
                else
                {
                    // Unknown element names only produce a warning, so the migration continues
                    // without that data.
                    log.Warn("Found not supported data in the file: " + baseName);
                }
            }
        }

        /// <summary>
        /// The order of these calls matters. Site detection and the group tree must exist before
        /// any step calls FindSiteOwner or UpdateGroupIds. Layers must be saved before screen
        /// layouts and bookings, screen layouts and players before screens, users before media, and
        /// media before bookings, because each step reads new ids written back by the one before.
        /// </summary>
        public override ResultDTO Import()
        {
            ParseDTOs();

            // Runs before site detection so that the target's root site already carries the
            // imported settings.
            SaveSettings();
            // Fills detectedSiteIds, which InitTreeImportHelper reads to decide the shape of the
            // tree.
            DetectSites();
            treeImportHelper = InitTreeImportHelper();
            // Creates the sites, groups and media folders in the target, and records them on each
            // tree node for the save steps that follow.
            MatchGroupsAndSites(treeImportHelper);
            treeImportHelper.PrintStructureToLog();

            //user profiles
            SaveUserProfiles();

            //users
            SaveUsers();

            //Layers
            SaveLayers();

            //Screenlayouts
            SaveScreenLayouts();

            //MediaServer
            SaveMediaServers();

            //Players
            SavePlayers();

            //Screens
            SaveScreens();

            //SaveMedia
            SaveMedia();

            //SaveBookings
            SaveBookings();

            // The result carries no outcome; failures show only in the log and in the failed_*
            // files.
            return new ResultDTO();
        }

        #region SaveActions
        /// <summary>
        /// Copies old setting values into the target's server settings, and, when exactly one site
        /// profile exists, into that profile and the root site as well. An old key matches the
        /// first target key whose text, lowercased and with spaces removed, contains the old key
        /// treated the same way. For example, old key "Default Duration" becomes "defaultduration",
        /// which is found inside a target key "CORE#DefaultDuration"; that target key then splits
        /// into module "CORE" and name "DefaultDuration".
        /// </summary>
        private void SaveSettings()
        {
            if (oldSettings == null)
            {
                log.Info("Found no server settings to import.");
                return;
            }

            //get server settings for new installation
            var serverSettings = ImportConfiguration.CoreServices.GetServerSettings(userToken);

            foreach (var key in oldSettings.InternalSettings.Keys)
            {
                // Because this is a containment test that takes the first hit, a short old key can
                // match a longer target key, and when several keys contain it the first in
                // enumeration order wins.
                var newKey = serverSettings.InternalSettings.Keys.FirstOrDefault(a => a.ToLower().Replace(" ", "").Contains(key.ToLower().Replace(" ", "")));
                if (newKey != null)
                {
                    // Target keys are expected in "module#name" form; element [1] requires at
                    // least one '#' in the matched key.
                    var moduleCode = newKey.Split(new char[] { '#' })[0];
                    var name = newKey.Split(new char[] { '#' })[1];
                    serverSettings.SetValue(name, oldSettings.InternalSettings[key], moduleCode);
                }
            }

            // If saving the server settings fails, the method returns before any site profile or
            // site is touched.
            var result = ImportConfiguration.PublisherAdminServices.SaveServerSettings(userToken, serverSettings);
            if (!result.Success)
            {
                log.Warn("Failed to save server settings with error: " + result.Name);
                return;
            }

            //Save site profile settings for all site profiles
            var siteProfiles = ImportConfiguration.PublisherAdminServices.GetAllSiteProfiles(userToken);

            // The root site is fetched through the site tree's ID; its settings are rewritten
            // below together with the profile's.
            var detailSite = ImportConfiguration.PublisherAdminServices.GetSiteDetail(userToken, ImportConfiguration.PublisherAdminServices.GetSiteTree(userToken).ID);
            // With zero or several site profiles, only a warning is logged; the server settings
            // saved above stay in place.
            if (siteProfiles.Count == 1)
            {
                var siteProfile = ImportConfiguration.PublisherAdminServices.GetSiteProfileDetail(userToken, siteProfiles[0].ID);
                // Keys are matched against the profile's settings, but each matched value is
                // written both to the profile and to this copy of the root site's settings, which
                // is then serialized back into detailSite.Settings.
                var siteSettings = new LorvoDex.Entities.BaseSettings(detailSite.Settings);

                foreach (var key in oldSettings.InternalSettings.Keys)
                {
                    var newKey = siteProfile.Settings.InternalSettings.Keys.FirstOrDefault(a => a.ToLower().Replace(" ", "").Contains(key.ToLower().Replace(" ", "")));
                    if (newKey != null)
                    {
                        var moduleCode = newKey.Split(new char[] { '#' })[0];
                        var name = newKey.Split(new char[] { '#' })[1];
                        siteProfile.Settings.SetValue(name, oldSettings.InternalSettings[key], moduleCode);
                        siteSettings.SetValue(name, oldSettings.InternalSettings[key], moduleCode);
                    }
                }

                var siteprofileResult = ImportConfiguration.PublisherAdminServices.SaveSiteProfile(userToken, siteProfile);
                if (!siteprofileResult.Success)
                {
                    log.Warn("Failed to save site profile with new settings");
                }

                detailSite.Settings = siteSettings.ToXmlString();
                var siteResult = ImportConfiguration.PublisherAdminServices.SaveSite(userToken, detailSite);
                if (!siteResult.Success)
                {
                    log.Warn("Failed to save site with new settings");
                    return;
                }
            }
            else
            {
                log.Warn("Number of site profiles should be one, but was " + siteProfiles.Count);
            }
        }

        /// <summary>
        /// Find and save each user profile from Valvavel 7 installation
        /// </summary>
        private void SaveUserProfiles()
        {
            // A lazy query: Count() and the foreach below each enumerate the groups again.
            var userProfiles = groups.Values.Where(a => a.Type == GroupTypes.USERPROFILE);
            log.Info("Found " + userProfiles.Count() + " userprofiles");

            // Target profiles are matched by name below, first exactly and then by text
            // containment.
            var group8Profiles = ImportConfiguration.PublisherAdminServices.GetAllUserProfiles(userToken);
            //get tree to get all permissions
            ImportConfiguration.PublisherAdminServices.GetPermissionTree(userToken);

            foreach (var valvavel7UserProfile in userProfiles)
            {
                // The suffix is stripped before the exact comparison, so an old profile "Editor -
                // Default" matches a target profile "Editor". If that fails, the fallback takes
                // the first target profile whose whole name appears inside the old name.
                var found = group8Profiles.FirstOrDefault(a => a.Name == valvavel7UserProfile.Name.Replace(" - Default", "")); //Remove " - Default" added in Valvavel 7
                if (found == null)
                {
                    log.Warn("Could not find userprofile, is it renamed? Will do a text search in user profile name.");
                    found = group8Profiles.FirstOrDefault(a => valvavel7UserProfile.Name.Contains(a.Name));
                }
                if (found != null)
                {
                    // The matched target profile's detail is fetched and saved back as it is; no
                    // values from the old profile are copied onto it.
                    var detail = ImportConfiguration.PublisherAdminServices.GetUserProfileDetail(userToken, found.ID);
                    var result = ImportConfiguration.PublisherAdminServices.SaveUserProfile(userToken, detail);
                    if (!result.Success)
                    {
                        log.Warn("Failed to save userprofile with error: " + result.Name);
                    }
                }
                else
                {
                    log.Warn("Could not find a matching userprofile for " + valvavel7UserProfile.Name);
                }
            }
        }

        /// <summary>
        /// Returns true only for permission items whose Type value is not defined in the old
        /// contract's PermissionTypes enum.
        /// </summary>
        private static bool KeepWhenMigrating(PermissionItemDTO a)
        {
            if (!Enum.IsDefined(typeof(SS7Contracts.Entities.PermissionTypes), a.Type))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Goes through a tree with the new groups and moves each groups to their new place.
        /// When this method is done the treeimporthelper will contain groupdetailDTO with the old group data on the special "OldGroupData" and new site on the normal group property
        /// </summary>
        void MatchGroupsAndSites(TreeImportHelper7 currentNode)
        {
            // Walks the tree depth first, handling a node before its children, so every child can
            // read the new site, new group and new media folder already stored on OldParent. The
            // sites root maps to the target's root site; a GROUP node detected as a site becomes a
            // site; any other GROUP becomes a normal group under its parent's group. Nodes of
            // other types get nothing and only pass the walk on. Several calls change the server's
            // active site as a side effect.
            if (currentNode.OldGroupData.Type == GroupTypes.SITEROOT)
            {
                // The old sites root maps to the target's existing root site. Its root group and
                // the top-level media folder named after the root site are stored on the node for
                // children to hang under.
                SiteItemDTO rootSiteValvavel8 = ImportConfiguration.PublisherAdminServices.GetAllSites(userToken).Find(a => a.Type == LorvoDex.Entities.GroupTypes.Root);
                if (rootSiteValvavel8 == null)
                {
                    log.Warn("Could not find root site in this installation, it must be corrupt!");
                }
                ImportConfiguration.PublisherServices.SetActiveSite(userToken, rootSiteValvavel8.ID);
                currentNode.DetectedAsSite = true;
                currentNode.NewOwnerSite = ImportConfiguration.PublisherAdminServices.GetSiteDetail(userToken, rootSiteValvavel8.ID);
                currentNode.NewMatchingUserGroup = ImportConfiguration.PublisherAdminServices.GetGroupDetail(userToken, ImportConfiguration.PublisherAdminServices.GetGroupTree(userToken).ID); //just get the root group, will never be used
                // First requires a top-level media library folder whose name equals the root
                // site's name, and throws if there is none.
                FolderItemDTO rootfolder = ImportConfiguration.PublisherServices.GetMediaLibraryFolderTree(userToken).Children.First(a => a.Name == rootSiteValvavel8.Name);
                currentNode.NewMatchingMediaLibraryFolder = ImportConfiguration.PublisherAdminServices.GetFolderDetail(userToken, rootfolder.ID); //The Root folder will always be named as the site.
            }
            else if (currentNode.OldGroupData.Type == GroupTypes.GROUP)
            {
                // DetectedAsSite is decided by TreeImportHelper7 from detectedSiteIds; such groups
                // become sites instead of user groups.
                if (currentNode.DetectedAsSite)
                {
                    SiteDetailDTO siteDetailObject = new SiteDetailDTO();
                    // ReplaceRootSite is set by InitTreeImportHelper on the tree root when no
                    // extra sites were detected. That node then renames the target's existing root
                    // site, its root group and its top-level media folder, instead of creating
                    // anything new.
                    if (currentNode.ReplaceRootSite) //If I am the first site in the tree I should not create a new site since the root site will already be detected as a site
                    {
                        //siteDetailObject would still be a new object if this bool was false
                        siteDetailObject = ImportConfiguration.PublisherAdminServices.GetSiteDetail(userToken, ImportConfiguration.PublisherAdminServices.GetSiteTree(userToken).ID);
                        siteDetailObject.Name = currentNode.OldGroupData.Name;
                        siteDetailObject.LDAPName = currentNode.OldGroupData.LDAPName;
                        siteDetailObject.Description = currentNode.OldGroupData.Description;

                        // We need a bit of a work around here. The method below for chaining of site groups will not work on the original root site because we have found a site that is a root of the sites, 
                        // but not the root of the site, the real root site. Therefore we will bypass normal chain saving for the root site and name it whatever we want while saving the media folder of it to the same name
                        // (also change the media library so they dont get seperated)
                        LorvoDex.Entities.GroupDetailDTO matchingUserGroup = ImportConfiguration.PublisherAdminServices.GetGroupDetail(userToken, ImportConfiguration.PublisherAdminServices.GetGroupTree(userToken).ID);
                        matchingUserGroup.Name = currentNode.OldGroupData.Name;
                        matchingUserGroup.LDAPName = currentNode.OldGroupData.LDAPName;
                        matchingUserGroup.Description = currentNode.OldGroupData.Description;
                        ImportConfiguration.PublisherAdminServices.SaveGroup(userToken, matchingUserGroup);

                        // Picks the first top-level folder whose Description is neither "#users"
                        // nor "#private"; the folder is renamed to match the site.
                        FolderItemDTO mediaFolderRoot = ImportConfiguration.PublisherServices.GetMediaLibraryFolderTree(userToken).Children.First(a => a.Description != "#users" && a.Description != "#private"); //There will only be one, so can get it like this
                        FolderDetailDTO siteMediaFolder = ImportConfiguration.PublisherAdminServices.GetFolderDetail(userToken, mediaFolderRoot.ID);
                        siteMediaFolder.Name = currentNode.OldGroupData.Name;
                        siteMediaFolder.Description = currentNode.OldGroupData.Description;
                        ImportConfiguration.PublisherAdminServices.SaveFolder(userToken, siteMediaFolder);
                    }
                    else
                    {
                        // A new site with ID 0, placed under the parent node's new site, so the
                        // save below creates it.
                        siteDetailObject.Name = currentNode.OldGroupData.Name;
                        siteDetailObject.LDAPName = currentNode.OldGroupData.LDAPName;
                        siteDetailObject.Description = currentNode.OldGroupData.Description;
                        //Should be default site
                        siteDetailObject.Type = LorvoDex.Entities.GroupTypes.Site;
                        siteDetailObject.ID = 0;
                        siteDetailObject.Parent = new SiteItemDTO(currentNode.OldParent.NewOwnerSite.ID);
                        //Link user profiles
                        var userProfiles = ImportConfiguration.PublisherAdminServices.GetAllUserProfiles(userToken);
                        // Every existing user profile, player profile and trigger is attached to
                        // the new site, each marked as a reference.
                        userProfiles.ForEach(a => a.BaseItem.Reference = true);
                        siteDetailObject.UserProfiles.AddRange(userProfiles);
                        //Link player profiles
                        siteDetailObject.PlayerProfiles.AddRange(ImportConfiguration.PublisherAdminServices.GetAllPlayerProfiles(userToken));
                        siteDetailObject.PlayerProfiles.ForEach(a => a.BaseItem.Reference = true);
                        //Link triggers
                        siteDetailObject.Triggers.AddRange(ImportConfiguration.PublisherServices.GetAllTriggers(userToken));
                        siteDetailObject.Triggers.ForEach(a => a.BaseItem.Reference = true);
                    }

                    // For the ReplaceRootSite branch this saves the existing root site under its
                    // new name; otherwise it creates the new site.
                    var resultSite = ImportConfiguration.PublisherAdminServices.SaveSite(userToken, siteDetailObject);
                    if (!resultSite.Success)
                    {
                        log.Warn("Failed to save site with error: " + resultSite.Name);
                    }
                    else
                    {
                        // The new site becomes active before its root group and media folder are
                        // read, so GetGroupTree and GetMediaLibraryFolderTree below return the new
                        // site's own tree.
                        siteDetailObject.ID = resultSite.ObjectId;
                        //We need to set the active site for the saving of groups under sites to work
                        ImportConfiguration.PublisherServices.SetActiveSite(userToken, siteDetailObject.ID);
                        currentNode.NewOwnerSite = siteDetailObject;
                        //We also need to add the correct newly created matching group and media library folder for only sites.
                        currentNode.NewMatchingUserGroup = ImportConfiguration.PublisherAdminServices.GetGroupDetail(userToken, ImportConfiguration.PublisherAdminServices.GetGroupTree(userToken).ID); //just get the root group, will never be used
                        FolderItemDTO newsiteMediaFolder = ImportConfiguration.PublisherServices.GetMediaLibraryFolderTree(userToken).Children.First(a => a.Description != "#users" && a.Description != "#private");
                        currentNode.NewMatchingMediaLibraryFolder = ImportConfiguration.PublisherAdminServices.GetFolderDetail(userToken, newsiteMediaFolder.ID);
                    }
                }
                else
                {
                    //Since this is only a group, its owner site does not change, it will be the same as the groups parent.
                    currentNode.NewOwnerSite = currentNode.OldParent.NewOwnerSite;

                    // A new normal group (ID 0) under the parent node's matching group. Its layer,
                    // screen access and user lists are emptied so that this save only creates the
                    // group.
                    LorvoDex.Entities.GroupDetailDTO newMatchingUserGroup = new LorvoDex.Entities.GroupDetailDTO();
                    newMatchingUserGroup.Name = currentNode.OldGroupData.Name;
                    newMatchingUserGroup.Description = currentNode.OldGroupData.Description;
                    newMatchingUserGroup.LDAPName = currentNode.OldGroupData.LDAPName;
                    newMatchingUserGroup.Type = LorvoDex.Entities.GroupTypes.Normal;
                    newMatchingUserGroup.ID = 0;
                    newMatchingUserGroup.Parent = new LorvoDex.Entities.GroupItemDTO(currentNode.OldParent.NewMatchingUserGroup.ID);
                    newMatchingUserGroup.Layers.Clear(); // Don't want these in a group, the layers will save their groups something insted.
                    newMatchingUserGroup.ScreenAccess.Clear();
                    newMatchingUserGroup.Users.Clear();
                    // Saving a group works within the active site, so the owner site is activated
                    // first.
                    ImportConfiguration.PublisherServices.SetActiveSite(userToken, currentNode.NewOwnerSite.ID);
                    var resultGroup = ImportConfiguration.PublisherAdminServices.SaveGroup(userToken, newMatchingUserGroup);

                    if (!resultGroup.Success)
                    {
                        log.Warn("Failed to import group " + newMatchingUserGroup.Name + ", save failed. Please read server log for more information.");
                    }

                    // The ObjectId is stored even when the save failed, and children use it as
                    // their parent group id.
                    newMatchingUserGroup.ID = resultGroup.ObjectId;
                    currentNode.NewMatchingUserGroup = newMatchingUserGroup;

                    //When we reimport the site groups folder (nested folder) we saw it in the midia library, so we should keep that structure, typed by mediaLibrary matches
                    if (currentNode.OldGroupData.ShowInMediaLibrary)
                    {
                        // Only groups shown in the old media library get a folder, created under
                        // the parent node's folder. For other groups this method sets no folder on
                        // the node.
                        currentNode.NewOwnerSite = currentNode.OldParent.NewOwnerSite;
                        FolderDetailDTO folderObject = new FolderDetailDTO();
                        folderObject.Name = currentNode.OldGroupData.Name;
                        folderObject.Description = currentNode.OldGroupData.Description;
                        folderObject.ID = 0;
                        folderObject.Parent = new FolderItemDTO(currentNode.OldParent.NewMatchingMediaLibraryFolder.ID);
                        ImportConfiguration.PublisherServices.SetActiveSite(userToken, currentNode.NewOwnerSite.ID);
                        var resultFolder = ImportConfiguration.PublisherAdminServices.SaveFolder(userToken, folderObject);

                        if (!resultFolder.Success)
                        {
                            log.Warn("Failed to import media library folder " + folderObject.Name + ", save failed. Please read server log for more information.");
                        }
                        folderObject.ID = resultFolder.ObjectId;
                        currentNode.NewMatchingMediaLibraryFolder = folderObject;
                    }
                }
            }

            // Children are handled after their parent, which is what makes the OldParent lookups
            // above work.
            foreach (TreeImportHelper7 child in currentNode.OldChildren)
            {
                MatchGroupsAndSites(child);
            }
        }

        /// <summary>
        /// Builds the tree of old groups, rooted at the sites root group (First throws if the
        /// export has none). DetectSites always puts the sites root id into detectedSiteIds, so a
        /// count of 1 means no other site was found. In that case the root node's data is swapped
        /// for the first group directly under the sites root, ReplaceRootSite is set, and building
        /// starts from that group, so its children become the root's children. With more than one
        /// id, the sites root stays as the root, and every detected site becomes a new site beneath
        /// it.
        /// </summary>
        TreeImportHelper7 InitTreeImportHelper()
        {
            GroupDetailDTO current = groups.Values.First(a => a.Type == GroupTypes.SITEROOT);
            TreeImportHelper7 tree = null;
            if (detectedSiteIds.Count > 1)
            {
                //Vi har en mellomliggende rot, alt blir flyttet til under denne (fører til ekstra site)
                tree = TreeImportHelper7.Create(current, null, detectedSiteIds);
            }
            else
            {
                //detectedSiteIds.Count == 0 || 1
                //Vi bruker sitesRotta som root eller vi har bare en site som root og trenger ikke å ha noen mellomliggende rot
                tree = TreeImportHelper7.Create(current, null, detectedSiteIds);
                // Only the first direct child of the sites root is used. Building then starts from
                // that group, so its sibling groups are not added to the tree.
                tree.OldGroupData = groups.Values.First(a => (a.Parent != null && a.Parent.Type == GroupTypes.SITEROOT));
                tree.ReplaceRootSite = true;
                current = tree.OldGroupData; //We will start from the same node again since we have manipulated the root
            }

            RecursivelyBuildTree(tree, current, groups.Values.ToList(), detectedSiteIds);
            return tree;
        }

        /// <summary>
        /// Adds a node for each group whose Parent.ID equals groupDTO.ID, passing parentHelper to
        /// Create, and then recurses into that child. The whole group list is scanned again at each
        /// level, so the work grows with the square of the group count.
        /// </summary>
        void RecursivelyBuildTree(TreeImportHelper7 parentHelper, GroupDetailDTO groupDTO, List<GroupDetailDTO> AllGroups, List<int> detectedSiteIds)
        {
            foreach (GroupDetailDTO childGroup in AllGroups.Where(a => (a.Parent != null && a.Parent.ID == groupDTO.ID)))
            {
                TreeImportHelper7 createdChild = TreeImportHelper7.Create(childGroup, parentHelper, detectedSiteIds);
                RecursivelyBuildTree(createdChild, childGroup, AllGroups, detectedSiteIds);
            }
        }

        /// <summary>
        /// Finds which old groups become sites, using two sources. First, for each site admin user,
        /// the GROUP with the fewest dots in its Path. Second, the direct children of the sites
        /// root, used only when there are more than one. The candidates are de-duplicated by ID,
        /// user profiles are removed, and the rest are appended to detectedSiteIds after the sites
        /// root id, shallowest first.
        /// </summary>
        void DetectSites()
        {
            //We need to find which users have "Site Admin" because that is where the site setting is saved in Valvavel 7
            IEnumerable<UserDetailDTO> siteAdmins = users.Values.Where(a => a.UserType == UserTypes.SITEADMIN);
            log.Info("Found " + siteAdmins.Count() + " site admins that will be used to detect sites.");
            List<GroupItemDTO> usersSites = new List<GroupItemDTO>();

            //Get the root site id from Valvavel 8 installation!!
            SiteItemDTO rootSiteValvavel8 = ImportConfiguration.PublisherAdminServices.GetAllSites(userToken).FirstOrDefault(a => a.Type == LorvoDex.Entities.GroupTypes.Root);
            // When no root site exists, GetSiteDetail below is called with a null
            // rootSiteValvavel8.
            if (rootSiteValvavel8 == null)
            {
                log.Warn("Could not find root site in this installation, it must be corrupt!");
            }

            GroupDetailDTO oldSitesGroup = groups.Values.FirstOrDefault(a => a.Type == GroupTypes.SITEROOT); //This is the root site in valvavel 7
            if (oldSitesGroup == null)
            {
                log.Warn("Could not find sites folder when migrating from Valvavel 7. Please verify that you have installed the latest version of Valvavel 7 before trying to install Valvavel 8.");
            }
            else
            {
                log.Info("Found the old \"sites\" group");
            }

            // The target's root site is made active while detection runs; the method resets the
            // active site to -1 at the end.
            SiteDetailDTO rootSiteDetail = ImportConfiguration.PublisherAdminServices.GetSiteDetail(userToken, rootSiteValvavel8.ID);
            log.Debug("The root site " + rootSiteDetail.Name + " found in system, will be matched against imported sites folder");
            ImportConfiguration.PublisherServices.SetActiveSite(userToken, rootSiteDetail.ID);
            // The sites root id is added first, so detectedSiteIds.Count is at least 1 after this
            // point.
            detectedSiteIds.Add(oldSitesGroup.ID);

            foreach (UserDetailDTO eachSiteAdmin in siteAdmins)
            {
                GroupItemDTO shortestPath = null;
                // Starts far above any real dot count, so the first GROUP seen is always taken.
                int currentShortestPath = 999999;

                foreach (GroupItemDTO eachGroup in eachSiteAdmin.Groups.Where(a => a.Type == GroupTypes.GROUP))
                {
                    // Depth is the number of dots in Path: "1.4.9" has 2 dots and "1.4" has 1, so
                    // "1.4" wins. With equal depths the earlier group stays, because the test is
                    // strict.
                    int currentPathNumber = eachGroup.Path.Count(a => a == '.');
                    if (currentPathNumber < currentShortestPath)
                    {
                        shortestPath = eachGroup;
                        currentShortestPath = currentPathNumber;
                    }
                }

                if (shortestPath != null)
                {
                    log.Info("Found " + shortestPath.Name + " as root site for user: " + eachSiteAdmin.Username);
                    usersSites.Add(shortestPath);
                }
                else
                {
                    log.Warn("Could not find a root site for user: " + eachSiteAdmin.Username + ". User got the following groups: " + string.Join(" , ", eachSiteAdmin.Groups.Select(a => a.Name + "(" + a.Type + ")").ToArray()));
                }
            }

            //second way of detecting roots
            List<GroupItemDTO> qpsOrRealUsergroupFolders = new List<GroupItemDTO>();
            // Each direct child of the sites root is copied into a GroupItemDTO so it can share
            // one list with the groups found through the site admins.
            foreach (GroupDetailDTO rootGroup in groups.Values.Where(a => a.Parent != null && a.Parent.ID == oldSitesGroup.ID))
            {
                GroupItemDTO groupItem = new GroupItemDTO();
                groupItem.ID = rootGroup.ID;
                groupItem.IsQuickPublishTemplateGroup = rootGroup.IsQuickPublishTemplateGroup;
                groupItem.LDAPName = rootGroup.LDAPName;
                groupItem.Name = rootGroup.Name;
                groupItem.Path = rootGroup.Path;
                groupItem.ShowInMediaLibrary = rootGroup.ShowInMediaLibrary;
                groupItem.Type = rootGroup.Type;
                qpsOrRealUsergroupFolders.Add(groupItem);

            }
            // A single child of the sites root is not counted as a site here; InitTreeImportHelper
            // then uses that child as the replacement root instead.
            if (qpsOrRealUsergroupFolders.Count > 1) usersSites.AddRange(qpsOrRealUsergroupFolders); //Adding the top site roots (normal said sites fodlers)

            // Keeps the first candidate for each ID, so a group found through both sources counts
            // once.
            usersSites = usersSites.DistinctBy(a => a.ID).ToList();
            log.Info("Detected sites before excluding user profiles: " + usersSites.Count);
            usersSites.RemoveAll(a => a.Type == GroupTypes.USERPROFILE);
            log.Info("Detected sites after before excluding user profiles: " + usersSites.Count);

            if (usersSites.Count > 0)
            {
                //We put the sites in order after most '.' in path (root site will have the least amount of '.' in them)
                foreach (GroupItemDTO eachSite in usersSites.OrderBy(a => a.Path.Count(b => b == '.')))
                {
                    // The sites root is skipped because it is already the first entry.
                    if (eachSite.Type != GroupTypes.SITEROOT)
                    {
                        detectedSiteIds.Add(eachSite.ID);
                    }
                }
            }
            else
            {
                // Nothing beyond the sites root id is added; the checks below only warn about how
                // many root groups the export has.
                log.Info("No detected sites, will import everything to root site.");
                IEnumerable<GroupDetailDTO> rootGroups = groups.Values.Where(a => a.Parent != null && a.Parent.ID == oldSitesGroup.ID);
                if (rootGroups.Count() > 1)
                {
                    log.Warn("Found more than one group with \"sites\" as parent. Will use the first one as the root.");
                }
                else if (rootGroups.Count() == 0)
                {
                    log.Warn("Found no group with \"sites\" as parent. Something must be corrupt in the exported file.");
                }
            }

            // -1 puts the session back to the root-site context, which SaveLayers and SaveUsers
            // also request before their work.
            ImportConfiguration.PublisherServices.SetActiveSite(userToken, -1);
        }

        /// <summary>
        /// Uploads each original media item; the server creates the child items, such as derived
        /// files. A successful upload gets its metadata, owner site, folder and tags saved through
        /// SaveMediaItem, and its child items are recorded for SaveBookings. Items that fail are
        /// added to failedMediaItemIds and listed in a summary file.
        /// </summary>
        void SaveMedia()
        {
            // Only originals are counted and uploaded; child items come back from the server in
            // the upload response.
            int numberOfMediaItems = mediaItems.Values.Count(a => a.IsOriginal);
            int numberSaved = 0;
            var failedMedias = new List<string>();
            foreach (MediaItemDTO media in mediaItems.Values.Where(a => a.IsOriginal))
            {
                UploadResponseMessage response = null;
                log.Info("************************************************");
                log.Info("*** Importing media " + (numberSaved + 1) + " of " + numberOfMediaItems);
                if (failedMedias.Count > 0)
                {
                    log.Info("*** Failed media : " + failedMedias.Count);
                }
                log.Info("************************************************");
                numberSaved++;
                //We will retry three times per media item
                ////////////////IMPORTING!
                for (int retries = 3; retries-- > 0;)
                {
                    FileInfo toMove = null;

                    // URL, RSS and video stream items have no file; they are created from their
                    // name with a null stream.
                    if (media.MediaType.MediaCode == "URL")
                    {
                        response = ImportConfiguration.FileServices.AddMediaItem(new UploadStreamMessage(userToken, media.Name, MediaBookingModules.URL, null)); //Stream can be null
                    }
                    else if (media.MediaType.MediaCode == "RSS")
                    {
                        response = ImportConfiguration.FileServices.AddMediaItem(new UploadStreamMessage(userToken, media.Name, MediaBookingModules.RSS, null)); //Stream can be null
                    }

                    else if (media.MediaType.MediaCode == "VIDEO_STREAMING")
                    {
                        response = ImportConfiguration.FileServices.AddMediaItem(new UploadStreamMessage(userToken, media.Name, MediaBookingModules.VIDEO_STREAM, null)); //Stream can be null
                    }
                    else
                    {
                        // The exported file is expected in MediaFolder, named by the old id
                        // followed directly by Extension; for example, id 42 with extension ".jpg"
                        // gives "42.jpg".
                        FileInfo fileInfo = new FileInfo(Path.Combine(ImportConfiguration.MediaFolder.FullName, media.ID + media.Extension));
                        if (fileInfo.Exists)
                        {
                            toMove = fileInfo;
                            // The stream is closed as soon as AddMediaItem returns, before the
                            // file may be deleted below.
                            using (Stream fileStream = fileInfo.OpenRead())
                            {

                                response = ImportConfiguration.FileServices.AddMediaItem(new UploadStreamMessage(userToken, media.Name, MediaBookingModules.LOCAL_FILE, fileStream));

                            }
                        }
                        else
                        {
                            log.Warn("Could not find the file at: " + fileInfo.FullName + " for media " + media.Name);
                            // Ends the retry loop. The missing-file case still passes once through
                            // the failure branch below, which logs and sleeps before the loop
                            // exits.
                            retries = 0;
                        }
                    }

                    // Success means a response that holds at least one media item; anything else
                    // counts as a failed attempt.
                    if (response != null && response.mediaItemDTOs != null && response.mediaItemDTOs.Count > 0)
                    {
                        //We got a response and it is an actual media
                        retries = 0; //Stop retrying!

                        // The source file is deleted only when MoveMedia is set and a local file
                        // was actually uploaded.
                        if (ImportConfiguration.MoveMedia && toMove != null)
                        {
                            //Delete the input file now
                            toMove.Delete();
                        }
                    }
                    else
                    {
                        log.Warn("Failed to add media item (" + media.Name + "): " + media.ID + media.Extension + " will retry " + retries + " more time(s).");
                        // Waits three seconds after every failed attempt, including the last one.
                        Thread.Sleep(3000); //Sleep for 3 seconds
                    }
                }
                //////////////// SAVING!
                if (response != null && response.mediaItemDTOs != null && response.mediaItemDTOs.Count > 0)
                {
                    /* When we add a media item the response will contain all necessary information, and at the least one media item, all media items have
                     * the same name and related information, except one of the media items, which will atually contain the media file uploaded, the rest
                     * will be for instance thumbnails and so fort.
                     */

                    //Media item files have been successfully save

                    //Hent media item og overskriv alt (navn og alt det andre kan vi bruke fra gammel).

                    media.ID = response.mediaItemDTOs.First().ID;
                    // At this point media.ID already holds the new id of the first returned item,
                    // while mediaItems keeps the old key, so SaveBookings can go from an old id to
                    // the new one.
                    LorvoDex.Entities.MediaItemDTO getEdit = new LorvoDex.Entities.MediaItemDTO();
                    getEdit.ID = media.ID;
                    getEdit.Name = media.Name;
                    getEdit.DisplayName = media.DisplayName;
                    getEdit.IsOriginal = media.IsOriginal;

                    //storing child media as we need the ids when saving the bookings
                    if (response.mediaItemDTOs.Count > 1)
                    {
                        // Keyed by the new id of the original, with the remaining returned items
                        // in response order; SaveBookings maps non-original booking elements to
                        // them by position.
                        childMediaItems.Add(media.ID, response.mediaItemDTOs.Skip(1).ToList());
                    }
                    else
                    {
                        // Only PowerPoint and PDF items are expected to produce children, so a
                        // missing child list is reported only for them.
                        if (media.MediaType.Id == (int)MediaTypes.PowerPoint || media.MediaType.Id == (int)MediaTypes.Pdf)
                        {
                            log.Warn("Got no child files when importing file " + media.Name);
                        }
                    }

                    //Set the creator of the file
                    if (media.CreatedBy != null)
                    {
                        // Needs the creator's old id to be a key of users; after SaveUsers the
                        // stored user's ID is the new user id.
                        getEdit.CreatedBy = new UserDTO(users[media.CreatedBy.ID].ID);
                        log.Info("Owner for media item changed to " + getEdit.CreatedBy.Username);
                    }

                    //Remove all groups except groups of type "GROUP"
                    log.Debug("Groups before removing not normal groups:" + media.Groups.Count);
                    // Narrows media.Groups in place to normal groups, which is the list used for
                    // the owner site and the folder below.
                    media.Groups.RemoveAll(a => a.Type != GroupTypes.GROUP);
                    log.Debug("Groups after removing not normal groups: " + media.Groups.Count);

                    //It will be overwritten later anyway, but lets set a default
                    getEdit.BaseDetail = new BaseDetailDTO();
                    getEdit.Length = response.mediaItemDTOs.First().Length;

                    //Set the correct site (generalized to match the folder matching below)
                    var site = treeImportHelper.FindSiteOwner(media.Groups.Where(a => a.Type == GroupTypes.GROUP).OrderBy(a => a.Path.Count(b => b == '.')).FirstOrDefault());
                    // The owner site comes from the shallowest normal group, judged by the dots in
                    // its Path; without one, the item falls back to the tree root's new site.
                    if (site == null)
                    {
                        log.Info("Could not find any ownersite for this media item. Will put it in the root.");
                        site = treeImportHelper.NewOwnerSite;
                    }
                    getEdit.BaseDetail.SiteOwner = new SiteItemDTO(site.ID);

                    //Since we are maintaining the media library structure from Valvavel 7 we need to take the FolderId from the groups that are in the media library, there will only be one match every time

                    treeImportHelper.UpdateMediaLibraryFolderIds(media.Groups, new List<FolderItemDTO> { getEdit.Folder });
                    // The first entry of media.Groups, as left by UpdateMediaLibraryFolderIds,
                    // becomes the folder id. If the list is empty, the item is saved without a
                    // folder.
                    getEdit.Folder = media.Groups.Select(a => new FolderItemDTO(a.ID)).FirstOrDefault();

                    if (getEdit.Folder != null)
                    {
                        log.Info("Will save media " + getEdit.DisplayName + " with folder: " + getEdit.Folder.Name);
                    }
                    else
                    {
                        log.Info("Will save media " + getEdit.DisplayName + " without folder");
                        // Items without a folder get no tags if they are private, and otherwise
                        // the system temp-media tag.
                        if (media.IsPrivate)
                        {
                            getEdit.BaseDetail.Tags = "";
                        }
                        else
                        {
                            getEdit.BaseDetail.Tags = LorvoDex.Entities.Types.SysTags.SysTag_TempMedia;
                        }
                    }

                    // A media item in a quick publish template group whose extension contains
                    // "zwf" (in any case) is tagged as a quick publish template, replacing any tag
                    // set above.
                    if (media.Groups.Any(a => a.IsQuickPublishTemplateGroup) && media.Extension.ToLower().Contains("zwf"))
                    {
                        log.Info("Will tag this media as quick publish template");
                        getEdit.BaseDetail.Tags = "QuickPublishTemplate";
                    }

                    var result = ImportConfiguration.PublisherServices.SaveMediaItem(userToken, getEdit, true);
                    if (!result.Success)
                    {
                        log.Warn("Failed to save media item with error: " + result.Name);
                    }
                }
                else
                {
                    // A failed item is recorded by old id, so SaveBookings drops it, and a "name -
                    // username" line goes into the failure summary.
                    log.Warn("Got no response from upload, will not add this media: " + media.Name + " (id:" + media.ID + ")");
                    var error = media.Name + " - ";
                    failedMediaItemIds.Add(media.ID); //We need this so the booking migration knows which media items failed.
                    if (media.CreatedBy != null)
                    {
                        if (users.ContainsKey(media.CreatedBy.ID))
                        {
                            error += users[media.CreatedBy.ID].Username;
                        }
                    }
                    failedMedias.Add(error + "\n");
                }
            }
            if (failedMedias.Count > 0)
            {
                log.Warn("¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤");
                log.Warn("Summary of all failed media " + failedMedias.Count + "/" + numberOfMediaItems);
                log.Warn("---------------------------------------------");
                foreach (var item in failedMedias)
                {
                    log.Warn(item);
                }
                log.Warn("¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤");
                // Written to the current working directory, with the file name stamped to the
                // minute.
                System.IO.File.WriteAllLines("failed_media_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt", failedMedias.ToArray());
            }
        }

        /// <summary>
        /// Recreates each booking in the target. Layers are translated through layerMappings, and
        /// media bookings through the new media ids and the child items recorded by SaveMedia.
        /// Recurrence is converted to a cron form before saving. Each booking runs in its own try
        /// block, so an exception skips only that booking.
        /// </summary>
        void SaveBookings()
        {
            var failedBookings = new List<string>();
            var totalBookings = 0;
            var numberOfBookings = bookings.Values.Count;
            foreach (BookingDTO booking in bookings.Values)
            {
                try
                {
                    log.Info("************************************************");
                    // The counter is incremented before it is printed, so the first booking shows
                    // as 1.
                    log.Info("*** Importing booking " + ++totalBookings + " of " + numberOfBookings);
                    log.Info("*** Failed booking : " + failedBookings.Count);
                    log.Info("************************************************");
                    // A booking with no layers of either kind is counted as failed and not sent to
                    // the server.
                    if (booking.Layers.Count == 0 && booking.GlobalLayers.Count == 0)
                    {
                        log.Warn("SaveBooking: This booking is not booked on any layers, export failed?");
                        failedBookings.Add("Failed to import booking " + booking.Name);
                        continue;
                    }

                    //New booking will be created
                    booking.BookingId = 0;

                    // A fresh target booking is filled field by field from the old one; the old
                    // object is only read, apart from BookingId and media booking elements.
                    var newBooking = new LorvoDex.Entities.BookingDTO();
                    newBooking.Name = booking.Name;
                    newBooking.Priority = booking.Priority;
                    newBooking.Description = booking.Description;
                    newBooking.Status = booking.Status;
                    newBooking.IsPermanent = booking.IsPermanent;
                    newBooking.IsQuickPublish = booking.IsQuickPublish;
                    // Quick publish bookings whose name contains "news" (in any case) get the RSS
                    // instance tag; all others get the primary instance tag.
                    if (booking.IsQuickPublish)
                    {
                        if (newBooking.BaseDetail == null)
                        {
                            newBooking.BaseDetail = new LorvoDex.Entities.BaseDetailDTO();
                        }
                        if (booking.Name.ToLower().Contains("news"))
                        {
                            //QuickPublishRssBookingInstance
                            newBooking.BaseDetail.Tags = "QuickPublishRssBookingInstance";
                        }
                        else
                        {
                            newBooking.BaseDetail.Tags = "QuickPublishPrimaryBookingInstance";
                        }
                    }
                    newBooking.ModifiedDate = booking.ModifiedDate;

                    newBooking.StartTime = booking.StartTime;
                    newBooking.EndTime = booking.EndTime;

                    newBooking.CreatedBy = booking.CreatedBy;

                    //filter away global layers that have been deleted (they are not matched and we dont want to lose them all anyways if one of them does not exist)
                    var convertedGlobalLayers = new List<int>();
                    var noOfOldGlobalLayers = booking.GlobalLayers.Count;
                    // Old global layer ids that are not in layers are dropped; the others map to
                    // the new ids written by SaveLayers. For example, 3 old global layers with one
                    // missing give 2, and the warning below reports the drop.
                    booking.GlobalLayers.Where(a => layers.ContainsKey(a)).ToList().ForEach(a => convertedGlobalLayers.Add(layers[a].ID));
                    newBooking.GlobalLayers = convertedGlobalLayers;
                    if (newBooking.GlobalLayers.Count != noOfOldGlobalLayers)
                    {
                        log.Warn("SaveBooking: Number of global layers for this booking has decreased from " + noOfOldGlobalLayers + " to " + newBooking.GlobalLayers.Count);
                    }

                    //Create new list, old one will not be correct and might cause errors
                    List<int> nonGlobalLayers = new List<int>();
                    // Each entry is a layer item id: layerMappings gives the screen and layer,
                    // their new ids come from SaveScreens and SaveLayers, and the server resolves
                    // the matching layer for that pair. A missing key or failed lookup throws, is
                    // caught here and logged, and leaves out just that layer.
                    foreach (var layerItemId in booking.Layers) //these are layer item id's
                    {
                        try
                        {
                            var layerMapping = layerMappings[layerItemId];
                            var screen = screens[layerMapping.ScreenId];
                            var layer = layers[layerMapping.LayerId];

                            //We need to create a map to get the new Layer ID since this is a layer foreign key
                            var matchingNewLayer = ImportConfiguration.PublisherAdminServices.GetLayerByParentLayerAndScreen(userToken, layer.ID, screen.ID);
                            nonGlobalLayers.Add(matchingNewLayer.ID);
                        }
                        catch (Exception e)
                        {
                            log.Warn("SaveBooking: Failed to add non-global layer (" + layerItemId + ") to booking (" + booking.Name + ")");
                            log.Warn("SaveBooking: Exception details: " + e);
                        }
                    }
                    newBooking.Layers = nonGlobalLayers;

                    // Only a warning; the booking is still saved without layers.
                    if (newBooking.Layers.Count == 0 && newBooking.GlobalLayers.Count == 0)
                    {
                        log.Warn("SaveBooking: This booking has no matching layers.");
                    }

                    //Sort media booking elements so the original media booking element is saved as the first one
                    booking.MediaBookings.ForEach(a => a.MediaBookingElements = a.MediaBookingElements.OrderBy(b => b.MediaItem.IsOriginal ? 0 : 1).ToList());

                    //Saving media bookings
                    newBooking.MediaBookings = new List<LorvoDex.Entities.MediaBookingDTO>();
                    // Each media booking is rebuilt with the original element first and its child
                    // elements after it, because the elements were just sorted with originals
                    // first.
                    foreach (MediaBookingDTO mediaBooking in booking.MediaBookings)
                    {
                        // Zero marks that no usable original was found; it has no entry in
                        // childMediaItems.
                        int originalMediaId = 0;
                        var mediaBookingItem = new LorvoDex.Entities.MediaBookingDTO();
                        mediaBookingItem.Duration = mediaBooking.Duration;
                        mediaBookingItem.Name = mediaBooking.Name;
                        mediaBookingItem.Size = mediaBooking.Size;
                        if (mediaBooking.Synchronize)
                        {
                            log.Warn("This media \"" + mediaBooking.Name + "\" will no longer be synchronized after the migrate, booking: " + booking.Name);
                        }
                        mediaBookingItem.MediaType = mediaBooking.MediaType;
                        mediaBookingItem.MediaBookingElements = new List<LorvoDex.Entities.MediaBookingElementDTO>();
                        //Saving middle item
                        foreach (MediaBookingElementDTO mediaBookingElement in mediaBooking.MediaBookingElements.Where(a => a.MediaItem.IsOriginal))
                        {
                            // Takes the first original element whose old media id was parsed and
                            // did not fail to upload; mediaItems[oldId].ID is the new id set by
                            // SaveMedia. The break keeps only one original per media booking.
                            if (mediaItems.ContainsKey(mediaBookingElement.MediaItem.ID) && !failedMediaItemIds.Contains(mediaBookingElement.MediaItem.ID))
                            {
                                mediaBookingElement.MediaItem = mediaItems[mediaBookingElement.MediaItem.ID];
                                // A new element with ID 0 that keeps the old element's Settings
                                // and a DateTime.MinValue date.
                                mediaBookingItem.MediaBookingElements.Add(new LorvoDex.Entities.MediaBookingElementDTO(0, new LorvoDex.Entities.MediaItemDTO(mediaBookingElement.MediaItem.ID), mediaBookingElement.Settings, DateTime.MinValue));
                                originalMediaId = mediaBookingElement.MediaItem.ID;
                                break;
                            }
                        }

                        if (originalMediaId == 0)
                        {
                            log.Warn("Failed to find original id for media item \"" + mediaBooking.Name + "\" in booking \"" + booking.Name + "\"");
                            log.Warn("MediaBooking got " + mediaBooking.MediaBookingElements.Count + " and " + mediaBooking.MediaBookingElements.Count(a => a.MediaItem.IsOriginal) + " of them are tagged as original");
                        }

                        //Saving end item(s)
                        if (mediaBooking.MediaBookingElements.Count > 1)
                        {
                            // childMediaItems is keyed by the new id of the original, which is
                            // what originalMediaId holds here.
                            if (childMediaItems.ContainsKey(originalMediaId))
                            {
                                List<LorvoDex.Entities.MediaItemDTO> children = childMediaItems[originalMediaId];
                                // Maps the nth non-original element to the nth child, capped at
                                // the last child: 5 elements and 3 children use children 0, 1, 2,
                                // 2, 2.
                                int i = 0;
                                foreach (MediaBookingElementDTO mediaBookingElement in mediaBooking.MediaBookingElements.Where(a => !a.MediaItem.IsOriginal))
                                {
                                    //Replace each media item in this media booking element, we know that the old media item has the same amout of child media items as the original
                                    mediaBookingElement.MediaItem = new MediaItemDTO(children[Math.Min(i, children.Count - 1)].ID);
                                    mediaBookingItem.MediaBookingElements.Add(new LorvoDex.Entities.MediaBookingElementDTO(0, children[Math.Min(i, children.Count - 1)], mediaBookingElement.Settings, DateTime.MinValue));
                                    i++;
                                }
                            }
                            else
                            {
                                log.Warn("SaveBooking: Could not find child media item for original media item with id " + originalMediaId + " in media booking " + mediaBooking.Name);
                            }
                        }
                        else
                        {
                            log.Info("This media does not have any child media items.");
                        }
                        // A different element count is recorded as a failure, except for content
                        // packages, but the media booking is still added and the booking is still
                        // saved.
                        if (mediaBookingItem.MediaBookingElements.Count != mediaBooking.MediaBookingElements.Count && mediaBooking.MediaType != (int)MediaTypes.ContentPackage)
                        {
                            log.Warn("Problem with booking \"" + booking.Name + "\"" + "The number of media booking (" + mediaBooking.Name + ") elements differ, version 7 had: " + mediaBooking.MediaBookingElements.Count + " and version 8 now have " + mediaBookingItem.MediaBookingElements.Count);
                            failedBookings.Add("Failed to import booking " + booking.Name + "since media booking elements are missing. Import of media failed?");
                        }
                        newBooking.MediaBookings.Add(mediaBookingItem);
                    }

                    //Convert recurring to crons
                    ConvertRecurringToCron(booking, newBooking);

                    // Recurrence fields and the cron string were set just above by
                    // ConvertRecurringToCron.
                    var result = ImportConfiguration.PublisherServices.SaveBooking(userToken, newBooking);
                    if (!result.Success)
                    {
                        log.Warn("SaveBooking: Failed to save booking with error message " + result.Name + " and error code: " + result.ErrorCode);
                        failedBookings.Add("Failed to import booking " + booking.Name + " with error: " + result.Name);
                    }

                    // BookingId receives the ObjectId even when the save failed.
                    booking.BookingId = result.ObjectId;
                }
                catch (Exception e)
                {
                    // Exceptions are only logged here and are not added to failedBookings, so they
                    // do not appear in the summary file.
                    log.Warn("SaveBooking: Failed to add booking with exception " + e);
                }
            }

            if (failedBookings.Count > 0)
            {
                log.Warn("¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤");
                log.Warn("Summary of all failed bookings");
                log.Warn("---------------------------------------------");
                foreach (var item in failedBookings)
                {
                    log.Warn(item);
                }
                log.Warn("¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤¤");
                System.IO.File.WriteAllLines("failed_bookings_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt", failedBookings.ToArray());
            }
        }

        /// <summary>
        /// Copies the recurring times and builds a cron-style limit from the start minute, the
        /// start and end hours, and a day list. Weekly bookings list their checked days, and any
        /// other interval uses all seven. For example, a weekly booking on Monday and Wednesday
        /// from 08:30 to 17:00 gives "0 30/0 8-17/0 ? 1/1 MON,WED/1 1/1". Only non-one-time
        /// bookings get the Cron interval, but CronLimit and FrequencyList are set in every case.
        /// </summary>
        static void ConvertRecurringToCron(BookingDTO booking, LorvoDex.Entities.BookingDTO booking8)
        {
            booking8.RecurringStartTime = booking.RecurringStartTime;
            booking8.RecurringEndTime = booking.RecurringEndTime;

            string cron_Days = "MON,TUE,WED,THU,FRI,SUN,SAT"; //default, cant have null
            if (booking.RecurranceInterval == BookingDTO.BookingInterval.WEEKLY)
            {
                cron_Days = "";
                if (booking.Monday)
                {
                    cron_Days += "MON,";
                }
                if (booking.Tuesday)
                {
                    cron_Days += "TUE,";
                }
                if (booking.Wednesday)
                {
                    cron_Days += "WED,";
                }
                if (booking.Thursday)
                {
                    cron_Days += "THU,";
                }
                if (booking.Friday)
                {
                    cron_Days += "FRI,";
                }
                if (booking.Saturday)
                {
                    cron_Days += "SAT,";
                }
                if (booking.Sunday)
                {
                    cron_Days += "SUN,";
                }

                // Count() over a string counts its characters, so zero means no weekday was
                // checked, and the booking then runs on all days.
                if (cron_Days.Count() == 0)
                {
                    //Everyday
                    cron_Days = "MON,TUE,WED,THU,FRI,SUN,SAT";
                }
                else
                {
                    // Drops the trailing comma, so "MON,WED," becomes "MON,WED".
                    cron_Days = cron_Days.Substring(0, cron_Days.Length - 1);
                }
            }
            // Only the start minute and the two hours come from the booking; the end time's
            // minutes do not appear in the string.
            booking8.CronLimit = "0 " + booking8.RecurringStartTime.Minute
                + "/0 " + booking8.RecurringStartTime.Hour
                + "-" + booking8.RecurringEndTime.Hour
                + "/0 ? 1/1 " + cron_Days
                + "/1 1/1";
            booking8.FrequencyList = "#TimeFreq,#WeekdayFreq";
            if (booking.RecurranceInterval != BookingDTO.BookingInterval.ONETIME)
            {
                booking8.RecurranceInterval = LorvoDex.Entities.BookingDTO.BookingInterval.Cron;
            }
        }

        /// <summary>
        /// Needs SaveScreenLayouts and SavePlayers to have run, since templates[...].ID and
        /// players[...].ID must already hold new ids. Each screen is owned by the site of its
        /// shallowest normal group. Its screen type is looked up by TypeCode, so a code unknown to
        /// the target leaves ScreenType null.
        /// </summary>
        void SaveScreens()
        {
            foreach (ScreenDetailDTO screen in screens.Values)
            {
                // The old ID is cleared here and replaced below with the ObjectId of the new
                // screen.
                screen.ID = 0;
                screen.Groups.RemoveAll(a => a.Type != GroupTypes.GROUP);

                LorvoDex.Entities.ScreenDetailDTO conv = new LorvoDex.Entities.ScreenDetailDTO();
                conv.Activated = screen.Activated;
                conv.Description = screen.Description;
                conv.Name = screen.Name;
                conv.RenderProperties = ConvertRenderProperties(screen.RenderProperties);
                conv.BaseDetail = new BaseDetailDTO();

                //The owner site will be where the group of the screen is that has lowest amount of "." This is copied from import of media.
                var site = treeImportHelper.FindSiteOwner(screen.Groups.Where(a => a.Type == GroupTypes.GROUP).OrderBy(a => a.Path.Count(b => b == '.')).FirstOrDefault());
                if (site == null)
                {
                    log.Warn("Could not find any ownersite for this screen (" + screen.Name + "). Will put it in the root. Screen had following groups: " + string.Join(",", screen.Groups.Select(a => a.Name + "(" + a.Type + ")").ToArray()));
                    site = treeImportHelper.NewOwnerSite;
                }
                conv.BaseDetail.SiteOwner = new SiteItemDTO(site.ID);

                // Rewrites screen.Groups to new group ids before conv.Groups is built from them
                // below, so these two lines must stay in this order.
                treeImportHelper.UpdateGroupIds(screen.Groups, conv.BaseDetail);

                conv.ScreenLayout = new ScreenLayoutItemDTO(templates[screen.Template.ID].ID);

                //We need to check if the player exists, when this is a disabled screen, it might not have a player.
                if (screen.Player != null)
                {
                    // A screen without a player, such as a disabled one, is saved with no player.
                    conv.Player = new PlayerItemDTO(players[screen.Player.ID].ID);
                }
                else
                {
                    conv.Player = null;
                }
                conv.Groups = screen.Groups.Select(a => new LorvoDex.Entities.GroupItemDTO(a.ID)).ToList();
                screen.Layers.Clear();
                conv.ScreenType = ImportConfiguration.CoreServices.GetScreenTypes(userToken).Find(a => a.TypeCode == screen.ScreenType.TypeCode);

                var result = ImportConfiguration.PublisherAdminServices.SaveScreen(userToken, conv);
                if (!result.Success)
                {
                    log.Warn("Failed to import screen " + result.Name + ", the save failed. Please read the server log for more information.");
                }
                // The ObjectId is stored even when the save failed.
                screen.ID = result.ObjectId;
            }
        }

        /// <summary>
        /// Every media server is owned by the target's root site, since no group-based site is
        /// looked up for servers. Only a successful save writes the new id back, so a server that
        /// fails keeps ID 0, and players that reference it get that id.
        /// </summary>
        void SaveMediaServers()
        {
            foreach (MediaServerDetailDTO server in mediaServers.Values)
            {
                server.ID = 0;
                server.Players.Clear();

                LorvoDex.Entities.MediaServerDetailDTO conv = new LorvoDex.Entities.MediaServerDetailDTO();
                conv.Name = server.Name;
                conv.Identifier = server.Identifier;
                conv.IPAddress = server.IPAddress;
                conv.LastSeen = server.LastSeen;
                conv.Modules = server.Modules;
                conv.Status = server.Status;
                conv.Version = server.Version;
                conv.BaseDetail = new BaseDetailDTO();
                conv.BaseDetail.SiteOwner = ImportConfiguration.PublisherAdminServices.GetSiteTree(userToken); //Cant really figure out how to add it to a special group...
                var result = ImportConfiguration.PublisherAdminServices.SaveMediaServerDetail(userToken, conv);
                if (result != null && result.Success)
                {
                    server.ID = result.ObjectId;
                }
                else
                {
                    log.Warn("Failed to save media server: " + conv.Name + " Please read the log for more information");
                }
            }
        }

        /// <summary>
        /// Needs SaveMediaServers to have run, because mediaServers[...].ID must hold the new
        /// server id. The player type is found by module and TypeCode, and the default player
        /// profile is attached; First throws if no profile is marked default. After a successful
        /// save, the screens the server created for the player are deleted, because SaveScreens
        /// imports the real ones.
        /// </summary>
        void SavePlayers()
        {
            foreach (PlayerDetailDTO player in players.Values)
            {
                player.ID = 0;
                //Remove all but site groups from player before saving it
                player.Groups.RemoveAll(a => a.Type != GroupTypes.GROUP);

                LorvoDex.Entities.PlayerDetailDTO conv = new LorvoDex.Entities.PlayerDetailDTO();
                conv.Name = player.Name;
                conv.Description = player.Description;
                conv.Identifier = player.Identifier;
                conv.IpAddress = player.IpAddress;
                conv.LastSeen = player.LastSeen;
                conv.Model = player.Model;
                conv.Os = player.Os;
                conv.RegistrationCode = player.RegistrationCode;
                conv.Settings = player.Settings;
                conv.Status = player.Status;
                conv.Version = player.Version;
                conv.RenderProperties = ConvertRenderProperties(player.RenderProperties);
                conv.BaseDetail = new BaseDetailDTO();

                var site = treeImportHelper.FindSiteOwner(player.Groups.Where(a => a.Type == GroupTypes.GROUP).OrderBy(a => a.Path.Count(b => b == '.')).FirstOrDefault());
                if (site == null)
                {
                    log.Warn("Could not find any ownersite for this player (" + player.Name + "). Will put it in the root. Player had following groups: " + string.Join(",", player.Groups.Select(a => a.Name + "(" + a.Type + ")").ToArray()));
                    site = treeImportHelper.NewOwnerSite;
                }
                conv.BaseDetail.SiteOwner = new SiteItemDTO(site.ID);

                if (player.MediaServer != null)
                {
                    conv.MediaServer = new MediaServerItemDTO(mediaServers[player.MediaServer.ID].ID);
                }

                // Groups are cleared only after they were used to pick the owner site above.
                player.Groups.Clear();
                player.Screens.Clear();

                //We can automatically add the correct player type since all other data are matched exactly
                conv.Type = ImportConfiguration.CoreServices.GetPlayerTypes(userToken, player.Type.Module).Find(a => a.TypeCode == player.Type.TypeCode);
                // Called once per player, so the profile list is fetched again for every player.
                conv.PlayerProfile = ImportConfiguration.PublisherAdminServices.GetAllPlayerProfiles(userToken).First(a => a.Default); //Set the default player profile, else it cant be added in web client.

                var result = ImportConfiguration.PublisherAdminServices.SavePlayerDetail(userToken, conv);
                if (!result.Success)
                {
                    log.Warn("Failed to import player " + result.Name + ", the save failed. Please read the server log for more information.");
                }
                else
                {
                    //Delete player screens since they will be saved seperately (and autogenerated screens are not what we want)
                    //We need to get players detail now, since the screens has been added now at the backend.
                    var savedPlayerDetail = ImportConfiguration.PublisherAdminServices.GetPlayerDetail(userToken, result.ObjectId);
                    // The detail is read back after saving because the server adds the screens at
                    // save time.
                    if (savedPlayerDetail.Screens.Count > 0) //delete player screens that are autogenerated
                    {
                        log.Info("Will delete the autogenerated screens for this player. Since all screens will be imported");
                        savedPlayerDetail.Screens.ForEach(a => ImportConfiguration.PublisherAdminServices.DeleteScreen(userToken, a.ID));
                    }
                    // Only a successful save writes the new id, which SaveScreens reads through
                    // players[...].ID.
                    player.ID = result.ObjectId;
                }
            }
        }

        /// <summary>
        /// Needs SaveLayers to have run, because layers[...].ID must hold the new layer id. A first
        /// pass finds whether any layer of the template carries the default touch trigger. The
        /// second pass builds the layout layers: with a touch layer present, every layer gets that
        /// trigger, with Show on touch layers and Hide on the rest. If no layer ends up Primary,
        /// the largest non-global layer that is not shown by the trigger is made Primary.
        /// </summary>
        void SaveScreenLayouts()
        {
            foreach (TemplateDetailDTO template in templates.Values)
            {
                template.ID = 0;
                template.Groups.RemoveAll(a => a.Type != GroupTypes.GROUP);
                ScreenLayoutDetailDTO conv = new ScreenLayoutDetailDTO();
                conv.BaseDetail = new BaseDetailDTO();

                //The owner site will be where the group of the screen layout is that has lowest amount of "." This is copied from import of media.
                var site = treeImportHelper.FindSiteOwner(template.Groups.Where(a => a.Type == GroupTypes.GROUP).OrderBy(a => a.Path.Count(b => b == '.')).FirstOrDefault());
                if (site == null)
                {
                    log.Warn("Could not find any ownersite for this screen layout (" + template.Name + "). Will put it in the root. Screen layout had following groups: " + string.Join(",", template.Groups.Select(a => a.Name + "(" + a.Type + ")").ToArray()));
                    site = treeImportHelper.NewOwnerSite;
                }
                conv.BaseDetail.SiteOwner = new SiteItemDTO(site.ID);

                //Get matching user group for this screen layout. This is also copied from media (the same as the one who gets the matching media folder)
                treeImportHelper.UpdateGroupIds(template.Groups, conv.BaseDetail);

                //get layerprofiles
                var layerProfiles = ImportConfiguration.PublisherAdminServices.GetAllLayerProfiles(userToken);

                // If several layers carry the touch trigger, the trigger id from the last one is
                // kept.
                LorvoDex.Entities.LayerDetailDTO fullLayerDetail = null;
                bool containsTouch = false;
                LorvoDex.Entities.TriggerItemDTO trigger = null;
                foreach (TemplateLayerDTO templLayer in template.TemplateLayers)
                {
                    fullLayerDetail = ImportConfiguration.PublisherAdminServices.GetLayerDetail(userToken, layers[templLayer.Layer.ID].ID);
                    if (fullLayerDetail.Trigger != null && fullLayerDetail.Trigger.Name == "DEFAULT_PLAYER_TOUCH_TRIGGER") //There is no default flag, so the default trigger is found by name
                    {
                        containsTouch = true;

                        //lets put the trigger here
                        trigger = new TriggerItemDTO(fullLayerDetail.Trigger.ID);
                    }
                }

                conv.ScreenLayoutLayers = new List<ScreenLayoutLayerDTO>(template.TemplateLayers.Count);
                foreach (TemplateLayerDTO templateLayer in template.TemplateLayers)
                {
                    var screenLayoutLayer = new ScreenLayoutLayerDTO();
                    screenLayoutLayer.Layer = new LayerItemDTO(layers[templateLayer.Layer.ID].ID, layers[templateLayer.Layer.ID].Name, "", layers[templateLayer.Layer.ID].IsGlobal, null);
                    screenLayoutLayer.RenderProperties = ConvertRenderProperties(templateLayer.RenderProperties);
                    if (templateLayer.LayerProfile != null)
                    {
                        // The target layer profile is chosen by matching ProfileType to the old
                        // profile.
                        screenLayoutLayer.LayerProfile = new LayerProfileDTO(layerProfiles.Find(b => b.ProfileType == templateLayer.LayerProfile.ProfileType).ID);
                    }
                    if (containsTouch)
                    {
                        LayerDetailDTO l = layers[templateLayer.Layer.ID];
                        var layerDetail = ImportConfiguration.PublisherAdminServices.GetLayerDetail(userToken, l.ID);
                        if (layerDetail.Trigger != null && layerDetail.Trigger.Name == "DEFAULT_PLAYER_TOUCH_TRIGGER")
                        {
                            screenLayoutLayer.Trigger = trigger;
                            screenLayoutLayer.TriggerAction = LorvoDex.Entities.TriggerActions.Show;
                        }
                        else
                        {
                            screenLayoutLayer.Trigger = trigger;
                            screenLayoutLayer.TriggerAction = LorvoDex.Entities.TriggerActions.Hide;
                        }
                    }
                    conv.ScreenLayoutLayers.Add(screenLayoutLayer);
                }

                if (!conv.ScreenLayoutLayers.Any(a => a.LayerProfile != null && a.LayerProfile.GetProfileType() == LorvoDex.Entities.LayerProfileTypes.Primary))
                {
                    log.Debug("No primary layer in screen layout " + template.Name + " will set largest non-channel layer as primary.");
                    // Ranked by ApproximateArea, largest first; global layers and touch-shown
                    // layers are excluded. For example, a 400x300 layer (120000) beats a 200x200
                    // one (40000).
                    var newPrimaryLayer = conv.ScreenLayoutLayers.Where(a => !a.Layer.IsGlobal && a.TriggerAction != TriggerActions.Show).OrderByDescending(a => ApproximateArea(a.RenderProperties)).FirstOrDefault();
                    if (newPrimaryLayer != null)
                    {
                        log.Info("Will set layer " + newPrimaryLayer.Layer.Name + " as primary layer for screen layout " + template.Name);
                        newPrimaryLayer.LayerProfile = layerProfiles.First(a => a.GetProfileType() == LorvoDex.Entities.LayerProfileTypes.Primary);
                    }
                    else
                    {
                        log.Warn("Found no suitable layer to tag as primary for screen layout " + template.Name);
                    }
                }
                template.Screens.Clear();

                conv.ScreenType = ImportConfiguration.CoreServices.GetScreenTypes(userToken).Find(a => a.TypeCode == template.ScreenType.TypeCode);

                conv.Name = template.Name;
                conv.Description = template.Description;
                conv.IsDefault = template.IsDefault;
                conv.RenderProperties = ConvertRenderProperties(template.RenderProperties);

                var result = ImportConfiguration.PublisherAdminServices.SaveScreenLayout(userToken, conv);

                if (!result.Success)
                {
                    log.Warn("Failed to import screen layer " + result.Name + ", the save failed. Please read the server log for more information.");
                }
                // The ObjectId is stored even when the save failed; SaveScreens uses it through
                // templates[...].ID.
                template.ID = result.ObjectId;
            }
        }

        /// <summary>
        /// Gives a relative size for ranking layers, not a real area. A percent value is multiplied
        /// by 1080 for height or 1920 for width without dividing by 100, so "50%" height gives
        /// 54000. A plain value is parsed as pixels, so "400" gives 400. Both values must parse as
        /// whole numbers once "%" is removed.
        /// </summary>
        static int ApproximateArea(RenderPropertiesDTO renderPropertiesDTO)
        {
            int height = 0;
            if (renderPropertiesDTO.Height.Contains("%"))
            {
                height = 1080 * int.Parse(renderPropertiesDTO.Height.Replace("%", ""));
            }
            else
            {
                height = int.Parse(renderPropertiesDTO.Height);
            }

            int width = 0;
            if (renderPropertiesDTO.Width.Contains("%"))
            {
                width = 1920 * int.Parse(renderPropertiesDTO.Width.Replace("%", ""));
            }
            else
            {
                width = int.Parse(renderPropertiesDTO.Width);
            }
            return (height * width);
        }

        /// <summary>
        /// Copies every field from the old render properties into the new type; the constructor
        /// takes them by position, so the argument order must follow its parameter list.
        /// </summary>
        static RenderPropertiesDTO ConvertRenderProperties(SS7Contracts.Entities.RenderPropertiesDTO renderPropertiesDTO)
        {
            return new RenderPropertiesDTO(renderPropertiesDTO.PositionX, renderPropertiesDTO.PositionY, renderPropertiesDTO.Width, renderPropertiesDTO.Height, renderPropertiesDTO.Background, renderPropertiesDTO.Opacity, renderPropertiesDTO.Transparency, renderPropertiesDTO.ZIndex, renderPropertiesDTO.Rotation, renderPropertiesDTO.Fit);
        }

        /// <summary>
        /// Recreates each layer owned by the site of its shallowest access group. Render properties
        /// and layer profile come from the layer's entry in the first template that uses it. Layers
        /// flagged as touch, or named "touch", get the default touch trigger with Show. If the
        /// first save fails, it is retried once with an empty sharing list. SaveScreenLayouts and
        /// SaveBookings depend on the new ids written here.
        /// </summary>
        void SaveLayers()
        {
            // -1 selects the root site context before any layer is saved.
            ImportConfiguration.PublisherServices.SetActiveSite(userToken, -1); //find root site
            foreach (LayerDetailDTO layer in layers.Values)
            {
                // The old id is kept because layer.ID is zeroed next, and the layer's template
                // entry is still found by its old id.
                int savedId = layer.ID;
                layer.ID = 0;
                layer.LayerAccess.RemoveAll(a => a.Type != GroupTypes.GROUP);

                LorvoDex.Entities.LayerDetailDTO conv = new LorvoDex.Entities.LayerDetailDTO();
                conv.Name = layer.Name;
                conv.Description = layer.Description;
                conv.IsGlobal = layer.IsGlobal;
                conv.IsPublicFeed = layer.IsPublicFeed;
                conv.BaseDetail = new BaseDetailDTO();
                //We have to do this to get the proper owner site and store a map for matching new groups
                var site = treeImportHelper.FindSiteOwner(layer.LayerAccess.Where(a => a.Type == GroupTypes.GROUP).OrderBy(a => a.Path.Count(b => b == '.')).FirstOrDefault());
                // Unlike the other steps, a layer without an owner site falls back to the site
                // tree root fetched from the server, not to the tree helper's root site.
                if (site == null)
                {
                    log.Warn("Could not find any ownersite for layer " + conv.Name + " . Will put it in the root.");
                    conv.BaseDetail.SiteOwner = ImportConfiguration.PublisherAdminServices.GetSiteTree(userToken);
                }
                else
                {
                    conv.BaseDetail.SiteOwner = new SiteItemDTO(site.ID);
                }

                treeImportHelper.UpdateGroupIds(layer.LayerAccess, conv.BaseDetail);

                conv.RenderProperties = new RenderPropertiesDTO();

                if (layer.Templates.Count > 0 /*Incase new layers gets into the backup..*/)
                {
                    // Finds the layer's entry in the first template by the old id; the template
                    // keys and entries are still the exported ones at this point.
                    var renderProperties = templates[layer.Templates.First().ID].TemplateLayers.Find(a => a.Layer.ID == savedId).RenderProperties;
                    conv.RenderProperties = ConvertRenderProperties(renderProperties);
                }

                var layerProfiles = ImportConfiguration.PublisherAdminServices.GetAllLayerProfiles(userToken);
                // Starts from the None profile and switches to the template's profile type only
                // when the template entry has one.
                conv.LayerProfile = layerProfiles.Find(a => a.GetProfileType() == LorvoDex.Entities.LayerProfileTypes.None);
                // bugfix 9.1 (a layer entry without a layer profile keeps the default above)
                if (layer.Templates.Count > 0 && templates[layer.Templates.First().ID].TemplateLayers.Find(a => a.Layer.ID == savedId).LayerProfile != null)
                {
                    conv.LayerProfile = layerProfiles.Find(xd => xd.ProfileType == templates[layer.Templates.First().ID].TemplateLayers.Find(a => a.Layer.ID == savedId).LayerProfile.ProfileType);
                }

                // Touch is recognised by the flag or by a name equal to "touch" in any case.
                if (layer.IsTouch || layer.Name.ToLower() == "touch")
                {
                    //We want the default trigger
                    LorvoDex.Entities.TriggerItemDTO defaultTrigger = ImportConfiguration.PublisherServices.GetAllTriggers(userToken).Find(a => a.Name == "DEFAULT_PLAYER_TOUCH_TRIGGER");
                    if (defaultTrigger != null)
                    {
                        conv.Trigger = defaultTrigger;
                        conv.TriggerAction = LorvoDex.Entities.TriggerActions.Show;
                    }
                    else
                    {
                        log.Error("Could not find default touch trigger named: DEFAULT_PLAYER_TOUCH_TRIGGER");
                    }
                }

                layer.Templates.Clear(); //We dont kneed templates in the conv, it will confuse the importer!
                // Built from LayerAccess after UpdateGroupIds has rewritten it, so these are new
                // group ids.
                conv.LayerAccess = layer.LayerAccess.Select(a => new LorvoDex.Entities.GroupItemDTO(a.ID)).ToList();

                var result = ImportConfiguration.PublisherAdminServices.SaveLayer(userToken, conv);
                if (!result.Success)
                {
                    // The retry clears the sharing list in BaseDetail, which UpdateGroupIds may
                    // have filled, and saves again; if that works, the sites the layer could not
                    // be shared to are logged for manual action.
                    var shared = conv.BaseDetail.SharedToTheseSites;
                    conv.BaseDetail.SharedToTheseSites = new List<SiteItemDTO>();
                    result = ImportConfiguration.PublisherAdminServices.SaveLayer(userToken, conv); //Try again without the share to 
                    if (result.Success)
                    {
                        log.Warn("Failed to share layer " + conv.Name + " to sites (" + string.Join(",", shared.Select(a => a.Name).ToArray()) + "), you will need to do this manually in Valvavel Publisher.");
                    }
                    else
                    {
                        log.Warn("Failed to import layer " + result.Name + ", the save failed. Please read the server log for more information.");
                    }
                }
                // Written back whether or not a save succeeded; SaveScreenLayouts and SaveBookings
                // read it through layers[...].ID.
                layer.ID = result.ObjectId;
            }
        }

        /// <summary>
        /// Recreates each user except "mplayer". Only normal and user profile groups are kept.
        /// Profile groups are matched to target profiles, first by name without the " - Default"
        /// suffix and then by text containment. The owner site comes from the shallowest normal
        /// group, and that site is made active before the save. The new user id is written back for
        /// SaveMedia to use.
        /// </summary>
        void SaveUsers()
        {
            ImportConfiguration.PublisherServices.SetActiveSite(userToken, -1); //find root site

            var userprofiles = ImportConfiguration.PublisherAdminServices.GetAllUserProfiles(userToken);

            if (users.Count > 0)
            {
                foreach (UserDetailDTO user in users.Values)
                {
                    if (user.Username == "mplayer") continue; //is created by default as the system player user, will be there after NetBack as well, because we use default value

                    user.ID = 0;
                    // Keeps only normal groups and user profile groups; profile groups become the
                    // UserProfile below, and normal groups become the user's groups.
                    user.Groups.RemoveAll(a => a.Type != GroupTypes.GROUP && a.Type != GroupTypes.USERPROFILE);

                    foreach (GroupItemDTO group in user.Groups.Where(a => a.Type == GroupTypes.USERPROFILE))
                    {
                        //Find matching user profile by name first
                        var matchingUserprofile = userprofiles.FirstOrDefault(a => a.Name == group.Name.Replace(" - Default", ""));
                        if (matchingUserprofile == null)
                        {
                            log.Warn("Could not find userprofile with name " + group.Name + " for user " + user.Username + ". Will try text search instead.");
                            matchingUserprofile = userprofiles.FirstOrDefault(a => group.Name.Contains(a.Name));
                        }
                        if (matchingUserprofile != null)
                        {
                            // Profile group ids are replaced with target profile ids before
                            // UpdateGroupIds runs, so only the normal groups still carry old ids
                            // at that point.
                            group.ID = matchingUserprofile.ID;
                        }
                    }

                    var site = treeImportHelper.FindSiteOwner(user.Groups.Where(a => a.Type == GroupTypes.GROUP).OrderBy(a => a.Path.Count(b => b == '.')).FirstOrDefault());
                    if (site == null)
                    {
                        log.Warn("Could not find any ownersite for this user (" + user.Name + "). Will put it in the root. User had following groups: " + string.Join(",", user.Groups.Select(a => a.Name + "(" + a.Type + ")").ToArray()));
                        site = treeImportHelper.NewOwnerSite;
                    }

                    //First match groups then save else we cant do saving...
                    treeImportHelper.UpdateGroupIds(user.Groups, null);

                    // The user is saved with its owner site active.
                    ImportConfiguration.PublisherServices.SetActiveSite(userToken, site.ID);

                    LorvoDex.Entities.UserDetailDTO conv = new LorvoDex.Entities.UserDetailDTO();
                    conv.Name = user.Name;
                    conv.Username = user.Username;
                    conv.Description = user.Description;
                    conv.Email = user.Email;
                    conv.LastLogin = user.LastLogin;
                    // The password value is passed over exactly as it was exported.
                    conv.Password = user.Password;
                    conv.WebBrowser = user.WebBrowser;
                    conv.BaseDetail = new BaseDetailDTO();
                    // User profile groups are left out of Groups; they are handled by the loop
                    // below.
                    conv.Groups = user.Groups.Where(a => a.Type != GroupTypes.USERPROFILE).Select(a => new LorvoDex.Entities.GroupItemDTO(a.ID)).ToList();
                    foreach (GroupItemDTO group in user.Groups.Where(a => a.Type == GroupTypes.USERPROFILE))
                    {
                        //Find matching user profile by name first
                        var matchingUserprofile = userprofiles.FirstOrDefault(a => a.Name == group.Name.Replace(" - Default", ""));
                        if (matchingUserprofile == null)
                        {
                            log.Warn("Could not find userprofile with name " + group.Name + " for user " + user.Username + ". Will try text search instead.");
                            matchingUserprofile = userprofiles.FirstOrDefault(a => group.Name.Contains(a.Name));
                        }

                        if (matchingUserprofile == null)
                        {
                            log.Warn("Failed to find userprofile for user " + user.Username);
                        }

                        // Set on every pass, so with several profile groups the last one wins, and
                        // a failed match sets it to null.
                        conv.UserProfile = matchingUserprofile;
                    }

                    var result = ImportConfiguration.PublisherAdminServices.SaveUser(userToken, conv);
                    if (!result.Success)
                    {
                        log.Warn("Failed to import user, got error when trying to save the user. Please check server log for more details.");
                    }
                    else
                    {
                        log.Info("Successfully imported user: " + conv.Username);
                    }

                    // The ObjectId is stored even when the save failed; SaveMedia reads it through
                    // users[...].ID.
                    user.ID = result.ObjectId;
                }
            }
        }
        #endregion

        /// <summary>
        /// Searches the permission tree depth first, visiting a node before its children, and
        /// returns the ID of the first node whose Type equals type, or -1 when none matches. For
        /// example, if the root does not match but its second child's first child does, that
        /// grandchild's ID is returned and later branches are not visited.
        /// </summary>
        private static int FindPermissionID(PermissionItemDTO permissionTree, int type)
        {
            if (permissionTree.Type == type)
            {
                return permissionTree.ID;
            }
            foreach (PermissionItemDTO child in permissionTree.Children)
            {
                int foundId = FindPermissionID(child, type);
                if (foundId != -1)
                {
                    return foundId;
                }
            }
            return -1;
        }

        /// <summary>
        /// ParseDTOs prefixes this to ".Entities." and the element name to get the type to
        /// deserialize.
        /// </summary>
        public override string ContractsNameSpace
        {
            get { return "SS7Contracts"; }
        }
    }
}
