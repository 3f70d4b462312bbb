/*
 * Holds a show's schedule as ShowTime reads it. datestart and dateend bound the show, and
 * intervaltype 2 or 3 adds a daily window at timestart's clock time lasting duration. Type 3 also
 * applies the weekday flags.
 */
using System;

namespace LORSADEX.Definitions
{
    public interface ICalendar
    {
        int show_id { get; set; }
        DateTime datestart { get; set; }
        DateTime dateend { get; set; }
        int intervaltype { get; set; }
        bool monday { get; set; }
        bool tuesday { get; set; }
        bool wednesday { get; set; }
        bool thursday { get; set; }
        bool friday { get; set; }
        bool saturday { get; set; }
        bool sunday { get; set; }
        DateTime timestart { get; set; }
        TimeSpan duration { get; set; }
    }
}
