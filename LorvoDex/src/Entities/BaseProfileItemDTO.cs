/*
 * Declares the lighter item-level profile contracts: a base with ID, name, description, default
 * flag and BaseItem, and site and player subclasses that add no members. The subclasses are
 * distinct contract types so that, through the known-type list, the serializer keeps the kind of
 * profile when a base-typed member is sent.
 */
using LorvoDex.Interfaces;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    [KnownTypeAttribute(typeof(SiteProfileItemDTO))]
    [KnownTypeAttribute(typeof(PlayerProfileItemDTO))]
    public class BaseProfileItemDTO : IItemDTO
    {
        /// <summary>
        /// Every member in this class is required, so incoming data that lacks any of them is
        /// rejected during deserialization.
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string Description { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public bool Default { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public BaseItemDTO BaseItem { get; set; }
        
        /// <summary>
        /// Leaves every member at its default: ID 0, Default false and null references.
        /// </summary>
        public BaseProfileItemDTO() { }
        public BaseProfileItemDTO(int id) { ID = id; }
        public BaseProfileItemDTO(int id, string name, string description, bool Default, BaseItemDTO BaseItem) { ID = id; Name = name; Description = description; this.BaseItem = BaseItem; this.Default = Default; }
    }

    [DataContract]
    public class SiteProfileItemDTO : BaseProfileItemDTO
    {
        public SiteProfileItemDTO() : base() { }
        public SiteProfileItemDTO(int id) : base(id) { }
        /// <summary>
        /// Forwards all values to the base constructor unchanged.
        /// </summary>
        public SiteProfileItemDTO(int id, string name, string description, bool isDefault, BaseItemDTO baseItem) : base(id, name, description, isDefault, baseItem) { }
    }

    [DataContract]
    public class PlayerProfileItemDTO : BaseProfileItemDTO
    {
        public PlayerProfileItemDTO() : base() { }
        public PlayerProfileItemDTO(int id) : base(id) { }
        public PlayerProfileItemDTO(int id, string name, string description, bool isDefault, BaseItemDTO baseItem) : base(id, name, description, isDefault, baseItem) { }
    }
}
