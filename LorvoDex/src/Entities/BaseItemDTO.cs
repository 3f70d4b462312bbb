using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Common header of every list item
    /// </summary>
    [DataContract]
    public class BaseItemDTO
    {
        [DataMember(Order = 1, IsRequired = false)]
        public string Identifier { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public bool Reference { get; set; }

        public BaseItemDTO() { }
    }
}
