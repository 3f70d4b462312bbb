using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract()]
    public class PlayerDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public string IpAddress { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public string Identifier { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public PlayerTypeDTO PlayerType { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public string OS { get; set; }

        [DataMember(Order = 10, IsRequired = false)]
        public string Model { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public string Version { get; set; }

        [DataMember(Order = 12, IsRequired = false)]
        public string Settings { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public List<ScreenDTO> Screens { get; set; }

        [DataMember(Order = 14, IsRequired = false)]
        public RenderPropertiesDTO RenderProperties { get; set; }

        [DataMember(Order = 15, IsRequired = false)]
        public MediaServerItemDTO MediaServer { get; set; }

        /// <summary>
        /// Flag that determines if the player wants to save settings to the Sierra
        /// </summary>
        [DataMember(Order = 16, IsRequired = false)]
        public bool SaveSettings { get; set; }

        /// <summary>
        /// Temporary field to be used in registration of devices on trial.
        /// </summary>
        [DataMember(Order = 17, IsRequired = false)]
        public string RegistrationCode { get; set; }

        /// <summary>
        /// Holds system level information sent by the device when player is added/refreshed.
        /// </summary>
        [DataMember(Order = 18, IsRequired = false)]
        public SystemPropertiesDTO SystemProperties { get; set; }

        /// <summary>
        /// Holds DateTime of last SetPlaylist call sent from Server to PlayerHost
        /// </summary>
        public DateTime LastPlaylistSentTime = DateTime.MinValue;

        public PlayerDTO()
        {

        }

        public PlayerDTO(int id)
        {
            this.ID = id;
        }

        public PlayerDTO(int id, string name, string ipAddress, string identifier, PlayerTypeDTO playerType)
        {
            this.ID = id;
            this.Name = name;
            this.IpAddress = ipAddress;
            this.Identifier = identifier;
            this.PlayerType = playerType;
        }
    }
}
