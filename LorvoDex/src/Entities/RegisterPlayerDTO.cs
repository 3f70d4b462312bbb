using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Class for registering a media player
    /// </summary>
    [DataContract]
    public class RegisterPlayerDTO
    {
        /// <summary>
        /// The humanly readable name of this player
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// The IP address of the player
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)]
        public string IpAddress { get; set; }

        /// <summary>
        /// The unique identifier of the player (ie. Mac address or serial)
        /// </summary>
        [DataMember(Order = 3, IsRequired = true)]
        public string Identifier { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public PlayerTypeDTO PlayerType { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public string Version { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public string Settings { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public RenderPropertiesDTO RenderProperties { get; set; }

        [DataMember(Order = 8, IsRequired=false)]
        public string MediaServerIdentifier { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public string Model { get; set; }

        [DataMember(Order = 10, IsRequired = false)]
        public string OS { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public bool ActivateScreen { get; set; }

        [DataMember(Order = 12, IsRequired = false)]
        public bool SaveSettings { get; set; }
        
        /// <summary>
        /// PlayerDTO
        /// </summary>
        public RegisterPlayerDTO()
        {
            ActivateScreen = true;
        }

        /// <summary>
        /// PlayerDTO
        /// </summary>
        /// <param name="Identifier"></param>
        public RegisterPlayerDTO(string Identifier)
        {
            this.Identifier = Identifier;
            ActivateScreen = true;
        }
    }
}
