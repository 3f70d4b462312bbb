/*
 * Describes a media server for transfer: its identity, address, status, settings, version,
 * last-seen time and its plugin and role lists. Only ID is required on deserialization. Which
 * constructor built the object decides whether Plugins and Roles start as empty lists, stay null,
 * or hold whatever references the caller passed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract()]
    public class MediaServerDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string IpAddress { get; set; }

        /// <summary>
        /// Stored as a plain int; the full constructor casts a MediaServerStatus value into it.
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public int Status { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public string Settings { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public string Identifier { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an object that never set it holds DateTime.MinValue.
        /// </summary>
        [DataMember(Order = 7, IsRequired = false)]
        public DateTime LastSeen { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public string Modules { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public string Version { get; set; }

        [DataMember(Order = 10, IsRequired = false)]
        public bool IsPrimary { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public String HostName { get; set; }

        [DataMember(Order = 12, IsRequired = false)]
        public List<MediaServerPluginDTO> Plugins { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public List<ServerRoleDTO> Roles { get; set; }

        /// <summary>
        /// The empty lists exist only for objects built here; the data contract serializer does not
        /// run constructors, so a deserialized payload without these elements leaves them null.
        /// </summary>
        public MediaServerDTO()
        {
            Plugins = new List<MediaServerPluginDTO>();
            Roles = new List<ServerRoleDTO>();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this leaves Plugins and Roles null.
        /// </summary>
        public MediaServerDTO(int ID)
        {
            this.ID = ID;
        }

        public MediaServerDTO(int ID, string Name, string IpAddress, MediaServerStatus Status, string Settings, string Identifier, DateTime LastSeen, string Modules, string Version, bool IsPrimary, string HostName, List<MediaServerPluginDTO> plugins, List<ServerRoleDTO> roles)
        {
            this.ID = ID;
            this.Name = Name;
            this.IpAddress = IpAddress;
            this.Status = (int)Status;
            this.Settings = Settings;
            this.Identifier = Identifier;
            this.LastSeen = LastSeen;
            this.Modules = Modules;
            this.Version = Version;
            this.IsPrimary = IsPrimary;
            this.HostName = HostName;
            Plugins = plugins;
            Roles = roles;
        }
    }
}
