/*
 * Adds a snapshot time, a slide duration and a slide count to the shared media-booking settings
 * store.
 */
using System;

namespace LorvoDex.Entities
{
    public class ZwfMediaBookingElementSettingsDTO : MediaBookingElementSettingsDTO
    {
        public TimeSpan SnapshotTime
        {
            // The fallback is "00:00:00", which parses to zero; there is no catch, so malformed
            // text throws.
            get { return TimeSpan.Parse(GetValue("SnapshotTime", "", new TimeSpan(0, 0, 0).ToString())); }
            set { SetValue("SnapshotTime", value.ToString()); }
        }

        public TimeSpan SlideDuration
        {
            get
            {
                string time = GetValue("SlideDuration", "", new TimeSpan(0, 0, 10).ToString());
                // Text with a colon parses as a TimeSpan, which is always the case for what the
                // setter writes; bare digits count as milliseconds, so "2500" gives 2.5 seconds.
                if (time.Contains(":"))
                {
                    return TimeSpan.Parse(time);
                }
                else
                {
                    return new TimeSpan(0, 0, 0, 0, Int32.Parse(time));
                }
            }
            set { SetValue("SlideDuration", value.ToString()); }
        }

        public int SlideCount
        {
            // Int32.Parse with no catch and a fallback of "1".
            get { return Int32.Parse(GetValue("SlideCount", "", "1")); }
            set { SetValue("SlideCount", value.ToString()); }
        }

        public ZwfMediaBookingElementSettingsDTO()
        {
        }
    }
}
