/*
 * Carries a watch-guard event across the service boundary as a plain integer. A value outside the
 * receiver's enum therefore still deserializes, and GetEvent then maps it to UnknownEvent.
 */
using System;
using System.Runtime.Serialization;

namespace GuardianService.Contract.Entities.Events
{
    [DataContract]
    public class WatchGuardEventDTO
    {
        [DataMember(IsRequired=true,Order=0)]
        public Int32 EventType { get; set; }

        public WatchGuardEventDTO(WatchGuardEventTypes EventType)
        {
            this.EventType = (int)EventType;
        }

        public WatchGuardEventTypes GetEvent()
        {
            // For example, 3 is defined and yields StartPlayer, while 9 is not defined and yields
            // UnknownEvent.
            if (Enum.IsDefined(typeof(WatchGuardEventTypes), EventType))
                return (WatchGuardEventTypes)EventType;
            else
                return WatchGuardEventTypes.UnknownEvent;
        }
    }

    public enum WatchGuardEventTypes
    {
        UnknownEvent,
        ShowBlankScreen,
        HideBlankScreen,
        StartPlayer,
        StopPlayer,
        StopWatchGuard
    }
}
