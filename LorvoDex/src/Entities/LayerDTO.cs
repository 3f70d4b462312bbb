/*
 * Carries a layer's ID, name and two flags as a data contract; ID is the one member that must be
 * present when deserializing.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract()]
    public class LayerDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public bool IsGlobal { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public bool IsTouch { get; set; }

        public LayerDTO()
        {
        }
        
        public LayerDTO(int id)
        {
            this.ID = id;
        }

        public LayerDTO(int id, string name, bool isGlobal, bool IsTouch)
        {
            this.ID = id;
            this.Name = name;
            this.IsGlobal = isGlobal;
            // The parameter shares the property's name, so the this. prefix is what makes this
            // assign the property.
            this.IsTouch = IsTouch;
        }
    }
}
