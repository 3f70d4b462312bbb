/*
 * Describes one synchronizer for serialization, with its address, status, settings string,
 * identifier, last-seen time, version and active flag. Objects can be built empty, with only an
 * ID, or in full. Only ID is required when reading.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace LorvoDex.Entities {

    [DataContract]
    public class SynchronizerDTO {

        public SynchronizerDTO() {

        }

        public SynchronizerDTO(int ID) {
            this.ID = ID;
        }

        /// <summary>
        /// Status is stored through an int cast. Unlike SynchronizerItemDTO, this class has no
        /// GetStatus to map it back, so any integer, defined or not, stays in Status as it is.
        /// </summary>
        public SynchronizerDTO(
            int ID,
            string Name,
            string IpAddress,
            SynchronizerStatus Status,
            string Settings,
            string Identifier, 
            DateTime LastSeen,
            string Version,
            bool Active) {
                this.ID = ID;
                this.Name = Name;
                this.IpAddress = IpAddress;
                this.Status = (int)Status;
                this.Settings = Settings;
                this.Identifier = Identifier;
                this.LastSeen = LastSeen;
                this.Version = Version;
                this.Active = Active;
        }

        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string IpAddress { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public int Status { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public string Settings { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public string Identifier { get; set; }

        /// <summary>
        /// LastSeen is DateTime.MinValue when no constructor sets it and a message lacks the
        /// element.
        /// </summary>
        [DataMember(Order = 7, IsRequired = false)]
        public DateTime LastSeen { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public string Version { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public bool Active { get; set; }
    }
}
