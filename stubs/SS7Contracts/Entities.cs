/*
 * Stand-in for SS7Contracts, the contract assembly of the previous server version (not in the
 * project): the data contracts of a version 7 export, with the members Valvavel7Importer reads.
 * The enums the new server kept (BookingPriority, FitModes) are LorvoDex's.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LorvoDex.Entities;

namespace SS7Contracts.Entities
{
    public enum GroupTypes { GROUP, SITEROOT, USERPROFILE }

    public enum UserTypes { USER, SITEADMIN }

    public enum PermissionTypes { }

    [DataContract]
    public class BaseSettings
    {
        [DataMember] public Dictionary<string, string> InternalSettings { get; set; } = new Dictionary<string, string>();
    }

    [DataContract]
    public class GroupItemDTO
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Path { get; set; }
        [DataMember] public GroupTypes Type { get; set; }
        [DataMember] public string LDAPName { get; set; }
        [DataMember] public bool ShowInMediaLibrary { get; set; }
        [DataMember] public bool IsQuickPublishTemplateGroup { get; set; }
    }

    [DataContract]
    public class GroupDetailDTO : GroupItemDTO
    {
        [DataMember] public string Description { get; set; }
        [DataMember] public GroupItemDTO Parent { get; set; }
    }

    [DataContract]
    public class UserDTO
    {
        [DataMember] public int ID { get; set; }
    }

    [DataContract]
    public class UserDetailDTO : UserDTO
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public UserTypes UserType { get; set; }
        [DataMember] public string Username { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public string WebBrowser { get; set; }
        [DataMember] public DateTime LastLogin { get; set; }
        [DataMember] public List<GroupItemDTO> Groups { get; set; } = new List<GroupItemDTO>();
    }

    [DataContract]
    public class RenderPropertiesDTO
    {
        [DataMember] public string PositionX { get; set; } = "0";
        [DataMember] public string PositionY { get; set; } = "0";
        [DataMember] public string Width { get; set; } = "100%";
        [DataMember] public string Height { get; set; } = "100%";
        [DataMember] public string Background { get; set; }
        [DataMember] public int Opacity { get; set; } = 100;
        [DataMember] public string Transparency { get; set; }
        [DataMember] public int ZIndex { get; set; }
        [DataMember] public int Rotation { get; set; }
        [DataMember] public FitModes Fit { get; set; }
    }

    [DataContract]
    public class ScreenTypeDTO
    {
        [DataMember] public string TypeCode { get; set; }
    }

    [DataContract]
    public class PlayerTypeDTO
    {
        [DataMember] public string Module { get; set; }
        [DataMember] public string TypeCode { get; set; }
    }

    [DataContract]
    public class LayerProfileDTO
    {
        [DataMember] public int ProfileType { get; set; }
    }

    [DataContract]
    public class LayerDetailDTO
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public bool IsGlobal { get; set; }
        [DataMember] public bool IsPublicFeed { get; set; }
        [DataMember] public bool IsTouch { get; set; }
        [DataMember] public List<GroupItemDTO> LayerAccess { get; set; } = new List<GroupItemDTO>();
        [DataMember] public List<TemplateDetailDTO> Templates { get; set; } = new List<TemplateDetailDTO>();
    }

    [DataContract]
    public class TemplateLayerDTO
    {
        [DataMember] public LayerDetailDTO Layer { get; set; }
        [DataMember] public RenderPropertiesDTO RenderProperties { get; set; }
        [DataMember] public LayerProfileDTO LayerProfile { get; set; }
    }

    [DataContract]
    public class TemplateDetailDTO
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public bool IsDefault { get; set; }
        [DataMember] public ScreenTypeDTO ScreenType { get; set; }
        [DataMember] public RenderPropertiesDTO RenderProperties { get; set; }
        [DataMember] public List<GroupItemDTO> Groups { get; set; } = new List<GroupItemDTO>();
        [DataMember] public List<TemplateLayerDTO> TemplateLayers { get; set; } = new List<TemplateLayerDTO>();
        [DataMember] public List<ScreenDetailDTO> Screens { get; set; } = new List<ScreenDetailDTO>();
    }

    [DataContract]
    public class LayerMappingDTO
    {
        [DataMember] public int ChannelId { get; set; }
        [DataMember] public int ScreenId { get; set; }
        [DataMember] public int LayerId { get; set; }
    }

    [DataContract]
    public class MediaServerDetailDTO
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Identifier { get; set; }
        [DataMember] public string IPAddress { get; set; }
        [DataMember] public DateTime LastSeen { get; set; }
        [DataMember] public string Modules { get; set; }
        [DataMember] public int Status { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public List<PlayerDetailDTO> Players { get; set; } = new List<PlayerDetailDTO>();
    }

    [DataContract]
    public class PlayerDetailDTO
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Identifier { get; set; }
        [DataMember] public string IpAddress { get; set; }
        [DataMember] public DateTime LastSeen { get; set; }
        [DataMember] public string Model { get; set; }
        [DataMember] public string Os { get; set; }
        [DataMember] public string RegistrationCode { get; set; }
        [DataMember] public string Settings { get; set; }
        [DataMember] public int Status { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public PlayerTypeDTO Type { get; set; }
        [DataMember] public RenderPropertiesDTO RenderProperties { get; set; }
        [DataMember] public MediaServerDetailDTO MediaServer { get; set; }
        [DataMember] public List<GroupItemDTO> Groups { get; set; } = new List<GroupItemDTO>();
        [DataMember] public List<ScreenDetailDTO> Screens { get; set; } = new List<ScreenDetailDTO>();
    }

    [DataContract]
    public class ScreenDetailDTO
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public bool Activated { get; set; }
        [DataMember] public ScreenTypeDTO ScreenType { get; set; }
        [DataMember] public RenderPropertiesDTO RenderProperties { get; set; }
        [DataMember] public TemplateDetailDTO Template { get; set; }
        [DataMember] public PlayerDetailDTO Player { get; set; }
        [DataMember] public List<GroupItemDTO> Groups { get; set; } = new List<GroupItemDTO>();
        [DataMember] public List<LayerDetailDTO> Layers { get; set; } = new List<LayerDetailDTO>();
    }

    [DataContract]
    public class MediaTypeDTO
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string MediaCode { get; set; }
    }

    [DataContract]
    [KnownType(typeof(VideoMediaItemDTO))]
    [KnownType(typeof(SoundMediaItemDTO))]
    public class MediaItemDTO
    {
        public MediaItemDTO() { }
        public MediaItemDTO(int id) { ID = id; }

        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public bool IsOriginal { get; set; }
        [DataMember] public bool IsPrivate { get; set; }
        [DataMember] public string Extension { get; set; }
        [DataMember] public MediaTypeDTO MediaType { get; set; }
        [DataMember] public UserDTO CreatedBy { get; set; }
        [DataMember] public List<GroupItemDTO> Groups { get; set; } = new List<GroupItemDTO>();
    }

    [DataContract]
    public class VideoMediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class SoundMediaItemDTO : MediaItemDTO { }

    [DataContract]
    public class MediaBookingElementDTO
    {
        [DataMember] public MediaItemDTO MediaItem { get; set; }
        [DataMember] public string Settings { get; set; }
    }

    [DataContract]
    public class MediaBookingDTO
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public TimeSpan Duration { get; set; }
        [DataMember] public long Size { get; set; }
        [DataMember] public int MediaType { get; set; }
        [DataMember] public bool Synchronize { get; set; }
        [DataMember] public List<MediaBookingElementDTO> MediaBookingElements { get; set; } = new List<MediaBookingElementDTO>();
    }

    [DataContract]
    public class BookingDTO
    {
        public enum BookingInterval { ONETIME, WEEKLY }

        [DataMember] public int BookingId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public BookingPriority Priority { get; set; }
        [DataMember] public int Status { get; set; }
        [DataMember] public bool IsPermanent { get; set; }
        [DataMember] public bool IsQuickPublish { get; set; }
        [DataMember] public DateTime StartTime { get; set; }
        [DataMember] public DateTime EndTime { get; set; }
        [DataMember] public DateTime ModifiedDate { get; set; }
        [DataMember] public string CreatedBy { get; set; }
        [DataMember] public List<int> Layers { get; set; } = new List<int>();
        [DataMember] public List<int> GlobalLayers { get; set; } = new List<int>();
        [DataMember] public List<MediaBookingDTO> MediaBookings { get; set; } = new List<MediaBookingDTO>();
        [DataMember] public BookingInterval RecurranceInterval { get; set; }
        [DataMember] public DateTime RecurringStartTime { get; set; }
        [DataMember] public DateTime RecurringEndTime { get; set; }
        [DataMember] public bool Monday { get; set; }
        [DataMember] public bool Tuesday { get; set; }
        [DataMember] public bool Wednesday { get; set; }
        [DataMember] public bool Thursday { get; set; }
        [DataMember] public bool Friday { get; set; }
        [DataMember] public bool Saturday { get; set; }
        [DataMember] public bool Sunday { get; set; }
    }
}
