/*
 * Reports one license kind with its total, used, free and reserved counts, plus the player and
 * screen types it covers; every member is marked required, so deserialization fails if any element
 * is missing.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract()]
    public class LicenseDTO
    {
        /// <summary>
        /// Order starts at 0 here, so Name is serialized before every other member.
        /// </summary>
        [DataMember(Order = 0, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 1, IsRequired = true)]
        public string Description { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public int TotalCount { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public int UsedCount { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public int FreeCount { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public int LicenseType { get; set; }
        
        [DataMember(Order = 6, IsRequired = true)]
        public PlayerTypeDTO PlayerType { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public ScreenTypeDTO ScreenType { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public int ReservedCount { get; set; }

        public LicenseDTO() { }

        /// <summary>
        /// Takes the license type as an enum but stores its integer value; the counts are stored as
        /// given, and nothing here derives one from another.
        /// </summary>
        public LicenseDTO(string name, string description, int totalCount, int usedCount, int freeCount, LicenseType licenseType, PlayerTypeDTO playerType, ScreenTypeDTO screenType, int ReservedCount)
        {
            this.Name = name;
            this.Description = description;
            this.TotalCount = totalCount;
            this.UsedCount = usedCount;
            this.FreeCount = freeCount;
            this.LicenseType = (int)licenseType;
            this.PlayerType = playerType;
            this.ScreenType = screenType;
            this.ReservedCount = ReservedCount;
        }
    }
}
