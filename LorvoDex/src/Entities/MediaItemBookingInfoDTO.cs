/*
 * Lists, for one media item id, the bookings, the channels (as LayerItemDTO) and the screen-layer
 * pairs that use it, as a WCF data contract. Only MediaItemID is required when deserializing.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class MediaItemBookingInfoDTO
    {
        [DataMember(IsRequired = true, Order = 1)]
        public int MediaItemID { get; set; }
        [DataMember(IsRequired = false, Order = 2)]
        public List<BookingItemDTO> Bookings { get; set; }
        [DataMember(IsRequired = false, Order = 3)]
        public List<LayerItemDTO> Channels { get; set; }
        [DataMember(IsRequired = false, Order = 4)]
        public List<BookedScreenLayerDTO> ScreenLayers { get; set; }

        /// <summary>
        /// Starts with empty lists for objects built in code. A deserialized instance missing an
        /// optional list gets null, because constructors do not run.
        /// </summary>
        public MediaItemBookingInfoDTO()
        {
            Bookings = new List<BookingItemDTO>();
            Channels = new List<LayerItemDTO>();
            ScreenLayers = new List<BookedScreenLayerDTO>();
        }
        /// <summary>
        /// Stores the given lists by reference without null checks.
        /// </summary>
        public MediaItemBookingInfoDTO(int mediaItemID, List<BookingItemDTO> bookings, List<LayerItemDTO> channels, List<BookedScreenLayerDTO> screenLayers)
        {
            MediaItemID = mediaItemID;
            Bookings = bookings; 
            Channels = channels;
            ScreenLayers = screenLayers;
        }
    }
}
