using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Screen dto
    /// </summary>
    [DataContract]
    public class ScreenItemDTO
    {
        /// <summary>
        /// The unique ID of this screen in the database
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        /// <summary>
        /// The humanly readable name of this screen
        /// </summary>
        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// A description of this screen
        /// </summary>
        [DataMember(Order = 3, IsRequired = true)]
        public string Description { get; set; }

        /// <summary>
        /// Whether or not this display can be used to playback media
        /// </summary>
        [DataMember(Order = 4, IsRequired = true)]
        public bool IsActive { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public DateTime LastSeen { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public bool HasLicense { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        [DataMember(Order = 9, IsRequired = true)]
        public bool IsOnline { get; set; }

        /// <summary>
        /// ScreenItemDTO (do not use!)
        /// </summary>
        public ScreenItemDTO() { }

        /// <summary>
        /// ScreenItemDTO
        /// </summary>
        /// <param name="id">The id of the screen in the database</param>
        public ScreenItemDTO(int id)
        {
            this.ID = id;
        }

        public ScreenItemDTO(int id, string name, string description, bool activated, DateTime LastSeen, bool HasLicense, BaseItemDTO BaseItem, bool IsOnline)
        {
            this.ID = id;
            this.Name = name;
            this.Description = description;
            this.IsActive = activated;
            this.LastSeen = LastSeen;
            this.HasLicense = HasLicense;
            this.BaseItem = BaseItem;
            this.IsOnline = IsOnline;
        }
    }
}
