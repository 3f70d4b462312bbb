/*
 * Adds a sample width, a sample height and a login-page string to the shared media-booking
 * settings store; unlike the RSS keys, every setter writes its value with plain SetValue.
 */
using System;

namespace LorvoDex.Entities
{
    public class UrlMediaBookingElementSettingsDTO : MediaBookingElementSettingsDTO
    {
        public int SampleWidth
        {
            // Parsed with Int32.Parse and no catch, so non-numeric text throws; the fallback
            // passed to GetValue is "0".
            get { return Int32.Parse(GetValue("SampleWidth", "", 0.ToString())); }
            set { SetValue("SampleWidth", value.ToString()); }
        }

        public int SampleHeight
        {
            get { return Int32.Parse(GetValue("SampleHeight", "", 0.ToString())); }
            set { SetValue("SampleHeight", value.ToString()); }
        }
		
        public string LoginPage
        {
            get { return GetValue("LoginPage", "", ""); }
            set { SetValue("LoginPage", value.ToString()); }
        }

        public UrlMediaBookingElementSettingsDTO()
        {
        }

        public UrlMediaBookingElementSettingsDTO(TimeSpan Duration)
            : base(Duration)
        {
        }
    }
}
