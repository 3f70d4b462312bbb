/*
 * Describes one media type sent over a data contract: its numeric id, name and description, its
 * accepted extensions and the booking module that handles it. Every member except MediaCode is
 * required when serialised. The parameterless constructor leaves MediaExtensions null, so readers
 * cannot assume a list is present.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// The media types available for the system. Example: images, movies
    /// </summary>
    [DataContract]
    public class MediaTypeDTO
    {
        /// <summary>
        /// Order starts at 0 here, while the other contracts in this set start at 1.
        /// </summary>
        [DataMember(IsRequired = true, Order = 0)]
        public int Id
        {
            get; set;
        }
        [DataMember(IsRequired = true, Order = 1)]
        public string Name
        {
            get; set;
        }
        [DataMember(IsRequired = true, Order = 2)]
        public string Description
        {
            get; set;
        }
        [DataMember(IsRequired = true, Order = 3)]
        public IList<MediaExtensionDTO> MediaExtensions
        {
            get; set;
        }
        [DataMember(IsRequired = true, Order = 4)]
        public MediaBookingModules MediaBookingModule
        {
            get; set;
        }
        /// <summary>
        /// A code of the media type.
        /// </summary>
        [DataMember(IsRequired = false, Order = 5)]
        public string MediaCode
        {
            get; set;
        }

        public MediaTypeDTO()
        {
        }

        public MediaTypeDTO(int Id, string Name, string Description, IList<MediaExtensionDTO> MediaExtensions, MediaBookingModules MediaBookingModule, string MediaCode)
        {
            this.Id = Id;
            this.Name = Name;
            this.Description = Description;
            // The list is stored as passed, so later changes the caller makes to it show through.
            this.MediaExtensions = MediaExtensions;
            this.MediaBookingModule = MediaBookingModule;
            this.MediaCode = MediaCode;
        }
    }
}
