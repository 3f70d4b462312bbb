/*
 * Carries a synchronizer event type as its int value, and GetEvent turns it back into
 * SynchronizerEventTypes.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class SynchronizerEventDTO
    {
        /// <summary>
        /// The only data member, required on the wire.
        /// </summary>
        [DataMember(Order = 0, IsRequired = true)]
        public int EventType { get; set; }

        public SynchronizerEventDTO() { }

        public SynchronizerEventDTO(SynchronizerEventTypes EventType)
        {
            this.EventType = (int)EventType;
        }

        public SynchronizerEventTypes GetEvent()
        {
            // An undeclared number maps to UnknownEvent. This includes 0 from the parameterless
            // constructor, unless some member has that value.
            if (Enum.IsDefined(typeof(SynchronizerEventTypes), this.EventType))
            {
                return (SynchronizerEventTypes)this.EventType;
            }

            return SynchronizerEventTypes.UnknownEvent;
        }

    }
}
