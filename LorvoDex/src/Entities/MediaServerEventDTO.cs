/*
 * Wraps a media server event code for transfer, keeping it as a plain int on the wire and turning
 * it back into MediaServerEventTypes on demand.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class MediaServerEventDTO
    {
        [DataMember(Order = 0, IsRequired = true)]
        public int EventType { get; set; }

        public MediaServerEventDTO()
        { }

        public MediaServerEventDTO(MediaServerEventTypes EventType)
        {
            this.EventType = (int)EventType;
        }

        public MediaServerEventTypes GetEvent()
        {
            // Any code without a named MediaServerEventTypes member yields UnknownEvent rather
            // than an unnamed enum value.
            if (Enum.IsDefined(typeof(MediaServerEventTypes), this.EventType))
            {
                return (MediaServerEventTypes)this.EventType;
            }
            else
            {
                return MediaServerEventTypes.UnknownEvent;
            }
        }
    }
}
