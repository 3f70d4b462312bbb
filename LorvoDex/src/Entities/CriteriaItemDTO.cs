/*
 * Carries a criteria entry with a tree item type. Only ID is required, while name, item type and
 * BaseItem may be omitted. Order skips 3, so the element sequence is ID, Name, ItemType, BaseItem.
 */
using LorvoDex.Interfaces;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class CriteriaItemDTO : IItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public TreeViewItemTypes ItemType { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        public CriteriaItemDTO() { }
        public CriteriaItemDTO(int id) { ID = id; }
        public CriteriaItemDTO(int id, string name, TreeViewItemTypes itemType, BaseItemDTO baseItem) { ID = id; Name = name; ItemType = itemType; BaseItem = baseItem; }
    }
}
