using System.Collections.Generic;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Media library folder node
    /// </summary>
    [DataContract]
    public class FolderItemDTO : IItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Description { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public List<FolderItemDTO> Children { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        public FolderItemDTO() { Children = new List<FolderItemDTO>(); }
        public FolderItemDTO(int id) : this() { ID = id; }
    }
}
