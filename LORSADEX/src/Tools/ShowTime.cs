/*
 * Decides whether a scheduled show is playing now, or will be within a given number of seconds,
 * from an ICalendar. Now is Soon with a zero look-ahead. Soon first checks the overall date range.
 * For interval types 2 and 3 it then checks a daily window that starts at timestart's clock time
 * and lasts duration, and for type 3 it also checks the weekday flags of the day that window
 * began.
 */
using System;
using LORSADEX.Definitions;
using LORSADEX.Configuration;
using log4net;

namespace LORSADEX.Tools
{
    public class ShowTime
    {
        public static bool Now(ICalendar cal)
        {
            return Soon(cal, 0);
        }

        /// <summary>
        /// LookAhead is in seconds and only widens the start-side tests; dateend is always compared
        /// with the plain current time. Other interval types pass on the date range alone.
        /// </summary>
        public static bool Soon(ICalendar cal, int LookAhead)
        {
            bool result = true;

            DateTime now = DateTime.Now;

            if (now.AddSeconds(LookAhead) < cal.datestart)
            {
                result = false;
            }
            else if (now > cal.dateend)
            {
                result = false;
            }

            if (result)
            {
                if ((cal.intervaltype == Calendar.DAILY) ||
                    (cal.intervaltype == Calendar.WEEKLY))
                {
                    // Builds today's date at timestart's hour, minute and second, which is the
                    // start of today's window. The date part of timestart is ignored and now's
                    // milliseconds are kept.
                    DateTime end = DateTime.Now;
                    end = end.AddHours(cal.timestart.Hour - end.Hour);
                    end = end.AddMinutes(cal.timestart.Minute - end.Minute);
                    end = end.AddSeconds(cal.timestart.Second - end.Second);

                    if (!((now >= end) && (now < end.Add(cal.duration))))
                    {
                        // Before today's start, the code tries yesterday's window, which covers
                        // shows running past midnight. Example: timestart 22:00, duration 4 h, now
                        // 01:00. Yesterday 22:00 plus 4 h is 02:00, so the show is playing.
                        if (now < end)
                        {
                            end = end.AddDays(-1);
                            if (!(now < end.Add(cal.duration)))
                            {
                                // Yesterday's window is over; if the look-ahead reaches today's
                                // start the show counts as soon, and end moves back to today for
                                // the weekday check.
                                if ((LookAhead > 0) && (now.AddSeconds(LookAhead) >= end.AddDays(1)))
                                {
                                    end = end.AddDays(1);
                                }
                                else
                                {
                                    result = false;
                                }
                            }
                        }
                        // Today's window is over; if the look-ahead reaches tomorrow's start the show
                        // counts as soon, and end moves on to tomorrow for the weekday check.
                        else if ((LookAhead > 0) && (now.AddSeconds(LookAhead) >= end.AddDays(1)))
                        {
                            end = end.AddDays(1);
                        }
                        else
                        {
                            result = false;
                        }

                    }

                    // The weekday is taken from the day the window began, so in the midnight
                    // example yesterday's flag decides.
                    if (result && (cal.intervaltype == Calendar.WEEKLY))
                    {
                        if ((end.DayOfWeek == DayOfWeek.Sunday) && (cal.sunday == false))
                        {
                            result = false;
                        }
                        else if ((end.DayOfWeek == DayOfWeek.Monday) && (cal.monday == false))
                        {
                            result = false;
                        }
                        else if ((end.DayOfWeek == DayOfWeek.Tuesday) && (cal.tuesday == false))
                        {
                            result = false;
                        }
                        else if ((end.DayOfWeek == DayOfWeek.Wednesday) && (cal.wednesday == false))
                        {
                            result = false;
                        }
                        else if ((end.DayOfWeek == DayOfWeek.Thursday) && (cal.thursday == false))
                        {
                            result = false;
                        }
                        else if ((end.DayOfWeek == DayOfWeek.Friday) && (cal.friday == false))
                        {
                            result = false;
                        }
                        else if ((end.DayOfWeek == DayOfWeek.Saturday) && (cal.saturday == false))
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }


    }
}
