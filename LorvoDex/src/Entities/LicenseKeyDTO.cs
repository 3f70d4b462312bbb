/*
 * Holds one license key record for serialization, with its keys, type, validity window, covered
 * item count and the player and screen types it applies to. The constructors build an empty
 * record, a record with only its Id, or a complete one. Every member from Id through ScreenType is
 * required when reading, while IsActive and UserComment may be missing.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace LorvoDex.Entities {
    [DataContract]
    public class LicenseKeyDTO {

        public LicenseKeyDTO() {
        }

        public LicenseKeyDTO(int Id) {
            this.Id = Id;
        }

        /// <summary>
        /// licenseType is stored in Type through an int cast, so Type can later hold any integer,
        /// including values LicenseType doesn't define. The DateTime values and the player and
        /// screen type objects are kept as given.
        /// </summary>
        public LicenseKeyDTO(int Id, string licenseKey, string activationKey, LicenseType licenseType, bool isValid, string comment, int itemCount, string description, int itemType, DateTime validFrom, DateTime validTo, PlayerTypeDTO playerType, ScreenTypeDTO screenType, bool isActive, string userComment) {
            this.Id = Id;
            this.LicenseKey = licenseKey;
            this.ActivationKey = activationKey;
            this.Type = (int)licenseType;
            this.IsValid = isValid;
            this.Comment = comment;
            this.ItemCount = itemCount;
            this.Description = description;
            this.ItemType = itemType;
            this.ValidFrom = validFrom;
            this.ValidTo = validTo;
            this.PlayerType = playerType;
            this.ScreenType = screenType;
            this.IsActive = isActive;
            UserComment = userComment;
        }

        /// <summary>
        /// Order starts at 0 here, unlike most contracts in this set; only the relative order
        /// matters for serialization.
        /// </summary>
        [DataMember(Order = 0, IsRequired = true)]
        public int Id { get; set; }

        [DataMember(Order = 1, IsRequired = true)]
        public string ActivationKey { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string LicenseKey { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public int Type { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public bool IsValid { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public string Comment { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public int ItemCount { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public string Description { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public int ItemType { get; set; }

        [DataMember(Order = 9, IsRequired = true)]
        public DateTime ValidFrom { get; set; }

        [DataMember(Order = 10, IsRequired = true)]
        public DateTime ValidTo { get; set; }

        [DataMember(Order = 11, IsRequired = true)]
        public PlayerTypeDTO PlayerType { get; set; }

        [DataMember(Order = 12, IsRequired = true)]
        public ScreenTypeDTO ScreenType { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public bool IsActive { get; set; }

        [DataMember(Order = 14, IsRequired = false)]
        public string UserComment { get; set; }

    }

}
