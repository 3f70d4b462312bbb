/*
 * Describes a media item template for WCF transfer: id, display name, media type, media code and
 * size, all required when deserializing.
 */
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class MediaItemTemplateDTO 
    {
        [DataMember(IsRequired = true, Order = 1)]
        public int ID { get; set; }        
        [DataMember(IsRequired = true, Order = 2)]
        public string DisplayName { get; set; }
        /// <summary>
        /// Order skips 3, so MediaType follows DisplayName directly in the serialized order.
        /// </summary>
        [DataMember(IsRequired = true, Order = 4)]
        public MediaTypes MediaType { get; set; }
        [DataMember(IsRequired = true, Order = 5)]
        public string MediaCode { get; set; }
        [DataMember(IsRequired = true, Order = 6)]
        public long Size { get; set; }
      
        public MediaItemTemplateDTO()
        {
        }

        /// <summary>
        /// Sets only the id. DisplayName and MediaCode stay null, Size stays 0, and MediaType holds
        /// its zero value.
        /// </summary>
        public MediaItemTemplateDTO(int Id)
        {
            ID = Id;
        }

        public MediaItemTemplateDTO(int Id, string DisplayName, MediaTypes MediaType, string mediaCode, long Size)
        {
            this.ID = Id;
            this.DisplayName = DisplayName;
            this.MediaType = MediaType;
            this.MediaCode = mediaCode;
            this.Size = Size;
        }
    }
}
