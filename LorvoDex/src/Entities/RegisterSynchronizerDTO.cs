/*
 * Registration data for a synchronizer. Name, IP address and identifier are required on the wire,
 * while the version and a free-form settings string are optional.
 */
using System;
using System.Runtime.Serialization;


namespace LorvoDex.Entities
{
    [DataContract]
    public class RegisterSynchronizerDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string IpAddress { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string Identifier { get; set; }

        /// <summary>
        /// Order values need not be consecutive, because the serializer only sorts by them.
        /// </summary>
        [DataMember(Order = 5, IsRequired = false)]
        public string Version { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public string Settings { get; set; }

        public RegisterSynchronizerDTO() { }

        /// <summary>
        /// Sets only Identifier. Name, IpAddress, Version and Settings stay null.
        /// </summary>
        public RegisterSynchronizerDTO(string Identifier)
        {
            this.Identifier = Identifier;
        }

    }
}
