/*
 * Four counters that summarise player and screen status. They are public fields, which the data
 * contract serializer handles the same way as properties.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities.Summaries
{
    [DataContract]
    public class PlayerStatusSummaryDTO
    {
        /// <summary>
        /// All four members share Order 1, so the serializer falls back to alphabetical order by
        /// name within that group.
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int OnlinePlayersCount;

        [DataMember(Order = 1, IsRequired = true)]
        public int OfflinePlayersCount;

        [DataMember(Order = 1, IsRequired = true)]
        public int UnregistreredPlayersCount;

        [DataMember(Order = 1, IsRequired = true)]
        public int ScreensWithoutLicenseCount;
      
        public PlayerStatusSummaryDTO() { }
    }
}
