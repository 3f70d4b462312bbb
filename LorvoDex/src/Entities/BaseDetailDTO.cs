using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Common header of every detail object: identifier, owner site and tags
    /// </summary>
    [DataContract]
    public class BaseDetailDTO
    {
        [DataMember(Order = 1, IsRequired = false)]
        public string Identifier { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public SiteItemDTO SiteOwner { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public List<SiteItemDTO> SharedToTheseSites { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public string Tags { get; set; }

        public BaseDetailDTO() { SharedToTheseSites = new List<SiteItemDTO>(); }
    }
}
