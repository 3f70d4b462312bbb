using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class BookingItemDTO : IItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        public BookingItemDTO() { }
        public BookingItemDTO(int id) { ID = id; }
    }
}
