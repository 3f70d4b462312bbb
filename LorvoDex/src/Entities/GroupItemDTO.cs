using System.Collections.Generic;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Group dto
    /// </summary>
    [DataContract]
    public class GroupItemDTO : IItemDTO, IGroupItemDTO
    {
        /// <summary>
        /// Id of group
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        /// <summary>
        /// Name of group
        /// </summary>
        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        /// <summary>
        /// Description of group
        /// </summary>
        [DataMember(Order = 3, IsRequired = false)]
        public string Description { get; set; }

        /// <summary>
        /// LDAP name (only for ldap groups)
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public string LDAPName { get; set; }


        /// <summary>
        /// Path in file structure, for example 1.2.3.4
        /// </summary>
        [DataMember(Order = 6, IsRequired = false)]
        public string Path { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public List<GroupItemDTO> Children { get; set; }

        /// <summary>
        /// Type of group
        /// </summary>
        [DataMember(Order = 8, IsRequired = false)]
        public GroupTypes Type { get; set; }

        /// <summary>
        /// Wether this is a builtin that cannot be changed
        /// </summary>
        [DataMember(Order = 13, IsRequired = false)]
        public bool IsReadOnly { get; set; }

        [DataMember(Order = 14, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        [DataMember(Order = 15, IsRequired = false)]
        public int TreeLevel { get; set; }

        /// <summary>
        /// GroupItemDTO (do not use!)
        /// </summary>
        public GroupItemDTO()
        {
            Children = new List<GroupItemDTO>();
        }

        /// <summary>
        /// GroupItemDTO
        /// </summary>
        /// <param name="id">Id of group</param>
        public GroupItemDTO(int id)
        {
            this.ID = id;
            Children = new List<GroupItemDTO>();
        }

        public GroupItemDTO(int id, string name, string description, string ldapName, string Path, GroupTypes Type, bool IsReadOnly, BaseItemDTO BaseItem, int TreeLevel)
        {
            this.ID = id;
            this.Name = name;
            this.Description = description;
            this.LDAPName = ldapName;
            this.Path = Path;
            Children = new List<GroupItemDTO>();
            this.Type = Type;
            this.IsReadOnly = IsReadOnly;
            this.BaseItem = BaseItem;
            this.TreeLevel = TreeLevel;
        }
    }
}
