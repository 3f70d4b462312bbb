/*
 * One row of a statistics report: player and media identifiers, media name, an integer media type
 * and a count, all optional. There is no Order 1, and because element names default to member
 * names, the lowercase property names appear lowercase on the wire.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class StatisticReportDTO
    {
        [DataMember(Order = 2, IsRequired = false)]
        public string playerIdentifier { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string mediaIdentifier { get; set; }
        
        [DataMember(Order = 4, IsRequired = false)]
        public string mediaName { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public int mediaType { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public int count { get; set; }

        public StatisticReportDTO() { }
    }
}
