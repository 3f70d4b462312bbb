/*
 * Full detail record of a site or other group node. It holds identity, hierarchy position, theme
 * and settings data, storage figures, and lists of the users, screens, layers, players, templates,
 * profiles, licenses, media servers, triggers and dashboards attached to it. The parameterless
 * constructor gives every list an empty instance and creates a BaseDetailDTO so a new record can
 * be filled in place. The long constructor assigns each argument as given. DataContractSerializer
 * runs neither constructor, so a member missing from an incoming message stays null or zero rather
 * than taking these defaults.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LorvoDex.Entities.Summaries;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class SiteDetailDTO : IDetailDTO
    {
        /// <summary>
        /// Required on the wire, so a message without an ID fails to deserialize.
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Description { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public string LDAPName { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public List<UserDTO> Users { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public List<ScreenItemDTO> Screens { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public List<LayerItemDTO> Layers { get; set; }

        /// <summary>
        /// Summary of the enclosing node as a SiteItemDTO. It stays null after the parameterless
        /// constructor unless set.
        /// </summary>
        [DataMember(Order = 10, IsRequired = false)]
        public SiteItemDTO Parent { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public string Path { get; set; }

        [DataMember(Order = 12, IsRequired = false)]
        public List<PlayerItemDTO> Players { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public List<ScreenLayoutItemDTO> Templates { get; set; }

        [DataMember(Order = 18, IsRequired = false)]
        public List<UserProfileItemDTO> UserProfiles { get; set; }

        [DataMember(Order = 20, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        /// <summary>
        /// Required on the wire, and false unless set.
        /// </summary>
        [DataMember(Order = 21, IsRequired = true)]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Required on the wire. The parameterless constructor sets it to "default" instead of
        /// leaving it null.
        /// </summary>
        [DataMember(Order = 22, IsRequired = true)]
        public string ThemeName { get; set; }

        /// <summary>
        /// The same record type can describe nodes of any GroupTypes kind. New instances start as
        /// GroupTypes.Site.
        /// </summary>
        [DataMember(Order = 23, IsRequired = false)]
        public GroupTypes Type { get; set; }

        [DataMember(Order = 24, IsRequired = false)]
        public List<LicenseKeyDTO> Licenses { get; set; } 

        [DataMember(Order = 25, IsRequired = false)]
        public List<MediaServerItemDTO> MediaServers { get; set; }

        [DataMember(Order = 26, IsRequired = false)]
        public List<TriggerItemDTO> Triggers { get; set; }

        [DataMember(Order = 27, IsRequired = false)]
        public List<PlayerProfileItemDTO> PlayerProfiles { get; set; }

        [DataMember(Order = 28, IsRequired = false)]
        public List<DashboardItemDTO> Dashboards { get; set; }

        [DataMember(Order = 29, IsRequired = false)]
        public SiteThemeItemDTO Theme { get; set; }

        [DataMember(Order = 30, IsRequired = false)]
        public List<SiteThemeItemDTO> SiteThemes { get; set; }

        [DataMember(Order = 31, IsRequired = false)]
        public string Settings { get; set; }

        /// <summary>
        /// Both storage figures are longs so values beyond the int range fit. Both are 0 until set.
        /// </summary>
        [DataMember(Order = 32, IsRequired = false)]
        public long UsedMediaStorage { get; set; }

        [DataMember(Order = 33, IsRequired = false)]
        public long MediaStorageCapacity { get; set; }

        [DataMember(Order = 34, IsRequired = false)]
        public List<SiteProfileItemDTO> SiteProfiles { get; set; }

        [DataMember(Order = 35, IsRequired = false)]
        public SiteProfileItemDTO Profile { get; set; }


        /// <summary>
        /// Leaves Name, Path, Parent, Theme, Profile and Settings null, and ID at 0.
        /// </summary>
        public SiteDetailDTO()
        {
            ThemeName = "default";
            Players = new List<PlayerItemDTO>();
            Templates = new List<ScreenLayoutItemDTO>();
            Users = new List<UserDTO>();
            Layers = new List<LayerItemDTO>();
            Screens = new List<ScreenItemDTO>();
            UserProfiles = new List<UserProfileItemDTO>();
            MediaServers = new List<MediaServerItemDTO>();
            Triggers = new List<TriggerItemDTO>();
            // Creates a fresh BaseDetailDTO so callers can set its members without a null check.
            BaseDetail = new BaseDetailDTO();
            // Description and LDAPName start as empty strings rather than null, unlike Path and
            // Settings.
            Description = "";
            LDAPName = "";
            Type = GroupTypes.Site;
            Licenses = new List<LicenseKeyDTO>();
            PlayerProfiles = new List<PlayerProfileItemDTO>();
            SiteProfiles = new List<SiteProfileItemDTO>();
            Dashboards = new List<DashboardItemDTO>();
           
            // Every list member now has its own empty instance, so two new records never share a
            // collection.
            SiteThemes = new List<SiteThemeItemDTO>();
        }

        /// <summary>
        /// Copies each argument straight into its member, with no null checks. Lists and nested
        /// objects are stored by reference, so later changes the caller makes to them show through
        /// this record. Passing null for a list leaves that member null, unlike the parameterless
        /// constructor. ThemeName is not a parameter, so it stays null here.
        /// </summary>
        public SiteDetailDTO(int id, string name, string Description, string LDAPName, List<UserDTO> Users,
                             List<ScreenItemDTO> Screens, List<LayerItemDTO> layers, SiteItemDTO Parent, string Path,
                             GroupTypes Type, List<PlayerItemDTO> Players, List<ScreenLayoutItemDTO> Templates,
                             bool IsDefault, List<UserProfileItemDTO> UserProfiles,
                             List<LicenseKeyDTO> Licenses, BaseDetailDTO baseDetail, List<MediaServerItemDTO> MediaServers, List<TriggerItemDTO> triggers, List<PlayerProfileItemDTO> PlayerProfiles, List<SiteProfileItemDTO> SiteProfiles, SiteProfileItemDTO Profile, List<DashboardItemDTO> dashboards, SiteThemeItemDTO Theme, List<SiteThemeItemDTO> SiteThemes, string Settings, long UsedMediaStorage, long MediaStorageCapacity)
        {
            this.ID = id;
            this.Name = name;
            this.Description = Description;
            this.LDAPName = LDAPName;
            this.Users = Users;
            this.Screens = Screens;
            Layers = layers;
            this.Parent = Parent;
            this.Path = Path;
            this.Players = Players;
            this.Templates = Templates;
            this.UserProfiles = UserProfiles;
            BaseDetail = baseDetail;
            this.IsDefault = IsDefault;
            this.Type = Type;
            this.Licenses = Licenses;
            this.MediaServers = MediaServers;
            Triggers = triggers;
            this.PlayerProfiles = PlayerProfiles;
            this.SiteProfiles = SiteProfiles;
            this.Profile = Profile;
            Dashboards = dashboards;
            this.Theme = Theme;
            this.SiteThemes = SiteThemes;
            this.Settings = Settings;
            this.UsedMediaStorage = UsedMediaStorage;
            this.MediaStorageCapacity = MediaStorageCapacity;
        }
    }
}
