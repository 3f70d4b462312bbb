using System.Runtime.Serialization;
using System;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Class for retrieving and setting media player
    /// </summary>
    [DataContract]
    public class PlayerItemDTO
    {
        /// <summary>
        /// The unique ID of this player in the database
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        /// <summary>
        /// The humanly readable name of this player
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// The online status of the player
        /// </summary>
        [DataMember(Order = 3, IsRequired = false)]
        public int Status { get; set; }

        /// <summary>
        /// The IP address of the player
        /// </summary>
        [DataMember(Order = 4, IsRequired = true)]
        public string IpAddress { get; set; }

        /// <summary>
        /// The unique identifier of the player (ie. Mac address or serial)
        /// </summary>
        [DataMember(Order = 5, IsRequired = true)]
        public string Identifier { get; set; }

        /// <summary>
        /// The URL of the player's thumbnail
        /// </summary>
        [DataMember(Order = 6, IsRequired = true)]
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// The type of the player
        /// </summary>
        [DataMember(Order = 7, IsRequired = false)]
        public PlayerTypeDTO Type { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public bool IsOnline { get; set; }

        [DataMember(Order = 9, IsRequired = true)]
        public string Version { get; set; }

        [DataMember(Order = 10, IsRequired = false)]
        public string RegistrationCode { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public string Model { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }
        
        /// <summary>
        /// PlayerItemDTO
        /// </summary>
        public PlayerItemDTO() { }

        public PlayerItemDTO(int id)
        {
            this.ID = id;
        }

        /// <summary>
        /// PlayerItemDTO
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="status"></param>
        /// <param name="ipAddress"></param>
        /// <param name="identifier"></param>
        /// <param name="playerType"></param>
        /// <param name="thumbnailUrl"></param>
        /// <param name="IsOnline"></param>
        /// <param name="Version"></param>
        /// <param name="RegistrationCode"></param>
        /// <param name="Model"></param>
        /// <param name="BaseItem"></param>
        public PlayerItemDTO(int id, string name, PlayerStatus status, string ipAddress, string identifier, PlayerTypeDTO playerType, string thumbnailUrl, bool IsOnline, string Version, string RegistrationCode, string Model, BaseItemDTO BaseItem)
        {
            this.ID = id;
            this.Name = name;
            this.Status = (int)status;
            this.IpAddress = ipAddress;
            this.Identifier = identifier;
            this.ThumbnailUrl = thumbnailUrl;
            this.Type = playerType;
            this.IsOnline = IsOnline;
            this.Version = Version;
            this.RegistrationCode = RegistrationCode;
            this.Model = Model;
            this.BaseItem = BaseItem;
        }

        public PlayerStatus GetStatus()
        {
            if (Enum.IsDefined(typeof(PlayerStatus), this.Status))
            {
                return (PlayerStatus)this.Status;
            }
            else
            {
                return PlayerStatus.Unknown;
            }
        }
    }
}
