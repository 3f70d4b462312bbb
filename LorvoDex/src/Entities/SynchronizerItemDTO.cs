/*
 * A lighter synchronizer record for serialization. It carries the same ID, name, address, status,
 * identifier, last-seen time and active flag as SynchronizerDTO, but no settings or version.
 * Status travels as an int, and GetStatus maps it back to SynchronizerStatus.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace LorvoDex.Entities {

    [DataContract]
    public class SynchronizerItemDTO {

        public SynchronizerItemDTO() {

        }

        public SynchronizerItemDTO(int ID) {
            this.ID = ID;
        }

        public SynchronizerItemDTO(
            int ID,
            string Name,
            string IPAddress,
            SynchronizerStatus Status,
            string Identifier,
            DateTime LastSeen,
            bool Active) {
                this.ID = ID;
                this.Name = Name;
                this.IPAddress = IPAddress;
                this.Status = (int)Status;
                this.Identifier = Identifier;
                this.LastSeen = LastSeen;
                this.Active = Active;
        }

        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        /// <summary>
        /// The address member is named IPAddress here but IpAddress in SynchronizerDTO, so their
        /// serialized element names differ.
        /// </summary>
        [DataMember(Order = 3, IsRequired = false)]
        public string IPAddress { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public int Status { get; set; }

        /// <summary>
        /// Order 5 is unused here; Identifier keeps Order 6, the same as in SynchronizerDTO.
        /// </summary>
        [DataMember(Order = 6, IsRequired = false)]
        public string Identifier { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public DateTime LastSeen { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public bool Active { get; set; }
        
        /// <summary>
        /// Returns Unknown for any Status integer that SynchronizerStatus does not define.
        /// </summary>
        public SynchronizerStatus GetStatus()
        {
            if (!Enum.IsDefined(typeof(SynchronizerStatus), Status))
                return SynchronizerStatus.Unknown;

            return (SynchronizerStatus)this.Status;
        }
    }
}
