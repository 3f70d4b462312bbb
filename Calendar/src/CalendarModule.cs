using System;
using LORSADEX.Definitions;
using LORSADEX.Modules;

namespace Calendar
{
    public class CalendarModule : GenericModule, IConditionModule
    {
        /// <summary>
        /// Checks if there is a running booking.
        /// </summary>
        /// <returns>Returns true if there is a running booking, otherwise false.</returns>
        public bool CheckCondition(IPlayListEntry entry)
        {
            var now = DateTime.Now;
            return entry.Segments.Exists(a => a.StartTime <= now && a.StopTime > now);
        }
    }
}
