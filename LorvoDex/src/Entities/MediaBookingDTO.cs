/*
 * Carries one media booking's id, name, duration, size, numeric media type and list of elements as
 * a data contract. Both constructors stamp a new random GUID string. ToString builds a multi-line
 * dump that includes each element's own text, and GetMediaType turns the stored int into a
 * MediaTypes value, falling back to Unknown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class MediaBookingDTO
    {

        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public TimeSpan Duration { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public List<MediaBookingElementDTO> MediaBookingElements { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public int MediaType { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public long Size { get; set; }

        // Used for syncronization
        [DataMember(Order = 8, IsRequired = false)]
        public String Guid { get; set; }

        public MediaBookingDTO()
        {
            // Starting with an empty list lets ToString and callers enumerate it without first
            // checking for null.
            MediaBookingElements = new List<MediaBookingElementDTO>();
            Guid = System.Guid.NewGuid().ToString();
        }

        public MediaBookingDTO(int Id, string Name, TimeSpan Duration, List<MediaBookingElementDTO> MediaBookingElements, int MediaType, long Size)
        {
            this.ID = Id;
            this.Name = Name;
            this.Size = Size;
            this.Duration = Duration;
            // Keeps the caller's list reference rather than a copy, so later changes to that list
            // show up here. The reference may be null.
            this.MediaBookingElements = MediaBookingElements;
            this.MediaType = MediaType;
            Guid = System.Guid.NewGuid().ToString();
        }

        public override string ToString()
        {
            string returnValue = "MediaBooking: " + this.ID + Environment.NewLine;
            returnValue +=  "- Name: " + this.Name + Environment.NewLine;
            returnValue += "- Duration: " + this.Duration+ Environment.NewLine;
            returnValue += "- Size: " + this.Size + Environment.NewLine;
            returnValue += "- MediaType: " + this.MediaType + Environment.NewLine;

            returnValue += "- MediaBookingElements: " + Environment.NewLine;
            // A null list still prints the header line, just with no entries under it.
            if (this.MediaBookingElements != null)
            {
                foreach (MediaBookingElementDTO element in this.MediaBookingElements)
                {
                    returnValue += element.ToString();
                }
            }
            return returnValue;
        }

        public MediaTypes GetMediaType()
        {
            // Enum.IsDefined tests the raw int against the declared MediaTypes members, so a
            // number with no member maps to Unknown rather than to an unnamed enum value.
            if (Enum.IsDefined(typeof(MediaTypes), this.MediaType))
                return (MediaTypes)this.MediaType;

            return MediaTypes.Unknown;
        }
    }
}
