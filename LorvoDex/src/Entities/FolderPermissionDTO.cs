/*
 * Pairs one folder permission type with the group it applies to; both members are required, and a
 * folder holds a list of these.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class FolderPermissionDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public FolderPermissionTypes FolderPermission { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public GroupItemDTO Group { get; set; }

        public FolderPermissionDTO() { }
        public FolderPermissionDTO(FolderPermissionTypes FolderPermission, GroupItemDTO Group) { this.FolderPermission = FolderPermission; this.Group = Group; }
    }
}
