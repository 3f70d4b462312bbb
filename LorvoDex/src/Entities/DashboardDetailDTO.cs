/*
 * Holds the full form of a dashboard: its ID, name, a Data string, the shared detail block and the
 * attached user profiles, all required on the wire. The parameterless and shorter constructors
 * leave UserProfiles null, so code that iterates it must check first.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{

    [DataContract]
    public class DashboardDetailDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string Data { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public BaseDetailDTO BaseItem { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public List<UserProfileItemDTO> UserProfiles { get; set; }

        public DashboardDetailDTO() { }
        public DashboardDetailDTO(int id) { ID = id; }
        public DashboardDetailDTO(int id, string name) { ID = id; Name = name; }
        /// <summary>
        /// Stores the given list reference itself, so later changes to that list show up in this
        /// object.
        /// </summary>
        public DashboardDetailDTO(int id, string name, string data, BaseDetailDTO baseItem, List<UserProfileItemDTO> profiles) { ID = id; Name = name; Data = data; BaseItem = baseItem; UserProfiles = profiles; }
    }

}
