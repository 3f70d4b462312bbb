/*
 * Pairs a media item's ID with an integer count for statistics output; both members are required
 * when deserializing.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class MediaItemStatisticInfoDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int MediaItemID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public int MediaItemCount { get; set; }

        public MediaItemStatisticInfoDTO() { }
        public MediaItemStatisticInfoDTO(int mediaItemID, int mediaItemcount) { this.MediaItemID = mediaItemID; this.MediaItemCount = mediaItemcount; }
    }
}
