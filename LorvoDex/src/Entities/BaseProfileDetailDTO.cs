/*
 * Defines serializable profile-detail contracts. A base class holds the ID, name, description,
 * default flag, nested detail, settings and tree item type, and a site variant adds a list of site
 * items. The known-type attributes let a member declared as the base type carry either derived
 * variant through the data-contract serializer.
 */
using System;
using System.Collections.Generic;
using LorvoDex.Interfaces;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Base class members are written first in Order sequence, so derived members such as Sites
    /// continue the numbering at 10.
    /// </summary>
    [DataContract]
    [KnownTypeAttribute(typeof(SiteProfileDetailDTO))]
    [KnownTypeAttribute(typeof(PlayerProfileDetailDTO))]
    public class BaseProfileDetailDTO : IDetailDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public Int32 ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public String Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public String Description { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public Boolean Default { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public BaseSettings Settings { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public TreeViewItemTypes ItemType { get; set; }
        
        /// <summary>
        /// Only this constructor creates BaseDetail and Settings. The data-contract serializer does
        /// not run constructors, so after deserialization both stay null when they are absent from
        /// the payload.
        /// </summary>
        public BaseProfileDetailDTO() { BaseDetail = new BaseDetailDTO(); Settings = new BaseSettings(); }
        /// <summary>
        /// Parameters named like the properties shadow them, which is why this. is needed. The
        /// passed references are stored as given, including nulls.
        /// </summary>
        public BaseProfileDetailDTO(Int32 id, String name, String Description, TreeViewItemTypes ItemType, Boolean Default, BaseDetailDTO baseDetail, BaseSettings settings) { ID = id; Name = name; this.Description = Description; BaseDetail = baseDetail; this.Default = Default; Settings = settings; this.ItemType = ItemType; }
    }

    [DataContract]
    public class SiteProfileDetailDTO : BaseProfileDetailDTO
    {
        [DataMember(Order = 10, IsRequired = false)]
        public List<SiteItemDTO> Sites { get; set; }

        /// <summary>
        /// Starts Sites as an empty list so code that builds the object can add to it without a
        /// null check.
        /// </summary>
        public SiteProfileDetailDTO() : base() { Sites = new List<SiteItemDTO>(); }
        public SiteProfileDetailDTO(Int32 id, String name, String Description, TreeViewItemTypes ItemType, List<SiteItemDTO> Sites, Boolean Default, BaseDetailDTO baseDetail, BaseSettings settings)
            : base(id, name, Description, ItemType, Default, baseDetail, settings) { this.Sites = Sites; }
    }

}
