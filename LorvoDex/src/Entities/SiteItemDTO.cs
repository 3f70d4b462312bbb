/*
 * Summary of a site or group node. Children holds further SiteItemDTO instances, so a whole
 * hierarchy can travel as one nested object graph.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;


namespace LorvoDex.Entities
{
    [DataContract]
    public class SiteItemDTO : IItemDTO, IGroupItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Description { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public string LDAPName { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public string Path { get; set; }

        /// <summary>
        /// Every constructor sets this to an empty list, so tree-building code can append without a
        /// null check. A deserialized instance with no Children element still has null here,
        /// because constructors do not run during deserialization.
        /// </summary>
        [DataMember(Order = 7, IsRequired = false)]
        public List<SiteItemDTO> Children { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public GroupTypes Type { get; set; }
        
        [DataMember(Order = 13, IsRequired = false)]
        public bool IsReadOnly { get; set; }

        [DataMember(Order = 14, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        /// <summary>
        /// Required on the wire and false unless set.
        /// </summary>
        [DataMember(Order = 15, IsRequired = true)]
        public bool IsDefault { get; set; }

        [DataMember(Order = 16, IsRequired = true)]
        public string ThemeName { get; set; }

        /// <summary>
        /// Only Children is initialised. ID is 0 and all strings are null.
        /// </summary>
        public SiteItemDTO()
        {
            Children = new List<SiteItemDTO>();
        }

        public SiteItemDTO(int id)
        {
            ID = id;
            Children = new List<SiteItemDTO>();
        }

        /// <summary>
        /// Assigns the given fields and a fresh Children list. IsReadOnly is not a parameter and
        /// ends up false, and ThemeName stays null.
        /// </summary>
        public SiteItemDTO(int id, string name, string description, string ldapName, string Path, GroupTypes Type, bool IsDefault, BaseItemDTO BaseItem)
        {
            ID = id;
            Name = name;
            Description = description;
            LDAPName = ldapName;
            this.Path = Path;
            Children = new List<SiteItemDTO>();
            IsReadOnly = IsReadOnly;

            this.BaseItem = BaseItem;
            this.IsDefault = IsDefault;
            this.Type = Type;

        }

    }
}
