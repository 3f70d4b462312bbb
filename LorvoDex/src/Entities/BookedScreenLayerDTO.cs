/*
 * Pairs a layer with the screen it is booked on, as a WCF data contract. Both members are required
 * and are set together by the only constructor.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class BookedScreenLayerDTO
    {
        [DataMember(IsRequired = true, Order = 1)]
        public LayerItemDTO Layer { get; set; }
        [DataMember(IsRequired = true, Order = 2)]
        public ScreenItemDTO Screen { get; set; }

        public BookedScreenLayerDTO(LayerItemDTO layer, ScreenItemDTO screen)
        {
            this.Layer = layer;
            this.Screen = screen;
        }
    }
}
