/*
 * Pairs one layer with the media item shown in it, both required when read, so layout content
 * travels as one unit.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities.Combined
{
    [DataContract]
    public class LayoutContentDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public LayerItemDTO Layer { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public MediaItemDTO MediaItem { get; set; }

        public LayoutContentDTO()
        {

        }

        public LayoutContentDTO(LayerItemDTO layer, MediaItemDTO mediaItem)
        {
            Layer = layer;
            MediaItem = mediaItem;
        }
    }
}
