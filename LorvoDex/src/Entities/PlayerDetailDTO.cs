/*
 * Describes one player device for serialization: its state, identity, version, and related
 * screens, groups, media server and settings. The constructors set up different amounts. The
 * parameterless one creates empty Screens and Groups lists and a new RenderProperties. The one
 * taking an ID and name does the same but leaves Screens null. The full one stores its arguments
 * and always starts Groups empty. Status travels as an int, and GetStatus maps it back to
 * PlayerStatus.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace LorvoDex.Entities {

    [DataContract]
    public class PlayerDetailDTO {
 
        public PlayerDetailDTO() {
            this.RenderProperties = new RenderPropertiesDTO();
            this.Groups = new List<GroupItemDTO>();
            Screens = new List<ScreenItemDTO>();
        }

        /// <summary>
        /// Screens is not created here, so it stays null until assigned, unlike in the
        /// parameterless constructor.
        /// </summary>
        public PlayerDetailDTO(int id, string name) {
            this.ID = id;
            this.Name = name;
            this.RenderProperties = new RenderPropertiesDTO();
            this.Groups = new List<GroupItemDTO>();
        }

        /// <summary>
        /// MediaServer and RegistrationCode have no parameters and stay null. screens and
        /// renderProperties are stored as given, so a null argument stays null.
        /// </summary>
        public PlayerDetailDTO(
            int id, 
            string name, 
            PlayerStatus status,
            string ipAddress,
            string identifier,
            DateTime lastSeen,
            PlayerTypeDTO type,
            string version,
            List<ScreenItemDTO> screens,
            RenderPropertiesDTO renderProperties,
            string Settings,
            ScreenshotDTO Screenshot,
            string Description,
            string Os,
            string Model,
            SystemPropertiesDTO SystemProperties,
            BaseDetailDTO BaseDetail,
            bool IsOnline,
            PlayerProfileItemDTO PlayerProfile) {
                this.ID = id;
                this.Name = name;
                this.Status = (int)status;
                this.IpAddress = ipAddress;
                this.Identifier = identifier;
                this.LastSeen = lastSeen;
                this.Type = type;
                this.Version = version;
                this.Screens = screens;
                this.RenderProperties = renderProperties;
                this.Settings = Settings;
                this.Screenshot = Screenshot;
                this.Description = Description;
                // Groups is always a new empty list here and has no parameter, so group
                // memberships must be added after construction.
                this.Groups = new List<GroupItemDTO>();
                this.Os = Os;
                this.Model = Model;
                this.SystemProperties = SystemProperties;
                this.BaseDetail = BaseDetail;
                this.IsOnline = IsOnline;
                this.PlayerProfile = PlayerProfile;
        }

        /// <summary>
        /// Only ID and Name are required when reading; every other member may be absent and keeps
        /// its default.
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public int Status { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public string IpAddress { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public string Identifier { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public DateTime LastSeen { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public PlayerTypeDTO Type { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public string Version { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public List<ScreenItemDTO> Screens { get; set; }

        [DataMember(Order = 10, IsRequired = false)]
        public RenderPropertiesDTO RenderProperties { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public MediaServerItemDTO MediaServer { get; set; }

        [DataMember(Order = 12, IsRequired = false)]
        public string Settings { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public ScreenshotDTO Screenshot { get; set; }

        [DataMember(Order = 14, IsRequired = false)]
        public string Description { get; set; }

        [DataMember(Order = 15, IsRequired = false)]
        public List<GroupItemDTO> Groups { get; set; }

        [DataMember(Order = 17, IsRequired = false)]
        public string RegistrationCode { get; set; }

        [DataMember(Order = 18, IsRequired = false)]
        public string Os { get; set; }

        [DataMember(Order = 19, IsRequired = false)]
        public string Model { get; set; }

        [DataMember(Order = 20, IsRequired = false)]
        public SystemPropertiesDTO SystemProperties { get; set; }

        [DataMember(Order = 21, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        /// <summary>
        /// IsOnline is a separate flag from Status; nothing in this class derives one from the
        /// other.
        /// </summary>
        [DataMember(Order = 22, IsRequired = false)]
        public bool IsOnline { get; set; }

        [DataMember(Order = 23, IsRequired = false)]
        public PlayerProfileItemDTO PlayerProfile { get; set; }

        /// <summary>
        /// Enum.IsDefined accepts only exactly defined values, so any other integer in Status, such
        /// as one assigned directly to the property, yields PlayerStatus.Unknown.
        /// </summary>
        public PlayerStatus GetStatus() {
            if (!Enum.IsDefined(typeof(PlayerStatus), Status))
                return PlayerStatus.Unknown;

            return (PlayerStatus)this.Status;
        }

    }

}
