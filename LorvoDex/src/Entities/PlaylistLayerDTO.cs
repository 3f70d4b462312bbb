using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Class for mediaserver DTO. For mediaserver wcf communication.
    /// </summary>
    [DataContract]
    public class PlaylistLayerDTO
    {
        /// <summary>
        /// The ID of the layer
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int LayerId { get; set; }

        /// <summary>
        /// The media bookings
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)]
        public List<MediaBookingDTO> MediaBookings { get; set; }

        /// <summary>
        /// Whether this is the master layer in this playlist
        /// </summary>
        [DataMember(Order = 3, IsRequired = false)]
        public bool IsMaster { get; set; }

        /// <summary>
        /// The ID of the trigger that should cause this slave layer to start
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public int TriggerId { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public TriggerActions TriggerAction {get;set;}

        public PlaylistLayerDTO() { }

        public PlaylistLayerDTO(int LayerId, List<MediaBookingDTO> mediaBookings, bool IsMaster, int TriggerId, TriggerActions TriggerAction)
        {
            this.LayerId = LayerId;
            this.MediaBookings = mediaBookings;
            this.IsMaster = IsMaster;
            this.TriggerId = TriggerId;
            this.TriggerAction = TriggerAction;
        }
    }
}
