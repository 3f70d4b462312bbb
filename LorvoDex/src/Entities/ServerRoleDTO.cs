/*
 * Describes a server role by ID, name, active flag, role type and a Settings string, all required
 * when deserializing. Where two members share an Order value, as IsActive and RoleType do, the
 * serializer places them alphabetically, so IsActive comes first.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ServerRoleDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public bool IsActive { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public ServerRoleType RoleType { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public string Settings { get; set; }

        public ServerRoleDTO() { }

        public ServerRoleDTO(int ID, string Name, bool IsActive, ServerRoleType RoleType, string Settings) { this.ID = ID; this.Name = Name; this.IsActive = IsActive; this.RoleType = RoleType; this.Settings = Settings; }

    }
}
