/*
 * Adds RSS display options to the shared media-booking settings store: entry count, per-entry
 * duration, font size, header and background colours, and animation mode. Duration and playback
 * options are inherited.
 */
using System;

namespace LorvoDex.Entities
{
    public class RssMediaBookingElementSettingsDTO : MediaBookingElementSettingsDTO
    {
        public int NumEntries
        {
            // The numeric getters use Int32.Parse with no catch, so a non-numeric stored value
            // throws a FormatException; the fallback passed to GetValue here is "5".
            get { return Int32.Parse(GetValue("NumEntries", "", 5.ToString())); }
            // The setter hands SetValueIfNotDefault the same string the getter uses as its
            // GetValue fallback, which keeps both sides on one default; the other RSS keys follow
            // this pattern.
            set { SetValueIfNotDefault("NumEntries", value.ToString(), 5.ToString()); }
        }

        public int EntryDuration
        {
            get { return Int32.Parse(GetValue("EntryDuration", "", 5.ToString())); }
            set { SetValueIfNotDefault("EntryDuration", value.ToString(), 5.ToString()); }
        }

        public int FontSize
        {
            get { return Int32.Parse(GetValue("FontSize", "", 40.ToString())); }
            set { SetValueIfNotDefault("FontSize", value.ToString(), 40.ToString()); }
        }

        public string HeaderColor
        {
            // Colours stay as six-digit hex text with no parsing, defaulting to "FFFFFF" here and
            // "000000" for the background.
            get { return GetValue("HeaderColor", "", "FFFFFF"); }
            set { SetValueIfNotDefault("HeaderColor", value, "FFFFFF"); }
        }

        public string BackgroundColor
        {
            get { return GetValue("BackgroundColor", "", "000000"); }
            set { SetValueIfNotDefault("BackgroundColor", value.ToString(), "000000"); }
        }

        public int AnimationMode
        {
            get { return Int32.Parse(GetValue("AnimationMode", "", 0.ToString())); }
            set { SetValueIfNotDefault("AnimationMode", value.ToString(), 0.ToString()); }
        }

        public RssMediaBookingElementSettingsDTO()
            : base()
        {
        }

        public RssMediaBookingElementSettingsDTO(TimeSpan Duration)
            : base(Duration)
        {
        }
    }
}
