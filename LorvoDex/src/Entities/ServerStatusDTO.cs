/*
 * Reports whether a named server is healthy; only IsHealthy is required, so a status without a
 * name still deserializes.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ServerStatusDTO
    {
        [DataMember(Order = 1, IsRequired = false)]
        public String Name { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public Boolean IsHealthy { get; set; }

        public ServerStatusDTO() {  }
        public ServerStatusDTO(String Name, Boolean IsHealthy) { this.Name = Name;  this.IsHealthy = IsHealthy; }
    }


}
