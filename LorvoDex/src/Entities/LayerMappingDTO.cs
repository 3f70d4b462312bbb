/*
 * Links a channel, a layer and a screen by their numeric IDs, with a flag marking the mapping as
 * global, as a serializable record. Every member is optional, so a missing element reads as 0 or
 * false, the same values the parameterless constructor leaves.
 */
using LorvoDex.Interfaces;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class LayerMappingDTO
    {

        public LayerMappingDTO()
        {
        }

        public LayerMappingDTO(int ChannelId, int LayerId, int ScreenId, bool IsGlobal)
        {
            this.ChannelId = ChannelId;
            this.LayerId = LayerId;
            this.ScreenId = ScreenId;
            this.IsGlobal = IsGlobal;
        }

        [DataMember(Order = 1, IsRequired = false)]
        public int ChannelId { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public int LayerId { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public int ScreenId { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public bool IsGlobal { get; set; }

    }
}
