/*
 * Describes a service version: name, version string, service type, active flag, description and
 * the media item that holds it. The full constructor copies the media item's ID and identifier
 * into MediaItemID and MediaIdentifier. The flat values and the nested MediaItem therefore agree
 * at construction, but setting MediaItem later does not update them.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ServiceVersionDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public Int32 ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public String Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public String Version { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public Int32 MediaItemID { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public ServerType ServiceType { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public Boolean IsActive { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public String Description { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public String MediaIdentifier { get; set; }

        [DataMember(Order = 9, IsRequired = true)]
        public MediaItemDTO MediaItem { get; set; }

        public ServiceVersionDTO() { }
        public ServiceVersionDTO(Int32 id) { ID = id; }
        /// <summary>
        /// MediaItem and its BaseDetail must both be non-null here, or the copies below throw
        /// NullReferenceException.
        /// </summary>
        public ServiceVersionDTO(Int32 id, String name, String version, ServerType serviceType, Boolean isActive, String Description, MediaItemDTO MediaItem) {
            ID = id;
            Name = name;
            ServiceType = serviceType;
            Version = version;
            MediaItemID = MediaItem.ID;
            IsActive = isActive;
            this.Description = Description;
            // Example: a media item with ID 12 gives MediaItemID 12 and a MediaIdentifier equal to
            // that item's BaseDetail.Identifier.
            MediaIdentifier = MediaItem.BaseDetail.Identifier;
            this.MediaItem = MediaItem;
        }
    }

}
