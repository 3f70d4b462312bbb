/*
 * Exposes typed media-booking options (duration, mute, full screen, refresh interval and playback
 * mode) over the string key/value store of BaseSettings, converting on each get and set. Each
 * getter reads through GetValue with a string fallback and parses the result. Most getters catch
 * parse errors and return that same default. The XML constructor loads the store through ParseXml,
 * and the subclasses add their own keys.
 */
using System;

namespace LorvoDex.Entities
{
    public class MediaBookingElementSettingsDTO : BaseSettings
    {
        public TimeSpan Duration
        {
            get
            {
                try
                {
                    // The fallback is "00:00:10", which TimeSpan.Parse reads back as ten seconds;
                    // the catch returns the same value when the stored text is not a valid
                    // TimeSpan.
                    return TimeSpan.Parse(GetValue("Duration", "", new TimeSpan(0, 0, 10).ToString()));
                }
                catch (Exception)
                {
                    return new TimeSpan(0, 0, 10);
                }
            }
            set { SetValue("Duration", value.ToString()); }
        }

        public bool Mute
        {
            // Unlike FullScreen, there is no catch here, so a stored value other than True or
            // False (in any case) leaves the getter as a FormatException.
            get { return Boolean.Parse(GetValue("Mute", "", false.ToString())); }
            set { SetValue("Mute", value.ToString()); }
        }

        public bool FullScreen
        {
            get
            {
                try
                {
                    return Boolean.Parse(GetValue("FullScreen", "", false.ToString()));
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set { SetValue("FullScreen", value.ToString()); }
        }

        public TimeSpan RefreshInterval
        {
            get
            {
                try
                {
                    return TimeSpan.Parse(GetValue("RefreshInterval", "", new TimeSpan(0, 30, 0).ToString()));
                }
                catch (Exception)
                {
                    return new TimeSpan(0, 30, 0);
                }
            }
            set { SetValue("RefreshInterval", value.ToString()); }
        }

        public MediaBookingElementSettingsDTO()
        {
        }

        public MediaBookingElementSettingsDTO(string xmlString)
        {
            ParseXml(xmlString);
        }

        public MediaBookingElementSettingsDTO(TimeSpan Duration)
        {
            this.Duration = Duration;
        }

        public PlaybackModes PlaybackMode
        {
            get
            {
                try
                {
                    // Stored as the integer, not the name; the cast accepts any int, defined in
                    // PlaybackModes or not, and only parse failures fall back to Auto.
                    var playbackModeValue = int.Parse(GetValue("PlaybackMode", "", ((int) PlaybackModes.Auto).ToString()));
                    return (PlaybackModes) playbackModeValue;
                }
                catch
                {
                    return PlaybackModes.Auto;
                }
            }
            set { SetValue("PlaybackMode", ((int) value).ToString()); }
        }
    }
}
