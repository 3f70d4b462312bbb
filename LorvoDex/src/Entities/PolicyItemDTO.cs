/*
 * List-level policy contract with a required ID and an optional name and BaseItem. Order jumps
 * from 2 to 5; the serializer uses Order only to sort elements, so the gap does not change their
 * sequence.
 */
using LorvoDex.Interfaces;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class PolicyItemDTO : IItemDTO
    {        
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        public PolicyItemDTO() { }
        public PolicyItemDTO(int id) { ID = id; }
        public PolicyItemDTO(int id, string name, BaseItemDTO baseItem) { ID = id; Name = name; BaseItem = baseItem; }
    }
}
