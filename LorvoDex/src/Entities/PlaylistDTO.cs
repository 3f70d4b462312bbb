using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Class for mediaserver DTO. For mediaserver wcf communication.
    /// </summary>
    [DataContract]
    public class PlaylistDTO
    {
        /// <summary>
        /// Time in seconds
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public Dictionary<BookingDTO, int> Bookings { get; set; }

        /// <summary>
        /// PlaylistDTO
        /// </summary>
        public PlaylistDTO()
        {
            Bookings = new Dictionary<BookingDTO, int>();
        }
    }
}
