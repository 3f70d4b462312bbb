/*
 * Carries one screenshot: the identifier of the player it belongs to, its name, creation time, the
 * media item holding the image and whether it is a thumbnail.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ScreenshotDTO 
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        /// <summary>
        /// Links to the player by its identifier string, not by a player object or a numeric ID.
        /// </summary>
        [DataMember(Order = 2, IsRequired = false)]
        public string PlayerIdentifier { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Name { get; set; }

        /// <summary>
        /// Holds DateTime.MinValue unless the six-argument constructor set it or deserialization
        /// supplied it.
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public DateTime CreateDate { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public MediaItemDTO MediaItem { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public bool IsThumbnail { get; set; }

        public ScreenshotDTO()
        {
        }

        public ScreenshotDTO(int ID) 
        {
            this.ID = ID;
        }

        public ScreenshotDTO(int ID, string PlayerIdentifier, string Name, DateTime CreateDate, MediaItemDTO MediaItem, bool IsThumbnail)
        {
            this.ID = ID;
            this.PlayerIdentifier = PlayerIdentifier;
            this.Name = Name;
            this.CreateDate = CreateDate;
            this.MediaItem = MediaItem;
            this.IsThumbnail = IsThumbnail;
        }
    }
}
