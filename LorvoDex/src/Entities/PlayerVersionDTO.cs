/*
 * Describes one player software version and the media item that carries it, for serialization. The
 * full constructor copies the media item's ID and its BaseDetail identifier into separate members
 * and also keeps the item itself. Those copies don't follow later changes to the item.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace LorvoDex.Entities {
    [DataContract]
    public class PlayerVersionDTO {
 
        public PlayerVersionDTO() {

        }

        public PlayerVersionDTO(int id) {
            this.ID = id;
        }

        /// <summary>
        /// MediaItem and MediaItem.BaseDetail are dereferenced here, so a null MediaItem, or one
        /// with a null BaseDetail, throws NullReferenceException.
        /// </summary>
        public PlayerVersionDTO(int id, string name, string version, string model, bool isActive, string Description, MediaItemDTO MediaItem) {
            this.ID = id;
            this.Name = name;
            this.Model = model;
            this.Version = version;
            this.MediaItemID = MediaItem.ID;
            this.IsActive = isActive;
            this.Description = Description;
            this.MediaIdentifier = MediaItem.BaseDetail.Identifier;
            this.MediaItem = MediaItem;
        }

        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Version { get; set; }

        /// <summary>
        /// MediaItemID is optional when reading, while MediaIdentifier and MediaItem are required.
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public int MediaItemID { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public string Model { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public bool IsActive { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public string Description { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public string MediaIdentifier { get; set; }

        [DataMember(Order = 9, IsRequired = true)]
        public MediaItemDTO MediaItem { get; set; }

    }

}
