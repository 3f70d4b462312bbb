/*
 * Pairs a player event code, kept as an int on the wire, with the identifier of the player it
 * concerns; both are required when deserializing.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class PlayerEventDTO
    {
        [DataMember(Order = 0, IsRequired = true)]
        public int EventType { get; set; }

        [DataMember(Order = 1, IsRequired = true)]
        public string Identifier { get; set; }

        public PlayerEventDTO()
        { }

        public PlayerEventDTO(PlayerEventTypes EventType, string Identifier)
        {
            this.EventType = (int)EventType;
            this.Identifier = Identifier;
        }

        public PlayerEventTypes GetEvent()
        {
            // Codes without a named PlayerEventTypes member come back as UnknownEvent, so callers
            // never see an unnamed enum value.
            if (Enum.IsDefined(typeof(PlayerEventTypes), this.EventType))
            {
                return (PlayerEventTypes)this.EventType;
            }
            else
            {
                return PlayerEventTypes.UnknownEvent;
            }
        }
    }
}
