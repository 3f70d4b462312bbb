/*
 * Carries one element of a booking over a data contract: an ID, the media item, a settings string
 * and a modification time. Mute, FullScreen and Duration are not stored on their own. Each read
 * parses the Settings XML into a fresh MediaBookingElementSettingsDTO through GetSettings. Each
 * write parses, changes one field and serialises the whole object back into Settings. Settings is
 * therefore the single store for those three values, and only it goes on the wire.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// An element of a booking. This may consist of several media items that are part of the same booking, like in a slideshow
    /// </summary>
    [DataContract]
    public class MediaBookingElementDTO
    {
        [DataMember(IsRequired = true, Order=1)]
        public int ID;

        /// <summary>
        /// Writing one of these properties does a full parse and re-serialise, and the other two
        /// settings are written back as they were parsed.
        /// </summary>
        public bool Mute { get { return GetSettings().Mute; } set { MediaBookingElementSettingsDTO s = GetSettings(); s.Mute = value; Settings = s.ToXmlString(); } }
        
        public bool FullScreen { get { return GetSettings().FullScreen; } set { MediaBookingElementSettingsDTO s = GetSettings(); s.FullScreen = value; Settings = s.ToXmlString(); } }
        
        public TimeSpan Duration { get { return GetSettings().Duration; } set { MediaBookingElementSettingsDTO s = GetSettings(); s.Duration = value; Settings = s.ToXmlString(); } }
        
        [DataMember(IsRequired = true, Order = 3)]
        public MediaItemDTO MediaItem
        {
            get;
            set;
        }

        [DataMember(IsRequired = false, Order = 4)]
        public string Settings
        {
            get;
            set;
        }

        [DataMember(IsRequired = false, Order = 5)]
        public DateTime LastModified
        {
            get;
            set;
        }

        public MediaBookingElementDTO()
        {

        }

        public MediaBookingElementDTO(bool Mute, TimeSpan Duration, MediaItemDTO MediaItem)
        {
            MediaBookingElementSettingsDTO s = new MediaBookingElementSettingsDTO();

            s.Mute = Mute;
            s.Duration = Duration;
            Settings = s.ToXmlString();
            this.MediaItem = MediaItem;
        }

        /// <summary>
        /// Settings must not be null here, since ToXmlString is called on it straight away.
        /// </summary>
        public MediaBookingElementDTO(MediaItemDTO MediaItem, MediaBookingElementSettingsDTO Settings)
        {
            this.MediaItem = MediaItem;
            this.Settings = Settings.ToXmlString();
        }

        public MediaBookingElementDTO(int id, MediaItemDTO MediaItem, string Settings, DateTime LastModified)
        {
            this.ID = id;
            this.MediaItem = MediaItem;
            this.Settings = Settings;
            this.LastModified = LastModified;
        }

        /// <summary>
        /// Returns a new object on every call, so changes made to it have no effect until they are
        /// written back into Settings through ToXmlString.
        /// </summary>
        public MediaBookingElementSettingsDTO GetSettings()
        {
            MediaBookingElementSettingsDTO s = new MediaBookingElementSettingsDTO();
            s.ParseXml(Settings);
            return s;
        }

        public override string ToString()
        {
            string ret = "MediaBookingElement: " + ID + Environment.NewLine;
            ret += "- Settings: " + Settings + Environment.NewLine;
            ret += MediaItem.ToString();
            return ret;
        }

        

    }
}
