/*
 * Carries what a media server reports when it registers: name, address, identifier, host name, and
 * version, settings and modules as strings, plus lists of plugins and roles. Name, IpAddress and
 * Identifier are required on the wire.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class RegisterMediaServerDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string IpAddress { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string Identifier { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public string Version { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public string Settings { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public string Modules { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public List<MediaServerPluginDTO> Plugins { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public List<ServerRoleDTO> Roles { get; set; }

        [DataMember(Order = 10, IsRequired=false)]
        public string HostName { get; set; }

        /// <summary>
        /// Both constructors start Plugins and Roles as empty lists so callers can add to them
        /// directly. DataContractSerializer runs no constructor, so a received message without
        /// those elements leaves them null.
        /// </summary>
        public RegisterMediaServerDTO()
        {
            Plugins = new List<MediaServerPluginDTO>();
            Roles = new List<ServerRoleDTO>();
        }

        public RegisterMediaServerDTO(String Identifier)
        {
            this.Identifier = Identifier;
            Plugins = new List<MediaServerPluginDTO>();
            Roles = new List<ServerRoleDTO>();
        }
    }
}
