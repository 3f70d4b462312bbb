/*
 * Describes one registered media server for transfer: identity, address, host name, player count,
 * last contact time, primary flag, server type and a shared base item. Status travels as an int:
 * the full constructor casts a MediaServerStatus into it, and GetStatus casts it back, returning
 * Unknown for codes that have no named member. Only ID is required on the wire.
 */
using System.Runtime.Serialization;
using System;

namespace LorvoDex.Entities
{
    [DataContract]
    public class MediaServerItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string IPAddress { get; set; }

        /// <summary>
        /// Kept as int rather than MediaServerStatus; read it through GetStatus to get a checked
        /// enum value.
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public int Status { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public int NumPlayers { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public string Identifier { get; set; }

        /// <summary>
        /// Stays DateTime.MinValue when neither a constructor nor the message sets it.
        /// </summary>
        [DataMember(Order = 7, IsRequired = false)]
        public DateTime LastSeen { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        [DataMember(Order = 10, IsRequired = false)]
        public bool IsPrimary { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public ServerType Type { get; set; }

        [DataMember(Order = 12, IsRequired = false)]
        public string HostName { get; set; }

        public MediaServerItemDTO() { }

        /// <summary>
        /// Only ID is set; every other member keeps its default.
        /// </summary>
        public MediaServerItemDTO(int ID)
        {
            this.ID = ID;
        }

        /// <summary>
        /// MediaServerItemDTO
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Name"></param>
        /// <param name="IPAddress"></param>
        /// <param name="Status"></param>
        /// <param name="NumPlayers"></param>
        /// <param name="Identifier"></param>
        /// <param name="LastSeen"></param>
        /// <param name="BaseItem"></param>
        /// <param name="IsPrimary"></param>
        /// <param name="Type"></param>
        /// <param name="HostName"></param>

        public MediaServerItemDTO(int ID, string Name, string IPAddress, MediaServerStatus Status, int NumPlayers, string Identifier, DateTime LastSeen, BaseItemDTO BaseItem, bool IsPrimary, ServerType Type, string HostName)
        {
            this.ID = ID;
            this.Name = Name;
            this.IPAddress = IPAddress;
            // The enum is stored as its integer code, so an undefined MediaServerStatus passed in
            // is kept as-is until GetStatus maps it to Unknown.
            this.Status = (int)Status;
            this.NumPlayers = NumPlayers;
            this.Identifier = Identifier;
            this.LastSeen = LastSeen;
            this.BaseItem = BaseItem;
            this.IsPrimary = IsPrimary;
            this.Type = Type;
            this.HostName = HostName;
        }

        public MediaServerStatus GetStatus()
        {
            if (Enum.IsDefined(typeof(MediaServerStatus), this.Status))
            {
                return (MediaServerStatus)this.Status;
            }
            else
            {
                return MediaServerStatus.Unknown;
            }
        }
    }
}
