/*
 * Wraps a single server event type as an integer for serialization. The enum constructor stores
 * its integer value, and GetEvent maps it back, returning UnknownEvent for any value the
 * ServerEventTypes enum doesn't define.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ServerEventDTO
    {

        public ServerEventDTO()
        {
        }

        public ServerEventDTO(ServerEventTypes EventType)
        {
            this.EventType = (int)EventType;
        }

        [DataMember(Order = 0, IsRequired = true)]
        public int EventType { get; set; }

        public ServerEventTypes GetEvent()
        {
            if (!Enum.IsDefined(typeof(ServerEventTypes), EventType))
                return ServerEventTypes.UnknownEvent;

            return (ServerEventTypes)this.EventType;
        }

    }

}
