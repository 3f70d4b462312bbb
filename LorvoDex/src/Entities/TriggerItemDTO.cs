using System;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Touch or timed trigger of a player
    /// </summary>
    [DataContract]
    public class TriggerItemDTO : IItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public bool IsActive { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public bool IsTriggered { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public TimeSpan Timeout { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public string KeyMapping { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        public TriggerItemDTO() { }
        public TriggerItemDTO(int id) { ID = id; }
    }
}
