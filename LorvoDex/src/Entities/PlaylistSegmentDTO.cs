/*
 * Holds one playlist time slice, from StartTime to EndTime, with the layers and media bookings
 * active in it. CompareTo orders segments by start time, and CompareKey joins layer and booking
 * IDs into one string, so segments with the same layers and bookings get equal keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Class for mediaserver DTO. For mediaserver wcf communication.
    /// </summary>
    [DataContract]
    public class PlaylistSegmentDTO : IComparable<PlaylistSegmentDTO>
    {
        [DataMember(Order = 1, IsRequired = true)]
        public DateTime StartTime { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public DateTime EndTime { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public List<PlaylistLayerDTO> playlistLayers { get; set; }

        /// <summary>
        /// Leaves playlistLayers null; set it before calling HasNoMediaBookings or reading
        /// CompareKey, since both walk it.
        /// </summary>
        public PlaylistSegmentDTO() { }

        /// <summary>
        /// PlaylistSegmentDTO
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        public PlaylistSegmentDTO(DateTime StartTime, DateTime EndTime)
        {
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            playlistLayers = new List<PlaylistLayerDTO>();
        }

        public bool HasNoMediaBookings()
        {
            foreach (PlaylistLayerDTO layer in playlistLayers)
            {
                if (layer.MediaBookings.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }

        private string _compareKey = null;

        public string CompareKey
        {
            get
            {
                // Built on the first read and cached, so later changes to layers or bookings do
                // not change it. Example: layer 2 with bookings 5 and 7 plus layer 3 with booking
                // 9 give "2_5|7#3_9".
                if (_compareKey == null)
                {
                    _compareKey = string.Join("#", playlistLayers.Select(a => a.LayerId + "_" + string.Join("|", a.MediaBookings.Select(b => b.ID + "").ToArray())).ToArray());
                }

                return _compareKey;
            }
        }

        public int CompareTo(PlaylistSegmentDTO other)
        {
            return this.StartTime.CompareTo(other.StartTime);
        }
    }
}
